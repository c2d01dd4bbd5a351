/*
 * Plays a third-person character's legacy Animation clips on two layers: locomotion on the base
 * layer and upper-body actions (fire, aim, melee, weapon switch) on layer 10. Each Update first
 * runs the current action step, then maps MoveDirection to an AnimationState and cross-fades the
 * matching clip, with its speed scaled by the controller's velocity. Callers request actions
 * through FireWeapon, SetAimMode, SetMeleeAnimation and SetSwitchWeaponAnimation. Those calls set
 * m_currentActionState, and the running handler chain (EnterState_, then State_, then the next
 * entry handler) reads that request and swaps m_actionStateHandler. DetermineMoveDirection is
 * public and not called inside this class, so MoveDirection keeps its last value until a caller
 * invokes it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TP_Animator : MonoBehaviour
{
    #region Animation Variables

    /// <summary>
    /// Locomotion states; DetermineCurrentState maps each Direction value to exactly one of these.
    /// </summary>
    public enum AnimationState
    {
        Idle,
        WalkForward,
        WalkBackward,
        WalkLeft,
        WalkRight,
        WalkLeftForward,
        WalkRightForward,
        WalkLeftBackward,
        WalkRightBackward
    }

    /// <summary>
    /// Eight-way movement direction plus Stationary, derived from the signs of the motor's
    /// MoveVector.
    /// </summary>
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

    /// <summary>
    /// Key into the aim and fire clip-name tables; the current weapon's animationType selects which
    /// pair is used.
    /// </summary>
    public enum FireAnimationType
    {
        OneHand,
        Hip,
        Shoulder
    }

    /// <summary>
    /// The upper-body action currently requested by callers; each value has an entry handler
    /// registered in m_actionStates.
    /// </summary>
    public enum ActionAnimationState
    {
        Idle,
        Fire,
        Aim,
        Melee,
        SwitchWeapon
    }

    public Direction MoveDirection
    {
        get;
        set;
    }

    public AnimationState State
    {
        get;
        set;
    }

    /// <summary>
    /// Signature of one action-state step; the active step is invoked once per Update.
    /// </summary>
    public delegate void ActionState();

    /// <summary>
    /// Inspector pair of aim and fire clips for one FireAnimationType; each type may appear only
    /// once, since Awake adds them with Dictionary.Add, which throws on a duplicate key.
    /// </summary>
    [System.Serializable]
    public class WeaponAnimation
    {
        public FireAnimationType type;
        public AnimationClip fireAnimation;
        public AnimationClip aimAnimation;
    }

    /// <summary>
    /// Step run every frame, or null when no action is running; entry handlers replace themselves
    /// with their State_ step, and exit handlers install the next state's entry handler.
    /// </summary>
    private ActionState m_actionStateHandler;
    

    
    public TP_Motor motorScript;
    public TP_Controller controllerScript;
    public Player_Targeting targetingScript;
    public Transform playerMeshTransform;
    public Transform playerRightShoulder;
    public Transform playerLeftShoulder;
    public WeaponAnimation[] weaponAnimations;
    public AnimationClip[] meleeAnimations;
    public AnimationClip switchWeaponClip;

    /// <summary>
    /// Maps each action state to its entry handler; Idle maps to SetNullAction, which ends the
    /// chain.
    /// </summary>
    private Dictionary<ActionAnimationState, ActionState> m_actionStates;

    private Dictionary<FireAnimationType, string> m_fireAnimations;

    private Dictionary<FireAnimationType, string> m_aimAnimations;

    private Player_Weapon_Base m_weapon;

    private enum IdleStates { idle1, idle2, idle3 }

    /// <summary>
    /// Which idle clip Idle() cross-fades to, cycled by the SetIdleState coroutine.
    /// </summary>
    private IdleStates m_idleState = IdleStates.idle1;

    /// <summary>
    /// Idle() runs every idle frame, so this flag keeps more than one SetIdleState coroutine from
    /// being started.
    /// </summary>
    private bool m_setIdleRunning = false;

    private HeadLookController m_headLook;
    #endregion


    #region Private Variables

    private Animation m_animation;
    
    /// <summary>
    /// Clip used by the running action, shared by its enter, state and exit steps; SetNullAction
    /// uses it to drop that clip back to layer 0.
    /// </summary>
    private string m_actionAnimationName;

    private ActionAnimationState m_currentActionState = ActionAnimationState.Idle;

    /// <summary>
    /// Only ever assigned Idle in this class, so ending any action request returns the request to
    /// Idle.
    /// </summary>
    private ActionAnimationState m_previousActionState = ActionAnimationState.Idle;

    /// <summary>
    /// Seconds the fire clip keeps playing after the fire request ends; EnterState_Fire sets it to
    /// 2.
    /// </summary>
    private float m_fireEndTimer = 0f;


    private bool m_inMelee = false;

    /// <summary>
    /// Length of the last melee or switch clip; 1.3 until one of those states is entered.
    /// </summary>
    private float m_meleeAnimTime = 1.3f;

    #endregion

    
    #region Public Properties
    public bool InMelee
    {
        get { return m_inMelee; }
    }

    public float MeleeAnimTime
    {
        get { return m_meleeAnimTime; }
    }

    #endregion

    #region Init Methods

    /// <summary>
    /// Fills any unassigned script references from this GameObject; playerMeshTransform must be
    /// assigned, because the Animation component is read from it.
    /// </summary>
    void Awake()
    {
        if (!motorScript)
        {
            motorScript = GetComponent<TP_Motor>();
        }

        if (!controllerScript)
        {
            controllerScript = GetComponent<TP_Controller>();
        }

        if (!targetingScript)
        {
            targetingScript = GetComponent<Player_Targeting>();
        }

        if(!m_animation)
        {
            m_animation = playerMeshTransform.GetComponent<Animation>();
        }

        m_headLook = GetComponent<HeadLookController>();

        m_aimAnimations = new Dictionary<FireAnimationType, string>();

        m_fireAnimations = new Dictionary<FireAnimationType, string>();

        // Every entry needs both clips set and present in the Animation component, otherwise .name
        // or the later indexer fails.
        foreach (WeaponAnimation weaponAnim in weaponAnimations)
        {
            m_aimAnimations.Add(weaponAnim.type, weaponAnim.aimAnimation.name);
            m_fireAnimations.Add(weaponAnim.type, weaponAnim.fireAnimation.name);
        }

        m_actionStates = new Dictionary<ActionAnimationState, ActionState>();
        m_actionStates.Add(ActionAnimationState.Idle, new ActionState(SetNullAction));
        m_actionStates.Add(ActionAnimationState.Fire, new ActionState(EnterState_Fire));
        m_actionStates.Add(ActionAnimationState.Aim, new ActionState(EnterState_Aim));
        m_actionStates.Add(ActionAnimationState.Melee, new ActionState(EnterState_Melee));
        m_actionStates.Add(ActionAnimationState.SwitchWeapon, new ActionState(EnterState_SwitchWeapon));

        m_previousActionState = ActionAnimationState.Idle;
        m_currentActionState = ActionAnimationState.Idle;

        // Runs last because it indexes m_animation by the clip names registered above.
        SetMixingTransforms();
    }

    #endregion Init Methods


    #region Public Methods

    /// <summary>
    /// The action step runs before locomotion, so requests made since the last frame are applied
    /// first; the two layers are otherwise independent.
    /// </summary>
    void Update()
    {
        if (m_actionStateHandler != null)
        {
            m_actionStateHandler();
        }

        DetermineCurrentState();

        ProcessCurrentState();
    }

    void LateUpdate()
    {
        // The head-look controller is switched off whenever the level is not in its Play state.
        if(Level_Manager.Instance.gameState != Level_Manager.GameState.Play)
        {
            m_headLook.enabled = false;
        }
        else
        {
            m_headLook.enabled = true;
        }

        // Prefers the locked target's position and falls back to the targeting script's hit point.
        if (targetingScript.TargetTransform != null)
        {
            m_headLook.target = targetingScript.TargetTransform.position;
        }
        else
        {
            m_headLook.target = targetingScript.HitPosition;
        }
    }

    //Determine the Direction the player has pressed the movement buttons.
    public void DetermineMoveDirection()
    {
        bool forwardDirection = false;
        bool backwardDirection = false;
        bool leftDirection = false;
        bool rightDirection = false;

        if (motorScript.MoveVector.z > 0)
        {
            forwardDirection = true;
        }

        if (motorScript.MoveVector.z < 0)
        {
            backwardDirection = true;
        }

        if (motorScript.MoveVector.x > 0)
        {
            rightDirection = true;
        }

        if (motorScript.MoveVector.x < 0)
        {
            leftDirection = true;
        }

        // Diagonals need normalized x beyond ±0.3: for MoveVector (0.2, 0, 1), normalized x ≈
        // 0.196 gives Forward, while for (0.5, 0, 1), normalized x ≈ 0.447 gives RightForward.
        if (forwardDirection)
        {
            if (leftDirection)
            {
                if (motorScript.MoveVector.normalized.x < -0.3f)
                    MoveDirection = Direction.LeftForward;
                else
                    MoveDirection = Direction.Forward;
            }
            else if (rightDirection)
            {
                if (motorScript.MoveVector.normalized.x > 0.3f)
                    MoveDirection = Direction.RightForward;
                else
                    MoveDirection = Direction.Forward;
            }
            else
                MoveDirection = Direction.Forward;
        }
        else if (backwardDirection)
        {
            if (leftDirection)
            {
                if (motorScript.MoveVector.normalized.x < -0.3f)
                    MoveDirection = Direction.LeftBackward;
                else
                    MoveDirection = Direction.Backward;
            }
            else if (rightDirection)
            {
                if (motorScript.MoveVector.normalized.x > 0.3f)
                    MoveDirection = Direction.RightBackward;
                else
                    MoveDirection = Direction.Backward;
            }
            else
                MoveDirection = Direction.Backward;
        }
        else if (leftDirection)
        {
            MoveDirection = Direction.Left;
        }
        else if (rightDirection)
        {
            MoveDirection = Direction.Right;
        }
        else
        {
            MoveDirection = Direction.Stationary;
        }
    }
    #endregion


    #region Character States

    private void DetermineCurrentState()
    {
        // Updated only while grounded, so in the air the last locomotion state and its clip keep
        // playing.
        if (controllerScript.controller.isGrounded)
        {
            switch (MoveDirection)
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
                default:
                    break;
            }
        }
    }

    private void ProcessCurrentState()
    {
        switch (State)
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
            default:
                break;
        }
    }

    /// <summary>
    /// Restricts each action clip to a shoulder bone and its children so the legs keep the
    /// locomotion clip; fire, aim and switch use the right shoulder, melee the left. Every clip
    /// named here must exist in the Animation component.
    /// </summary>
    private void SetMixingTransforms()
    {
        foreach (WeaponAnimation weapAnim in weaponAnimations)
        {
            m_animation[weapAnim.fireAnimation.name].AddMixingTransform(playerRightShoulder);
            m_animation[weapAnim.aimAnimation.name].AddMixingTransform(playerRightShoulder);
        }

        foreach (AnimationClip meleeAnim in meleeAnimations)
        {
            m_animation[meleeAnim.name].AddMixingTransform(playerLeftShoulder);
        }

        if(switchWeaponClip != null)
        {
            m_animation[switchWeaponClip.name].AddMixingTransform(playerRightShoulder);
        }
    }

    //Idle State


    private void Idle()
    {
        // The coroutine checks State only at the top of each 15–25 second cycle, so it keeps
        // running, and no second one starts, if idle is left and re-entered within a cycle.
        if(!m_setIdleRunning)
        {
            StartCoroutine("SetIdleState");
        }

        if(m_idleState == IdleStates.idle2)
        {
            m_animation.CrossFade("idle2");
        }
        else if (m_idleState == IdleStates.idle3)
        {
            m_animation.CrossFade("idle3");
        }
        else
        {
            m_animation.CrossFade("idle");
        }
    }

    #endregion


    #region Walk State

    //Walk State
    private void WalkForward()
    {
        // A velocity magnitude of 4 divides walk from run. Clip speed is velocity / forwardSpeed ×
        // 4: with forwardSpeed 8 and velocity 2, the walk plays at 1.0.
        if (controllerScript.controller.velocity.magnitude < 4f)
        {
            m_animation.CrossFade("walkForward");
            m_animation["walkForward"].speed = controllerScript.controller.velocity.magnitude / motorScript.forwardSpeed * 4f;
            
        }
        else
        {
            m_animation.CrossFade("runForward");
            m_animation["runForward"].speed = controllerScript.controller.velocity.magnitude / motorScript.forwardSpeed * 3f;
            
        }
    }

    private void WalkBackward()
    {
        if (controllerScript.controller.velocity.magnitude < 4f)
        {
            m_animation.CrossFade("walkBackward");
            m_animation["walkBackward"].speed = controllerScript.controller.velocity.magnitude / motorScript.forwardSpeed * 4f;
            
        }
        else
        {
            m_animation.CrossFade("runBackward");
            m_animation["runBackward"].speed = controllerScript.controller.velocity.magnitude / motorScript.backwardSpeed * 3f;
            
        }
    }

    /// <summary>
    /// Strafes have no run variant; their playback speed is scaled against strafeSpeed.
    /// </summary>
    private void WalkLeft()
    {
        m_animation.CrossFade("strafeLeft");
        m_animation["strafeLeft"].speed = controllerScript.controller.velocity.magnitude / motorScript.strafeSpeed * 4f;
        
    }

    private void WalkRight()
    {
        m_animation.CrossFade("strafeRight");
        m_animation["strafeRight"].speed = controllerScript.controller.velocity.magnitude / motorScript.strafeSpeed * 4f;
        
    }

    private void WalkLeftForward()
    {
        m_animation.CrossFade("strafeLeftForward");
        m_animation["strafeLeftForward"].speed = controllerScript.controller.velocity.magnitude / motorScript.strafeSpeed * 3f;
        
    }

    private void WalkRightForward()
    {
        m_animation.CrossFade("strafeRightForward");
        m_animation["strafeRightForward"].speed = controllerScript.controller.velocity.magnitude / motorScript.strafeSpeed * 3f;
        
    }
    #endregion

    #region Action States

    /// <summary>
    /// From Idle, the handler is replaced directly with EnterState_Fire. From another action, the
    /// running State_ step sees the new request and hands off through m_actionStates. Releasing
    /// restores the previous state only if Fire is still the request.
    /// </summary>
    public void FireWeapon(bool isFiring)
    {
        if(isFiring)
        {
            if(m_currentActionState != ActionAnimationState.Fire)
            {
                if(m_currentActionState == ActionAnimationState.Idle)
                {
                    m_actionStateHandler = EnterState_Fire;
                }

                m_currentActionState = ActionAnimationState.Fire;

                if (m_actionStateHandler == null)
                {
                    m_actionStateHandler = new ActionState(EnterState_Fire);
                }
            }
        }
        else
        {
            if (m_currentActionState == ActionAnimationState.Fire)
            {
                m_currentActionState = m_previousActionState;                
            }
        }
    }

    /// <summary>
    /// Unlike firing, an aim request never replaces a running handler; the current State_ step
    /// notices the change and hands off.
    /// </summary>
    public void SetAimMode(bool isAiming)
    {
        if(isAiming)
        {
            if(m_currentActionState != ActionAnimationState.Aim)
            {
                m_currentActionState = ActionAnimationState.Aim;

                if(m_actionStateHandler == null)
                {
                    m_actionStateHandler = new ActionState(EnterState_Aim);
                }
            }
        }
        else
        {
            if(m_currentActionState == ActionAnimationState.Aim)
            {
                m_currentActionState = m_previousActionState;
            }
        }
    }

    public void SetMeleeAnimation(bool inMelee)
    {
        if(inMelee)
        {
            if(m_currentActionState != ActionAnimationState.Melee)
            {
                m_currentActionState = ActionAnimationState.Melee;

                if(m_actionStateHandler == null)
                {
                    m_actionStateHandler = new ActionState(EnterState_Melee);
                }
            }
        }
        else
        {
            if(m_currentActionState == ActionAnimationState.Melee)
            {
                m_currentActionState = m_previousActionState;
            }
        }
    }

    public void SetSwitchWeaponAnimation(bool inSwitch)
    {
        if(inSwitch)
        {
            if(m_currentActionState != ActionAnimationState.SwitchWeapon)
            {
                m_currentActionState = ActionAnimationState.SwitchWeapon;

                if(m_actionStateHandler == null)
                {
                    m_actionStateHandler = new ActionState(EnterState_SwitchWeapon);
                }
            }
        }
        else
        {
            if(m_currentActionState == ActionAnimationState.SwitchWeapon)
            {
                m_currentActionState = m_previousActionState;
            }
        }
    }

    /// <summary>
    /// Reached only after an entry handler has set m_actionAnimationName; it returns that clip to
    /// the base layer and stops the chain.
    /// </summary>
    void SetNullAction()
    {
        m_animation[m_actionAnimationName].layer = 0;

        m_actionStateHandler = null;
    }

    #region Fire Action State

    /// <summary>
    /// Throws KeyNotFoundException if the current weapon's animationType has no WeaponAnimation
    /// entry. A non-looping clip is rewound so each new burst starts from frame 0.
    /// </summary>
    void EnterState_Fire()
    {
        m_weapon = controllerScript.weaponController.currentWeapon;

        m_actionAnimationName = m_fireAnimations[m_weapon.animationType];

        if (m_animation[m_actionAnimationName].wrapMode != WrapMode.Loop)
        {
            m_animation.Rewind(m_actionAnimationName);
        }

        switch(m_weapon.fireRateType)
        {
            case Player_Weapon_Base.FireRateType.Auto:
                m_animation[m_actionAnimationName].wrapMode = WrapMode.Loop;
                break;
            case Player_Weapon_Base.FireRateType.Semi:
                m_animation[m_actionAnimationName].wrapMode = WrapMode.PingPong;
                break;
            case Player_Weapon_Base.FireRateType.Single:
                m_animation[m_actionAnimationName].wrapMode = WrapMode.PingPong;
                break;
            default:
                break;
        }
        
        // Layer 10 outranks the locomotion clips on layer 0, so the masked upper body shows the
        // action.
        m_animation[m_actionAnimationName].layer = 10;

        m_fireEndTimer = 2f;

        if(m_weapon.fireRateType == Player_Weapon_Base.FireRateType.Auto)
        {
            float speedMult = 1f;
            if(m_weapon.fireRatePerMinute > 300)
            {
                speedMult = 0.4f;
            }
            // Speed = clip length / seconds per shot × multiplier. A 0.5 s clip at 600 RPM gives
            // 0.5 / 0.1 × 0.4 = 2; at 120 RPM it gives 0.5 / 0.5 × 1 = 1. At 0 RPM, 60/0 is
            // infinity, so the speed becomes 0.
            m_animation[m_actionAnimationName].speed = m_animation[m_actionAnimationName].length / (60f/m_weapon.fireRatePerMinute) * speedMult;
        }

        m_actionStateHandler = State_Fire;
    }

    /// <summary>
    /// Cross-fades every frame. When the request drops to Idle, it keeps rewinding in ping-pong
    /// while the 2 s timer runs down, then exits to SetNullAction. Any other request exits at once
    /// to that state's entry handler.
    /// </summary>
    void State_Fire()
    {
        m_animation.CrossFade(m_actionAnimationName);

        if (m_currentActionState != ActionAnimationState.Fire)
        {
            if(m_currentActionState == ActionAnimationState.Idle)
            {
                m_animation.Rewind(m_actionAnimationName);
                m_animation[m_actionAnimationName].wrapMode = WrapMode.PingPong;
                m_fireEndTimer -= Time.deltaTime;
                if(m_fireEndTimer <= 0f)
                {
                    ExitState_Fire(m_actionStates[m_currentActionState]);
                }
                
            }
            else
            {
                ExitState_Fire(m_actionStates[m_currentActionState]);
            }
        }
    }

    void ExitState_Fire(ActionState targetState)
    {
        // Leaves the clip on layer 10 when Aim is next; EnterState_Aim then switches
        // m_actionAnimationName to the aim clip.
        if (m_currentActionState != ActionAnimationState.Aim)
        {
            m_animation[m_actionAnimationName].layer = 0;
        }

        m_actionStateHandler = targetState;
    }

    #endregion Fire Action State

    #region Aiming Action State

    void EnterState_Aim()
    {
        m_weapon = controllerScript.weaponController.currentWeapon;

        m_actionAnimationName = m_aimAnimations[m_weapon.animationType];

        m_animation[m_actionAnimationName].wrapMode = WrapMode.PingPong;

        m_animation[m_actionAnimationName].layer = 10;

        m_actionStateHandler = State_Aim;
    }


    void State_Aim()
    {
        // Pins the aim clip to its last frame every frame, so it holds the end pose while fading
        // in over 0.5 s.
        m_animation[m_actionAnimationName].time = m_animation[m_actionAnimationName].length;
        m_animation.CrossFade(m_actionAnimationName, 0.5f);

        if (m_currentActionState != ActionAnimationState.Aim)
        {
            ExitState_Fire(m_actionStates[m_currentActionState]);
        }
    }

    void ExitState_Aim(ActionState targetState)
    {
        m_animation[m_actionAnimationName].layer = 0;

        m_actionStateHandler = targetState;
    }

    #endregion Aiming Action State

    #region Melee Action State

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so any index from 0 to Length−1 can
    /// be picked; an empty array throws on indexing.
    /// </summary>
    void EnterState_Melee()
    {
        m_actionAnimationName = meleeAnimations[Random.Range(0, meleeAnimations.Length)].name;

        // WrapMode.Once lets the clip stop after one play, which State_Melee detects through
        // IsPlaying.
        m_animation[m_actionAnimationName].wrapMode = WrapMode.Once;

        m_animation[m_actionAnimationName].layer = 10;

        m_meleeAnimTime = m_animation[m_actionAnimationName].length;

        m_inMelee = true;

        m_animation.CrossFade(m_actionAnimationName);

        m_actionStateHandler = State_Melee;
    }

    void State_Melee()
    {

        // Once the clip stops, the request is forced back to the previous state, whatever callers
        // last set.
        if (!m_animation.IsPlaying(m_actionAnimationName))
        {
            m_animation[m_actionAnimationName].layer = 0;

            m_currentActionState = m_previousActionState;

            ExitState_Melee(m_actionStates[m_currentActionState]);
        }
    }

    /// <summary>
    /// Clears the InMelee flag and ends the action chain through SetNullAction.
    /// </summary>
    void ExitState_Melee(ActionState targetState)
    {
        m_inMelee = false;
        SetNullAction();
    }

    #endregion Melee Action State

    #region Switch Weapon Action State

    /// <summary>
    /// Rewinds so the switch always plays from the start; it also writes the clip length into
    /// m_meleeAnimTime, so MeleeAnimTime reports the switch clip length afterwards.
    /// </summary>
    void EnterState_SwitchWeapon()
    {
        m_actionAnimationName = switchWeaponClip.name;

        m_animation[m_actionAnimationName].wrapMode = WrapMode.Once;

        m_animation.Rewind(m_actionAnimationName);

        m_animation[m_actionAnimationName].layer = 10;

        m_meleeAnimTime = m_animation[m_actionAnimationName].length;

        m_actionStateHandler = State_SwitchWeapon;
    }

    void State_SwitchWeapon()
    {
        m_animation.CrossFade(m_actionAnimationName);

        // Exits at 90% of the clip; a 1 s clip hands off after about 0.9 s.
        if (m_animation[m_actionAnimationName].normalizedTime >= 0.9f)
        {
            m_currentActionState = m_previousActionState;
            ExitState_SwitchWeapon(m_actionStates[m_currentActionState]);
        }
    }

    void ExitState_SwitchWeapon(ActionState targetState)
    {
        m_inMelee = false;

        m_actionStateHandler = targetState;
    }

    #endregion

    /// <summary>
    /// Restarts the fire clip only while Fire is the requested action.
    /// </summary>
    public void RewindFireAnimation()
    {
        if(m_currentActionState == ActionAnimationState.Fire)
        {
            m_animation.Rewind(m_actionAnimationName);
        }
    }

    #endregion Action States

    /// <summary>
    /// Cycles idle1 for 5–10 s, idle2 for 3 s, idle1 for 5–10 s and idle3 for 2 s, and checks State
    /// only before each full cycle.
    /// </summary>
    private IEnumerator SetIdleState()
    {
        m_setIdleRunning = true;
        while(State == AnimationState.Idle)
        {
            //Idle for 5-10 seconds
            m_idleState = IdleStates.idle1;

            // Random.value lies in [0, 1], so the wait is 5 to 10 seconds.
            yield return new WaitForSeconds(5f + 5f * Random.value);

            m_idleState = IdleStates.idle2;

            yield return new WaitForSeconds(3f);

            //Go back to idle for 5-10 seconcds.
            m_idleState = IdleStates.idle1;

            yield return new WaitForSeconds(5f + 5f * Random.value);

            m_idleState = IdleStates.idle3;

            yield return new WaitForSeconds(2f);

            m_idleState = IdleStates.idle1;
        }
        m_setIdleRunning = false;
    }
}
