/*
 * Drives a repairman enemy through a state machine of enter, update and exit methods kept in the
 * inherited m_stateHandler delegate. Spawn places it at the spawner, and the rigidbody then pushes
 * it toward the spawner's move target. From there it walks by NavMeshAgent to repairTarget,
 * repairs once per second, and walks back to the spawner to deactivate itself. Each EnterState
 * method sets up the agent, rigidbody and animation and points m_stateHandler at its State method.
 * Each ExitState method undoes that setup and stores the next Enter method, so the switch takes
 * effect on a later handler call.
 */
using UnityEngine;

public class Enemy_Boss_Turret_RepairmanController : Enemy_Controller_Base
{
    public Enemy_Boss_Turret_Generator repairTarget;
    public float repairTime = 20f;
    public AudioSource meleeHitAudio;
    public AudioClip[] hitClips;
    public AudioClip[] hitVoiceClips;

    private Enemy_Animator_Human m_animationScript;
    private int m_defaultNavMeshLayer;
    private float m_repairTimer;
    private float m_repairAmount;
    private float m_defaultHitAudioPitch;
    private bool m_spawned;

    public bool Spawned { get { return m_spawned; } }

    protected override void Awake()
    {
        base.Awake();

        if(animationScript is Enemy_Animator_Human)
        {
            m_animationScript = animationScript as Enemy_Animator_Human;
        }

        // Stored as a bit mask shifted by the layer index, not the index itself; layer index 0
        // gives mask 1, index 3 gives 8.
        m_defaultNavMeshLayer = 1 << NavMesh.GetNavMeshLayerFromName("Default");
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void Start()
    {
        base.Start();

        // Cached so each repair tick can vary the pitch by 0.15 either way around the inspector
        // value instead of drifting from the last random pitch.
        m_defaultHitAudioPitch = meleeHitAudio.pitch;
        meleeHitAudio.loop = false;
    }

    protected override void Update()
    {
        base.Update();
    }

    #region States
    #region Idle State
    /// <summary>
    /// Re-enables the agent where it stands and clears any pending hit, so idle does not react to a
    /// hit taken earlier.
    /// </summary>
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

    }

    private void ExitState_Idle(HandleState targetState)
    {
        m_stateHandler = targetState;
    }
    #endregion

    #region Spawn State
    /// <summary>
    /// If there is a spawner, the agent is switched off and physics moves the body: it is placed at
    /// spawnPosition, turned level toward moveTaget and given agent.speed as its starting velocity.
    /// </summary>
    private void EnterState_Spawn()
    {
        m_agent.updatePosition = true;
        m_agent.updateRotation = true;
        m_transform.LookAt(m_currentSpawner.moveTaget);

        if (m_currentSpawner != null)
        {
            m_agent.enabled = false;

            rigidbody.isKinematic = false;
            rigidbody.useGravity = true;

            m_transform.position = m_currentSpawner.spawnPosition.position;

            Vector3 dir = m_currentSpawner.moveTaget.position - m_transform.position;
            // Zeroing y keeps the rotation level, so a higher or lower target does not tip the
            // body.
            dir.y = 0f;
            m_transform.rotation = Quaternion.LookRotation(dir);

            rigidbody.velocity = m_transform.forward * m_agent.speed;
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

        m_stateHandler = State_Spawn;
    }

    private void State_Spawn()
    {
        // The body is re-aimed every update and pushed again if friction or a collision has slowed
        // it to 0.5 units per second or less.
        Vector3 dir = m_currentSpawner.moveTaget.position - m_transform.position;
        dir.y = 0f;
        m_transform.rotation = Quaternion.LookRotation(dir);

        if (rigidbody.velocity.magnitude <= 0.5f)
        {
            rigidbody.velocity = m_transform.forward * m_agent.speed;
        }

        // Within 1 unit of the move target, the spawner is told the spawn is finished and the walk
        // to the repair target begins.
        if (Vector3.Distance(m_transform.position, m_currentSpawner.moveTaget.position) <= 1f)
        {
            m_currentSpawner.OnSpawnComplete();
            ExitState_Spawn(EnterState_MoveToRepair);
        }
    }

    private void ExitState_Spawn(HandleState targetState)
    {
        // Hands movement back to the NavMeshAgent; the body must be kinematic again so that
        // physics and the agent don't both move it.
        rigidbody.isKinematic = true;
        rigidbody.useGravity = false;
        m_agent.enabled = true;

        m_stateHandler = targetState;
    }
    #endregion

    #region MoveToRepair State
    private void EnterState_MoveToRepair()
    {
        m_agent.Stop();
        m_agent.SetDestination(repairTarget.transform.position);

        m_stateHandler = State_MoveToRepair;
    }

    private void State_MoveToRepair()
    {
        // A hit interrupts only once the health script's impact threshold has fallen to zero or
        // below; lighter hits leave the walk going.
        if(m_hit && healthScript.CurImpactThreshold <= 0)
        {
            ExitState_MoveToRepair(EnterState_Hit);
            return;
        }

        // Requiring hasPath keeps a state with no computed path from counting as arrived.
        if(m_agent.hasPath && m_agent.remainingDistance <= m_agent.stoppingDistance)
        {
            ExitState_MoveToRepair(EnterState_Repair);
        }
    }

    private void ExitState_MoveToRepair(HandleState targetState)
    {
        m_stateHandler = targetState;
    }
    #endregion

    #region MoveToSpawn State
    private void EnterState_MoveToSpawner()
    {
        m_agent.Stop();
        m_agent.SetDestination(m_currentSpawner.spawnPosition.position);

        m_stateHandler = State_MoveToSpawner;
    }

    private void State_MoveToSpawner()
    {
        // If the generator is off or has no health left while the repairman walks back, it turns
        // around to repair it.
        if(!repairTarget.GeneratorEnabled || repairTarget.CurHealth <= 0)
        {
            ExitState_MoveToSpawner(EnterState_MoveToRepair);
        }

        if (m_agent.hasPath && m_agent.remainingDistance <= m_agent.stoppingDistance)
        {
            // Reaching the spawner ends the walk, and Despawn deactivates the object.
            Despawn();
        }
    }

    private void ExitState_MoveToSpawner(HandleState targetState)
    {
        m_stateHandler = targetState;
    }
    #endregion

    #region Repair State
    private void EnterState_Repair()
    {
        m_agent.Stop();
        m_animationScript.SetMeleeAnimation(true);

        m_stateHandler = State_Repair;

        // One tick per second adds 1/repairTime; with repairTime 20 each tick adds 0.05, so twenty
        // ticks add 1. The timer starts at 1, so the first tick comes after one second.
        m_repairAmount = 1f / repairTime;
        m_repairTimer = 1f;
    }

    private void State_Repair()
    {
        Quaternion lookRot = Quaternion.LookRotation(repairTarget.transform.position - m_transform.position);
        m_transform.rotation = Quaternion.Slerp(m_transform.rotation, lookRot, 6f * Time.deltaTime);

        if (m_repairTimer <= 0f)
        {
            repairTarget.Repair(m_repairAmount);

            meleeHitAudio.pitch = Random.Range(m_defaultHitAudioPitch - 0.15f, m_defaultHitAudioPitch + 0.15f);
            meleeHitAudio.Play();

            m_repairTimer = 1f;
        }
        m_repairTimer -= Time.deltaTime;

        // Repair ends when the generator reports itself enabled or its RepairAmount reaches 1, and
        // the walk back to the spawner follows.
        if(repairTarget.GeneratorEnabled || repairTarget.RepairAmount >= 1f)
        {
            ExitState_Repair(EnterState_MoveToSpawner);
        }

        if(m_hit && healthScript.CurImpactThreshold <= 0)
        {
            ExitState_Repair(EnterState_Hit);
        }
    }

    private void ExitState_Repair(HandleState targetState)
    {
        m_animationScript.SetMeleeAnimation(false);
        m_stateHandler = targetState;
    }
    #endregion

    #region Hit State
    private void EnterState_Hit()
    {
        m_agent.Stop();
        // 0.2 s is the shortest stagger; State_Hit restarts this timer for each hit that lands
        // during it.
        m_hitTimer = 0.2f;
        m_animationScript.SetHitAnimation(true);
        m_agent.updateRotation = false;

        // A voice line starts only when the speech source is silent, so repeated hits don't cut
        // one off.
        if (!speechAudio.isPlaying)
        {
            speechAudio.clip = hitVoiceClips[Random.Range(0, hitVoiceClips.Length)];
            speechAudio.Play();
        }

        // Clearing the flag here means any hit flagged during the stagger counts as a new one.
        m_hit = false;
        m_stateHandler = State_Hit;
    }

    private void State_Hit()
    {
        if (m_hitTimer <= 0f)
        {
            if (m_hitTimer <= 0f)
            {
                if (!m_hit)
                {
                    // After the stagger, the repairman repairs again if within 3 units of the
                    // generator. Farther away, it walks back if RepairAmount is still under 1, and
                    // otherwise heads for the spawner.
                    if (Vector3.Distance(repairTarget.transform.position, m_transform.position) <= 3f)
                    {
                        ExitState_Hit(EnterState_Repair);
                    }
                    else if (repairTarget.RepairAmount < 1f)
                    {
                        ExitState_Hit(EnterState_MoveToRepair);
                    }
                    else
                    {
                        ExitState_Hit(EnterState_MoveToSpawner);
                    }
                }
                else
                {
                    // Another hit came during the stagger, so the stagger is extended by another
                    // 0.2 s.
                    m_hitTimer = 0.2f;
                    m_hit = false;
                }
            }
        }

        // The agent's rotation is off during the hit, so the body turns toward the player here at
        // a slerp factor of 5 times deltaTime.
        Quaternion lookRot = Quaternion.LookRotation(m_playerTransform.position - m_transform.position);
        m_transform.rotation = Quaternion.Slerp(m_transform.rotation, lookRot, 5f * Time.deltaTime);

        m_hitTimer -= Time.deltaTime;
    }

    private void ExitState_Hit(HandleState targetState)
    {
        // Restores the agent rotation that EnterState_Hit switched off and clears the stored hit
        // data.
        m_agent.Stop();
        m_animationScript.SetHitAnimation(false);
        m_animationScript.ResetActionState();
        m_hitDirection = Vector3.zero;
        m_hit = false;
        m_agent.updateRotation = true;

        m_stateHandler = targetState;
    }
    #endregion
    #endregion

    /// <summary>
    /// Stores EnterState_Idle as the handler, so the idle setup runs on the next handler call.
    /// </summary>
    public override void SetIdle()
    {
        base.SetIdle();
        m_animationScript.ResetActionState();

        m_stateHandler = EnterState_Idle;
    }

    /// <summary>
    /// Puts the repairman at the spawner, makes it targetable and marks it Spawned; the physics
    /// launch happens when EnterState_Spawn runs.
    /// </summary>
    public override void Spawn(Enemy_Spawner currentSpawner)
    {
        base.Spawn(currentSpawner);

        m_transform.position = m_currentSpawner.spawnPosition.position;

        m_animationScript.ResetActionState();

        healthScript.SetIsTargetable(true);

        m_spawned = true;

        m_stateHandler = EnterState_Spawn;
    }

    /// <summary>
    /// Clears the repair target and spawner references, makes the repairman untargetable and
    /// deactivates it. repairTarget must be set again before another repair run can use it.
    /// </summary>
    public void Despawn()
    {
        repairTarget = null;
        m_currentSpawner = null;
        m_spawned = false;

        healthScript.SetIsTargetable(false);

        gameObject.SetActive(false);
    }

    protected override bool CanSeePlayer()
    {
        return base.CanSeePlayer();
    }

    protected override void SetHit(Vector3 hitDirection)
    {
        base.SetHit(hitDirection);
    }
}
