/*
 * Drives a human enemy's legacy Animation component on two tracks. Locomotion picks a walk or run
 * clip from the local velocity of the agent, or of the rigidbody when the agent is disabled.
 * Actions run as a delegate state machine. Public setters such as FireWeapon only change
 * m_currentActionState and remember the previous state. On the next Update the running State
 * method notices the change and installs the target's Enter method, which in turn installs its own
 * per-frame State method. Action clips play on higher layers, mostly mixed from the spine up, so
 * they overlay the legs.
 */
using UnityEngine;
using System.Collections.Generic;

public class Enemy_Animator_Human : Enemy_Animator_Base
{
	public Enemy_Controller_Base enemyController;
	public NavMeshAgent agent;

	//Mesh's
	public Transform enemyMeshTransform;
	public Transform enemyMixingSpine;

	//Animation Clips
	public MoveAnimation[] moveAnimations;
	public WeaponAnimation[] weaponAnimations;
	public AnimationClip[] meleeAnimations;
	public AnimationClip[] hitAnimations;
	public AnimationClip[] cheerAnimations;
	public AnimationClip reloadAnimation;
	public AnimationClip jumpFenceAnimation;

	private ActionAnimationHandler m_handleActionState;
	private Transform m_transform;
	private Animation m_animation;

	/// <summary>
	/// These map weapon animation types and locomotion states to clip names; Awake's Add throws if
	/// two entries share a key.
	/// </summary>
	private Dictionary<FireAnimationType, string> m_fireAnimations;
	private Dictionary<FireAnimationType, string> m_aimAnimations;
	private Dictionary<AnimationState, string> m_moveAnimations;

	private Enemy_Weapon_Base m_weapon;

	/// <summary>
	/// Null until an action state picks a clip; Update applies m_actionAnimSpeed to whichever clip
	/// is named here.
	/// </summary>
	private string m_curActionName;

	//State's
	private ActionAnimationState m_currentActionState;
	private ActionAnimationState m_previousActionState;

	/// <summary>
	/// Maps each action state to its Enter method; Reload is present only when reloadAnimation is
	/// assigned.
	/// </summary>
	private Dictionary<ActionAnimationState, ActionAnimationHandler> m_actionStateHendlers;

	/// <summary>
	/// Speed of the agent or rigidbody, divided by agent.speed to scale locomotion clips.
	/// </summary>
	private float m_moveAnimSpeed;
	/// <summary>
	/// Fire derives this from the fire rate, Panic and Cheer set it to 2, and their exits reset it
	/// to 1.
	/// </summary>
	private float m_actionAnimSpeed = 1.0f;
	/// <summary>
	/// Locomotion clips update only while this is true; JumpFence clears it.
	/// </summary>
	private bool m_updateMoveAnimation;

	/// <summary>
	/// The random start chosen in EnterState_Hit always leaves at least this many seconds of the
	/// hit clip to play.
	/// </summary>
	public float hitTime = 0.2f;

	//State enums
	public delegate void ActionAnimationHandler();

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
		RightBackward
	}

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
		WalkRightBackward
	}

	public enum ActionAnimationState
	{
		Idle,
		Fire,
		Aim,
		Melee,
		Hit,
		Panic,
		Cheer,
		Reload,
		JumpFence
	}

	[System.Serializable]
	public class WeaponAnimation
	{
		public FireAnimationType type;
		public AnimationClip fireAnimation;
		public AnimationClip aimAnimation;
	}

	[System.Serializable]
	public class MoveAnimation
	{
		public AnimationState direction;
		public AnimationClip animClip;
	}

	//Properties
	public Direction MoveDirection { get; set; }

	public AnimationState State { get; set; }

	//MonoBehaviour functions
	protected override void Awake()
	{
		if (!enemyController)
		{
			enemyController = GetComponent<Enemy_Controller_Base>();
		}

		if ( agent == null )
		{
			agent = GetComponent<NavMeshAgent>();
		}

		if (m_animation == null)
		{
			// The Animation component is read from the mesh child, not from this object.
			m_animation = enemyMeshTransform.GetComponent<Animation>();
		}

		m_aimAnimations = new Dictionary<FireAnimationType, string>();
		m_fireAnimations = new Dictionary<FireAnimationType, string>();
		m_moveAnimations = new Dictionary<AnimationState, string>();

		// Each weapon entry needs both clips assigned, since reading .name on a missing clip
		// throws.
		foreach (var anim in weaponAnimations)
		{
			m_aimAnimations.Add(anim.type, anim.aimAnimation.name);
			m_fireAnimations.Add(anim.type, anim.fireAnimation.name);
		}

		foreach (var anim in moveAnimations)
		{
			m_moveAnimations.Add(anim.direction, anim.animClip.name);
		}

		m_transform = transform;

		// Mixing transforms need m_animation, so this runs after it is found.
		SetMixingTransforms();

		//Populate State Dictionary
		m_actionStateHendlers = new Dictionary<ActionAnimationState, ActionAnimationHandler>();
		m_actionStateHendlers.Add(ActionAnimationState.Idle, new ActionAnimationHandler(EnterState_Idle));
		m_actionStateHendlers.Add(ActionAnimationState.Fire, new ActionAnimationHandler(EnterState_Fire));
		m_actionStateHendlers.Add(ActionAnimationState.Aim, new ActionAnimationHandler(EnterState_Aim));
		m_actionStateHendlers.Add(ActionAnimationState.Melee, new ActionAnimationHandler(EnterState_Melee));
		m_actionStateHendlers.Add(ActionAnimationState.Hit, new ActionAnimationHandler(EnterState_Hit));
		m_actionStateHendlers.Add(ActionAnimationState.Panic, new ActionAnimationHandler(EnterState_Panic));
		m_actionStateHendlers.Add(ActionAnimationState.Cheer, new ActionAnimationHandler(EnterState_Cheer));
		m_actionStateHendlers.Add(ActionAnimationState.JumpFence, new ActionAnimationHandler(EnterState_JumpFence));
		// SetReloadAnimation also refuses to enter Reload without a clip, so the state lookups
		// never ask for a Reload handler that was not registered.
		if (reloadAnimation != null)
		{
			m_actionStateHendlers.Add(ActionAnimationState.Reload, new ActionAnimationHandler(EnterState_Reload));
		}

		// The first Update runs EnterState_Idle, which enables locomotion and installs State_Idle.
		m_handleActionState = new ActionAnimationHandler(EnterState_Idle);
	}

	protected override void Update()
	{
		if (m_handleActionState != null)
		{
			// The handler runs first so that a newly chosen clip receives its speed in the same
			// frame.
			m_handleActionState();
			
			if (m_curActionName != null)
			{
				this.m_animation[m_curActionName].speed = m_actionAnimSpeed * m_moveAnimSpeedModifier;
			}
		}

		//Update the locomotion animation
		if (m_updateMoveAnimation)
		{
			//Determine move direction
			DetermineMoveDirection();

			//Determine state based on move direction 
			DetermineCurrentState();

			//Process current state
			ProcessCurrentState();
		}
	}

	protected override void LateUpdate() { }

	#region Move Animations
	public void DetermineMoveDirection()
	{
		var forward = false;
		var backward = false;
		var left = false;
		var right = false;
		Vector3 moveDirection = Vector3.zero;

		//Get the local move direction
		if (agent.enabled)
		{
			// Normalizing and converting to local space makes z the forward/back component and x
			// the right/left component relative to facing, ignoring speed.
			moveDirection = m_transform.InverseTransformDirection(agent.velocity.normalized);
		}
		else
		{
			moveDirection = m_transform.InverseTransformDirection(this.rigidbody.velocity.normalized);
		}

		if (moveDirection.z > 0)
		{
			forward = true;
		}

		if (moveDirection.z < 0)
		{
			backward = true;
		}

		if (moveDirection.x > 0)
		{
			right = true;
		}

		if (moveDirection.x < 0)
		{
			left = true;
		}

		// A diagonal is chosen only when the sideways part exceeds 0.3. For example, local (0.2,
		// 0, 0.98) gives Forward and (-0.5, 0, 0.87) gives LeftForward. Zero velocity normalizes
		// to zero and gives Stationary.
		if (forward)
		{
			if (left && moveDirection.x < -0.3f)
			{
				MoveDirection = Direction.LeftForward;
			}
			else if (right && moveDirection.x > 0.3f)
			{
				MoveDirection = Direction.RightForward;
			}
			else
			{
				MoveDirection = Direction.Forward;
			}
		}
		else if (backward)
		{
			if (left && moveDirection.x < -0.3f)
			{
				MoveDirection = Direction.LeftBackward;
			}
			else if (right && moveDirection.x > 0.3f)
			{
				MoveDirection = Direction.RightBackward;
			}
			else
			{
				MoveDirection = Direction.Backward;
			}
		}
		else if (left)
		{
			MoveDirection = Direction.Left;
		}
		else if (right)
		{
			MoveDirection = Direction.Right;
		}
		else
		{
			MoveDirection = Direction.Stationary;
		}
	}

	private void DetermineCurrentState()
	{
		// Run states are never chosen here; WalkForward and WalkBackward switch to the run clip
		// themselves.
		switch (MoveDirection)
		{
			case Direction.Stationary:
				{
					State = AnimationState.Idle;
					break;
				}
			case Direction.Forward:
				{
					State = AnimationState.WalkForward;
					break;
				}
			case Direction.Backward:
				{
					State = AnimationState.WalkBackward;
					break;
				}
			case Direction.Left:
				{
					State = AnimationState.WalkLeft;
					break;
				}
			case Direction.Right:
				{
					State = AnimationState.WalkRight;
					break;
				}
			case Direction.LeftForward:
				{
					State = AnimationState.WalkLeftForward;
					break;
				}
			case Direction.RightForward:
				{
					State = AnimationState.WalkRightForward;
					break;
				}
			case Direction.LeftBackward:
				{
					State = AnimationState.WalkLeftBackward;
					break;
				}
			case Direction.RightBackward:
				{
					State = AnimationState.WalkRightBackward;
					break;
				}
		}
	}

	private void ProcessCurrentState()
	{
		// The measured speed comes from whichever body drives movement, matching
		// DetermineMoveDirection.
		if (agent.enabled)
		{
			m_moveAnimSpeed = agent.velocity.magnitude;
		}
		else
		{
			m_moveAnimSpeed = this.rigidbody.velocity.magnitude;
		}

		switch (State)
		{
			case AnimationState.Idle:
				{
					Idle();
					break;
				}
			case AnimationState.WalkForward:
				{
					WalkForward();
					break;
				}
			case AnimationState.WalkBackward:
				{
					WalkBackward();
					break;
				}
			case AnimationState.WalkLeft:
				{
					WalkLeft();
					break;
				}
			case AnimationState.WalkRight:
				{
					WalkRight();
					break;
				}
			case AnimationState.WalkLeftForward:
				{
					WalkLeftForward();
					break;
				}
			case AnimationState.WalkRightForward:
				{
					WalkRightForward();
					break;
				}
			case AnimationState.WalkLeftBackward:
				{
					WalkRightForward();
					break;
				}
			case AnimationState.WalkRightBackward:
				{
					WalkLeftForward();
					break;
				}
		}
	}

	/// <summary>
	/// AddMixingTransform limits these clips to the spine and its children, so the legs keep
	/// playing locomotion underneath.
	/// </summary>
	private void SetMixingTransforms()
	{
		//Attack state animations
		foreach (var value in weaponAnimations)
		{
			m_animation[value.fireAnimation.name].AddMixingTransform(this.enemyMixingSpine);
			m_animation[value.aimAnimation.name].AddMixingTransform(this.enemyMixingSpine);
		}

		//Melee animations
		foreach (var value in meleeAnimations)
		{
			m_animation[value.name].AddMixingTransform(this.enemyMixingSpine);
		}

		//Hit animations
		foreach (var value in hitAnimations)
		{
			m_animation[value.name].AddMixingTransform(this.enemyMixingSpine);
		}

		//Reload Animations 
		if (reloadAnimation)
		{
			m_animation[reloadAnimation.name].AddMixingTransform(this.enemyMixingSpine);
		}
	}

	private void Idle()
	{
		m_animation.CrossFade(m_moveAnimations[AnimationState.Idle]);
	}

	private void WalkForward()
	{
		// At a velocity of 2 or more the run clip replaces the walk clip. For example, with
		// agent.speed 3.5 and velocity 1.75, the walk speed is 0.5 × 4 = 2 before the modifier; at
		// velocity 3.5, the run speed is 1 × 2 = 2.
		if (agent.velocity.magnitude < 2)
		{
			m_animation.CrossFade(m_moveAnimations[AnimationState.WalkForward]);
			m_animation[m_moveAnimations[AnimationState.WalkForward]].speed = (m_moveAnimSpeed / agent.speed) * 4.0f * m_moveAnimSpeedModifier;
		}
		else
		{
			m_animation.CrossFade(m_moveAnimations[AnimationState.RunForward]);
			m_animation[m_moveAnimations[AnimationState.RunForward]].speed = (m_moveAnimSpeed / agent.speed) * 2.0f * m_moveAnimSpeedModifier;
		}
	}

	private void WalkBackward()
	{
		if (agent.velocity.magnitude < 2)
		{
			m_animation.CrossFade(m_moveAnimations[AnimationState.WalkBackward]);
			m_animation[m_moveAnimations[AnimationState.WalkBackward]].speed = (m_moveAnimSpeed / agent.speed) * 4.0f * m_moveAnimSpeedModifier;
		}
		else
		{
			m_animation.CrossFade(m_moveAnimations[AnimationState.RunBackward]);
			m_animation[m_moveAnimations[AnimationState.RunBackward]].speed = (m_moveAnimSpeed / agent.speed) * 2.0f * m_moveAnimSpeedModifier;
		}
	}

	private void WalkLeft()
	{
		m_animation.CrossFade(m_moveAnimations[AnimationState.WalkLeft]);
		m_animation[m_moveAnimations[AnimationState.WalkLeft]].speed = (m_moveAnimSpeed / agent.speed) * 2.0f * m_moveAnimSpeedModifier;
	}

	private void WalkRight()
	{
		m_animation.CrossFade(m_moveAnimations[AnimationState.WalkRight]);
		m_animation[m_moveAnimations[AnimationState.WalkRight]].speed = (m_moveAnimSpeed / agent.speed) * 2.0f * m_moveAnimSpeedModifier;
	}

	private void WalkLeftForward()
	{
		m_animation.CrossFade(m_moveAnimations[AnimationState.WalkLeftForward]);
		m_animation[m_moveAnimations[AnimationState.WalkLeftForward]].speed = (m_moveAnimSpeed / agent.speed) * 2.0f * m_moveAnimSpeedModifier;
	}

	private void WalkRightForward()
	{
		m_animation.CrossFade(m_moveAnimations[AnimationState.WalkRightForward]);
		m_animation[m_moveAnimations[AnimationState.WalkRightForward]].speed = (m_moveAnimSpeed / agent.speed) * 2.0f * m_moveAnimSpeedModifier;
	}
	#endregion

	#region State Animations
	//State functions
	public override void ResetActionState()
	{
		// The running State method sees the change on its next check and moves to the Idle
		// handler.
		m_currentActionState = ActionAnimationState.Idle;
		m_previousActionState = ActionAnimationState.Idle;
	}

	public override void FireWeapon(bool isFiring)
	{
		if (isFiring)
		{
			// The already-in-state check stops a repeated call from overwriting the previous state
			// with Fire itself; calling with false restores the previous state whatever the
			// current one is.
			if (m_currentActionState != ActionAnimationState.Fire)
			{
				m_previousActionState = m_currentActionState;
				m_currentActionState = ActionAnimationState.Fire;
			}
		}
		else
		{
			m_currentActionState = m_previousActionState;
		}
	}

	public override void SetAimMode(bool isAiming)
	{
		if (isAiming)
		{
			if (m_currentActionState != ActionAnimationState.Aim)
			{
				m_previousActionState = m_currentActionState;
				m_currentActionState = ActionAnimationState.Aim;
			}
		}
		else
		{
			m_currentActionState = m_previousActionState;
		}
	}

	public void SetMeleeAnimation(bool inMelee)
	{
		if (inMelee)
		{
			if (m_currentActionState != ActionAnimationState.Melee)
			{
				m_previousActionState = m_currentActionState;
				m_currentActionState = ActionAnimationState.Melee;
			}
		}
		else
		{
			m_currentActionState = m_previousActionState;
		}
	}

	public override void SetHitAnimation(bool inHit)
	{
		if (inHit)
		{
			if (m_currentActionState != ActionAnimationState.Hit)
			{
				m_previousActionState = m_currentActionState;
				m_currentActionState = ActionAnimationState.Hit;
			}
		}
		else
		{
			m_currentActionState = m_previousActionState;
		}
	}

	public void SetPanicAnimation(bool inPanic)
	{
		if (inPanic)
		{
			if (m_currentActionState != ActionAnimationState.Panic)
			{
				m_previousActionState = m_currentActionState;
				m_currentActionState = ActionAnimationState.Panic;
			}
		}
		else
		{
			m_currentActionState = m_previousActionState;
		}
	}

	/// <summary>
	/// There is no off call; State_JumpFence leaves as soon as the jump clip is not playing.
	/// </summary>
	public void SetJumpFenceAnimation()
	{
		if (m_currentActionState != ActionAnimationState.JumpFence)
		{
			m_previousActionState = m_currentActionState;
			m_currentActionState = ActionAnimationState.JumpFence;
		}
	}

	public void SetCheerAnimation(bool inCheer)
	{
		if (inCheer)
		{
			if (m_currentActionState != ActionAnimationState.Cheer)
			{
				m_previousActionState = m_currentActionState;
				m_currentActionState = ActionAnimationState.Cheer;
			}
		}
		else
		{
			m_currentActionState = m_previousActionState;
		}
	}

	public void SetReloadAnimation(bool inReload)
	{
		if (inReload)
		{
			// Without a reload clip the request is ignored and the current state stays.
			if (m_currentActionState != ActionAnimationState.Reload && reloadAnimation != null)
			{
				m_previousActionState = m_currentActionState;
				m_currentActionState = ActionAnimationState.Reload;
			}
		}
		else
		{
			m_currentActionState = m_previousActionState;
		}
	}
	#endregion

	#region State Logic
	private void EnterState_Idle()
	{
		m_updateMoveAnimation = true;

		m_handleActionState = new ActionAnimationHandler(State_Idle);
	}

	private void State_Idle()
	{
		// A requested action is reached over two Updates: this frame installs its Enter method,
		// and the next frame runs it, which installs the per-frame State method.
		if ( m_currentActionState != ActionAnimationState.Idle)
		{
			ExitState_Idle(m_actionStateHendlers[m_currentActionState]);
		}
	}

	private void ExitState_Idle(ActionAnimationHandler targetState)
	{
		m_handleActionState = targetState;
	}

	private void EnterState_Fire()
	{
		// The weapon is read on entry, so a weapon change takes effect only when Fire is entered
		// again.
		m_weapon = enemyController.weapon;
		m_curActionName = m_fireAnimations[m_weapon.animationType];

		// Because this method sets Loop and the exit never resets it, only the first entry
		// rewinds; later entries continue from the clip's current time.
		if (m_animation[m_curActionName].wrapMode != WrapMode.Loop)
		{
			//Reset Animation
			m_animation.Rewind(m_curActionName);
		}
	
		m_animation[m_curActionName].wrapMode = WrapMode.Loop;
		// Fire and the other action clips use layer 10, above aim on 9 and locomotion on 0.
		m_animation[m_curActionName].layer = 10;

		//Calculate fire rate
		m_actionAnimSpeed = m_animation[m_curActionName].length / (60f / m_weapon.fireRatePerMinute);

		m_handleActionState = new ActionAnimationHandler(State_Fire);
	}

	private void State_Fire()
	{
		// CrossFade is called every frame so the clip stays faded in while the state lasts.
		m_animation.CrossFade(m_curActionName);
		if (m_currentActionState != ActionAnimationState.Fire)
		{
			ExitState_Fire(m_actionStateHendlers[m_currentActionState]);
		}
	}

	private void ExitState_Fire(ActionAnimationHandler targetState)
	{
		// Dropping the clip back to layer 0 stops it overriding locomotion.
		m_animation[m_curActionName].layer = 0;
		m_actionAnimSpeed = 1.0f;

		m_handleActionState = targetState;
	}

	private void EnterState_Aim()
	{
		m_weapon = enemyController.weapon;
		m_curActionName = m_aimAnimations[m_weapon.animationType];

		m_animation[m_curActionName].wrapMode = WrapMode.Clamp;
		m_animation[m_curActionName].layer = 9;

		m_handleActionState = new ActionAnimationHandler(State_Aim);
	}

	private void State_Aim()
	{
		m_animation.CrossFade(m_curActionName);
		if (m_currentActionState != ActionAnimationState.Aim)
		{
			ExitState_Aim(m_actionStateHendlers[m_currentActionState]);
		}
	}

	private void ExitState_Aim(ActionAnimationHandler targetState)
	{
		m_animation[m_curActionName].layer = 0;

		m_handleActionState = targetState;
	}

	private void EnterState_Melee()
	{
		//Get random melee animation
		m_curActionName = meleeAnimations[Random.Range(0, meleeAnimations.Length)].name;
		m_animation[m_curActionName].wrapMode = WrapMode.Once;
		m_animation.Rewind(m_curActionName);

		m_animation[m_curActionName].layer = 10;

		m_handleActionState = new ActionAnimationHandler(State_Melee);
	}

	private void State_Melee()
	{
		m_animation.CrossFade(m_curActionName);
		// Melee ends by itself at 85% of the clip and installs the previous state's handler
		// without waiting for SetMeleeAnimation(false).
		if (m_animation[m_curActionName].normalizedTime >= 0.85f)
		{
			ExitState_Melee(m_actionStateHendlers[m_previousActionState]);
		}
	}

	private void ExitState_Melee(ActionAnimationHandler targetState)
	{
		m_handleActionState = targetState;
	}

	private void EnterState_Hit()
	{
		m_curActionName = hitAnimations[Random.Range(0, hitAnimations.Length)].name;
		// For example, a 1.0 s clip with hitTime 0.2 starts somewhere between 0 and 0.8 s.
		m_animation[m_curActionName].time = Random.Range(0.0f, m_animation[m_curActionName].length - hitTime);
		m_animation[m_curActionName].layer = 10;

		m_handleActionState = new ActionAnimationHandler(State_Hit);
	}

	private void State_Hit()
	{
		m_animation.CrossFade(m_curActionName);
		if (m_currentActionState != ActionAnimationState.Hit)
		{
			ExitState_Hit(m_actionStateHendlers[m_currentActionState]);
		}
	}

	private void ExitState_Hit(ActionAnimationHandler targetState)
	{
		// The layer reset is skipped when no clip name has been set.
		if (!string.IsNullOrEmpty(m_curActionName))
		{
			m_animation[m_curActionName].layer = 0;
		}

		m_handleActionState = targetState;
	}

	private void EnterState_Panic()
	{
		m_curActionName = cheerAnimations[Random.Range(0, cheerAnimations.Length)].name;
		// Cheer clips get no spine mixing in SetMixingTransforms, so Panic adds it on entry and
		// ExitState_Panic removes it, which keeps Cheer full-body.
		m_animation[m_curActionName].AddMixingTransform(this.enemyMixingSpine);
		m_animation[m_curActionName].wrapMode = WrapMode.Loop;
		// Panic plays its clip at double speed until the exit resets the speed to 1.
		m_actionAnimSpeed = 2.0f;
		m_animation[m_curActionName].layer = 10;

		m_handleActionState = new ActionAnimationHandler(State_Panic);
	}

	private void State_Panic()
	{
		m_animation.CrossFade(m_curActionName);
		if (m_currentActionState != ActionAnimationState.Panic)
		{
			ExitState_Panic(m_actionStateHendlers[m_currentActionState]);
		}
	}

	private void ExitState_Panic(ActionAnimationHandler targetState)
	{
		m_animation[m_curActionName].RemoveMixingTransform(this.enemyMixingSpine);
		m_animation[m_curActionName].layer = 0;
		m_actionAnimSpeed = 1.0f;

		m_handleActionState = targetState;
	}

	private void EnterState_Cheer()
	{
		m_curActionName = cheerAnimations[Random.Range(0, cheerAnimations.Length)].name;
		m_animation[m_curActionName].wrapMode = WrapMode.Loop;
		m_actionAnimSpeed = 2.0f;
		m_animation[m_curActionName].layer = 10;

		m_handleActionState = new ActionAnimationHandler(State_Cheer);
	}

	private void State_Cheer()
	{
		m_animation.CrossFade(m_curActionName);
		if (m_currentActionState != ActionAnimationState.Cheer)
		{
			ExitState_Cheer(m_actionStateHendlers[m_currentActionState]);
		}
	}

	private void ExitState_Cheer(ActionAnimationHandler targetState)
	{
		m_animation[m_curActionName].layer = 0;
		m_actionAnimSpeed = 1.0f;

		m_handleActionState = targetState;
	}

	private void EnterState_Reload()
	{
		m_curActionName = reloadAnimation.name;
		m_animation[m_curActionName].wrapMode = WrapMode.Once;
		m_animation.Rewind(m_curActionName);

		m_animation[m_curActionName].layer = 10;

		m_handleActionState = new ActionAnimationHandler(State_Reload);
	}

	private void State_Reload()
	{
		m_animation.CrossFade(m_curActionName);
		// Like melee, reload ends at 85% of the clip and returns to the previous state's handler.
		if (m_animation[m_curActionName].normalizedTime >= 0.85f)
		{
			ExitState_Reload(m_actionStateHendlers[m_previousActionState]);
		}
	}

	private void ExitState_Reload(ActionAnimationHandler targetState)
	{
		m_handleActionState = targetState;
	}

	private void EnterState_JumpFence()
	{
		// Locomotion is paused so its cross-fades do not override the jump.
		m_updateMoveAnimation = false;

		m_handleActionState = new ActionAnimationHandler(State_JumpFence);
	}

	private void State_JumpFence()
	{
		// Once the jump clip has stopped, control returns to the previous state's handler.
		if (!m_animation.IsPlaying(jumpFenceAnimation.name))
		{
			ExitState_JumpFence(m_actionStateHendlers[m_previousActionState]);
		}
	}

	private void ExitState_JumpFence(ActionAnimationHandler targetState)
	{
		// Locomotion resumes on the next Update.
		m_updateMoveAnimation = true;

		m_handleActionState = targetState;
	}
	#endregion
}
