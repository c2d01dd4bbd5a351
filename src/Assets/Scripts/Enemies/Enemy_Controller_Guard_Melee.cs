/*
 * Drives a melee enemy through a state machine held in the m_stateHandler delegate. An EnterState_
 * method configures the NavMeshAgent, rigidbody and animator once, then points the handler at its
 * State_ method. The State_ method runs on each handler call and picks the next state by passing
 * an EnterState_ method to its ExitState_ method. SetIdle and Spawn are the outside entry points:
 * each resets the animator's action state and queues the Idle or Spawn entry. From there the enemy
 * moves between spawning, following, attacking, wandering, panicking and hit reactions, and a hit
 * takes over once m_hit is set and the health script's impact threshold has run out. Damage to the
 * player comes from MeleeAttackPlayer partway through each timed swing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Enemy_Controller_Guard_Melee : Enemy_Controller_Base
{
    public AudioSource meleeHitAudio;
    public AudioClip[] hitClips;
    public AudioClip[] hitVoiceClips;
    public AudioClip[] playerSpottedClips;
    /// <summary>
    /// Health removed from Player_Health per landed swing; m_playerHit limits it to once per swing
    /// cycle.
    /// </summary>
    public int damage = 20;
    public float attackDistance = 1f;
    public float attackRotationSpeed = 8f;
    /// <summary>
    /// Length in seconds of one swing cycle in MeleeAttackPlayer; damage can land from its halfway
    /// point on.
    /// </summary>
    public float attackTime = 1f;
    /// <summary>
    /// Probability from 0 to 1, compared against Random.value, that entering FollowPlayer plays a
    /// spotted voice line.
    /// </summary>
    public float playerSpottedAudioChance = 0.1f;
    /// <summary>
    /// When set, Idle hands over to FollowPlayer on its first update without needing line of sight.
    /// </summary>
    public bool alwaysSeePlayer;

    private Enemy_Animator_Human m_animationScript;
    private int m_defaultNavMeshLayer;
    /// <summary>
    /// Counts down one swing; a value at or below zero on the next MeleeAttackPlayer call starts a
    /// new cycle. It is not reset when Attack exits, so re-entering Attack resumes a partly
    /// finished swing.
    /// </summary>
    private float m_attackTimer;
    /// <summary>
    /// Set by MeleeAttackPlayer when a swing starts and cleared by State_Attack, which re-checks
    /// sight and range before letting the next swing run.
    /// </summary>
    private bool m_attackDone;
    private bool m_playerHit;
    /// <summary>
    /// Static, so every guard shares it. A guard that plays a spotted line sets it, and the next
    /// FollowPlayer entry by any guard clears it instead of playing. Two consecutive entries across
    /// all guards therefore never both play a line.
    /// </summary>
    private static bool m_playerSpottedAudioPlaying;

    /// <summary>
    /// Base pitch read in Start; each hit randomises around this stored value, so the random
    /// offsets never add up over time.
    /// </summary>
    private float m_defaultHitAudioPitch;

    protected override void Awake()
    {
        base.Awake();
        // m_animationScript is only assigned when the animator is an Enemy_Animator_Human; the
        // states below call it directly.
        if (animationScript is Enemy_Animator_Human)
        {
            m_animationScript = animationScript as Enemy_Animator_Human;
        }

        // NavMesh.SamplePosition takes an area bitmask, so the index of the Default area is
        // shifted into a single bit; an index of 3 would give mask 8.
        m_defaultNavMeshLayer = (1 << NavMesh.GetNavMeshLayerFromName("Default"));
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

        m_defaultHitAudioPitch = meleeHitAudio.pitch;
    }

    protected override void Update()
    {
        base.Update();
    }

    #region Idle State

    private void EnterState_Idle()
    {
        // Hands movement back to the agent and makes the rigidbody kinematic, which undoes the
        // physics-driven setup used while spawning.
        m_agent.enabled = true;
        m_agent.Stop();
        m_agent.updatePosition = true;
        m_agent.updateRotation = true;
        rigidbody.isKinematic = true;

        // Clears a pending hit and its animation so the states that follow start without one.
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
        // Slerp with t = attackRotationSpeed * deltaTime closes a share of the remaining angle
        // each frame; for example, 8 * 0.016 ≈ 0.13 closes about 13%.
        Quaternion targetRotation = Quaternion.LookRotation(m_playerTransform.position - m_transform.position);
        m_transform.rotation = Quaternion.Slerp(m_transform.rotation, targetRotation, attackRotationSpeed * Time.deltaTime);

        // Both checks run in the same call. If both pass, the second assignment wins and the enemy
        // goes straight to Attack.
        if (alwaysSeePlayer)
        {
            ExitState_Idle(EnterState_FollowPlayer);
        }

        if (CanSeePlayer())
        {
            ExitState_Idle(EnterState_Attack);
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

        // The health script reports the enemy as untargetable until ExitState_Spawn turns this
        // back on.
        healthScript.SetIsTargetable(false);

        // With a spawner, the enemy walks out under physics rather than the agent. The agent is
        // disabled, gravity is on, and the rigidbody is placed at spawnPosition and launched
        // toward moveTaget. Without a spawner the agent is only halted, and State_Spawn leaves at
        // once.
        if (m_currentSpawner != null)
        {
            m_transform.LookAt(m_currentSpawner.moveTaget);
            m_agent.enabled = false;

            rigidbody.isKinematic = false;
            rigidbody.useGravity = true;
            m_transform.position = m_currentSpawner.spawnPosition.position;

            Vector3 targetDir = m_currentSpawner.moveTaget.position - m_transform.position;
            // Flattening y keeps the facing and the launch velocity horizontal even when the
            // target is higher or lower.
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

        // Re-applies the launch whenever speed drops to 0.5 or less, so a collision cannot stall
        // the walk-out.
        if (rigidbody.velocity.magnitude <= 0.5f)
        {
            rigidbody.velocity = m_transform.forward * m_agent.speed; //Force the rigidbody to move forward, so that it won't be stuck if enemy spawns on its toes
        }

        // Arrival test on the flattened offset: a squared length under 0.5 means the target is
        // within about 0.71 m horizontally.
        if (targetDir.sqrMagnitude < 0.5f)
        {
            ExitState_Spawn(EnterState_FollowPlayer);
        }

    }

    private void ExitState_Spawn(HandleState targetState)
    {
        // Tells the spawner it is done, then returns the body to the agent with kinematic on,
        // gravity off and the agent enabled.
        if (m_currentSpawner != null)
            m_currentSpawner.OnSpawnComplete();
        healthScript.SetIsTargetable(true);

        rigidbody.isKinematic = true;
        rigidbody.useGravity = false;

        m_agent.enabled = true;
        m_stateHandler = targetState;
    }
    #endregion

    #region Attack State
    private void EnterState_Attack()
    {
        m_agent.Stop();

        m_stateHandler = State_Attack;
    }

    private void State_Attack()
    {
        Quaternion targetRotation = Quaternion.LookRotation(m_playerTransform.position - m_transform.position);
        m_transform.rotation = Quaternion.Slerp(m_transform.rotation, targetRotation, attackRotationSpeed * Time.deltaTime);

        // A hit only interrupts once CurImpactThreshold has reached zero. The rest of the method
        // still runs in this call, so a FollowPlayer exit further down would replace the Hit
        // target.
        if (m_hit && healthScript.CurImpactThreshold <= 0)
        {
            ExitState_Attack(EnterState_Hit);
        }

        // Trace with attackTime 1. The first call starts a swing (timer 1, done true). The next
        // call sees done, and if the player is still visible and within attackDistance it turns
        // the melee animation off and clears done. Later calls keep ticking the timer, and damage
        // can land once the timer reaches 0.5. When the timer reaches zero a new swing starts.
        if (!m_attackDone)
        {
            m_animationScript.SetMeleeAnimation(true);
            MeleeAttackPlayer();
        }
        else
        {
            // Sight and range are only re-checked between swings, never in the middle of one.
            if (!CanSeePlayer() || PlayerDistance > attackDistance)
            {
                ExitState_Attack(EnterState_FollowPlayer);
            }
            else
            {
                m_animationScript.SetMeleeAnimation(false);
                m_attackDone = false;
            }
        }
    }

    private void ExitState_Attack(HandleState targetState)
    {
        m_animationScript.SetMeleeAnimation(false);
        m_stateHandler = targetState;
    }
    #endregion

    #region Wander State

    private void EnterState_Wander()
    {
        m_agent.Stop();
        // x and z come from two separate insideUnitCircle samples, so the offset lies anywhere
        // within ±10 m on each axis rather than inside a disc.
        Vector3 randomPoint = m_transform.position + new Vector3(UnityEngine.Random.insideUnitCircle.x * 10, 0.0f, UnityEngine.Random.insideUnitCircle.y * 10);
        NavMeshHit navHit;

        // If no navmesh point lies within 10 m, no destination is set; State_Wander samples again
        // whenever the agent reports it is within stopping distance.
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

        // Sight chooses Attack or FollowPlayer by distance. The hit check below runs last, so Hit
        // replaces either target in the same call.
        if (CanSeePlayer())
        {
            if (PlayerDistance <= attackDistance)
            {
                ExitState_Wander(EnterState_Attack);
            }
            else
            {
                ExitState_Wander(EnterState_FollowPlayer);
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
        m_agent.SetDestination(m_playerTransform.position);

        if (!m_playerSpottedAudioPlaying)
        {
            if(UnityEngine.Random.value <= playerSpottedAudioChance)
            {
                speechAudio.clip = playerSpottedClips[UnityEngine.Random.Range(0, playerSpottedClips.Length)];
                speechAudio.Play();
                m_playerSpottedAudioPlaying = true;
            }
        }
        else
        {
            m_playerSpottedAudioPlaying = false;
        }

        m_stateHandler = State_FollowPlayer;
    }

    private void State_FollowPlayer()
    {
        // The destination is refreshed on every call so the agent tracks a moving player.
        m_agent.SetDestination(m_playerTransform.position);

        // Only distance triggers Attack here; sight is not checked.
        if (PlayerDistance <= attackDistance)
        {
            ExitState_FollowPlayer(EnterState_Attack);
        }

        if (m_hit && healthScript.CurImpactThreshold <= 0)
        {
            ExitState_FollowPlayer(EnterState_Hit);
        }
    }

    private void ExitState_FollowPlayer(HandleState targetState)
    {
        m_agent.Stop();

        m_stateHandler = targetState;
    }

    #endregion

    #region Panic State

    private void EnterState_Panic()
    {
        m_agent.Stop();
        // Current position + 10 m behind enemy
        Vector3 panicPosition = m_transform.position - m_transform.forward * 10f;
        NavMeshHit navHit;

        // The sample radius is 10 m around the point behind the enemy. The panic animation only
        // starts when a navmesh point is found there.
        if (NavMesh.SamplePosition(panicPosition, out navHit, 10, m_defaultNavMeshLayer))
        {
            m_agent.SetDestination(navHit.position);
            m_animationScript.SetPanicAnimation(true);
        }

        m_stateHandler = State_Panic;
    }

    private void State_Panic()
    {
        // Sight and distance are only judged once the panic destination is reached, while hits are
        // checked on every call.
        if (m_agent.remainingDistance <= m_agent.stoppingDistance)
        {
            if (CanSeePlayer())
            {
                if (PlayerDistance <= attackDistance)
                {
                    ExitState_Panic(EnterState_Attack);
                }
                else
                {
                    ExitState_Panic(EnterState_FollowPlayer);
                }
            }
            else
            {
                ExitState_Panic(EnterState_Wander);
            }
        }

        if (m_hit && healthScript.CurImpactThreshold <= 0)
        {
            ExitState_Panic(EnterState_Hit);
        }
    }

    private void ExitState_Panic(HandleState targetState)
    {
        m_agent.Stop();
        m_animationScript.SetPanicAnimation(false);

        m_stateHandler = targetState;
    }

    #endregion

    #region Hit State

    private void EnterState_Hit()
    {
        m_agent.Stop();

        // The hit reaction lasts at least 0.2 s. Agent rotation is switched off so that the Slerp
        // in State_Hit alone controls facing.
        m_hitTimer = 0.2f;
        m_animationScript.SetHitAnimation(true);
        m_agent.updateRotation = false;

        if (!speechAudio.isPlaying)
        {
            speechAudio.clip = hitVoiceClips[UnityEngine.Random.Range(0, hitVoiceClips.Length)];
            speechAudio.Play();
        }

        // Clearing m_hit here means any m_hit seen in State_Hit is a new hit that landed during
        // the reaction.
        m_hit = false;
        m_stateHandler = State_Hit;
    }

    private void State_Hit()
    {
        // When the 0.2 s window ends, a fresh hit restarts it; otherwise the enemy leaves based on
        // sight and distance. For example, hits arriving every 0.15 s keep it in Hit indefinitely.
        if (m_hitTimer <= 0)
        {
            if (!m_hit)
            {
                if (CanSeePlayer())
                {
                    if (PlayerDistance <= attackDistance)
                    {
                        ExitState_Hit(EnterState_Attack);
                    }
                    else
                    {
                        ExitState_Hit(EnterState_FollowPlayer);
                    }
                }
                else
                {
                    ExitState_Hit(EnterState_Wander);
                }
            }
            else
            {
                m_hitTimer = 0.2f;
                m_hit = false;
            }
        }

        Quaternion targetRotation = Quaternion.LookRotation(m_playerTransform.position - m_transform.position);
        // Uses a fixed turn factor of 5 rather than attackRotationSpeed.
        m_transform.rotation = Quaternion.Slerp(m_transform.rotation, targetRotation, 5f * Time.deltaTime);
        m_hitTimer -= Time.deltaTime;
    }

    private void ExitState_Hit(HandleState targetState)
    {
        // Undoes everything EnterState_Hit set, including agent rotation, and resets the
        // animator's action state.
        m_agent.Stop();

        m_animationScript.SetHitAnimation(false);
        m_animationScript.ResetActionState();
        m_hitDirection = Vector3.zero;
        m_hit = false;
        m_agent.updateRotation = true;

        m_stateHandler = targetState;
    }
    #endregion
    
    public override void SetIdle()
    {
        base.SetIdle();
        m_animationScript.ResetActionState();
        // Queues EnterState_Idle rather than State_Idle so the entry setup runs on the next
        // handler call.
        m_stateHandler = EnterState_Idle;
    }

    public override void Spawn(Enemy_Spawner currentSpawner)
    {
        base.Spawn(currentSpawner);
        m_animationScript.ResetActionState();
        // m_currentSpawner, which EnterState_Spawn reads, is what base.Spawn receives; the entry
        // method is queued only after the animator's action state is reset.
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

    private void MeleeAttackPlayer()
    {
        //damage algorithm added to do melee damage to the player
        if (m_attackTimer <= 0f)
        {
            // A timer at or below zero starts a new swing: it resets to attackTime, marks the
            // swing done for State_Attack, and re-arms damage.
            m_attackTimer = attackTime;
            m_attackDone = true;
            m_playerHit = false;
        }

        m_attackTimer -= Time.deltaTime;

        // Damage lands once per swing, from the halfway point on, only if the player is within
        // attackDistance and within 90 degrees of the enemy's forward. With attackTime 1, that is
        // after 0.5 s of ticking.
        if (m_attackTimer <= attackTime / 2 && !m_playerHit && PlayerDistance <= attackDistance && Vector3.Angle(m_transform.forward, (m_playerTransform.position - m_transform.position)) < 90)
        {
            Player_Health.Instance.attackerPos = m_transform.position;
            Player_Health.Instance.hitPoint = m_transform.position;
            Player_Health.Instance.hitDirection = m_playerTransform.position - m_transform.position;
            Player_Health.Instance.SetDamage(damage);

            TP_Camera.Instance.StartShake(0.2f, 0.5f);

            meleeHitAudio.clip = hitClips[UnityEngine.Random.Range(0, hitClips.Length)];
            // Pitch varies by up to ±0.07 around the base value; a base of 1.0 gives 0.93 to 1.07.
            meleeHitAudio.pitch = m_defaultHitAudioPitch + UnityEngine.Random.Range(-0.07f, 0.07f);
            meleeHitAudio.Play();

            m_playerHit = true;
        }
    }
}
