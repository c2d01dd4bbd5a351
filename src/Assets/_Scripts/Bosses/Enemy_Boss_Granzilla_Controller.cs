/*
 * Runs a multi-phase boss as a per-frame state machine: Update calls whatever State delegate is
 * stored in m_handleState. Each EnterState handler sets up a phase and then points the delegate at
 * its State handler, whose checks pass control on through an ExitState handler. The attackStates
 * array lists the phases in order, m_curAttackStateID selects the current one, and that phase's
 * moveType picks the movement state (Follow, Guard or Patrol) through m_stateMoveType. Boss health
 * is the sum over every phase's target; when the current target reaches zero, SetNextAttackState
 * retires that phase and moves to the next or to the killed state. A player respawn puts the boss,
 * its targets and its health back and then runs Start again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Enemy_Boss_Granzilla_Controller: MonoBehaviour
{
	public enum MovementType
	{
		Patrol,
		Follow,
		Guard
	}

	/// <summary>
	/// A parameterless handler signature that every Enter and State method matches, so the current
	/// phase is simply a stored method reference.
	/// </summary>
	public delegate void State();
	public Enemy_Boss_Granzilla_Animator animationScript;
	public Level_Skytek_DefeatGranzillaObjective granzillaObjective;
	public Level_Room room;
	public GameObject bossObject;
	public GameObject bossRagdoll;
	public Transform bossRagdollPoition;
	/// <summary>
	/// Phases in fight order, advanced only by SetNextAttackState. Awake, Start and
	/// HandleHitByPlayer index into this array, so it must hold at least one entry, and each entry
	/// needs a targetable.
	/// </summary>
	public AttackState[] attackStates;	
	public Image healthBar;
	public Image healthFrame;
	public PatrolPoint[] waypoints;
	public Transform guardPosition;
	public ParticleSystem[] handExplosionParticles;
	public Transform leftArm;
	public Transform leftArmHolder;
	public Enemy_Boss_Granzilla_Stone stonePickup;
	public LayerMask grabHandCollisionLayers;
	public AudioSource cheerAudio;

	private Transform m_transform;
	private int m_curWaypointID;
	private NavMeshAgent m_agent;
	private int m_curAttackStateID;
	/// <summary>
	/// Filled in Awake with all three MovementType values, so a lookup by any phase's moveType
	/// always finds an Enter handler.
	/// </summary>
	private Dictionary<MovementType, State> m_stateMoveType;
	private TP_Controller m_playerController;
	private Transform m_playerTransform;
	
	/// <summary>
	/// An Enter handler may stay here for several frames (for example while the boss turns in
	/// place) before it swaps in its per-frame State handler.
	/// </summary>
	private State m_handleState;
	private Vector3 m_moveTargetPos;
	private float m_tempMeleeTimer;
	private float m_tempCheerTimer;
	private float m_grabHandCooldownTimer;
	private float m_grabArmFailsafeTimer;
	private float m_laserAttackCooldownTimer;

	private int m_curHealth;
	private int m_maxHealth;
	private bool m_shouldGrabArm;
	private bool m_hasArmPickedUp;
	private bool m_pickupAnimPlaying;
	private Transform m_curStonePickupPos;
	private Enemy_Boss_Granzilla_Animator.MeleeAnimationType m_curMeleeType;
	private Enemy_Boss_Granzilla_Animator.RangedAnimationType m_curRangedType;
	private Vector3 m_startPos;
	private Quaternion m_startRot;
	/// <summary>
	/// Set after the first linecast clamp of the left arm in the grab state, so the clamp runs
	/// once. HandlePlayerRespawn clears it.
	/// </summary>
	private bool m_leftArmPosChecked;
	
	/// <summary>
	/// One boss phase: its damageable part, an optional hand bone and detachable hand, ranged and
	/// melee attacks with their animation types, the melee duration used as a countdown, and the
	/// movement mode used between attacks.
	/// </summary>
	[System.Serializable]
	public class AttackState
	{
		public Enemy_Boss_Granzilla_Health targetable;
		public Transform handBone;
		public GameObject hand;
		public Enemy_Boss_Granzilla_Animator.RangedAnimationType rangedType;
		public Enemy_Boss_Granzilla_RangedBase rangedAttack;
		public Enemy_Boss_Granzilla_Animator.MeleeAnimationType meleeType;
		public Enemy_Boss_Granzilla_MeleeBase meleeAttack;
		public float meleeAnimLength;
		public MovementType moveType;
	}

	/// <summary>
	/// A patrol stop. When rangedAttack is set, reaching the waypoint sends the boss to pick up a
	/// stone at stonePickupPos.
	/// </summary>
	[System.Serializable]
	public class PatrolPoint
	{
		public Transform waypoint;
		public bool rangedAttack;
		public Transform stonePickupPos;
	}

	/// <summary>
	/// Caches components, builds the movement table, sums max health and hides the health bar until
	/// the idle state shows it.
	/// </summary>
	void Awake()
	{
		m_transform = transform;
		m_agent = GetComponent<NavMeshAgent>();
		
		m_handleState = EnterState_Idle;
		m_stateMoveType = new Dictionary<MovementType, State>();
		m_stateMoveType.Add(MovementType.Follow, EnterState_Follow);
		m_stateMoveType.Add(MovementType.Guard, EnterState_Guard);
		m_stateMoveType.Add(MovementType.Patrol, EnterState_Patrol);
		
		// A TP_Controller must exist in the scene, because its transform is read straight after
		// the lookup.
		if (!m_playerTransform)
		{
			m_playerController = FindObjectOfType<TP_Controller>();
			m_playerTransform = m_playerController.transform;
		}

		//calc max Health
		foreach(AttackState atkState in attackStates)
		{
			// For example, three phases with max health 100, 100 and 50 give m_maxHealth 250. The
			// bar fill is always the current sum divided by this value.
			m_maxHealth += atkState.targetable.maxHealth;
		}

		//stop particles
		for(int i=0;i<handExplosionParticles.Length;i++)
		{
			handExplosionParticles[i].Stop();
		}

		m_curHealth = m_maxHealth;

		healthBar.enabled = false;
		healthFrame.enabled = false;
	}

	void OnEnable()
	{
		// The respawn handler is bound only while this component is enabled.
		// Player_Health.Instance and its death camera must already exist when OnEnable runs.
		Player_Health.Instance.deathCamera.onDisableCamera += HandlePlayerRespawn;
	}

	void OnDisable()
	{
		Player_Health.Instance.deathCamera.onDisableCamera -= HandlePlayerRespawn;
	}

	void OnDestroy()
	{
	}

	// Use this for initialization
	void Start()
	{
		//initial
		m_curAttackStateID = 0;
		// Saved so that HandlePlayerRespawn can put the boss back where it started.
		m_startPos = m_transform.position;
		m_startRot = m_transform.rotation;
		
		bossObject.SetActive(true);
		bossRagdoll.SetActive(false);

		m_curWaypointID = 0;
		
		m_curStonePickupPos = waypoints[m_curWaypointID].waypoint;

		// Every phase target is added to the room's list and starts untargetable. Each hand is
		// hidden and placed on its bone, so it can later be released from that spot.
		for(int i=0;i<attackStates.Length;i++)
		{
			room.HealthList.Add(attackStates[i].targetable);
			attackStates[i].targetable.SetIsTargetable(false);
	
			if(attackStates[i].hand != null)
			{
				attackStates[i].hand.SetActive(false);
				attackStates[i].hand.transform.position = attackStates[i].handBone.position;
			}
		}

		// At this point phase 0's target is untargetable, so SetNextAttackState takes its first
		// branch and only makes that target targetable and subscribes to its hits.
		SetNextAttackState();
	}

	void Update()
	{
		if(m_handleState != null)
			m_handleState();
	}

	/// <summary>
	/// Shows the bar and frame with a fill of current over max health, for example 250/250 = 1, and
	/// then hands over to State_Idle on the next frame.
	/// </summary>
	private void EnterState_Idle()
	{
		if(!healthBar.gameObject.activeInHierarchy)
		{
			healthBar.fillAmount = (float)m_curHealth / (float)m_maxHealth;
			healthBar.gameObject.SetActive(true);
			healthFrame.gameObject.SetActive(true);
		}

		if(!healthBar.enabled)
		{
			healthBar.fillAmount = (float)m_curHealth / (float)m_maxHealth;
			healthBar.enabled = true;
			healthFrame.enabled = true;
		}

		m_handleState = State_Idle;
	}
	private void State_Idle()
	{
		//temporary
		if(m_curHealth <= 0)
			ExitState_Idle(EnterState_Killed);

		// Idle lasts a single frame and then enters the movement state that the current phase's
		// moveType selects.
		ExitState_Idle(m_stateMoveType[attackStates[m_curAttackStateID].moveType]);
	}
	private void ExitState_Idle(State targetState)
	{
		m_handleState = targetState;
	}

	private void EnterState_Move()
	{
		// The boss turns in place until the target lies within 30 degrees of its forward
		// direction. GetDirection's sign turns 360 into a clockwise or counter-clockwise rotate
		// request.
		if(Vector3.Angle(m_transform.forward, m_moveTargetPos - m_transform.position) > 30)
		{
			animationScript.RotateIdle(360 * GetDirection(m_transform.forward, m_moveTargetPos -  m_transform.position, Vector3.up));
		}
		else
		{
			m_agent.SetDestination(m_moveTargetPos);
			m_handleState = State_Move;
		}
	}
	private void State_Move()
	{
		// Once the agent has a finished path and is inside its stopping distance, the boss either
		// turns toward the target again or resends the destination.
		if(!m_agent.pathPending && m_agent.remainingDistance <= m_agent.stoppingDistance)
		{
			if(Vector3.Angle(m_transform.forward, m_moveTargetPos - m_transform.position) > 30)
			{
				animationScript.RotateIdle(360 * GetDirection(m_transform.forward, m_moveTargetPos -  m_transform.position, Vector3.up));
			}
			else
			{
				m_agent.SetDestination(m_moveTargetPos);
			}
		}

		if(m_curHealth <= 0)
			ExitState_Move(EnterState_Killed);
	}
	private void ExitState_Move(State targetState)
	{	
		m_handleState = targetState;
	}

	private void EnterState_Follow()
	{
		// Follow uses the same rule of turning first: the agent is given the player's position
		// only once the boss faces within 30 degrees.
		if(Vector3.Angle(m_transform.forward, m_playerTransform.position -  m_transform.position) > 30)
		{
			animationScript.RotateIdle(360 * GetDirection(m_transform.forward, m_playerTransform.position -  m_transform.position, Vector3.up));
		}
		else
		{
			m_agent.SetDestination(m_playerTransform.position);
			m_handleState = State_Follow;
		}
	}
	private void State_Follow()
	{
		// The phase can change while the boss is following, so this switches to the new phase's
		// movement state.
		if(attackStates[m_curAttackStateID].moveType != MovementType.Follow)
		{
			ExitState_Follow(m_stateMoveType[attackStates[m_curAttackStateID].moveType]);
		}

		if(Vector3.Angle(m_transform.forward, m_playerTransform.position -  m_transform.position) > 30)
		{
			// While the boss turns, the agent is stopped. When the boss faces the player, the
			// destination is updated to the player's current position every frame.
			m_agent.Stop();
			animationScript.RotateIdle(360 * GetDirection(m_transform.forward, m_playerTransform.position -  m_transform.position, Vector3.up));
		}
		else
		{
			m_agent.SetDestination(m_playerTransform.position);
		}

		// Several exits can fire in the same frame. Each one only overwrites m_handleState, so the
		// last true check wins: death, then grab, then melee, then ranged when the player is more
		// than 20 units away.
		if(Vector3.Distance(m_transform.position, m_playerTransform.position) > 20)
			ExitState_Follow(EnterState_RangedAttack);

		if(IsPlayerApproaching())
		{
			ExitState_Follow(EnterState_MeleeAttack);
		}

		if(m_shouldGrabArm)
		{
			ExitState_Follow(EnterState_GrabArm);
		}

		if(m_curHealth <= 0)
			ExitState_Follow(EnterState_Killed);
	}
	private void ExitState_Follow(State targetState)
	{
		m_handleState = targetState;
	}

	private void EnterState_RangedAttack()
	{
		// The ranged type is recorded on entry. If SetNextAttackState changes the phase, the
		// mismatch check in State_RangedAttack ends the attack.
		m_curRangedType = attackStates[m_curAttackStateID].rangedType;

		m_agent.Stop();

		m_handleState = State_RangedAttack;
	}
	private void State_RangedAttack()
	{
		if(m_curHealth <= 0)
			ExitState_RangedAttack(EnterState_Killed);

		// After the final phase the index equals the array length, so the phase lookups below are
		// skipped.
		if(m_curAttackStateID >= attackStates.Length)
			return;

		//exit when finish
		if(attackStates[m_curAttackStateID].rangedType != m_curRangedType)
		{
			ExitState_RangedAttack(m_stateMoveType[attackStates[m_curAttackStateID].moveType]);
			return;
		}

		// The attack starts only once the player lies within 20 degrees of the boss's forward
		// direction. Until then the boss keeps turning.
		if(Vector3.Angle(m_transform.forward, m_playerTransform.position -  m_transform.position) > 20)
		{
			animationScript.RotateIdle(360 * GetDirection(m_transform.forward, m_playerTransform.position -  m_transform.position, Vector3.up));
		}
		else
		{
			switch(m_curRangedType)
			{
			case Enemy_Boss_Granzilla_Animator.RangedAnimationType.Throw:
				animationScript.PlayRangedAnimation(Enemy_Boss_Granzilla_Animator.RangedAnimationType.Throw);
				break;
			case Enemy_Boss_Granzilla_Animator.RangedAnimationType.Jump:
				// During a jump attack the phase target is untargetable while InJump is true and
				// targetable again on the ground.
				if(attackStates[m_curAttackStateID].rangedAttack is Enemy_Boss_Granzilla_RangedJump)
				{
					if(((Enemy_Boss_Granzilla_RangedJump)attackStates[m_curAttackStateID].rangedAttack).InJump)
						attackStates[m_curAttackStateID].targetable.SetIsTargetable(false);
					else
						attackStates[m_curAttackStateID].targetable.SetIsTargetable(true);
				}
					break;
			case Enemy_Boss_Granzilla_Animator.RangedAnimationType.Laser:
				animationScript.PlayRangedAnimation(Enemy_Boss_Granzilla_Animator.RangedAnimationType.Laser);

				//attack for one time only
				if(IsPlayerApproaching())
				{
					ExitState_RangedAttack(EnterState_MeleeAttack);
				}
				break;
			}
		
			//laser atk only started when at guard position
			if(attackStates[m_curAttackStateID].rangedType != Enemy_Boss_Granzilla_Animator.RangedAnimationType.Laser 
			   || (attackStates[m_curAttackStateID].rangedType == Enemy_Boss_Granzilla_Animator.RangedAnimationType.Laser && Vector3.Distance(m_transform.position, guardPosition.position) <= m_agent.radius + 3))
			{
				// Attack is called on every frame that this condition holds. A laser also needs
				// the boss within the agent radius plus 3 of the guard point, for example 5 units
				// with a radius of 2.
				attackStates[m_curAttackStateID].rangedAttack.Attack();
			}
		
			if(attackStates[m_curAttackStateID].rangedAttack.AttackComplete)
			{
				ExitState_RangedAttack(m_stateMoveType[attackStates[m_curAttackStateID].moveType]);
			}
		}

		//if next state grabbing arm
		if(m_shouldGrabArm)
		{
			((Enemy_Boss_Granzilla_RangedThrow)attackStates[0].rangedAttack).ResetAttack();
			// A pending grab resets phase 0's ranged attack, which must be an
			// Enemy_Boss_Granzilla_RangedThrow for these casts. The boss leaves for the grab once
			// that attack reports complete.
			if(((Enemy_Boss_Granzilla_RangedThrow)attackStates[0].rangedAttack).AttackComplete)
			{
				ExitState_RangedAttack(EnterState_GrabArm);
			}
		}
	}
	/// <summary>
	/// Stops the animation for the recorded ranged type and stops the ranged attack of every phase
	/// sharing that type. Past the last phase, only the final phase's ranged attack is stopped. A
	/// jump restores targetability.
	/// </summary>
	private void ExitState_RangedAttack(State targetState)
	{
		if(m_curAttackStateID < attackStates.Length)
		{
			switch(m_curRangedType)
			{
			case Enemy_Boss_Granzilla_Animator.RangedAnimationType.Throw:
				animationScript.StopRangedAnimation(Enemy_Boss_Granzilla_Animator.RangedAnimationType.Throw);
				break;
			case Enemy_Boss_Granzilla_Animator.RangedAnimationType.Jump:
					attackStates[m_curAttackStateID].targetable.SetIsTargetable(true);
					break;
			case Enemy_Boss_Granzilla_Animator.RangedAnimationType.Laser:
				animationScript.StopRangedAnimation(Enemy_Boss_Granzilla_Animator.RangedAnimationType.Laser);
				break;
			}

			for(int i=0;i<attackStates.Length;i++)
			{
				if(attackStates[i].rangedType == m_curRangedType)
				{
					attackStates[i].rangedAttack.Stop();
				}
			}
		}
		else
		{
			attackStates[attackStates.Length - 1].rangedAttack.Stop();
		}

		m_handleState = targetState;
	}

//only attack once after melee anim finish
	private void EnterState_MeleeAttack()
	{
		// The countdown starts at the phase's meleeAnimLength, and the recorded melee type lets
		// the boss notice a phase change during the swing.
		m_agent.Stop();
		
		m_tempMeleeTimer = attackStates[m_curAttackStateID].meleeAnimLength;
		m_curMeleeType = attackStates[m_curAttackStateID].meleeType;

		switch(attackStates[m_curAttackStateID].meleeType)
		{
		case Enemy_Boss_Granzilla_Animator.MeleeAnimationType.TwoHand:
			animationScript.PlayMeleeAnimation(Enemy_Boss_Granzilla_Animator.MeleeAnimationType.TwoHand);
			break;
		case Enemy_Boss_Granzilla_Animator.MeleeAnimationType.OneHand:
			animationScript.PlayMeleeAnimation(Enemy_Boss_Granzilla_Animator.MeleeAnimationType.OneHand);
			break;
		case Enemy_Boss_Granzilla_Animator.MeleeAnimationType.Kick:
			animationScript.PlayMeleeAnimation(Enemy_Boss_Granzilla_Animator.MeleeAnimationType.Kick);
			break;
		}
		
		m_handleState = State_MeleeAttack;
	}
	private void State_MeleeAttack()
	{
		if(m_shouldGrabArm)
			ExitState_MeleeAttack(EnterState_GrabArm);

		if(m_curHealth <= 0)
			ExitState_MeleeAttack(EnterState_Killed);

		// The index check comes first because the melee lookup is only valid while a phase
		// remains.
		if(m_curAttackStateID < attackStates.Length
			&& m_curMeleeType != attackStates[m_curAttackStateID].meleeType)
		{
			ExitState_MeleeAttack(m_stateMoveType[attackStates[m_curAttackStateID].moveType]);
		}

		//only attack once after anim finished
		attackStates[m_curAttackStateID].meleeAttack.Attack();

		// The timer drops after the check, so with a meleeAnimLength of 1.5 the exit happens on
		// the first frame after about 1.5 s, once the value falls below zero.
		if(m_tempMeleeTimer < 0)
		{
			//if hit, boss will celebrate
			if(attackStates[m_curAttackStateID].meleeAttack.PlayerHit)
			{
				ExitState_MeleeAttack(EnterState_Cheer);
			}
			else
			{
				ExitState_MeleeAttack(m_stateMoveType[attackStates[m_curAttackStateID].moveType]);
			}
		}

		m_tempMeleeTimer -= Time.deltaTime;
	}
	private void ExitState_MeleeAttack(State targetState)
	{
		if(m_curAttackStateID < attackStates.Length)
		{
			// Resets the current phase's melee attack and stops the animation for its melee type
			// before the new state takes over.
			attackStates[m_curAttackStateID].meleeAttack.ResetAttack();

			switch(attackStates[m_curAttackStateID].meleeType)
			{
			case Enemy_Boss_Granzilla_Animator.MeleeAnimationType.TwoHand:
				animationScript.StopMeleeAnimation(Enemy_Boss_Granzilla_Animator.MeleeAnimationType.TwoHand);
				break;
			case Enemy_Boss_Granzilla_Animator.MeleeAnimationType.OneHand:
				animationScript.StopMeleeAnimation(Enemy_Boss_Granzilla_Animator.MeleeAnimationType.OneHand);
				break;
			case Enemy_Boss_Granzilla_Animator.MeleeAnimationType.Kick:
				animationScript.StopMeleeAnimation(Enemy_Boss_Granzilla_Animator.MeleeAnimationType.Kick);
				break;
			}	
		}

		m_handleState = targetState;
	}

	private void EnterState_Patrol()
	{
		// The agent is stopped while the boss turns toward the current waypoint. The patrol state
		// begins only once the boss faces within 30 degrees.
		m_agent.Stop();

		if(Vector3.Angle(m_transform.forward, waypoints[m_curWaypointID].waypoint.position -  m_transform.position) > 30)
		{
			animationScript.RotateIdle(360 * GetDirection(m_transform.forward, waypoints[m_curWaypointID].waypoint.position -  m_transform.position, Vector3.up));
		}
		else
		{
			m_agent.SetDestination(waypoints[m_curWaypointID].waypoint.position);
			m_handleState = State_Patrol;
		}
	}
	private void State_Patrol()
	{
		// Arrival compares horizontal distance squared with the stopping distance squared. For
		// example, a stopping distance of 2 gives 4, so the waypoint counts as reached inside 2
		// flat units.
		Vector3 dir = m_transform.position - waypoints[m_curWaypointID].waypoint.position;
		dir.y = 0;
		float distSqr = m_agent.stoppingDistance;
		distSqr *= distSqr;
		if(dir.sqrMagnitude <= distSqr)
		{
			//if this waypoint has ranged attack, switch to ranged attack state
			if(waypoints[m_curWaypointID].rangedAttack)
			{
				ExitState_Patrol(EnterState_PickUpStone);
				// This is set before the next frame runs EnterState_PickUpStone, so the stone
				// appears at this waypoint's pickup point and not the next one's.
				m_curStonePickupPos = waypoints[m_curWaypointID].stonePickupPos;
			}

			// The ID still advances when the boss leaves to pick up a stone, and it wraps to 0
			// after the last waypoint, so patrol later resumes at the following stop.
			m_curWaypointID++;

			if(m_curWaypointID >= waypoints.Length)
				m_curWaypointID = 0;

			m_agent.SetDestination(waypoints[m_curWaypointID].waypoint.position);
		}

		if(Vector3.Angle(m_transform.forward, waypoints[m_curWaypointID].waypoint.position -  m_transform.position) > 30)
		{
			animationScript.RotateIdle(360 * GetDirection(m_transform.forward, waypoints[m_curWaypointID].waypoint.position -  m_transform.position, Vector3.up));
		}
		else if(!m_agent.hasPath)
		{
			m_agent.SetDestination(waypoints[m_curWaypointID].waypoint.position);
		}

		if(IsPlayerApproaching())
			ExitState_Patrol(EnterState_MeleeAttack);

		if(m_shouldGrabArm)
			ExitState_Patrol(EnterState_GrabArm);

		if(m_curHealth <= 0)
			ExitState_Patrol(EnterState_Killed);
	}
	private void ExitState_Patrol(State targetState)
	{
		m_handleState = targetState;
	}

	private void EnterState_Guard()
	{
		m_moveTargetPos = guardPosition.position;
		
		m_agent.Stop();

		// Gives a 3-second wait at the guard spot before each laser attack begins.
		m_laserAttackCooldownTimer = 3;
		
		if(Vector3.Distance(m_transform.position, guardPosition.position) > m_agent.radius + 3)
		{
			m_agent.SetDestination(guardPosition.position);
		}
		
		m_handleState = State_Guard;
	}
	private void State_Guard()
	{
		// The laser cooldown only counts down while the agent is within its stopping distance of
		// the guard position.
		if(m_agent.remainingDistance <= m_agent.stoppingDistance)
		{
			//laser attack
			if(m_laserAttackCooldownTimer <= 0)
			{
				ExitState_Guard(EnterState_RangedAttack);
			}
			
			m_laserAttackCooldownTimer -= Time.deltaTime;
		}
		else if(Vector3.Angle(m_transform.forward, m_playerTransform.position - m_transform.position) > 20)
		{
			animationScript.RotateIdle(360 * GetDirection(m_transform.forward, m_playerTransform.position -  m_transform.position, Vector3.up));
		}
		else if(!m_agent.hasPath)
		{
			m_agent.SetDestination(guardPosition.position);
		}
		
		if(IsPlayerApproaching())
			ExitState_Guard(EnterState_MeleeAttack);
		
		if(m_curHealth <= 0)
			ExitState_Guard(EnterState_Killed);
	}
	private void ExitState_Guard(State targetState)
	{
		m_handleState = targetState;
	}

	private void EnterState_PickUpStone()
	{
		m_agent.Stop();

		// If the stone is not already active, it is placed at the pickup point as a kinematic body
		// with gravity off, so it stays put for the animation.
		if(!stonePickup.gameObject.activeInHierarchy)
		{
			stonePickup.transform.position = m_curStonePickupPos.position;
			stonePickup.rigidbody.isKinematic = true;
			stonePickup.rigidbody.useGravity = false;
			stonePickup.gameObject.SetActive(true);
		}
		
		m_handleState = State_PickUpStone;
	}
	private void State_PickUpStone()
	{
		// The boss waits for animationScript.HasStone. It turns toward the pickup point until
		// within 20 degrees and then plays the pickup animation.
		if(!animationScript.HasStone)
		{
			if(Vector3.Angle(m_transform.forward, m_curStonePickupPos.position -  m_transform.position) > 20)
			{
				animationScript.RotateIdle(360 * GetDirection(m_transform.forward, m_curStonePickupPos.position -  m_transform.position, Vector3.up));
			}
			else
			{
				animationScript.PlayPickUpStoneAnimation();
			}
		}
		else
		{
			ExitState_PickUpStone(EnterState_RangedAttack);
		}
	}
	private void ExitState_PickUpStone(State targetState)
	{
		m_handleState = targetState;
	}
	
	private void EnterState_GrabArm()
	{
		// The phase target is invincible and untargetable during the grab. A 2-second delay comes
		// before the approach, and a 13-second failsafe covers the approach itself.
		m_agent.Stop();

		//set targetable
		attackStates[m_curAttackStateID].targetable.IsInvincible = true;
		attackStates[m_curAttackStateID].targetable.SetIsTargetable(false);

		m_grabHandCooldownTimer = 2;
		m_grabArmFailsafeTimer = 13;

		m_pickupAnimPlaying = false;
		m_hasArmPickedUp = false;
		
		m_handleState = State_GrabArm;
	}
	private void State_GrabArm()
	{
		//set initial position && speed
		if(m_grabHandCooldownTimer < 0)
		{
			m_moveTargetPos = leftArm.position;
			
			// The boss walks toward the arm until it is within 5 units. Only then does the pickup
			// part begin.
			if(Vector3.Distance(m_moveTargetPos, m_transform.position) > 5)
			{
				// If 13 seconds of approach pass without reaching the arm, the arm is moved to its
				// holder so the grab can finish.
				if(m_grabArmFailsafeTimer <= 0)
					leftArm.position = leftArmHolder.position;
				
				m_grabArmFailsafeTimer -= Time.deltaTime;

				//end position pos to closest when first enter
				if(!m_leftArmPosChecked)
				{
					RaycastHit hit;
					// On the first pass, a linecast runs from the holder to the arm. If anything
					// in grabHandCollisionLayers lies between them, the arm is moved to the hit
					// point and its velocity is zeroed.
					if(Physics.Linecast(leftArmHolder.position, leftArm.position, out hit, grabHandCollisionLayers))
					{
						leftArm.position = hit.point;
						leftArm.rigidbody.velocity = Vector3.zero;
					}
					
					m_leftArmPosChecked = true;
				}

				
				if(Vector3.Angle(m_transform.forward, m_moveTargetPos - m_transform.position) > 20)
				{
					animationScript.RotateIdle(360 * GetDirection(m_transform.forward, m_moveTargetPos - m_transform.position, Vector3.up));
				}
				else
				{
					m_agent.SetDestination(m_moveTargetPos);
				}
			}
			else
			{
				m_agent.Stop();

				// The pickup animation starts only once. OnArmPickup sets m_hasArmPickedUp, which
				// ends the state.
				if(!m_pickupAnimPlaying)
				{
					animationScript.PlayPickUpArmAnimation();
					m_pickupAnimPlaying = true;
				}
				
				if(m_hasArmPickedUp)
				{
					ExitState_GrabArm(m_stateMoveType[attackStates[m_curAttackStateID].moveType]);
				}
				else
				{
					// Until the pickup happens, a force of 10 pulls the arm toward the holder
					// while it is more than 3 units from the boss. Its rotation eases toward the
					// holder at 3 times the frame time.
					if(Vector3.Distance(leftArm.position, m_transform.position) > 3)
					{
						leftArm.rigidbody.AddForce((leftArmHolder.position - leftArm.position).normalized * 10, ForceMode.Force);
					}
					leftArm.rotation = Quaternion.Slerp(leftArm.rotation, leftArmHolder.rotation, 3 * Time.deltaTime);
				}
			}
		}

		m_grabHandCooldownTimer -= Time.deltaTime;
	}
	private void ExitState_GrabArm(State targetState)
	{
		//targetable
		attackStates[m_curAttackStateID].targetable.IsInvincible = false;
		attackStates[m_curAttackStateID].targetable.SetIsTargetable(true);

		m_shouldGrabArm = false;

		animationScript.StopPickUpArmAnimation();
	
		m_handleState = targetState;
	}

	private void EnterState_Cheer()
	{
		// The cheer sound plays once, and the state's timer decides when the cheer ends.
		animationScript.PlayCheerAnimation();

		cheerAudio.loop = false;
		cheerAudio.Play();

		m_tempCheerTimer = 2.6f;		//bit more than anim cheer clip length
	
		m_handleState = State_Cheer;
	}
	private void State_Cheer()
	{
		// The timer expiry check comes first, so a death or a pending grab on the same frame
		// overrides the return to movement.
		if(m_tempCheerTimer < 0)
		{
			ExitState_Cheer(m_stateMoveType[attackStates[m_curAttackStateID].moveType]);
		}

		m_tempCheerTimer -= Time.deltaTime;

		if(m_curHealth <= 0)
			ExitState_Cheer(EnterState_Killed);

		if(m_shouldGrabArm)
			ExitState_Cheer(EnterState_GrabArm);
	}
	private void ExitState_Cheer(State targetState)
	{
		animationScript.StopCheerAnimation();
		m_handleState = targetState;
	}

	private void EnterState_Killed()
	{
		// Hides the health UI and starts the killed animation. State_Killed then calls
		// StopKilledAnimation on every later frame.
		healthBar.enabled = false;
		healthFrame.enabled = false;

		animationScript.PlayKilledAnimation();

		m_handleState = State_Killed;
	}
	private void State_Killed()
	{
		animationScript.StopKilledAnimation();
	}
	private void ExitState_Killed(State targetState)
	{
	}

	#region utilities
	/// <summary>
	/// Returns the turn sign from fwd to targetDir in the horizontal plane. For fwd (0,0,1) and
	/// targetDir (1,0,0), the cross product is (0,1,0) and its dot with up is 1, so the result is
	/// +1. Parallel vectors, including a target directly behind, give 0.
	/// </summary>
	public float GetDirection ( Vector3 fwd , Vector3 targetDir , Vector3 up ) {
		//fwd will be a Vector3. You can use Vector3.forward or a transform's forward vector.
		//the same goes for targetDir
		//The up parameter is Vector3.up usually.
		
		
		fwd.y = 0;
		targetDir.y = 0;
		Vector3 perp = Vector3.Cross( fwd , targetDir );
		float dir = Vector3.Dot( perp , up );
		
		if ( dir > 0.0f ) {
			return 1.0f;
		} else if ( dir < 0.0f ) {
			return -1.0f;
		} else {
			return 0.0f;
		}
	}
	#endregion

	private void SetNextAttackState()
	{
		m_agent.Stop();

		// The call from Start finds the target untargetable, so it enables that target and
		// subscribes. Calls from HandleHitByPlayer find it targetable, so they retire the phase
		// and move to the next one.
		if(!attackStates[m_curAttackStateID].targetable.GetIsTargetable())
		{
			attackStates[m_curAttackStateID].targetable.SetIsTargetable(true);
			attackStates[m_curAttackStateID].targetable.onHitByPlayer += HandleHitByPlayer;
		}
		else
		{
			attackStates[m_curAttackStateID].targetable.SetIsTargetable(false);
			attackStates[m_curAttackStateID].targetable.onHitByPlayer -= HandleHitByPlayer;
			
			if(attackStates[m_curAttackStateID].handBone != null)
			{
				// Scaling the bone to zero hides the attached hand. The separate hand object is
				// matched to the bone's rotation, detached, activated and flung by a force applied
				// at its offset from the boss.
				attackStates[m_curAttackStateID].handBone.localScale = Vector3.zero;
				attackStates[m_curAttackStateID].hand.transform.rotation = attackStates[m_curAttackStateID].handBone.rotation;
				attackStates[m_curAttackStateID].hand.transform.parent = null;
				attackStates[m_curAttackStateID].hand.SetActive(true);
				attackStates[m_curAttackStateID].hand.rigidbody.AddForceAtPosition(m_transform.forward * 200 + m_transform.up * 250 + -m_transform.right * 100, attackStates[m_curAttackStateID].hand.transform.position - transform.position);
				
				for(int i=0;i<handExplosionParticles.Length;i++)
				{
					handExplosionParticles[i].transform.position = attackStates[m_curAttackStateID].handBone.position;
					handExplosionParticles[i].Play();
				}
			}

			m_curAttackStateID++;

			//next atk is left one, trigger grab
			animationScript.ResetAnimationState();
			// A OneHand melee in the next phase sets the pending grab. That phase's target is then
			// made targetable and subscribed, and its melee type recorded.
			if(m_curAttackStateID < attackStates.Length)
			{
				//if switching atk to dump truck, trigger arm pick up
				if(attackStates[m_curAttackStateID].meleeType == Enemy_Boss_Granzilla_Animator.MeleeAnimationType.OneHand)
				{
					m_shouldGrabArm = true;
				}

				attackStates[m_curAttackStateID].targetable.SetIsTargetable(true);
				attackStates[m_curAttackStateID].targetable.onHitByPlayer += HandleHitByPlayer;
				m_curMeleeType = attackStates[m_curAttackStateID].meleeType;
			}
			else
			{
				// With no phases left, the last ranged attack is stopped and the killed state is
				// entered on the next Update.
				attackStates[attackStates.Length - 1].rangedAttack.Stop();
				m_handleState = EnterState_Killed;
			}
		}
	}

	private void EnableBossRagdoll()
	{
		// Swaps the boss for its ragdoll at the ragdoll anchor and gives each direct child that
		// has a rigidbody an impulse of 30 along the anchor's forward direction. Deeper
		// descendants get no force.
		bossObject.SetActive(false);

		bossRagdoll.transform.position = bossRagdollPoition.position;
		bossRagdoll.SetActive(true);

		//add force
		for(int i=0;i<bossRagdoll.transform.childCount;i++)
		{
			if(bossRagdoll.transform.GetChild(i).rigidbody)
			{
				bossRagdoll.transform.GetChild(i).rigidbody.AddForce(bossRagdollPoition.forward * 30, ForceMode.Impulse);
			}
		}
	}

	private void PlayEndCutscene()
	{
		// Invoke finds the method by its name string after 2 seconds, so renaming
		// PlayEndCutsceneDelayed would stop it from running.
		Invoke("PlayEndCutsceneDelayed", 2);
	}

	private void PlayEndCutsceneDelayed()
	{
		TP_Camera.Instance.fadeOutTime = 1;
		granzillaObjective.SetComplete();
	}

	#region events
	private void HandleHitByPlayer(Vector3 hitDirection)
	{
		// Health is summed again from every phase target. For example, 80, 100 and 50 of 250 gives
		// a fill of 0.92. The current phase is retired when its own target reaches zero.
		m_curHealth = 0;
		for(int i=0;i<attackStates.Length;i++)
		{
			m_curHealth += attackStates[i].targetable.CurHealth;
		}
		healthBar.fillAmount = (float)m_curHealth / (float)m_maxHealth;

		if(attackStates[m_curAttackStateID].targetable.CurHealth <= 0)
		{
			SetNextAttackState();
		}
	}
	#endregion

	public void OnArmPickup()
	{
		// Makes the arm kinematic, snaps it to the holder and parents it to the holder's parent.
		// It then sets the flag that State_GrabArm waits for.
		leftArm.rigidbody.isKinematic = true;
		leftArm.rigidbody.useGravity = false;

		//local pos
		leftArm.position = leftArmHolder.position;
		leftArm.rotation = leftArmHolder.rotation;
		leftArm.parent = leftArmHolder.parent;

		m_hasArmPickedUp = true;
	}

	private bool IsPlayerApproaching()
	{
		if(m_curAttackStateID < attackStates.Length)
		{
			// Uses the player's position plus their move vector. The boss counts as approached
			// when that point lies horizontally within the agent radius plus the phase's melee
			// distance, for example 2 + 3, which squares to 25.
			Vector3 dir = m_transform.position - (m_playerTransform.position + m_playerController.motorScript.MoveVector);
			dir.y = 0;
			float distSqr = m_agent.radius + attackStates[m_curAttackStateID].meleeAttack.distance;
			distSqr *= distSqr;
			if(dir.sqrMagnitude < distSqr)
			{
				return true;
			}
		}

		return false;
	}

	private void HandlePlayerRespawn()
	{
		//unregister action
		if(m_curAttackStateID < attackStates.Length)
			attackStates[m_curAttackStateID].targetable.onHitByPlayer -= HandleHitByPlayer;

		// Every phase is restored: hand bones at full scale, and targets targetable, not
		// invincible and respawned.
		for(int i=0;i<attackStates.Length;i++)
		{
			if(attackStates[i].handBone != null)
			{
				attackStates[i].handBone.localScale = Vector3.one;
			}
			
			attackStates[i].targetable.SetIsTargetable(true);
			attackStates[i].targetable.IsInvincible = false;
			attackStates[i].targetable.Spawn();
		}

		//reset parameter
		m_transform.position = m_startPos;
		m_transform.rotation = m_startRot;

		//clear list
		room.HealthList.Clear();

		m_shouldGrabArm = false;
		m_hasArmPickedUp = false;
		m_leftArmPosChecked = false;
		
		leftArm.rigidbody.isKinematic = false;
		leftArm.rigidbody.useGravity = true;
		leftArm.gameObject.SetActive(false);

		m_handleState = EnterState_Idle;

		m_maxHealth = 0;
		foreach(AttackState atkState in attackStates)
		{
			m_maxHealth += atkState.targetable.maxHealth;
		}

		m_curHealth = 0;
		for(int i=0;i<attackStates.Length;i++)
		{
			m_curHealth += attackStates[i].targetable.CurHealth;
		}
		// The fill comes from the respawned targets' health. The bar then stays hidden until
		// EnterState_Idle shows it again with current over max.
		healthBar.fillAmount = (float)m_curHealth / (float)m_maxHealth;

		m_curHealth =  m_maxHealth;

		healthBar.enabled = false;
		healthFrame.enabled = false;

		// Start resets the phase and waypoint indices and the stone pickup point, makes every
		// target untargetable again, and then subscribes and enables phase 0.
		Start();
	}
}
