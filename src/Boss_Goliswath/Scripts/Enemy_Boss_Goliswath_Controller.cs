/*
 * Drives the boss through a loop of delegate-based states held in m_stateHandler. Idle turns
 * toward the player and hands over to Patrol when SwitchToChase has been called, otherwise to
 * Guard. Patrol walks to the current waypoint and then goes to Guard. Guard aims and fires at the
 * current target for a timed spell, then returns to Patrol. Each Enter method configures the agent
 * and installs its per-frame handler, and each Exit method installs the next Enter method, so a
 * transition takes one extra handler call. Spawn, SetHit and HandlePlayerRespawn keep the room
 * lists, health bar and position in step with the health script.
 */
using UnityEngine;
using UnityEngine.UI;

public class Enemy_Boss_Goliswath_Controller : Enemy_Controller_Base {
    public float minAttackTime = 5;
    public float maxAttackTime = 10;

    public Enemy_Boss_Goliswath_Weapon bossWeapon;
    public Transform[] waypoints;
    public Transform engineFallPosition;

    public Image healthBar;
    public Image healthFrame;

    public AudioClip[] hitVoiceClips;
    public AudioClip[] attackVoiceClips;

    private Enemy_Boss_Goliswath_Animator m_animationScript;

    private int m_navMeshLayer;

    private float m_defaultMoveSpeed;

    private bool m_playerHit;

    private bool m_isFiring;

    private int m_curWaypointID;
    private Transform m_curTargetTransform;

    private float m_curAttackTime;
    private float m_attackTimer;
    private float m_followPlayerTimer;

    private bool m_switchToChase;

    protected override void Awake() {
        base.Awake();
        m_animationScript = GetComponent<Enemy_Boss_Goliswath_Animator>();
        m_navMeshLayer = 1 << NavMesh.GetNavMeshLayerFromName("Default");
        m_defaultMoveSpeed = m_agent.speed;

        // Starting with the Enter method means the first handler call configures the agent before
        // any per-frame logic runs.
        m_stateHandler = EnterState_Idle;
    }

    protected override void OnEnable() {
        base.OnEnable();
        // Subscribing here and unsubscribing in OnDisable keeps the static respawn event from
        // calling into a disabled boss.
        bossWeapon.onPlayerHitEvent += HandlePlayerHit;
        Player_Health.onPlayerRespawn += HandlePlayerRespawn;
    }

    protected override void OnDisable() {
        base.OnDisable();
        bossWeapon.onPlayerHitEvent -= HandlePlayerHit;
        Player_Health.onPlayerRespawn -= HandlePlayerRespawn;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    protected override void Start() {
        base.Start();
        m_curTargetTransform = m_playerTransform;
        // Guard phases last this many seconds, since EnterState_Guard copies m_curAttackTime into
        // its timer.
        m_curAttackTime = minAttackTime;
    }

    protected override void Update() {
        // Outside the Play and Chopper game states base.Update is not called at all, so the boss
        // does nothing in those states.
        if (Level_Manager.Instance.gameState != Level_Manager.GameState.Play &&
            Level_Manager.Instance.gameState != Level_Manager.GameState.Chopper) 
            return;

        base.Update();
    }

    private void EnterState_Idle() {
        m_agent.enabled = true;
        m_agent.Stop();
        m_agent.updatePosition = true;
        m_agent.updateRotation = true;

        // A pending hit is discarded when Idle is re-entered, for example through SetIdle after a
        // respawn.
        if (m_hit) {
            m_hitDirection = Vector3.zero;
            m_hit = false;
        }

        m_stateHandler = State_Idle;
    }

    private void State_Idle() {
        Vector3 lookDelta = m_playerTransform.position - m_transform.position;
        // Zeroing y keeps the turn on the vertical axis, so the boss never tilts toward a player
        // above or below it.
        lookDelta.y = 0;
        Quaternion newRot = Quaternion.LookRotation(lookDelta);
        // Slerp by 5 * deltaTime covers a fraction of the remaining angle each frame, about 0.083
        // at 60 frames per second, which eases the turn out.
        m_transform.rotation = Quaternion.Slerp(m_transform.rotation, newRot, 5f * Time.deltaTime);

        if (m_switchToChase) {
            ExitState_Idle(EnterState_Patrol);
        }
        else {
            ExitState_Idle(EnterState_Guard);
        }
    }

    private void ExitState_Idle(HandleState targetState) {
        m_stateHandler = targetState;
    }

    private void EnterState_FollowPlayer() {
        m_agent.Stop();
        m_agent.SetDestination(LastKnownPlayerPosition);
        m_followPlayerTimer = 5.0f;
        m_stateHandler = State_FollowPlayer;
    }

    private void State_FollowPlayer() {
        if (CanSeePlayer()) {
            // Update player position if visible.
            m_agent.SetDestination(LastKnownPlayerPosition);
        }
        else {
            // The chase ends when the 5-second timer runs out, or when the agent has no path and
            // is within its stopping distance.
            if (m_followPlayerTimer <= 0 || (!m_agent.hasPath && m_agent.remainingDistance <= m_agent.stoppingDistance)) {
                // Return to waypoints.
                ExitState_FollowPlayer(EnterState_Patrol);
            }
            m_followPlayerTimer -= Time.deltaTime;
        }
    }

    private void ExitState_FollowPlayer(HandleState targetState) {
        m_stateHandler = targetState;
    }

    private void EnterState_Patrol() {
        m_agent.Stop();

        // Return to last waypoint.
        m_agent.SetDestination(waypoints[m_curWaypointID].position);

        m_stateHandler = State_Patrol;
    }

    private void State_Patrol() {
        // Arrival means the agent has dropped its path and is within stopping distance of the
        // waypoint.
        if (!m_agent.hasPath && m_agent.remainingDistance <= m_agent.stoppingDistance) {
            m_curWaypointID++;

            // After the last waypoint the route wraps to the first and chase mode is cleared, so
            // the next Idle chooses Guard.
            if (m_curWaypointID >= waypoints.Length) {
                // Reset the patrol route.
                m_curWaypointID = 0;
                m_switchToChase = false;
                ExitState_Patrol(EnterState_Guard);
            }
            
            ExitState_Patrol(EnterState_Guard);
        }
    }

    private void ExitState_Patrol(HandleState targetState) {
        m_stateHandler = targetState;
    }

    private void EnterState_Guard() {
        m_agent.Stop();
        m_attackTimer = m_curAttackTime;
        m_stateHandler = State_Guard;
    }

    private void State_Guard() {
        // With minAttackTime 5 the boss aims and fires for about 5 seconds of frames before
        // heading back to Patrol.
        if (m_attackTimer > 0) {
            Vector3 lookDelta = m_curTargetTransform.position - m_transform.position;
            lookDelta.y = 0;
            Quaternion newRot = Quaternion.LookRotation(lookDelta);
            m_transform.rotation = Quaternion.Slerp(m_transform.rotation, newRot, 5f * Time.deltaTime);

            bossWeapon.SetTarget(m_curTargetTransform.position);
            bossWeapon.FireWeapon(m_curTargetTransform);

            // This is a 30% chance per frame while no speech is playing, so at 60 frames per
            // second a new line usually starts within a few frames of the last one ending.
            if (Random.value < 0.3f && !speechAudio.isPlaying) {
                speechAudio.clip = attackVoiceClips[Random.Range(0, attackVoiceClips.Length)];
                speechAudio.Play();
            }
        }
        else {
            ExitState_Guard(EnterState_Patrol);
        }

        // The timer goes negative after the last attack frame; EnterState_Guard refills it on the
        // next Guard.
        m_attackTimer -= Time.deltaTime;
    }

    private void ExitState_Guard(HandleState targetState) {
        m_stateHandler = targetState;
    }

    public override void SetIdle() {
        base.SetIdle();
        // Routing through EnterState_Idle re-enables the agent and restores position and rotation
        // updates before Idle runs.
        m_stateHandler = EnterState_Idle;
    }

    public override void Spawn(Enemy_Spawner currentSpawner) {
        healthScript.Spawn();
        healthScript.SetIsTargetable(true);
        Level_Manager.Instance.SetCurrentRoom(currentRoom);

        healthBar.gameObject.SetActive(true);
        healthBar.enabled = true;
        healthFrame.gameObject.SetActive(true);
        healthFrame.enabled = true;

        // The Contains checks keep repeated Spawn calls from adding the boss or its health twice
        // to the room's lists.
        if (!currentRoom.EnemyList.Contains(this)) {
            currentRoom.EnemyList.Add(this);
        }

        if (!currentRoom.HealthList.Contains(healthScript)) {
            currentRoom.HealthList.Add(healthScript);
        }
    }

    protected override bool CanSeePlayer() {
        return base.CanSeePlayer();
    }

    protected override void SetHit(Vector3 hitDirection) {
        base.SetHit(hitDirection);
        if (Random.value < 0.1f && !speechAudio.isPlaying) {
            speechAudio.clip = hitVoiceClips[Random.Range(0, hitVoiceClips.Length)];
            speechAudio.Play();
        }

        // Both values are cast to float so the fill is a fraction: 250 of 1000 gives 0.25.
        healthBar.fillAmount = (float)healthScript.CurHealth / (float)healthScript.maxHealth;
    }

    private void HandlePlayerHit() {
        m_playerHit = true;
    }

    public void SwitchToChase() {
        m_switchToChase = true;
    }

    public bool CheckPlayerVisible() {
        // Linecast returns true when something on visibilityLayers lies between the muzzle and the
        // target, so the player counts as visible only when nothing is hit.
        if (!Physics.Linecast(bossWeapon.muzzle.position, m_curTargetTransform.position, visibilityLayers)) {
            return true;
        }
        return false;
    }

    public void HandlePlayerRespawn() {
        healthScript.Spawn();
        healthBar.fillAmount = (float)healthScript.CurHealth / (float)healthScript.maxHealth;
        // After refilling health, the boss is teleported to engineFallPosition, and the patrol
        // route and chase flag are reset before Idle re-enters.
        m_transform.position = engineFallPosition.position;
        m_switchToChase = false;
        m_curWaypointID = 0;
        SetIdle();
    }
}
