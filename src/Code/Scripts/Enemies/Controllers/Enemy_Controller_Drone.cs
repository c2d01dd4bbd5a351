using UnityEngine;

/// <summary>
/// Each transition assigns an EnterState_ method to m_stateHandler. That method does its one-time
/// setup and then assigns the matching State_ method, so entry work runs once before the per-state
/// logic runs.
/// </summary>
public class Enemy_Controller_Drone : Enemy_Controller_Base {
    public float attackDistance = 5.0f;						// The distance to attack at when entering the attack state

    public float visibilityRange = 30.0f;					// The range at which the drone will see the player

    public float moveSpeed = 25.0f;							// The drone's move speed when moving in a straight line
    public float attackSpeed = 15.0f;						// The drone's move speed when passing over the player at an angle
    public float rotationSpeed = 5.0f;						// The drone's rotation speed when transforming direction

    private Level_DroneWaypointPath.DroneWaypoint[] m_waypoints;
    private int m_droneNavLayer;
    private int m_curWaypointID = 0;
    private int m_attackChance = 0;

    protected override void Awake() {
        base.Awake();

        // Stored as a layer index. The wander code shifts it (1 << m_droneNavLayer) to build the
        // area mask for NavMesh.SamplePosition.
        m_droneNavLayer = NavMesh.GetNavMeshLayerFromName("Fly");
    }

    protected override void OnEnable() {
        base.OnEnable();
    }

    protected override void OnDisable() {
        base.OnDisable();
    }

    protected override void Start() {
        base.Start();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    protected override void Update() {
        base.Update();
    }

	// STATES

	void EnterState_Idle() {
        m_stateHandler = State_Idle;
	}

    void State_Idle() {
        // Transition to hunting state when player is found
        if (CanSeePlayer() && PlayerDistance > attackDistance && PlayerDistance <= visibilityRange) {
            ExitState_Idle(EnterState_Wander);
        }
    }

    void ExitState_Idle(HandleState targetState) {
        m_stateHandler = targetState;
    }

    void EnterState_Spawn() {
        if (m_currentSpawner != null) {
            m_currentSpawner.OnSpawnStarted();
            // This is the only place m_waypoints is assigned. Patrol and attack both index into
            // it, so they depend on a spawner having been set.
            m_waypoints = m_currentSpawner.GetComponent<Level_EnemySpawner_Drone>().waypointPath.waypoints;
        }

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
        Vector3 moveDirection = spawner.moveTaget.position - m_transform.position;

        // Spawn movement uses the agent's speed, not moveSpeed.
        rigidbody.velocity = moveDirection.normalized * m_agent.speed;

        // Done
        if (moveDirection.sqrMagnitude < 0.5f) {
            m_currentSpawner.OnSpawnComplete();
            ExitState_Spawn(EnterState_Patrol);
        }
    }

    void ExitState_Spawn(HandleState targetState) {
        m_stateHandler = targetState;
    }

    void EnterState_Patrol() {
        // Move towards the closest waypoint
        m_curWaypointID = GetClosestWaypoint();
        m_attackChance = 0;

        healthScript.SetIsTargetable(false);

        m_stateHandler = State_Patrol;
    }

    void State_Patrol() {
        // Switch to new waypoints once within distance threshold
        if (Vector3.Distance(m_transform.position, m_waypoints[m_curWaypointID].waypoint.position) < 2.5f) {
            // Move to an attack location if the attack chance has exceeded above 100
            m_curWaypointID++;

            // Wraps back to 0, so the waypoints form a closed loop.
            if (m_curWaypointID >= m_waypoints.Length) {
                m_curWaypointID = 0;
            }

            // The integer Random.Range excludes its maximum, so each arrival adds 10 to 99. An
            // attack therefore starts after at least 2 and at most 10 waypoints.
            m_attackChance += Random.Range(10, 100);

            if (m_attackChance >= 100) {
                // The index has already advanced, so the attack looks up the targetWaypoint of the
                // next waypoint.
                ExitState_Patrol(EnterState_Attack);
            }
        }

        // Look towards the current target
        Quaternion lookAtRotation = Quaternion.LookRotation(m_waypoints[m_curWaypointID].waypoint.position - m_transform.position);

        // t is rotationSpeed * deltaTime, about 0.083 at 5 and 60 fps. Turning eases toward the
        // target instead of running at a fixed angular speed.
        m_transform.rotation = Quaternion.Slerp(m_transform.rotation, lookAtRotation, rotationSpeed * Time.deltaTime);

        // Move forward at the patrol speed
        rigidbody.velocity = m_transform.forward * moveSpeed;
    }

    void ExitState_Patrol(HandleState targetState) {
        m_stateHandler = targetState;
    }

    void EnterState_Attack() {
        // Head for the current waypoint's attack target
        for (int i = 0; i < m_waypoints.Length; i++) {
            // Matches by Transform reference. If nothing matches, the index is unchanged and the
            // drone heads for its current waypoint.
            if (m_waypoints[m_curWaypointID].targetWaypoint == m_waypoints[i].waypoint) {
                m_curWaypointID = i;
                break;
            }
        }

        // The drone can only be targeted while attacking. Spawn and patrol turn this off.
        healthScript.SetIsTargetable(true);

        m_stateHandler = State_Attack;
    }

    void State_Attack() {
        // Transition back to patrol once the target waypoint is reached
        if (Vector3.Distance(m_transform.position, m_waypoints[m_curWaypointID].waypoint.position) < 2.5f) {
            ExitState_Attack(EnterState_Patrol);
            // Returning here skips firing in the frame the attack ends.
            return;
        }

        Quaternion lookAtRotation = Quaternion.LookRotation(m_waypoints[m_curWaypointID].waypoint.position - m_transform.position);

        m_transform.rotation = Quaternion.Slerp(m_transform.rotation, lookAtRotation, rotationSpeed * Time.deltaTime);

        // Move forward at the attack speed
        rigidbody.velocity = m_transform.forward * attackSpeed;

        // Fire if the player is in direct vision
        if (Vector3.Angle(m_transform.forward, m_playerTransform.position - m_transform.position) < 90.0f
            && !Physics.Linecast(m_transform.position, m_playerTransform.position, visibilityLayers)) {
            weapon.SetTarget(m_playerTransform.position);
            weapon.FireWeapon();
        }
    }

    void ExitState_Attack(HandleState targetState) {
        // Firing is stopped on every exit from the attack state.
        weapon.StopFire();
        m_stateHandler = targetState;
    }

    void EnterState_Wander() {
        m_agent.Stop();

        // The two insideUnitCircle reads come from separate samples, so each axis offset falls
        // independently within ±30 units.
        Vector3 randomPoint = m_transform.position + new Vector3(Random.insideUnitCircle.x * 30.0f, 0.0f, Random.insideUnitCircle.y * 30.0f);

        NavMeshHit hit;
        // Looks for a Fly-area point within 10 units of the random point. If none is found, the
        // agent keeps its previous destination.
        if (NavMesh.SamplePosition(randomPoint, out hit, 10.0f, 1 << m_droneNavLayer)) {
            m_agent.SetDestination(hit.position);
        }

        m_stateHandler = State_Wander;
    }

    void State_Wander() {
        // Wait until waypoint has been reached, then continue by wandering randomly
        if (m_agent.remainingDistance <= m_agent.stoppingDistance) {
            Vector3 randomPoint = m_transform.position + new Vector3(Random.insideUnitCircle.x * 30.0f, 0.0f, Random.insideUnitCircle.y * 30.0f);

            NavMeshHit hit;
            if (NavMesh.SamplePosition(randomPoint, out hit, 10.0f, 1 << m_droneNavLayer)) {
                m_agent.SetDestination(hit.position);
            }
        }

        // Check if the player can be seen
        // - When they can be seen, begin attacking
        if (CanSeePlayer()) {
            ExitState_Wander(EnterState_Attack);
        } else if (PlayerDistance > visibilityRange) {
            ExitState_Wander(EnterState_Idle);
        }
    }

    void ExitState_Wander(HandleState targetState) {
        m_stateHandler = targetState;
    }

	// MODIFIERS

    protected override void SetHit(Vector3 hitDirection) {
        base.SetHit(hitDirection);
    }

    protected override bool CanSeePlayer() {
        return base.CanSeePlayer();
    }

    public override void SetIdle() {
        base.SetIdle();
    }

    public override void Spawn(Enemy_Spawner currentSpawner) {
        base.Spawn(currentSpawner);

        // Allow control to the spawning state
        m_stateHandler = EnterState_Spawn;
    }

    /// <summary>
    /// Returns the index of the nearest waypoint. The strict comparison keeps the lower index on
    /// ties.
    /// </summary>
    int GetClosestWaypoint() {
        int closestWaypoint = 0;

        for (int i = 1; i < m_waypoints.Length; i++) {
            if (Vector3.Distance(m_waypoints[i].waypoint.position, m_transform.position) < Vector3.Distance(m_waypoints[closestWaypoint].waypoint.position, m_transform.position)) {
                closestWaypoint = i;
            }
        }

        return closestWaypoint;
    }
}
