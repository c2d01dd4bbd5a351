/*
 * Runs a ground enemy in the chopper scene with two states, Move and Attack. In Move it wanders by
 * NavMeshAgent to random points around wanderTarget while the level controller's chopper animation
 * is not Idle. Otherwise it heads to moveTarget and counts down toward an attack while the player
 * is within m_fireDist. Each Move update maps local velocity to a Direction, then to an
 * AnimationState, then to a cross-faded clip whose speed follows the movement. Attack stops the
 * agent, turns toward the player, blends in the aim clip and fires the weapon for m_attackTime
 * seconds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Enemy_ChopperScene_Controller : MonoBehaviour
{
	#region Consts
	/// <summary>
	/// An attack lasts 3 s and the attack countdown is 5 s; 20 units serves as both the fire range
	/// and the wander radius.
	/// </summary>
	const float m_attackTime = 3f;
	const float m_attackDelay = 5f;
	const float m_fireDist = 20f;
	#endregion

	#region Structs
	/// <summary>
	/// Inspector pairing of an AnimationState with its clip; Awake turns the array into a lookup
	/// from state to clip name.
	/// </summary>
	[Serializable]
	public class MoveAnimation
	{
		public AnimationState direction;
		public AnimationClip animClip;
	}
	#endregion

	#region enums
	public enum AnimationState
	{
		Idle,
		WalkForward,
		RunForward,
		WalkBackward,
		RunBackward,
		WalkLeft,
		WalkRight,
		WalkLeftForward,
		WalkRightForward,
		WalkLeftBackward,
		WalkRightBackward,
	}

	public enum Direction
	{
		Stationary,
		Forward,
		Backward,
		Left,
		Right,
		LeftForward,
		RightForward,
		LeftBackward,
		RightBackward,
	}

	enum EnemyState
	{
		Move,
		Attack,
	}
	#endregion

	#region public members
	public NavMeshAgent agent;

	public Transform moveTarget;
	public Transform wanderTarget;
	public Transform playerTransform;
	public Transform enemyMeshTransform;
	public Transform enemyMixingSpine;

	public AnimationClip fireAnimClip;
	public AnimationClip aimAnimClip;

	public Enemy_ChopperScene_WeaponBase weapon;

	public MoveAnimation[] moveAnimations;
	#endregion

	#region private members
	Transform m_transform;
	Animation m_animation;
	Chopper_Health m_playerHealth;

	float m_moveAnimSpeedModifier = 1f;
	float m_fireTimer = m_attackTime;
	float m_attackDelayTimer = m_attackDelay;
	float m_moveAnimSpeed;

	Dictionary<AnimationState, string> m_moveAnimations;

	EnemyState m_curState;

	#endregion

	#region properties
	public Direction MoveDirection { get; set; }
	public AnimationState State { get; set; }
	#endregion

	#region unity functions
	void Awake()
	{
		// Add throws if two entries share a direction, and a state with no entry makes the lookup
		// in its animation method throw.
		m_moveAnimations = new Dictionary<AnimationState, string>();
		foreach (MoveAnimation move in moveAnimations)
		{
			m_moveAnimations.Add(move.direction, move.animClip.name);
		}

		m_animation = enemyMeshTransform.GetComponent<Animation>();
		m_playerHealth = playerTransform.GetComponent<Chopper_Health>();
		// Gives the weapon the player's health component, which FireWeapon needs before its first
		// shot.
		weapon.playerHealth = m_playerHealth;

		m_transform = transform;
	}

	void OnEnable()
	{
		if (wanderTarget != null)
		{
			// The x and z offsets come from separate insideUnitCircle samples scaled by
			// m_fireDist, so each lies within 20 units of wanderTarget.
			Vector3 newDest = wanderTarget.position + new Vector3(UnityEngine.Random.insideUnitCircle.x * m_fireDist, 0f, UnityEngine.Random.insideUnitCircle.y * m_fireDist);
			agent.SetDestination(newDest);
		}

		// With a zero delay, the first attack can start on the first update the player is in
		// range.
		m_attackDelayTimer = 0f;
		m_fireTimer = m_attackTime;
		m_curState = EnemyState.Move;
	}

	void OnDisable()
	{

	}

	void OnDestroy()
	{

	}

	void Start()
	{
		// Mixing transforms limit the fire and aim clips to the spine and its children, so they
		// play over the leg animation.
		m_animation[fireAnimClip.name].AddMixingTransform(enemyMixingSpine);
		m_animation[aimAnimClip.name].AddMixingTransform(enemyMixingSpine);
	}

	void Update()
	{
		if (m_curState == EnemyState.Move)
		{
			if (Level_Skytek_ChopperSceneController.Instance.AnimState != Level_Skytek_ChopperSceneController.ChopperAnimationState.Idle)
			{
				// A new wander point is chosen only when the agent has no path and is within
				// stopping distance.
				if(agent.remainingDistance <= agent.stoppingDistance && !agent.hasPath)
				{
					Vector3 newDest = wanderTarget.position + new Vector3(UnityEngine.Random.insideUnitCircle.x * m_fireDist, 0f, UnityEngine.Random.insideUnitCircle.y * m_fireDist);
					agent.SetDestination(newDest);
				}
			}
			else
			{
				if (Vector3.Distance(moveTarget.position, m_transform.position) > 1f)
				{
					if (!agent.hasPath)
					{
						agent.SetDestination(moveTarget.position);
					}
				}

				// The countdown runs only while the player is within 20 units; after an attack it
				// is reset to 5 s, so the next attack needs 5 s of in-range time.
				if (Vector3.Distance(playerTransform.position, m_transform.position) <= m_fireDist)
				{
					if (m_attackDelayTimer <= 0f)
					{
						m_curState = EnemyState.Attack;
						m_attackDelayTimer = m_attackDelay;
					}

					m_attackDelayTimer -= Time.deltaTime;
				}
			}

			DetermineMoveDirection();
			DetermineCurrentState();
			ProcessCurrentState();
		}
		else if (m_curState == EnemyState.Attack)
		{
			// When the 3 s run out, the state returns to Move and the aim clip's weight and time
			// are set back to zero.
			if (m_fireTimer <= 0f)
			{
				m_curState = EnemyState.Move;
				m_fireTimer = m_attackTime;
				m_animation[aimAnimClip.name].weight = 0f;
				m_animation[aimAnimClip.name].time = 0f;
			}

			agent.Stop();

			Vector3 dir = playerTransform.position - m_transform.position;
			dir.y = 0f;
			Quaternion lookRot = Quaternion.LookRotation(dir);
			m_transform.rotation = Quaternion.Slerp(m_transform.rotation, lookRot, 5f * Time.deltaTime);

			m_fireTimer -= Time.deltaTime;

			m_animation[aimAnimClip.name].weight = 10f;
			// ClampForever holds the aim clip on its last frame instead of looping it or stopping.
			m_animation[aimAnimClip.name].wrapMode = WrapMode.ClampForever;
			m_animation.CrossFade(aimAnimClip.name);

			// Called on every attack update; the weapon's own timer limits how often it actually
			// shoots.
			weapon.FireWeapon();
		}
	}

	void LateUpdate()
	{
		
	}
	#endregion

	#region public functions

	/// <summary>
	/// Uses normalized velocity in local space, from the agent when it is enabled and otherwise
	/// from the rigidbody; +z is forward, +x is right. A diagonal needs a sideways part beyond 0.3,
	/// so local (0.5, 0, 0.87) gives RightForward and (0.2, 0, 0.98) gives Forward. Forward and
	/// backward take priority over pure left or right, and zero velocity gives Stationary.
	/// </summary>
	public void DetermineMoveDirection()
	{
		bool isForward = false;
		bool isBackward = false;
		bool isLeft = false;
		bool isRight = false;

		Vector3 localVelocity = Vector3.zero;
		if (agent.enabled)
		{
			localVelocity = m_transform.InverseTransformDirection(agent.velocity.normalized);
		}
		else
		{
			localVelocity = m_transform.InverseTransformDirection(rigidbody.velocity.normalized);
		}

		if (localVelocity.z > 0f)
		{
			isForward = true;
		}
		if (localVelocity.z < 0f)
		{
			isBackward = true;
		}
		if (localVelocity.x > 0f)
		{
			isRight = true;
		}
		if (localVelocity.x < 0f)
		{
			isLeft = true;
		}

		//Determine direction
		if(isForward)
		{
			//Check for LeftForward or RightForward
			if (isLeft && localVelocity.x < -0.3f)
			{
				MoveDirection = Direction.LeftForward;
			}
			else if (isRight && localVelocity.x > 0.3f)
			{
				MoveDirection = Direction.RightForward;
			}
			else
			{
				MoveDirection = Direction.Forward;
			}

		}
		else if(isBackward)
		{
			//Check for LeftBackward or RightBackward
            if (isLeft && localVelocity.x < -0.3f)
            {
                MoveDirection = Direction.LeftBackward;
            }
            else if (isRight && localVelocity.x > 0.3f)
            {
                MoveDirection = Direction.RightBackward;
            }
            else
            {
                MoveDirection = Direction.Backward;
            }
		}
		else if(isLeft)
		{
			MoveDirection = Direction.Left;
		}
		else if(isRight)
		{
			MoveDirection = Direction.Right;
		}
		else
		{
			MoveDirection = Direction.Stationary;
		}
	}

	/// <summary>
	/// Maps each Direction to its walk state one to one; the run clips are picked later by speed.
	/// </summary>
	void DetermineCurrentState()
	{
		switch(MoveDirection)
		{
			case Direction.Stationary:
				State = AnimationState.Idle;
				break;
			case Direction.Forward:
				State = AnimationState.WalkForward;
				break;
			case Direction.Backward:
				State = AnimationState.WalkBackward;
				break;
			case Direction.Left:
				State = AnimationState.WalkLeft;
				break;
			case Direction.Right:
				State = AnimationState.WalkRight;
				break;
			case Direction.LeftForward:
				State = AnimationState.WalkLeftForward;
				break;
			case Direction.RightForward:
				State = AnimationState.WalkRightForward;
				break;
			case Direction.LeftBackward:
				State = AnimationState.WalkLeftBackward;
				break;
			case Direction.RightBackward:
				State = AnimationState.WalkRightBackward;
				break;
		}
	}

	void ProcessCurrentState()
	{
		// Speed is read from the same source as the direction, so the clip speed matches the
		// motion that was measured.
		if (agent.enabled)
		{
			m_moveAnimSpeed = agent.velocity.magnitude;
		}
		else
		{
			m_moveAnimSpeed = rigidbody.velocity.magnitude;
		}

		switch(State)
		{
			case AnimationState.Idle:
				Idle();
				break;
			case AnimationState.WalkForward:
				WalkForward();
				break;
			case AnimationState.WalkBackward:
				WalkBackward();
				break;
			case AnimationState.WalkLeft:
				WalkLeft();
				break;
			case AnimationState.WalkRight:
				WalkRight();
				break;
			case AnimationState.WalkLeftForward:
				WalkLeftForward();
				break;
			case AnimationState.WalkRightForward:
				WalkRightForward();
				break;
			case AnimationState.WalkLeftBackward:
				WalkRightForward();
				break;
			case AnimationState.WalkRightBackward:
				WalkLeftForward();
				break;
		}
	}

	void Idle()
	{
		m_animation.CrossFade(m_moveAnimations[AnimationState.Idle]);
	}

	void WalkForward()
	{
		// Below 2 units per second the walk clip plays at 4 times speed/agent.speed, and otherwise
		// the run clip plays at 2 times. With agent.speed 4, moving at 1 gives walk speed 1 and
		// moving at 3 gives run speed 1.5.
		if(agent.velocity.magnitude < 2f)
		{
			m_animation.CrossFade(m_moveAnimations[AnimationState.WalkForward]);
            m_animation[m_moveAnimations[AnimationState.WalkForward]].speed = (m_moveAnimSpeed / agent.speed * 4f) * m_moveAnimSpeedModifier;
		}
		else
		{
			m_animation.CrossFade(m_moveAnimations[AnimationState.RunForward]);
            m_animation[m_moveAnimations[AnimationState.RunForward]].speed = (m_moveAnimSpeed / agent.speed * 2f) * m_moveAnimSpeedModifier;
		}
	}

	void WalkBackward()
	{
        if (agent.velocity.magnitude < 2f)
        {
            m_animation.CrossFade(m_moveAnimations[AnimationState.WalkBackward]);
            m_animation[m_moveAnimations[AnimationState.WalkBackward]].speed = (m_moveAnimSpeed / agent.speed * 4f) * m_moveAnimSpeedModifier;
        }
        else
        {
            m_animation.CrossFade(m_moveAnimations[AnimationState.RunBackward]);
            m_animation[m_moveAnimations[AnimationState.RunBackward]].speed = (m_moveAnimSpeed / agent.speed * 2f) * m_moveAnimSpeedModifier;
        }
	}

	void WalkLeft()
	{
		// The side and diagonal clips use the factor 2 only and have no run variant.
		m_animation.CrossFade(m_moveAnimations[AnimationState.WalkLeft]);
        m_animation[m_moveAnimations[AnimationState.WalkLeft]].speed = (m_moveAnimSpeed / agent.speed * 2f) * m_moveAnimSpeedModifier;
	}

	void WalkRight()
	{
		m_animation.CrossFade(m_moveAnimations[AnimationState.WalkRight]);
        m_animation[m_moveAnimations[AnimationState.WalkRight]].speed = (m_moveAnimSpeed / agent.speed * 2f) * m_moveAnimSpeedModifier;
	}

	void WalkLeftForward()
	{
		m_animation.CrossFade(m_moveAnimations[AnimationState.WalkLeftForward]);
        m_animation[m_moveAnimations[AnimationState.WalkLeftForward]].speed = (m_moveAnimSpeed / agent.speed * 2f) * m_moveAnimSpeedModifier;
	}

	void WalkRightForward()
	{
		m_animation.CrossFade(m_moveAnimations[AnimationState.WalkRightForward]);
        m_animation[m_moveAnimations[AnimationState.WalkRightForward]].speed = (m_moveAnimSpeed / agent.speed * 2f) * m_moveAnimSpeedModifier;
	}
	#endregion
}
