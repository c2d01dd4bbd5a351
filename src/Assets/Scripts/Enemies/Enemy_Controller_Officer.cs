/*
 * Drives a ranged enemy through the same delegate state machine. EnterState_ methods configure the
 * agent, animator and head-look once and point m_stateHandler at a State_ method, while ExitState_
 * methods undo that setup and queue the next entry. Its core is Guard: the enemy aims and fires
 * the weapon at the player while strafing along the player's right axis, and every attackStateTime
 * seconds decides whether to close in, back off, or cheer. m_playerHit links the weapon to the
 * state machine: the weapon's player-hit event sets it, Guard and Flee read it to enter Cheer, and
 * Cheer and Spawn clear it. Hits interrupt Guard, Wander, FollowPlayer, Flee and Cheer once the
 * health script's impact threshold has run out.
 */
using System;
using UnityEngine;

public class Enemy_Controller_Officer : Enemy_Controller_Base
{
    public HeadLookController headLook;

    /// <summary>
    /// These two fields set the Guard distance band. At or under minAttackDistance the officer
    /// flees, and above maxAttackDistance it follows the player.
    /// </summary>
    public float minAttackDistance = 5f;
    public float maxAttackDistance = 15f;
    public float minPanicHealthModifier = 0.6f;
    /// <summary>
    /// Seconds between Guard re-decisions and changes of strafe target.
    /// </summary>
    public float attackStateTime = 2f;
    public float attackRotationSpeed = 6f;

    /// <summary>
    /// How long Cheer lasts after the weapon reports hitting the player.
    /// </summary>
    public float playerHitCheerTime = 1.5f;
    public AudioClip[] cheerVoiceClips;
    public AudioClip[] hitVoiceClips;

    private Enemy_Animator_Human m_animationScript;
    private int m_defaultNavMeshLayer;
    private float m_attackStateTimer;
    private float m_playerHitCheerTimer;

    /// <summary>
    /// Set by HandlePlayerHit from the weapon event; it stays set until Cheer exits or Spawn runs.
    /// </summary>
    private bool m_playerHit;

    protected override void Awake()
    {
        base.Awake();
        if (animationScript is Enemy_Animator_Human)
        {
            m_animationScript = animationScript as Enemy_Animator_Human;
        }

        // Area index turned into the single-bit mask that NavMesh.SamplePosition expects.
        m_defaultNavMeshLayer = (1 << NavMesh.GetNavMeshLayerFromName("Default"));
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Subscribing here and unsubscribing in OnDisable means a disabled officer does not
        // collect player-hit flags.
        weapon.onPlayerHitEvent += HandlePlayerHit;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        weapon.onPlayerHitEvent -= HandlePlayerHit;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    #region IdleState

    private void EnterState_Idle()
    {
        m_agent.enabled = true;
        m_agent.Stop();

        m_agent.updatePosition = true;
        m_agent.updateRotation = true;
        rigidbody.isKinematic = true;

        if (m_hit)
        {
            m_animationScript.SetHitAnimation(false);
            m_hitDirection = Vector3.zero;
            m_hit = false;
        }

        m_stateHandler = State_Idle;
    }

    private void State_Idle()
    {
        Quaternion targetRotation = Quaternion.LookRotation(m_playerTransform.position - m_transform.position);
        m_transform.rotation = Quaternion.Slerp(m_transform.rotation, targetRotation, attackRotationSpeed * Time.deltaTime);


        // Seeing the player leads straight into Guard, at any distance.
        if (CanSeePlayer())
        {
            ExitState_Idle(EnterState_Guard);
        }
    }

    private void ExitState_Idle(HandleState targetState)
    {
        m_stateHandler = targetState;
    }
    #endregion

    #region Spawn State

    private void EnterState_Spawn()
    {
        m_agent.updatePosition = true;
        m_agent.updateRotation = true;

        healthScript.SetIsTargetable(false);

        if (m_currentSpawner != null)
        {
            m_transform.LookAt(m_currentSpawner.moveTaget);
            m_agent.enabled = false;

            rigidbody.isKinematic = false;
            rigidbody.useGravity = true;
            m_transform.position = m_currentSpawner.spawnPosition.position;

            Vector3 targetDir = m_currentSpawner.moveTaget.position - m_transform.position;
            targetDir.y = 0;
            m_transform.rotation = Quaternion.LookRotation(targetDir);
            rigidbody.velocity = m_transform.forward * m_agent.speed; //Force the rigidbody to move forward, so that it won't be stuck if enemy spawns on its toes

            m_currentSpawner.OnSpawnStarted();
        }
        else
        {
            m_agent.Stop();
        }

        if (m_hit)
        {
            m_animationScript.SetHitAnimation(false);
            m_hitDirection = Vector3.zero;
            m_hit = false;
        }

        // Drops a cheer pending from before the spawn, so Guard does not turn it into Cheer after
        // the walk-out.
        if (m_playerHit)
        {
            m_playerHit = false;
            m_animationScript.SetCheerAnimation(false);
        }

        m_stateHandler = State_Spawn;
    }

    private void State_Spawn()
    {
        if (m_currentSpawner == null)
        {
            ExitState_Spawn(EnterState_FollowPlayer);
            return;
        }

        Vector3 targetDir = m_currentSpawner.moveTaget.position - m_transform.position;
        targetDir.y = 0;
        m_transform.rotation = Quaternion.LookRotation(targetDir);

        // Re-launches when speed falls to 0.5 or below, so the walk-out cannot stall.
        if (rigidbody.velocity.magnitude <= 0.5f)
        {
            rigidbody.velocity = m_transform.forward * m_agent.speed; //Force the rigidbody to move forward, so that it won't be stuck if enemy spawns on its toes
        }

        // A squared horizontal distance under 0.5 means the officer is within about 0.71 m of
        // moveTaget.
        if (targetDir.sqrMagnitude < 0.5f)
        {
            ExitState_Spawn(EnterState_FollowPlayer);
        }
    }

    private void ExitState_Spawn(HandleState targetState)
    {
        if (m_currentSpawner != null)
            m_currentSpawner.OnSpawnComplete();
        healthScript.SetIsTargetable(true);

        rigidbody.isKinematic = true;
        rigidbody.useGravity = false;

        m_agent.enabled = true;
        m_stateHandler = targetState;
    }
    #endregion

    #region Guard State

    private void EnterState_Guard()
    {
        m_agent.Stop();
        // Aim mode and head-look are switched on, and agent rotation is switched off because
        // State_Guard turns toward the player itself.
        m_animationScript.SetAimMode(true);

        m_attackStateTimer = attackStateTime;
        m_agent.updateRotation = false;

        headLook.enabled = true;

        // Random.Range with int arguments excludes the maximum, so the strafe offset is a whole
        // number from -5 to 4 m along the player's right axis.
        Vector3 randomPoint = m_transform.position + m_playerTransform.right * UnityEngine.Random.Range(-5, 5);
        NavMeshHit navHit;

        if (NavMesh.SamplePosition(randomPoint, out navHit, 10, m_defaultNavMeshLayer))
        {
            m_agent.SetDestination(navHit.position);
        }

        m_stateHandler = State_Guard;
    }

    private void State_Guard()
    {
        headLook.target = m_playerTransform.position;

        Quaternion targetRotation = Quaternion.LookRotation(m_playerTransform.position - m_transform.position);
        m_transform.rotation = Quaternion.Slerp(m_transform.rotation, targetRotation, attackRotationSpeed * Time.deltaTime);

        weapon.SetTarget(m_playerTransform.position);
        // The fire animation flag and weapon.FireWeapon are driven on every call, not only when
        // the timer runs out.
        m_animationScript.FireWeapon(true);

        weapon.FireWeapon();

        m_attackStateTimer -= Time.deltaTime;

        // Every attackStateTime seconds the officer picks a new strafe point and then tests exits
        // in the order FollowPlayer, Flee, Cheer. The last match wins, so a pending cheer outranks
        // fleeing and following. For example, with min 5 and max 15, a visible player 4 m away
        // leads to Flee unless m_playerHit is set.
        if (m_attackStateTimer <= 0)
        {
            m_attackStateTimer = attackStateTime;

            Vector3 randomPoint = m_transform.position + m_playerTransform.right * UnityEngine.Random.Range(-5, 5);
            NavMeshHit navHit;
            if (NavMesh.SamplePosition(randomPoint, out navHit, 10, m_defaultNavMeshLayer))
            {
                m_agent.SetDestination(navHit.position);
            }

            if (!CanSeePlayer() || PlayerDistance > maxAttackDistance)
            {
                ExitState_Guard(EnterState_FollowPlayer);
            }

            if (PlayerDistance <= minAttackDistance)
            {
                ExitState_Guard(EnterState_Flee);
            }

            if (m_playerHit)
            {
                ExitState_Guard(EnterState_Cheer);
            }
        }

        // Hits are checked on every call and after the timer block, so Hit replaces any exit
        // chosen above.
        if (m_hit && healthScript.CurImpactThreshold <= 0)
        {
            ExitState_Guard(EnterState_Hit);
        }
    }

    private void ExitState_Guard(HandleState targetState)
    {
        // Restores agent rotation and switches off head-look and aim so the other states move
        // normally.
        headLook.enabled = false;

        m_agent.updateRotation = true;
        m_animationScript.SetAimMode(false);
        m_stateHandler = targetState;
    }

    #endregion

    #region Wander State

    private void EnterState_Wander()
    {
        m_agent.Stop();
        Vector3 randomPoint = m_transform.position + new Vector3(UnityEngine.Random.insideUnitCircle.x * 10, 0.0f, UnityEngine.Random.insideUnitCircle.y * 10);
        NavMeshHit navHit;

        if (NavMesh.SamplePosition(randomPoint, out navHit, 10, m_defaultNavMeshLayer))
        {
            m_agent.SetDestination(navHit.position);
        }

        m_stateHandler = State_Wander;
    }

    private void State_Wander()
    {
        if (m_agent.remainingDistance <= m_agent.stoppingDistance)
        {
            Vector3 randomPoint = m_transform.position + new Vector3(UnityEngine.Random.insideUnitCircle.x * 10, 0.0f, UnityEngine.Random.insideUnitCircle.y * 10);
            NavMeshHit navHit;

            if (NavMesh.SamplePosition(randomPoint, out navHit, 10, m_defaultNavMeshLayer))
            {
                m_agent.SetDestination(navHit.position);
            }
        }

        // Reacts only to a visible player inside maxAttackDistance: too close leads to Flee,
        // otherwise Guard.
        if (CanSeePlayer() && PlayerDistance <= maxAttackDistance)
        {
            if (PlayerDistance <= minAttackDistance)
            {
                ExitState_Wander(EnterState_Flee);
            }
            else
            {
                ExitState_Wander(EnterState_Guard);
            }
        }

        if (m_hit && healthScript.CurImpactThreshold <= 0)
        {
            ExitState_Wander(EnterState_Hit);
        }
    }

    private void ExitState_Wander(HandleState targetState)
    {
        m_stateHandler = targetState;
    }

    #endregion

    #region Follow Player State

    private void EnterState_FollowPlayer()
    {
        m_agent.Stop();
        // Heads for LastKnownPlayerPosition, which is read once on entry and not refreshed while
        // following.
        m_agent.SetDestination(LastKnownPlayerPosition);

        m_stateHandler = State_FollowPlayer;
    }

    private void State_FollowPlayer()
    {

        // Three checks run in sequence, and each can overwrite the previous target: visible and in
        // range, then arrival at the destination, then hit. On arrival the officer goes to Guard
        // if the player is visible at any distance, otherwise to Wander.
        if (CanSeePlayer() && PlayerDistance <= maxAttackDistance)
        {
            if (PlayerDistance <= minAttackDistance)
            {
                ExitState_FollowPlayer(EnterState_Flee);
            }
            else
            {
                ExitState_FollowPlayer(EnterState_Guard);
            }
        }

        if (m_agent.remainingDistance <= m_agent.stoppingDistance)
        {
            if (CanSeePlayer())
            {
                ExitState_FollowPlayer(EnterState_Guard);
            }
            else
            {
                ExitState_FollowPlayer(EnterState_Wander);
            }
        }

        if (m_hit && healthScript.CurImpactThreshold <= 0)
        {
            ExitState_FollowPlayer(EnterState_Hit);
        }
    }

    private void ExitState_FollowPlayer(HandleState targetState)
    {
        m_stateHandler = targetState;
    }
    #endregion

    #region FleeState

    private void EnterState_Flee()
    {
        m_agent.Stop();

        // Backs off until the officer is about maxAttackDistance from the player. For example,
        // with max 15 and the player 4 m away, fleeDistance is 11 and the point lies 11 m straight
        // away from the player, about 15 m from them.
        float fleeDistance = maxAttackDistance - Vector3.Distance(m_transform.position, m_playerTransform.position);
        Vector3 fleePosition = m_transform.position - (m_playerTransform.position - m_transform.position).normalized * fleeDistance;
        NavMeshHit navHit;

        // The sample radius equals fleeDistance. If no navmesh point is found, the handler is set
        // to EnterState_Wander directly, bypassing ExitState_Flee and State_Flee.
        if (NavMesh.SamplePosition(fleePosition, out navHit, fleeDistance, m_defaultNavMeshLayer))
        {
            m_agent.SetDestination(navHit.position);
        }
        else
        {
            m_stateHandler = EnterState_Wander;
            return;
        }

        m_stateHandler = State_Flee;
    }

    private void State_Flee()
    {
        // Reaching the flee point leads to Guard or Wander depending on sight. The hit and
        // player-hit checks below run after this, so Cheer, checked last, wins over the others.
        if (m_agent.remainingDistance <= m_agent.stoppingDistance)
        {
            if (CanSeePlayer())
            {
                ExitState_Flee(EnterState_Guard);
            }
            else
            {
                ExitState_Flee(EnterState_Wander);
            }
        }

        if (m_hit && healthScript.CurImpactThreshold <= 0)
        {
            ExitState_Flee(EnterState_Hit);
        }

        if (m_playerHit)
        {
            ExitState_Flee(EnterState_Cheer);
        }
    }

    private void ExitState_Flee(HandleState targetState)
    {
        m_agent.Stop();

        m_stateHandler = targetState;
    }

    #endregion

    #region Hit State

    private void EnterState_Hit()
    {
        m_agent.Stop();

        // Starts a reaction window of at least 0.2 s. Clearing m_hit below lets State_Hit detect
        // hits that arrive during the window.
        m_hitTimer = 0.2f;
        m_animationScript.SetHitAnimation(true);
        m_agent.updateRotation = false;

        if (!speechAudio.isPlaying)
        {
            speechAudio.clip = hitVoiceClips[UnityEngine.Random.Range(0, hitVoiceClips.Length)];
            speechAudio.Play();
        }

        m_hit = false;
        m_stateHandler = State_Hit;
    }

    private void State_Hit()
    {
        if (m_hitTimer <= 0)
        {
            // After the window, the officer returns to Guard when the player is visible, at any
            // distance, and otherwise to FollowPlayer.
            if (!m_hit)
            {
                if (CanSeePlayer())
                {
                    ExitState_Hit(EnterState_Guard);
                }
                else
                {
                    ExitState_Hit(EnterState_FollowPlayer);
                }
            }
            else
            {
                m_hitTimer = 0.2f;
                m_hit = false;
                // A repeated hit restarts the window and re-triggers the hit animation.
                m_animationScript.SetHitAnimation(true);
            }
        }

        Quaternion targetRotation = Quaternion.LookRotation(m_playerTransform.position - m_transform.position);
        m_transform.rotation = Quaternion.Slerp(m_transform.rotation, targetRotation, 5f * Time.deltaTime);
        m_hitTimer -= Time.deltaTime;
    }

    private void ExitState_Hit(HandleState targetState)
    {
        m_agent.Stop();

        m_animationScript.SetHitAnimation(false);
        m_animationScript.ResetActionState();
        m_hitDirection = Vector3.zero;
        m_hit = false;
        m_agent.updateRotation = true;

        m_stateHandler = targetState;
    }
    #endregion

    #region Cheer State

    private void EnterState_Cheer()
    {
        m_agent.Stop();

        // The voice line is skipped if another speech clip is still playing; the animation and
        // timer start regardless.
        m_playerHitCheerTimer = playerHitCheerTime;
        m_animationScript.SetCheerAnimation(true);

        if (!speechAudio.isPlaying)
        {
            speechAudio.clip = cheerVoiceClips[UnityEngine.Random.Range(0, cheerVoiceClips.Length)];
            speechAudio.Play();
        }

        m_stateHandler = State_Cheer;
    }

    private void State_Cheer()
    {
        // The timer is tested before it is decremented, so the exit happens on the first call
        // after it reaches zero; with 1.5 s, that is about 1.5 s plus one frame.
        if (m_playerHitCheerTimer <= 0)
        {
            ExitState_Cheer(EnterState_FollowPlayer);
        }

        m_playerHitCheerTimer -= Time.deltaTime;

        if (m_hit && healthScript.CurImpactThreshold <= 0)
        {
            ExitState_Cheer(EnterState_Hit);
        }
    }

    private void ExitState_Cheer(HandleState targetState)
    {
        // Clearing m_playerHit consumes the weapon's report, so another player hit is needed for
        // the next cheer.
        m_playerHit = false;
        m_animationScript.SetCheerAnimation(false);

        m_stateHandler = targetState;
    }
    #endregion

    public override void SetIdle()
    {
        base.SetIdle();
        m_animationScript.ResetActionState();
        // Queues the Idle entry method so its agent and rigidbody setup runs on the next handler
        // call.
        m_stateHandler = EnterState_Idle;
    }

    public override void Spawn(Enemy_Spawner currentSpawner)
    {
        base.Spawn(currentSpawner);
        m_animationScript.ResetActionState();
        // Queues the Spawn entry method after resetting the animator's action state;
        // EnterState_Spawn then reads m_currentSpawner.
        m_stateHandler = EnterState_Spawn;
    }

    protected override bool CanSeePlayer()
    {
        return base.CanSeePlayer();
    }

    protected override void SetHit(Vector3 hitDirection)
    {
        base.SetHit(hitDirection);
    }

    /// <summary>
    /// Invoked through weapon.onPlayerHitEvent. It only sets the flag and leaves the state change
    /// to Guard or Flee.
    /// </summary>
    private void HandlePlayerHit()
    {
        m_playerHit = true;
    }
}
