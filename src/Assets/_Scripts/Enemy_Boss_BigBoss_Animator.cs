/*
 * Drives the boss's legacy Animation component on two layers. Each Update, the movement part turns
 * NavMeshAgent or Rigidbody velocity into a local direction, maps it to an AnimationState and
 * cross-fades the matching clip at a speed scaled to velocity. Alongside it, a delegate-driven
 * action state machine plays the minigun or a repair clip on layer 10, limited by mixing
 * transforms to the enemyMixingSpine hierarchy. FireWeapon, SetRepairAnimation and
 * ResetActionState only set the wanted action state; the running handler notices it on the next
 * Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class Enemy_Boss_BigBoss_Animator : Enemy_Animator_Base 
{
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
		RightBackward
	}

	public enum ActionAnimationState
	{
		Idle,
		Fire,
		Repair,
	}

    /// <summary>
    /// Pairs a movement state with its clip in the Inspector. Awake turns the array into a lookup
    /// from state to clip name.
    /// </summary>
    [System.Serializable]
    public class MoveAnimation
    {
        public AnimationState    direction;
        public AnimationClip    animClip;
    }
    
	public delegate void ActionAnimationHandler();




	public Direction MoveDirection 				{ get; set; }
	public AnimationState State 				{ get; set; }

    public NavMeshAgent                     agent;
    public Transform                        enemyMeshTransform;
    public Transform                        enemyMixingSpine;
    public Transform                        wrenchMixingTransform;

    public float                            hitTime             = 0.2f;
        
    public MoveAnimation[]                  moveAnimations;
    public AnimationClip                    minigunFireAnimation;

    public AnimationClip[]                  repairAnimations;

    public AnimationClip    jumpAnimation;
    public AnimationClip    flyAnimation;
    public AnimationClip    landAnimation;

    public AnimationClip    kickAnimation;

    
    /// <summary>
    /// Holds the action handler that runs every Update. Handlers replace it to move between their
    /// Enter, State and Exit steps, so each switch takes effect on the following Update.
    /// </summary>
    private ActionAnimationHandler          m_handleActionState;

    private Transform                       m_transform;
    private Animation                       m_animation;

    private Dictionary<FireAnimationType, string> 
                                            m_fireAnimations;
    private Dictionary<AnimationState, string> 
                                            m_moveAnimations;
    /// <summary>
    /// Name of the clip from the last Fire or Repair entry. It is null until one is entered, and it
    /// keeps its value after returning to Idle.
    /// </summary>
    private string                          m_curActionName;
    
    /// <summary>
    /// The wanted action state, set from outside. m_previousActionState is what stopping Fire or
    /// Repair falls back to.
    /// </summary>
    private ActionAnimationState            m_currentActionState;
    private ActionAnimationState            m_previousActionState;

    /// <summary>
    /// Maps each action state to its Enter handler; a running handler looks one up when it sees the
    /// wanted state change.
    /// </summary>
    private Dictionary<ActionAnimationState, ActionAnimationHandler> 
                                            m_actionStateHendlers;


    private float                           m_moveAnimSpeed;
    /// <summary>
    /// When false, Update leaves the movement clips alone. EnterState_Idle sets it back to true.
    /// </summary>
    private bool                            m_updateMoveAnimation;

    
    /// <summary>
    /// Normalized playback time of the action clip named by m_curActionName.
    /// </summary>
    public float									CurActionDelta
    {
    	get { return m_animation[m_curActionName].normalizedTime; }
    }

	protected override void Awake()
	{
        if(agent == null)
        {
            agent               = GetComponent<NavMeshAgent>();
        }
        // The Animation comes from the mesh child rather than this object, so enemyMeshTransform
        // must be assigned.
        if(m_animation == null)
        {
            m_animation         = enemyMeshTransform.GetComponent<Animation>();
        }
        
        m_fireAnimations 		= new Dictionary<FireAnimationType, string>();

        m_moveAnimations 		= new Dictionary<AnimationState, string>();
        foreach(MoveAnimation anim in moveAnimations)
        {
            // Dictionary.Add throws on a repeated direction. The movement methods look states up
            // by key, so every state they reach needs exactly one entry, including Idle and the
            // Run states.
            m_moveAnimations.Add(anim.direction, anim.animClip.name);
        }
        
		m_transform					= transform;

        SetMixingTransforms();
		
        m_actionStateHendlers           	= new Dictionary<ActionAnimationState, ActionAnimationHandler>();
            
        m_actionStateHendlers.Add(ActionAnimationState.Idle,   		EnterState_Idle);
        m_actionStateHendlers.Add(ActionAnimationState.Fire,   		EnterState_Fire);
        m_actionStateHendlers.Add(ActionAnimationState.Repair, 	 	EnterState_Repair);
            
        // The first Update runs EnterState_Idle, which turns movement animation on and installs
        // State_Idle.
        m_handleActionState             = EnterState_Idle;
	}
	
	protected override void Update()
	{
        if(m_handleActionState != null)
        {
            m_handleActionState();
                
            // Also applies the speed modifier to the action clip. This is skipped only until the
            // first Fire or Repair entry.
            if(m_curActionName != null)
            {
                m_animation[m_curActionName].speed       = m_moveAnimSpeedModifier;
            }
        }
        
		if(m_updateMoveAnimation)
		{
            DetermineMoveDirection();
            DetermineCurrentState();
            ProcessCurrentState();
        }
	}
	
	protected override void LateUpdate()
	{

	}

	
	/// <summary>
	/// Converts world velocity into this object's local space, so z points forward and x points
	/// right. Zero velocity normalizes to zero and gives Stationary. A diagonal is chosen only when
	/// z is non-zero and |x| exceeds 0.3. For example, local (0.2, 0, 0.98) gives Forward, (0.5, 0,
	/// 0.87) gives RightForward, and (0.99, 0, 0.01) also gives RightForward.
	/// </summary>
	public void DetermineMoveDirection()
	{
		bool forward 				= false;
		bool backward				= false;
		bool left					= false;
		bool right					= false;

        Vector3 direction           = Vector3.zero;

        if(agent.enabled)
        {
            direction               = m_transform.InverseTransformDirection(agent.velocity.normalized);
        }
        else
        {
            direction               = m_transform.InverseTransformDirection(rigidbody.velocity.normalized);
        }

		if(direction.z > 0.0f)
			forward					= true;
		if(direction.z < 0.0f)
			backward				= true;
		
		if(direction.x > 0.0f)
			right					= true;
		if(direction.x < 0.0f)
			left					= true;
		
		if(forward)
		{
			if(left && direction.x < -0.3f)
			{
				MoveDirection 		= Direction.LeftForward;
			}
			else if(right && direction.x > 0.3f)
			{
				MoveDirection 		= Direction.RightForward;
			}
			else
			{
				MoveDirection 		= Direction.Forward;
			}
		}
		else if(backward)
		{
			if(left && direction.x < -0.3f)
			{
				MoveDirection 		= Direction.LeftBackward;
			}
			else if(right && direction.x > 0.3f)
			{
				MoveDirection 		= Direction.RightBackward;
			}
			else
			{
				MoveDirection 		= Direction.Backward;
			}
		}
		else if(left)
		{
			MoveDirection 			= Direction.Left;
		}
		else if(right)
		{
			MoveDirection 			= Direction.Right;
		}
		else
		{
			MoveDirection 			= Direction.Stationary;
		}
	}
	
	private void DetermineCurrentState()
	{
		// One-to-one mapping. The Run states are never set here; WalkForward and WalkBackward pick
		// them.
		switch(MoveDirection)
		{
			case Direction.Stationary	:
				State 				= AnimationState.Idle;
				break;
			case Direction.Forward		:
				State 				= AnimationState.WalkForward;
				break;
			case Direction.Backward		:
				State 				= AnimationState.WalkBackward;
				break;
			case Direction.Left			:
				State 				= AnimationState.WalkLeft;
				break;
			case Direction.Right		:
				State 				= AnimationState.WalkRight;
				break;
			case Direction.LeftForward	:
				State 				= AnimationState.WalkLeftForward;
				break;
			case Direction.RightForward	:
				State 				= AnimationState.WalkRightForward;
				break;
			case Direction.LeftBackward	:
				State 				= AnimationState.WalkLeftBackward;
				break;
			case Direction.RightBackward:
				State 				= AnimationState.WalkRightBackward;
				break;
		}
	}

	private void ProcessCurrentState()
	{
        if(agent.enabled)
        {
            // Raw speed in units per second; the clip methods divide it by agent.speed to scale
            // playback.
            m_moveAnimSpeed         = agent.velocity.magnitude;
        }
        else
        {
            m_moveAnimSpeed         = rigidbody.velocity.magnitude;
        }

		switch(State)
		{
            case AnimationState.Idle			:
	            Idle();
				break;
			case AnimationState.WalkForward	:
				WalkForward();
				break;
			case AnimationState.WalkBackward	:
				WalkBackward();
				break;
			case AnimationState.WalkLeft		:
				WalkLeft();
				break;
			case AnimationState.WalkRight		:
				WalkRight();
				break;
			case AnimationState.WalkLeftForward		:
				WalkLeftForward();
				break;
			case AnimationState.WalkRightForward	:
				WalkRightForward();
				break;
			case AnimationState.WalkLeftBackward	:
				WalkRightForward();
				break;
			case AnimationState.WalkRightBackward	:
				WalkLeftForward();
				break;
		}
	}

    private void SetMixingTransforms()
    {
        // AddMixingTransform limits each clip to the given transform and its children, so these
        // clips animate only the enemyMixingSpine hierarchy.
        m_animation[minigunFireAnimation.name].AddMixingTransform(enemyMixingSpine);
        
        foreach(AnimationClip anim in repairAnimations)
        {
            m_animation[anim.name].AddMixingTransform(enemyMixingSpine);
        }
        
        // Repair clips also get the wrench transform, so they move it as well as the spine
        // hierarchy.
        for(int i = 0; i < repairAnimations.Length; ++i)
        {
            m_animation[repairAnimations[i].name].AddMixingTransform(wrenchMixingTransform);
        }
    }

	private void Idle()
	{
        m_animation.CrossFade(m_moveAnimations[AnimationState.Idle]);
	}

	private void WalkForward()
	{
        // Below 2 units per second of agent velocity the walk clip plays; otherwise the run clip
        // plays. For example, moving at 1.5 with an agent.speed of 3.5 sets the walk speed to 1.5
        // / 3.5 × 4 ≈ 1.71 times the modifier, while running at 3.5 gives 2 times it.
        if(agent.velocity.magnitude < 2.0f)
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
        if(agent.velocity.magnitude < 2.0f)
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

	/// <summary>
	/// Side and diagonal clips use a factor of 2 and have no run variant.
	/// </summary>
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

    /// <summary>
    /// Only sets the wanted state. The active handler leaves Fire or Repair on its next Update, and
    /// later stops fall back to Idle.
    /// </summary>
    public override void ResetActionState()
    {
        m_currentActionState    = ActionAnimationState.Idle;
        m_previousActionState   = ActionAnimationState.Idle;
    }

    /// <summary>
    /// Starting to fire remembers the state it interrupts, unless it is already firing; stopping
    /// restores that state. For example, Idle → repair (previous Idle) → fire (previous Repair) →
    /// fire off returns to Repair. Only a single previous value is kept, not a stack.
    /// </summary>
    public override void FireWeapon(bool isFiring)
    {
        if(isFiring)
        {
            if(m_currentActionState != ActionAnimationState.Fire)
            {
                m_previousActionState   = m_currentActionState;
                m_currentActionState    = ActionAnimationState.Fire;
            }
        }
        else
        {
            m_currentActionState        = m_previousActionState;
        }
    }


    /// <summary>
    /// Follows the same remember-and-restore rule as FireWeapon and shares the single
    /// m_previousActionState.
    /// </summary>
    public void SetRepairAnimation(bool inRepair)
    {
        if(inRepair)
        {
            if(m_currentActionState != ActionAnimationState.Repair)
            {
                m_previousActionState   = m_currentActionState;
                m_currentActionState    = ActionAnimationState.Repair;
            }
        }
        else
        {
            m_currentActionState        = m_previousActionState;
        }
    }

    /// <summary>
    /// Turns movement animation back on every time the action layer returns to Idle, undoing an
    /// earlier DisableMoveAnim.
    /// </summary>
    private void EnterState_Idle()
    {
        m_updateMoveAnimation       = true;
        m_handleActionState         = State_Idle;
    }

    private void State_Idle()
    {
        if(m_currentActionState != ActionAnimationState.Idle)
        {
            // Installs the target's Enter handler, which runs on the next Update.
            ExitState_Idle(m_actionStateHendlers[m_currentActionState]);
        }
    }

    private void ExitState_Idle(ActionAnimationHandler targetState)
    {
        m_handleActionState         = targetState;
    }

    private void EnterState_Fire()
    {
        m_curActionName         	= minigunFireAnimation.name;
        
        // The clip rewinds only while its wrapMode is not yet Loop. Because it is set to Loop
        // below and not reset here, later entries continue from the clip's current time.
        if(m_animation[m_curActionName].wrapMode != WrapMode.Loop)
        {
            m_animation.Rewind(m_curActionName);
        }

        m_animation[m_curActionName].wrapMode       = WrapMode.Loop;
        // Layer 10 outranks the movement clips on layer 0, so the action overrides them on the
        // mixed transforms.
        m_animation[m_curActionName].layer          = 10;

        m_handleActionState       	= State_Fire;
    }


    private void State_Fire()
    {
        m_animation.CrossFade(m_curActionName);
        
        if(m_currentActionState != ActionAnimationState.Fire)
        {
            ExitState_Fire(m_actionStateHendlers[m_currentActionState]);
        }
    }

    private void ExitState_Fire(ActionAnimationHandler targetState)
    {
        // Moving back to layer 0 stops the action clip from outranking the movement clips.
        m_animation[m_curActionName].layer          = 0;
        m_handleActionState         = targetState;
    }

    private void EnterState_Repair()
    {
        // Unlike Fire, every entry chooses and rewinds a new random repair clip.
        m_curActionName             = repairAnimations[Random.Range(0, repairAnimations.Length)].name;
        
        m_animation[m_curActionName].wrapMode       = WrapMode.Loop;
        m_animation.Rewind(m_curActionName);
        m_animation[m_curActionName].layer          = 10;

        m_handleActionState         = State_Repair;
    }


    private void State_Repair()
    {
        m_animation.CrossFade(m_curActionName);
        
        if(m_currentActionState != ActionAnimationState.Repair)
        {
            ExitState_Repair(m_actionStateHendlers[m_currentActionState]);
        }
    }

    private void ExitState_Repair(ActionAnimationHandler targetState)
    {
        m_animation[m_curActionName].layer          = 0;
        m_handleActionState         = targetState;
    }

	
	/// <summary>
	/// With movement updates off, Update stops cross-fading movement clips, so clips started by the
	/// Play methods below are not faded out.
	/// </summary>
	public void EnableMoveAnim()
	{
		m_updateMoveAnimation 		= true;
	}

	public void DisableMoveAnim()
	{
		m_updateMoveAnimation 		= false;
	}

    /// <summary>
    /// ClampForever holds the last jump frame until another clip is cross-faded in, such as the fly
    /// clip.
    /// </summary>
    public void PlayJumpAnimation()
    {
        m_animation[jumpAnimation.name].wrapMode 	= WrapMode.ClampForever;
        m_animation.CrossFade(jumpAnimation.name);
    }

    public void PlayFlyAnimation()
    {
        m_animation[flyAnimation.name].wrapMode 	= WrapMode.Loop;
        m_animation.CrossFade(flyAnimation.name);
    }

    public void PlayLandAnimation()
    {
        // Once plays the clip a single time. Update's movement cross-fades take over unless
        // DisableMoveAnim was called first.
        m_animation[landAnimation.name].wrapMode 	= WrapMode.Once;
        m_animation.CrossFade(landAnimation.name);
    }

    public void PlayKickAnimation()
    {
        m_animation[kickAnimation.name].wrapMode 	= WrapMode.Once;
        m_animation.CrossFade(kickAnimation.name);
    }
}
