/*
 * Picks and plays a movement animation for the boss every frame from how fast and in which
 * direction it moves. Update runs three steps in a fixed order: it reads velocity from the
 * NavMeshAgent when enabled or from the Rigidbody otherwise and classifies it into a Direction.
 * That Direction is then mapped to an AnimationState. Finally the state is handled by cross-fading
 * to the clip configured for it, scaling playback speed by how fast the body moves relative to
 * agent.speed. The inspector's moveAnimations array supplies the clip names, keyed by state.
 */
using UnityEngine;
using System.Collections.Generic;

public class Enemy_Boss_Goliswath_Animator : MonoBehaviour {
    public enum AnimationState {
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
    
    public enum Direction {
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

    [System.Serializable]
    public class MoveAnimation {
        public AnimationState direction;
        public AnimationClip animClip;
    }

    public Enemy_Controller_Base enemyController;
    public NavMeshAgent agent;
    public Transform enemyMeshTransform;
    public Transform enemyMixingSpine;
    /// <summary>
    /// Each entry pairs a state with a clip; only the clip's name is kept at runtime.
    /// </summary>
    public MoveAnimation[] moveAnimations;

    // The speed at which to switch to running animations
    // as opposed to walking.
    public float switchToRunVelocity = 5.0f;

    // Time at which the flinching reaction is shown during animation.
    public float hitTime = 0.2f;

    // The current move direction.
    public Direction MoveDirection { get; set; }

    // The current animation state.
    public AnimationState State { get; set; }

    private Transform m_transform;
    private Animation m_animation;
    /// <summary>
    /// Maps each state to a clip name, built in Awake; any state handled without an entry throws
    /// KeyNotFoundException when its handler runs.
    /// </summary>
    private Dictionary<AnimationState, string> m_moveAnimations;

    private Enemy_Weapon_Base m_weapon;
    private string m_curActionName;
    private float m_moveAnimSpeed;

	// Use this for initialization
	void Awake () {
        if (!enemyController) { enemyController = GetComponent<Enemy_Controller_Base>(); }
        if (agent == null) { agent = GetComponent<NavMeshAgent>(); }
        if (m_animation == null) { m_animation = enemyMeshTransform.GetComponent<Animation>(); }

        m_moveAnimations = new Dictionary<AnimationState, string>();
        // Dictionary.Add throws ArgumentException if two entries share the same state, so each
        // state may appear at most once.
        foreach (MoveAnimation anim in moveAnimations) { m_moveAnimations.Add(anim.direction, anim.animClip.name); }

        m_transform = transform;

        SetMixingTransforms();
    }
	
	// Update is called once per frame
	void Update () {
        // The order matters: the state is derived from MoveDirection, and the handlers read State,
        // so each step uses values set earlier in the same frame.
        DetermineMoveDirection();
        DetermineCurrentState();
        ProcessCurrentState();
    }

    void LateUpdate() {
    }
    
    // Determine which direction the character is moving in.
    public void DetermineMoveDirection() {
        bool forward = false;
        bool backward = false;
        bool left = false;
        bool right = false;

        Vector3 myVelocity = Vector3.zero;

        if (agent.enabled) {
            // The velocity is normalised and moved into local space, so the x and z components
            // below are sideways and forward fractions between -1 and 1; zero velocity normalises
            // to zero and yields Stationary.
            myVelocity = m_transform.InverseTransformDirection(agent.velocity.normalized);
        }
        else {
           myVelocity = m_transform.InverseTransformDirection(rigidbody.velocity.normalized);
        }

        // Any nonzero z, however small, counts as forward or backward, so the plain Left and Right
        // cases are reached only when z is exactly zero.
        if (myVelocity.z > 0) { forward = true; }
        if (myVelocity.z < 0) { backward = true; }
        if (myVelocity.x > 0) { right = true; }
        if (myVelocity.x < 0) { left = true; }

        if (forward) {
            // A diagonal needs more than 0.3 of sideways motion: local (x -0.2, z 0.98) gives
            // Forward, while (x -0.6, z 0.8) gives LeftForward.
            if (left && myVelocity.x < -0.3f) { MoveDirection = Direction.LeftForward; }
            else if (right && myVelocity.x > 0.3f) { MoveDirection = Direction.RightForward; }
            else { MoveDirection = Direction.Forward; }
        }
        else if (backward) {
            if (left && myVelocity.x < -0.3f) { MoveDirection = Direction.LeftBackward; }
            else if (right && myVelocity.x > 0.3f) { MoveDirection = Direction.RightBackward; }
            else { MoveDirection = Direction.Backward; }
        }
        else if (left) { MoveDirection = Direction.Left; }
        else if (right) { MoveDirection = Direction.Right; }
        else        { MoveDirection = Direction.Stationary; }
    }

    // Determine which state the animation system should be in.
    private void DetermineCurrentState() {
        // Each direction maps to its walking state; the running clips are chosen inside the
        // forward and backward handlers rather than here.
        switch (MoveDirection) {
            case Direction.Stationary:    State = AnimationState.Idle; break;
            case Direction.Forward:       State = AnimationState.WalkForward; break;
            case Direction.Backward:      State = AnimationState.WalkBackward; break;
            case Direction.Left:          State = AnimationState.WalkLeft; break;
            case Direction.Right:         State = AnimationState.WalkRight; break;
            case Direction.LeftForward:   State = AnimationState.WalkLeftForward; break;
            case Direction.RightForward:  State = AnimationState.WalkRightForward; break;
            case Direction.LeftBackward:  State = AnimationState.WalkLeftBackward; break;
            case Direction.RightBackward: State = AnimationState.WalkRightBackward; break;
        }
    }

    // Performs all animation operations for the current state.
    private void ProcessCurrentState() {
        // The speed read here comes from the same source chosen in DetermineMoveDirection, and
        // every handler divides it by agent.speed.
        if (agent.enabled) {
            m_moveAnimSpeed = agent.velocity.magnitude;
        }
        else {
            m_moveAnimSpeed = rigidbody.velocity.magnitude;
        }

        switch (State) {
            case AnimationState.Idle:                 Idle(); break;
            case AnimationState.WalkForward:          WalkForward(); break;
            case AnimationState.WalkBackward:         WalkBackward(); break;
            case AnimationState.WalkLeft:             WalkLeft(); break;
            case AnimationState.WalkRight:            WalkRight(); break;
            case AnimationState.WalkLeftForward:      WalkLeftForward(); break;
            case AnimationState.WalkRightForward:     WalkRightForward(); break;
            case AnimationState.WalkLeftBackward:     WalkRightForward(); break;
            case AnimationState.WalkRightBackward:    WalkLeftForward(); break;
        }
    }

    private void SetMixingTransforms() {
    }

    // State handler functions.
    private void Idle() {
        // CrossFade blends from whatever clip is playing, so calling it every frame with the same
        // name keeps the idle clip running.
        m_animation.CrossFade(m_moveAnimations[AnimationState.Idle]);
    }

    /// <summary>
    /// The walk or run choice reads agent.velocity directly, not m_moveAnimSpeed.
    /// </summary>
    private void WalkForward() {
        // Switch to running if our velocity is high enough.
        if (agent.velocity.magnitude < switchToRunVelocity) {
            m_animation.CrossFade(m_moveAnimations[AnimationState.WalkForward]);
            // Walk clips play at twice the speed ratio: moving at 1.75 with agent.speed 3.5 gives
            // 0.5 * 2 = 1.0.
            m_animation[m_moveAnimations[AnimationState.WalkForward]].speed = m_moveAnimSpeed / agent.speed * 2.0f;
        }
        else {
            m_animation.CrossFade(m_moveAnimations[AnimationState.RunForward]);
            // Run clips use the plain ratio, so moving at 7 with agent.speed 7 plays at 1.0.
            m_animation[m_moveAnimations[AnimationState.RunForward]].speed = m_moveAnimSpeed / agent.speed;
        }
    }

    private void WalkBackward() {
        // Switch to running if our velocity is high enough.
        if (agent.velocity.magnitude < switchToRunVelocity) {
            m_animation.CrossFade(m_moveAnimations[AnimationState.WalkBackward]);
            m_animation[m_moveAnimations[AnimationState.WalkBackward]].speed = m_moveAnimSpeed / agent.speed * 2.0f;
        }
        else {
            m_animation.CrossFade(m_moveAnimations[AnimationState.RunBackward]);
            m_animation[m_moveAnimations[AnimationState.RunBackward]].speed = m_moveAnimSpeed / agent.speed;
        }
    }

    private void WalkLeft() {
        m_animation.CrossFade(m_moveAnimations[AnimationState.WalkLeft]);
        // The strafe and diagonal handlers all share the walk scaling of the speed ratio times 2.
        m_animation[m_moveAnimations[AnimationState.WalkLeft]].speed = m_moveAnimSpeed / agent.speed * 2.0f;
    }

    private void WalkRight() {
        m_animation.CrossFade(m_moveAnimations[AnimationState.WalkRight]);
        m_animation[m_moveAnimations[AnimationState.WalkRight]].speed = m_moveAnimSpeed / agent.speed * 2.0f;
    }

    private void WalkLeftForward() {
        m_animation.CrossFade(m_moveAnimations[AnimationState.WalkLeftForward]);
        m_animation[m_moveAnimations[AnimationState.WalkLeftForward]].speed = m_moveAnimSpeed / agent.speed * 2.0f;
    }

    private void WalkRightForward() {
        m_animation.CrossFade(m_moveAnimations[AnimationState.WalkRightForward]);
        m_animation[m_moveAnimations[AnimationState.WalkRightForward]].speed = m_moveAnimSpeed / agent.speed * 2.0f;
    }
}
