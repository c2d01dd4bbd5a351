using UnityEngine;

/// <summary>
/// State machine driven by m_stateHandler. Each EnterState_ sets up and hands over to its State_
/// method; each ExitState_ cleans up and switches to the next Enter.
/// </summary>
public class Enemy_Controller_Droid : Enemy_Controller_Base {
    private const float SHIELDED_TIME = 3.0f;
    private const float HIT_TIME = 1.0f;

	public Enemy_Shield shield;

    private Enemy_Animator_Droid m_animationScript;
    private int m_defaultNavMeshLayer;
    public float moveRotationSpeed = 5.0f;
    public float maxVisionRange = 10.0f;					// Maximum distance from the player which to maintain tracking
    public float maxAttackDistance = 20.0f;					// Maximum distance from the player which to attack at
    public float attackStateTime = 5.0f;						// Time in the attack state before moving on

	// STATE BEHAVIOUR MEMBERS

    private int m_curCorner = -1;				// The current path corner
    private bool m_hasPath = false;				// Whether the AI has a path to use
    private NavMeshPath m_path = null;			// The AI's path to use and take control of movement
    private bool m_lookRotationSet = false;		// Whether the AI has set it's look rotation to the next waypoint before moving

    private bool m_shielded = false;
    private float m_shieldedTimer = 0.0f;
    private float m_shieldCooldownTimer = 0.0f;
    private float m_attackStateTimer = 0.0f;

    private Enemy_Health_Droid m_healthScript;

    protected override void Awake() {
        base.Awake();

        // Later calls use m_animationScript without a null check, so the animator must be an
        // Enemy_Animator_Droid.
        if (animationScript is Enemy_Animator_Droid) {
            m_animationScript = animationScript as Enemy_Animator_Droid;
        }

        m_healthScript = healthScript as Enemy_Health_Droid;

        m_defaultNavMeshLayer = NavMesh.GetNavMeshLayerFromName("Default");
    }

    protected override void OnEnable() {
        base.OnEnable();

        // Register droid to the shield callback
        shield.onHitByPlayer += SetShieldHit;
        Player_Health.onPlayerRespawn += HandlePlayerRespawn;
    }

    protected override void OnDisable() {
        base.OnDisable();

        // The shield stops being targetable whenever the droid is disabled.
        shield.SetIsTargetable(false);

        // Unregister droid from the shield callback
        shield.onHitByPlayer -= SetShieldHit;
        Player_Health.onPlayerRespawn -= HandlePlayerRespawn;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    protected override void Start() {
        base.Start();
    }

    protected override void Update() {
        base.Update();

        // Update shield cooldown
        if (!m_shielded) {
            // The cooldown ticks only while unshielded and keeps going negative. Checks treat 0 or
            // below as ready.
            m_shieldCooldownTimer -= Time.deltaTime;
        } else {
            // The shield ends when its timer runs out or the shield is destroyed. The check runs
            // before the tick, so it lasts one extra frame past zero.
            if (m_shieldedTimer <= 0.0f || shield.Destroyed) {
                m_shielded = false;
                m_healthScript.shielded = false;
                m_animationScript.SetShieldAnimation(false);
            }

            m_shieldedTimer -= Time.deltaTime;
        }
    }
	
	// STATES

	void EnterState_Idle() {
        // Only allow navmesh control
        m_agent.enabled = true;
        m_agent.Stop();
        m_agent.updatePosition = true;
        m_agent.updateRotation = true;

        // Kinematic, so physics does not fight the agent while idle.
        rigidbody.isKinematic = true;

        // Clear the stored hit from previous state and reset movement
        if (m_hit) {
            m_animationScript.SetHitAnimation(false);

            m_hitDirection = Vector3.zero;
            m_hit = false;
        }

        // Allow the next state to transition
        m_stateHandler = State_Idle;
	}

	void State_Idle() {
        // Rotate towards the player
        Quaternion newRotation = Quaternion.LookRotation(m_playerTransform.position - m_transform.position);
        m_transform.rotation = Quaternion.Slerp(m_transform.rotation, newRotation, moveRotationSpeed * Time.deltaTime);

		if (CanSeePlayer()) {
			ExitState_Idle(EnterState_Guard);
		}
	}
	
	void ExitState_Idle(HandleState targetState) {
		m_stateHandler = targetState;
	}

    void EnterState_Spawn() {
        // Stop following the navmesh
        m_agent.Stop();
        m_agent.updatePosition = true;
        m_agent.updateRotation = true;

        if (m_currentSpawner != null) {
            m_agent.enabled = false;

            // Get the rigidbody pointing towards the target
            rigidbody.isKinematic = false;
            rigidbody.useGravity = true;

            // The droid is moved to the spawner and pushed by physics toward moveTaget while the
            // agent is off.
            m_transform.position = m_currentSpawner.spawnPosition.position;

            Vector3 moveDirection = m_currentSpawner.moveTaget.position - m_transform.position;
            // Flattened so the droid faces and moves only horizontally.
            moveDirection.y = 0.0f;

            m_transform.rotation = Quaternion.LookRotation(moveDirection);

            // Tell spawner that it has begun spawning
            rigidbody.velocity = m_transform.forward * m_agent.speed;
            m_currentSpawner.OnSpawnStarted();
        }

        // Reset the animator for future calls
        m_animationScript.ResetActionState();

        // Stop any targeting whilst spawning
        healthScript.SetIsTargetable(false);

        // Clear any stored hits
        if (m_hit) {
            m_hitDirection = Vector3.zero;
            m_hit = false;
        }

        // Allow the next state to transition
        m_stateHandler = State_Spawn;
    }

    void State_Spawn() {
        Vector3 moveDirection = m_currentSpawner.moveTaget.position - m_transform.position;
        moveDirection.y = 0.0f;

        m_transform.rotation = Quaternion.LookRotation(moveDirection);

        // Velocity is re-applied whenever it falls to 0.5 or below, for example after a collision.
        if (rigidbody.velocity.magnitude <= 0.5f) {
            rigidbody.velocity = m_transform.forward * m_agent.speed;
        }

        // Done
        if (moveDirection.sqrMagnitude < 0.5f) {
            ExitState_Spawn(EnterState_Wander);
        }
    }

    void ExitState_Spawn(HandleState targetState) {
        // Call attached spawner's method
        m_currentSpawner.OnSpawnComplete();
        healthScript.SetIsTargetable(true);

        // Stop the immediate movement and prepare for combat
        rigidbody.isKinematic = true;
        rigidbody.useGravity = false;

        m_agent.enabled = true;

        m_stateHandler = targetState;
    }

	void EnterState_Guard() {
        // Stop the pathfinding
        m_agent.Stop();

        // Set the attack state timer
        m_attackStateTimer = attackStateTime;

		m_stateHandler = State_Guard;
	}

	void State_Guard() {
		// Look in the player's direction
        Quaternion lookAtPlayerRotation = Quaternion.LookRotation(m_playerTransform.position - m_transform.position);

        // Turns at 6 per second, faster than the idle default of 5.
        m_transform.rotation = Quaternion.Slerp(m_transform.rotation, lookAtPlayerRotation, 3.0f * 2.0f * Time.deltaTime);

        // Set the weapons target to the player
        weapon.SetTarget(m_playerTransform.position);
        m_animationScript.FireWeapon(true);
        weapon.FireWeapon();

        // After attackStateTime, guarding restarts (resetting the timer) if the player is within
        // maxVisionRange. Otherwise the droid wanders.
        if (m_attackStateTimer < 0.0f) {
            if (PlayerDistance > maxVisionRange) {
                ExitState_Guard(EnterState_Wander);
            } else {
                ExitState_Guard(EnterState_Guard);
            }
        } else if (!CanSeePlayer() || PlayerDistance > maxAttackDistance) {
            ExitState_Guard(EnterState_Wander);
        }

        m_attackStateTimer -= Time.deltaTime;

        // Only produce a shield before transitioning to the hit state
        if (m_hit) {
            // A later ExitState call in the same frame overrides an earlier one, because each
            // simply replaces m_stateHandler.
            if (shield.Destroyed || m_shieldCooldownTimer <= 0.0f) {
                ExitState_Guard(EnterState_Hit);
            }
        }
	}
	
	void ExitState_Guard(HandleState targetState) {
        m_animationScript.FireWeapon(false);
		m_stateHandler = targetState;
	}

    void EnterState_Wander() {
        m_agent.Stop();
        // Rotation is driven by MoveToDestination instead of the agent.
        m_agent.updateRotation = false;
        m_stateHandler = State_Wander;
    }

    void State_Wander() {
        // Find a new path if I don't already have one
        if (!m_hasPath) {
            // x and z come from two separate insideUnitCircle samples, each within ±10.
            Vector3 randomPoint = m_transform.position + new Vector3(Random.insideUnitCircle.x * 10.0f, 0.0f, Random.insideUnitCircle.y * 10.0f);

            NavMeshHit hit;
            // Snapped to the Default navmesh area within 10 units. On failure it retries next
            // frame.
            if (NavMesh.SamplePosition(randomPoint, out hit, 10.0f, 1 << m_defaultNavMeshLayer)) {
                m_hasPath = SetPath(hit.position);
            }
        } else {
            MoveToDestination();
        }

        // Check if the player can be seen
        // - When they can be seen and within guard distance, begin guard phase
        if (CanSeePlayer() && PlayerDistance <= maxVisionRange) {
            // The hit checks below override this transition when m_hit is set.
            ExitState_Wander(EnterState_Guard);
        }

        // Transition to hit state if hit while the shield remains
        if (m_hit) {
            if (!shield.Destroyed) {
                // The cooldown is cleared so EnterState_Hit raises the shield immediately.
                m_shieldCooldownTimer = 0.0f;
                ExitState_Wander(EnterState_Hit);
            } else {
                ExitState_Wander(EnterState_Guard);
            }
        }
    }

    void ExitState_Wander(HandleState targetState) {
        m_hasPath = false;
        m_agent.updateRotation = true;
        m_stateHandler = targetState;
    }
	
	void EnterState_Hit() {
        // Stop any pathfinding
        m_agent.Stop();

        // Drop a shield if shield is off cooldown
        if (!m_shielded && m_shieldCooldownTimer <= 0.0f && !shield.Destroyed) {
            // Shield duration and cooldown both start at 3 s. The cooldown only ticks after the
            // shield drops, so the next shield waits at least about 6 s.
            m_shielded = true;
            m_healthScript.shielded = m_shielded;
            m_shieldedTimer = SHIELDED_TIME;
            m_shieldCooldownTimer = SHIELDED_TIME;

            m_animationScript.SetShieldAnimation(true);
        }

        // Assure control is given to the state
        m_hitTimer = HIT_TIME;
        m_hit = false;

        // Rotation is handled by State_Hit's slerp toward the player.
        m_agent.updateRotation = false;

		m_stateHandler = State_Hit;
	}
	
	void State_Hit() {
        // Check if enough hits have been taken to transition
        if (m_hitTimer <= 0.0f) {
            if (!m_hit) {
                ExitState_Hit(EnterState_Guard);
            } else {
                m_hitTimer = HIT_TIME;
                m_hit = false;
            }
        }

        // Always look at the player
        Quaternion lookAtPlayerRotation = Quaternion.LookRotation(m_playerTransform.position - m_transform.position);

        m_transform.rotation = Quaternion.Slerp(m_transform.rotation, lookAtPlayerRotation, 5.0f * Time.deltaTime);

        // Tick timer towards transition call
        m_hitTimer -= Time.deltaTime;
	}
	
	void ExitState_Hit(HandleState targetState) {
        m_agent.Stop();

        // Reset state for next hit stagger
        m_animationScript.ResetActionState();

        m_hitDirection = Vector3.zero;
        m_hit = false;

        m_agent.updateRotation = true;
		m_stateHandler = targetState;
	} 

	// MODIFIERS

	public override void SetIdle() {
        base.SetIdle();

        // Reset trigger state 
        m_animationScript.ResetActionState();

		// Replaces any current state without running its ExitState_ cleanup.
		m_stateHandler = EnterState_Idle;
	}

    public override void Spawn(Enemy_Spawner currentSpawner) {
        base.Spawn(currentSpawner);

        // Reset animations
        m_animationScript.ResetActionState();

        // Turn rotations back on
        if (m_agent != null) {
            m_agent.updateRotation = true;
        }

        // Check if a shield exists, then reset its health
        if (shield != null) {
            shield.Init();
            // The cooldown is zeroed so a respawned droid can shield on its first hit.
            m_shieldCooldownTimer = 0.0f;
        }

        // Reset shield animation
        m_animationScript.SetShieldAnimation(false);

        // Variable resets
        m_shielded = false;

        // Allow control to the spawning state
        m_stateHandler = EnterState_Spawn;
    }

    protected override void SetHit(Vector3 hitDirection) {
        if (m_shielded) {
            // A hit while shielded restarts the 3 s shield timer, so steady fire keeps the shield
            // up.
            m_shieldedTimer = SHIELDED_TIME;
        }

        base.SetHit(hitDirection);
    }

    void SetShieldHit() {
        // Shield hits set m_hit directly without going through SetHit.
        m_hit = true;

        if (m_shielded) {
            m_shieldedTimer = SHIELDED_TIME;
        }
    }

    protected override bool CanSeePlayer() {
        return base.CanSeePlayer();
    }

    bool SetPath(Vector3 moveTarget) {
        m_path = new NavMeshPath();

        // Only complete paths count. A partial or failed path leaves Wander retrying with a new
        // point.
        if (m_agent.CalculatePath(moveTarget, m_path) && m_path.status == NavMeshPathStatus.PathComplete) {
            m_lookRotationSet = false;
            m_curCorner = 0;

            return true;
        }

        return false;
    }

    void MoveToDestination() {
        if (m_hasPath) {
            float distance = Vector3.Distance(m_transform.position, m_path.corners[m_curCorner]);
            Vector3 moveDirection = m_path.corners[m_curCorner] - m_transform.position;
            moveDirection.y = 0.0f;

            // A corner counts as reached within agent radius plus stopping distance.
            if (distance < m_agent.radius + m_agent.stoppingDistance) {
                m_curCorner++;

                // Past the last corner the path is dropped, and Wander picks a new point next
                // frame.
                if (m_curCorner >= m_path.corners.Length) {
                    m_hasPath = false;
                }

                m_lookRotationSet = false;
            }

            // Rotate towards direction
            if (!m_lookRotationSet) {
                // Look at the direction
                if (Vector3.Angle(m_transform.forward, moveDirection) > 0.1f) {
                    Quaternion lookAtMoveDirection = Quaternion.LookRotation(moveDirection);
                    m_transform.rotation = Quaternion.Lerp(m_transform.rotation, lookAtMoveDirection, moveRotationSpeed * Time.deltaTime);
                } else {
                    m_lookRotationSet = true;
                }
            } else {
                // Move towards position
                m_agent.Move(m_transform.forward * m_agent.speed * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Any current state, including Spawn, is dropped without its ExitState_ cleanup.
    /// </summary>
    void HandlePlayerRespawn() {
        // Reset to idle state
        m_stateHandler = EnterState_Idle;
    }
}
