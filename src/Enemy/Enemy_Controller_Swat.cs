/*
 * Drives an armed human enemy through idle, spawn, guard, wander, follow, flee, hit and cheer
 * behaviour by swapping the delegate held in m_stateHandler. Each ExitState method stores the next
 * state's Enter method there. That Enter method sets up the nav agent, animator and timers, then
 * stores its own per-tick State method, so every state is entered once before it starts ticking.
 * SetIdle and Spawn are the public ways in. Hits on this enemy are read through m_hit, while the
 * weapon's player-hit event raises m_playerHit, which leads into cheering.
 */
using UnityEngine;

public class Enemy_Controller_Swat : Enemy_Controller_Base
{
    /// <summary>
    /// Aim helper that is off from Start. It is switched on only when a Guard burst begins and off
    /// again when the burst ends, and it gets the swaying aim point on each firing tick.
    /// </summary>
    public HeadLookController headLook;
    /// <summary>
    /// At or under this distance Wander and FollowPlayer choose Flee instead of Guard, and Guard
    /// neither stops nor sets a destination toward the player.
    /// </summary>
    public float minAttackDistance = 5.0f;
    /// <summary>
    /// Past this distance Guard gives up and follows. It also scales the strafe sweep in Guard and
    /// sets how far Flee runs.
    /// </summary>
    public float maxAttackDistance = 15.0f;
    public float minPanicHealthModifier = 0.6f;
    /// <summary>
    /// Length of each firing burst in Guard, and also of the quiet aiming wait right after Guard is
    /// entered.
    /// </summary>
    public float attackFireTime = 3.0f;
    public float attackCooldownTime = 1.0f;
    /// <summary>
    /// Agent speed while in Guard; the speed captured in Awake is put back on leaving Guard.
    /// </summary>
    public float attackMoveSpeed = 1.5f;
    public float attackRotationSpeed = 6.0f;
    public float playerHitCheerTime = 1.5f;

    /// <summary>
    /// Each array needs at least one clip when it is used, because Random.Range(0, 0) returns 0 and
    /// indexing an empty array throws.
    /// </summary>
    public AudioClip[] cheerVoiceClips;
    public AudioClip[] hitVoiceClips;

    /// <summary>
    /// Stays null unless the base animator is an Enemy_Animator_Human, and every state calls into
    /// it.
    /// </summary>
    private Enemy_Animator_Human m_animationScript;
    private int m_defaultNavMeshLayer;
    private float m_defaultMoveSpeed;
    /// <summary>
    /// One countdown shared by the firing phase and the cooldown phase of Guard; m_isFiring says
    /// which phase it is timing.
    /// </summary>
    private float m_attackStateTimer;
    private float m_playerHitCheerTimer;
    /// <summary>
    /// Raised by the weapon's player-hit event and cleared only when Cheer exits or Spawn is
    /// entered.
    /// </summary>
    private bool m_playerHit;
    private bool m_isFiring;

    protected override void Awake()
    {
        base.Awake();

        if (animationScript is Enemy_Animator_Human)
        {
            m_animationScript = animationScript as Enemy_Animator_Human;
        }

        // GetNavMeshLayerFromName returns a layer index, and shifting 1 by it builds the bit mask
        // that SamplePosition takes; for example, index 0 gives mask 1.
        m_defaultNavMeshLayer = 1 << NavMesh.GetNavMeshLayerFromName("Default");
        // Captured once so that ExitState_Guard can undo attackMoveSpeed.
        m_defaultMoveSpeed = m_agent.speed;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Paired with the removal in OnDisable, so the handler is attached exactly while the
        // component is enabled.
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
        headLook.enabled = false;
    }

    protected override void Update()
    {
        base.Update();
    }

    #region IDLE

    /// <summary>
    /// Puts the enemy back under full agent control with a kinematic body, stops it in place, and
    /// drops any pending hit so it does not carry into Idle.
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
        // Look at player
        Quaternion lookAtPlayer = Quaternion.LookRotation(m_playerTransform.position - m_transform.position);
        // The Slerp factor is rate times frame time; for example, 6 × 0.016 ≈ 0.1 closes about a
        // tenth of the remaining angle per frame at 60 fps, so the turn eases out.
        m_transform.rotation = Quaternion.Slerp(m_transform.rotation, lookAtPlayer, attackRotationSpeed * Time.deltaTime);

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

    #region SPAWN

    /// <summary>
    /// Launches the enemy from the spawner by physics. The agent is disabled and the rigidbody is
    /// made non-kinematic with gravity, so the body, not the agent, moves it until ExitState_Spawn.
    /// </summary>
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

            Vector3 lookAtDir = m_currentSpawner.moveTaget.position - m_transform.position;
            // Zeroing y keeps the facing level, so the launch velocity below stays horizontal.
            lookAtDir.y = 0.0f;
            m_transform.rotation = Quaternion.LookRotation(lookAtDir);

            // The agent is disabled, so its speed is only borrowed here as the launch speed.
            rigidbody.velocity = m_transform.forward * m_agent.speed;

            m_currentSpawner.OnSpawnStarted();
        }
        else
        {
            // Without a spawner the enemy stays put, and State_Spawn exits to FollowPlayer on its
            // first tick.
            m_agent.Stop();
        }

        if (m_hit)
        {
            m_animationScript.SetHitAnimation(false);
            m_hitDirection = Vector3.zero;
            m_hit = false;
        }

        // Clears a player hit left over from earlier, so the new spawn does not start out
        // cheering.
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

        Vector3 lookAtDir = m_currentSpawner.moveTaget.position - m_transform.position;
        lookAtDir.y = 0.0f;
        m_transform.rotation = Quaternion.LookRotation(lookAtDir);

        // Pushes the body again once it has slowed to 0.5 or less, for example after bumping into
        // something.
        if (rigidbody.velocity.magnitude <= 0.5f)
        {
            rigidbody.velocity = m_transform.forward * m_agent.speed;
        }

        // Arrival test on level distance: a squared length under 0.5 means within about 0.71 units
        // of moveTaget.
        if (lookAtDir.sqrMagnitude < 0.5f)
        {
            ExitState_Spawn(EnterState_FollowPlayer);
        }
    }

    /// <summary>
    /// Hands the enemy back to the agent. The body becomes kinematic without gravity, the enemy
    /// becomes targetable again, and the spawner is told the spawn is complete.
    /// </summary>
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

    #region GUARD

    /// <summary>
    /// m_isFiring starts false while the timer holds attackFireTime, so the first phase is a full
    /// quiet wait of attackFireTime (3 s by default) rather than the shorter cooldown.
    /// </summary>
    private void EnterState_Guard()
    {
        m_agent.speed = attackMoveSpeed;
        m_animationScript.SetAimMode(true);
        m_attackStateTimer = attackFireTime;
        m_isFiring = false;

        m_stateHandler = State_Guard;
    }

    /// <summary>
    /// With the defaults the cycle is: aim quietly 0–3 s, fire 3–6 s, cool down 6–7 s, fire 7–10 s,
    /// and so on. A phase switch happens on the tick the shared timer reaches zero.
    /// </summary>
    private void State_Guard()
    {
        // Always look at player
        Quaternion lookAtPlayer = Quaternion.LookRotation(m_playerTransform.position - m_transform.position);
        m_transform.rotation = Quaternion.Slerp(m_transform.rotation, lookAtPlayer, attackRotationSpeed * Time.deltaTime);

        if (m_isFiring)
        {
            if (PlayerDistance <= minAttackDistance)
            {
                m_agent.Stop();
            }

            // PingPong runs 0→1→0 over each 2 seconds, sweeping the aim point across the player
            // and back.
            float playerStrafeIntensity = Mathf.PingPong(Time.time, 1.0f);
            // The sweep half-width grows with distance and is capped at 3 because Mathf.Lerp
            // clamps. For example, at distance 7.5 of 15 the ratio is 0.5, giving a width of 1.5,
            // and a PingPong of 0.25 aims 0.75 units to the player's left.
            Vector3 target = m_playerTransform.position + Vector3.Lerp(-m_playerTransform.right * Mathf.Lerp(0.0f, 3.0f, (PlayerDistance / maxAttackDistance)), m_playerTransform.right * Mathf.Lerp(0.0f, 3.0f, (PlayerDistance / maxAttackDistance)), playerStrafeIntensity);
            headLook.target = target;

            weapon.SetTarget(target);
            m_animationScript.FireWeapon(true);

            weapon.FireWeapon();
        }
        // The player hit us! - Move to hit state
        else if (m_hit && healthScript.CurImpactThreshold <= 0)
        {
            // Hits can only interrupt Guard outside a burst, and only once CurImpactThreshold has
            // dropped to zero or below.
            ExitState_Guard(EnterState_Hit);
        }
        
        m_attackStateTimer -= Time.deltaTime;
        if (m_attackStateTimer <= 0.0f)
        {
            if (m_isFiring)
            {
                m_animationScript.SetReloadAnimation(true);
                m_attackStateTimer = attackCooldownTime;
                m_isFiring = false;
                headLook.enabled = false;

                if (m_playerHit)
                {
                    // Cheering is checked only here, at the end of a burst. Exits only assign the
                    // handler, so the out-of-sight check below, which runs later in the same call,
                    // overrides this choice.
                    ExitState_Guard(EnterState_Cheer);
                }

                m_agent.Stop();
            }
            else
            {
                // Only moves in while the player is farther than minAttackDistance; closer than
                // that, the enemy holds its ground while firing.
                if  (PlayerDistance > minAttackDistance)
                {
                    m_agent.SetDestination(m_playerTransform.position);
                }

                headLook.enabled = true;
                m_attackStateTimer = attackFireTime;
                m_isFiring = true;
                m_animationScript.SetReloadAnimation(false);
            }
        }

        // If I cannot see player or the player is out of range
        if (!(CanSeePlayer()) || PlayerDistance > maxAttackDistance)
        {
            // This is the last exit reached in the call, so when the player is unseen or out of
            // range it wins over any hit or cheer exit chosen above.
            ExitState_Guard(EnterState_FollowPlayer);
        }
    }

    /// <summary>
    /// Restores the Awake-time speed and lowers the aim whatever state comes next.
    /// </summary>
    private void ExitState_Guard(HandleState targetState)
    {
        m_agent.speed = m_defaultMoveSpeed;
        m_animationScript.SetAimMode(false);
        m_stateHandler = targetState;
    }

    #endregion

    #region WANDER

    private void EnterState_Wander()
    {
        m_agent.Stop();

        // Draw a circle around the enemy to look for random nav mesh points to walk to
        Vector3 circle = m_transform.position + new Vector3(Random.insideUnitCircle.x * 10.0f, 0.0f, Random.insideUnitCircle.y * 10.0f);

        NavMeshHit hit;
        // Each offset component comes from a separate insideUnitCircle sample, so the probe lies
        // within ±10 units on x and z. SamplePosition then takes the nearest default-layer mesh
        // point within 10 units of it, and if none is found the agent gets no new destination.
        if (NavMesh.SamplePosition(circle, out hit, 10.0f, m_defaultNavMeshLayer))
        {
            m_agent.SetDestination(hit.position);
        }

        m_stateHandler = State_Wander;
    }

    private void State_Wander()
    {
        // Once we reach a patrol, Draw a circle around the enemy to look for more random nav mesh points to walk to
        if ((m_agent.remainingDistance <= m_agent.stoppingDistance))
        {
            // Picks a fresh point the same way on every arrival, so wandering goes on until one of
            // the exits below fires.
            Vector3 circle = m_transform.position + new Vector3(Random.insideUnitCircle.x * 10.0f, 0.0f, Random.insideUnitCircle.y * 10.0f);
            NavMeshHit hit;
            if (NavMesh.SamplePosition(circle, out hit, 10.0f, m_defaultNavMeshLayer))
            {
                m_agent.SetDestination(hit.position);
            }
        }

        // If I can see the player and i'm in range from them
        if (CanSeePlayer() && PlayerDistance <= maxAttackDistance)
        {
            // For example, with the defaults a seen player at 4 units starts Flee, at 10 units
            // starts Guard, and at 20 units wandering continues.
            if(PlayerDistance <= minAttackDistance)
            {
                ExitState_Wander(EnterState_Flee);
            }
            else
            {
                ExitState_Wander(EnterState_Guard);
            }
        }

        // The player hit us! - Move to hit state
        if (m_hit && healthScript.CurImpactThreshold <= 0)
        {
            // Checked last, so a hit overrides a range exit chosen earlier in the same call.
            ExitState_Wander(EnterState_Hit);
        }
    }

    private void ExitState_Wander(HandleState targetState)
    {
        m_stateHandler = targetState;
    }

    #endregion

    #region FOLLOW PLAYER

    /// <summary>
    /// Sets the destination once; it is not refreshed while following, so the enemy goes to where
    /// the player was last known to be.
    /// </summary>
    private void EnterState_FollowPlayer()
    {
        m_agent.Stop();
        m_agent.SetDestination(LastKnownPlayerPosition);

        m_stateHandler = State_FollowPlayer;
    }

    private void State_FollowPlayer()
    {
        // If I can see the player and i'm in range from them
        if (CanSeePlayer() && PlayerDistance <= maxAttackDistance)
        {
            if (PlayerDistance <= minAttackDistance)
            {
                // ExitState_Wander only assigns the handler, so it has the same effect here as
                // ExitState_FollowPlayer.
                ExitState_Wander(EnterState_Flee);
            }
            else
            {
                ExitState_Wander(EnterState_Guard);
            }
        }

        if (m_agent.remainingDistance <= m_agent.stoppingDistance)
        {
            // Reaching the last known position without seeing the player in range turns into
            // random wandering.
            ExitState_FollowPlayer(EnterState_Wander);
        }

        // The player hit us! - Move to hit state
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

    #region FLEE

    /// <summary>
    /// Runs directly away from the player far enough to reach maxAttackDistance. For example, at 4
    /// units with a maximum of 15 the probe is 11 units behind the enemy, and the mesh is searched
    /// within 11 units of that probe.
    /// </summary>
    private void EnterState_Flee()
    {
        m_agent.Stop();
        float distaceToMaxAttackDist = maxAttackDistance - Vector3.Distance(m_transform.position, m_playerTransform.position);

        Vector3 oppositeDirection = m_transform.position - (m_playerTransform.position - m_transform.position).normalized * distaceToMaxAttackDist;
        NavMeshHit hit;
        if (NavMesh.SamplePosition(oppositeDirection, out hit, distaceToMaxAttackDist, m_defaultNavMeshLayer))
        {
            m_agent.SetDestination(hit.position); // Get the inverse of the player position and travel in the distance of (maxAttackRange - currentDistance)
        }
        else
        {
            m_stateHandler = EnterState_Wander; // no flee zone was found? Just start wandering
            return;
        }

        // Rotation is taken from the agent so the enemy backs away while still facing the player.
        // The fallback above returns before this line, so it keeps agent rotation.
        m_agent.updateRotation = false;

        m_stateHandler = State_Flee;
    }

    private void State_Flee()
    {
        // Always look at player
        Quaternion lookAtPlayer = Quaternion.LookRotation(m_playerTransform.position - m_transform.position);
        m_transform.rotation = Quaternion.Slerp(m_transform.rotation, lookAtPlayer, attackRotationSpeed * Time.deltaTime);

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

        // The player hit us! - Move to hit state
        if (m_hit && healthScript.CurImpactThreshold <= 0)
        {
            ExitState_Flee(EnterState_Hit);
        }
        // Checked last, so a cheer takes precedence over an arrival or hit exit chosen earlier in
        // the same call.
        if (m_playerHit)
        {
            ExitState_Flee(EnterState_Cheer);
        }
    }

    private void ExitState_Flee(HandleState targetState)
    {
        m_agent.updateRotation = true;
        m_agent.Stop();
        m_stateHandler = targetState;
    }

    #endregion

    #region HIT

    /// <summary>
    /// m_hit is cleared on entry, so only hits that arrive during the 0.2 s window extend the
    /// stagger.
    /// </summary>
    private void EnterState_Hit() // Take Damage State
    {
        m_agent.Stop();
        m_hitTimer = 0.2f;
        m_animationScript.SetHitAnimation(true);
        m_agent.updateRotation = false;
        m_hit = false;

        // A line that is already playing is never cut off, so the hit voice is skipped in that
        // case.
        if (speechAudio.isPlaying == false)
        {
            speechAudio.clip = hitVoiceClips[Random.Range(0, hitVoiceClips.Length)];
            speechAudio.Play();
        }

        m_stateHandler = State_Hit;
    }

    private void State_Hit()
    {
        // The timer is checked before it is decremented, so the state leaves on the first tick
        // after at least 0.2 s has passed, which is about 13 frames at 60 fps.
        if (m_hitTimer <= 0.0f)
        {

            if (!m_hit) // Cool, no more damage after hit delay timer.
            {
                if (CanSeePlayer())
                    ExitState_Hit(EnterState_Guard);
                else
                    ExitState_Hit(EnterState_Wander);
            }
            else
            {
                // A new hit inside the window restarts it and replays the hit animation instead of
                // leaving.
                m_hitTimer = 0.2f;
                m_hit = false;
                m_animationScript.SetHitAnimation(true);
            }

        }

        // Always look at player
        Quaternion lookAtPlayer = Quaternion.LookRotation(m_playerTransform.position - m_transform.position);
        // Turns at a fixed rate of 5, not attackRotationSpeed.
        m_transform.rotation = Quaternion.Slerp(m_transform.rotation, lookAtPlayer, 5.0f * Time.deltaTime);
        m_hitTimer -= Time.deltaTime;
    }

    /// <summary>
    /// Clears the pending hit and direction and hands rotation back to the agent, so the next state
    /// starts clean.
    /// </summary>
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

    #region CHEER (Player Hit)

    /// <summary>
    /// Stops in place for playerHitCheerTime, and speaks only if no other line is playing.
    /// </summary>
    private void EnterState_Cheer()
    {
        m_agent.Stop();
        m_playerHitCheerTimer = playerHitCheerTime;
        m_animationScript.SetCheerAnimation(true);

        if (speechAudio.isPlaying == false)
        {
            speechAudio.clip = cheerVoiceClips[Random.Range(0, cheerVoiceClips.Length)];
            speechAudio.Play();
        }

        m_stateHandler = State_Cheer;
    }

    private void State_Cheer()
    {
        if (m_playerHitCheerTimer <= 0.0f)
        {
            ExitState_Cheer(EnterState_FollowPlayer);
        }

        // The decrement follows the check, and the hit check after it can replace the FollowPlayer
        // exit chosen in the same call.
        m_playerHitCheerTimer -= Time.deltaTime;

        // The player hit us!
        if (m_hit && healthScript.CurImpactThreshold <= 0)
        {
            ExitState_Cheer(EnterState_Hit);
        }
    }

    private void ExitState_Cheer(HandleState targetState)
    {
        // Clearing the flag here is what stops Guard and Flee from going straight back into Cheer.
        m_playerHit = false;
        m_animationScript.SetCheerAnimation(false);
        m_stateHandler = targetState;
    }

    #endregion

    /// <summary>
    /// Public way into Idle; the next call of the handler runs EnterState_Idle.
    /// </summary>
    public override void SetIdle()
    {
        base.SetIdle();
        m_animationScript.ResetActionState();
        m_stateHandler = EnterState_Idle;
    }

    /// <summary>
    /// Public way into Spawn; the spawner passed to base.Spawn is what EnterState_Spawn reads as
    /// m_currentSpawner.
    /// </summary>
    public override void Spawn(Enemy_Spawner currentSpawner)
    {
        base.Spawn(currentSpawner);
        m_animationScript.ResetActionState();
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
    /// Only raises the flag; Guard acts on it at the end of a burst, Flee acts on it at once, and
    /// entering Spawn discards it.
    /// </summary>
    private void HandlePlayerHit()
    {
        m_playerHit = true;
    }
}
