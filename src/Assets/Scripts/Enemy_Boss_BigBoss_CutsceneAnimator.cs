/*
 * Picks and plays a movement clip on the boss mesh each frame from how the boss is really moving.
 * Update runs three steps in order. DetermineMoveDirection reads the NavMeshAgent velocity (or the
 * rigidbody's when no agent is enabled), converts it to local space and picks a Direction.
 * DetermineCurrentState maps that to an AnimationState, and ProcessCurrentState cross-fades the
 * matching clip with playback speed scaled by current speed. Clip names come from a dictionary
 * built once in Awake from moveAnimations.
 */
using UnityEngine;
using System.Collections.Generic;

public class Enemy_Boss_BigBoss_CutsceneAnimator : MonoBehaviour
{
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

    [System.Serializable]
    public class MoveAnimation
    {
        public AnimationState direction;
        public AnimationClip animClip;
    }

    public NavMeshAgent agent;
    public Transform enemyMeshTransform;
    /// <summary>
    /// Each entry maps a state to a clip. A duplicate state makes Awake throw, and playing a state
    /// with no entry throws KeyNotFoundException.
    /// </summary>
    public MoveAnimation[] moveAnimations;

    private Transform m_transform;
    private Animation m_animation;
    /// <summary>
    /// Current speed in units per second, refreshed each frame in ProcessCurrentState.
    /// </summary>
    private float m_moveAnimSpeed;
    /// <summary>
    /// Reference speed that playback rates are scaled against: the agent's speed, or 6 when there
    /// is no agent.
    /// </summary>
    private float m_moveSpeed;
    private Dictionary<AnimationState, string> m_moveAnimations;

    public Direction MoveDirection { get; set; }
    public AnimationState State { get; set; }

	// Use this for initialization
	void Awake ()
	{
        if (agent != null)
	    {
	        m_moveSpeed = agent.speed;
	    }
	    else
	    {
            m_moveSpeed = 6f;
	    }

        // The Animation component is taken from the mesh transform, not from this object.
        if (m_animation == null)
            m_animation = enemyMeshTransform.GetComponent<Animation>();

        m_moveAnimations = new Dictionary<AnimationState, string>();
	    foreach (MoveAnimation anim in moveAnimations)
	    {
	        // Stored by clip name because CrossFade and the Animation indexer look clips up by
	        // name.
	        m_moveAnimations.Add(anim.direction, anim.animClip.name);
	    }

	    m_transform = transform;
	}

    void OnEnable()
    {
    }
    
    void OnDisable()
    {
    }

	void OnDestroy () {
	}

	void Start ()
    {
    }
	
    // Update is called once per frame
	void Update ()
	{
	    // Order matters: the state is derived from this frame's direction, and the clip is chosen
	    // from that state.
	    DetermineMoveDirection();
	    DetermineCurrentState();

        ProcessCurrentState();
	}

    public void DetermineMoveDirection()
    {
        bool moveForward = false;
        bool moveBackward = false;
        bool moveLeft = false;
        bool moveRight = false;
        Vector3 velocity = Vector3.zero;

        if (agent != null && agent.enabled)
        {
            // Velocity is normalized before the conversion, so the thresholds below test direction
            // only. Zero velocity stays zero and ends as Stationary.
            velocity = m_transform.InverseTransformDirection(agent.velocity.normalized);
        }
        else
        {
            // With no enabled agent, as during the physics jump, the rigidbody's velocity decides.
            velocity = m_transform.InverseTransformDirection(rigidbody.velocity.normalized);
        }

        if (velocity.z > 0f)
        {
            moveForward = true;
        }if (velocity.z < 0f)
        {
            moveBackward = true;
        }
        if (velocity.x > 0f)
        {
            moveRight = true;
        }if (velocity.x < 0f)
        {
            moveLeft = true;
        }

        // Forward or backward wins over sideways, and a diagonal needs a sideways part beyond 0.3
        // of the unit vector. For example, local (-0.5, 0, 0.87) gives LeftForward, while (-0.2,
        // 0, 0.98) stays Forward.
        if (moveForward)
        {
            if (moveLeft && velocity.x < -0.3f)
            {
                MoveDirection = Direction.LeftForward;
            }
            else if (moveRight && velocity.x > 0.3f)
            {
                MoveDirection = Direction.RightForward;
            }
            else
            {
                MoveDirection = Direction.Forward;
            }
        }
        else if (moveBackward)
        {
            if (moveLeft && velocity.x < -0.3f)
            {
                MoveDirection = Direction.LeftBackward;
            }
            else if (moveRight && velocity.x > 0.3f)
            {
                MoveDirection = Direction.RightBackward;
            }
            else
            {
                MoveDirection = Direction.Backward;
            }
        }
        else if (moveLeft)
        {
            MoveDirection = Direction.Left;
        }
        else if (moveRight)
        {
            MoveDirection = Direction.Right;
        }
        else
        {
            MoveDirection = Direction.Stationary;
        }
    }

    void DetermineCurrentState()
    {
        // The run states are never chosen here; they only appear as clips picked by speed in the
        // forward and backward walk methods.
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
        }
    }
    
    void ProcessCurrentState()
    {
        // Read from the same source as the direction, but not normalized, so this is the real
        // speed.
        if (agent != null && agent.enabled)
        {
            m_moveAnimSpeed = agent.velocity.magnitude;
        }
        else
        {
            m_moveAnimSpeed = rigidbody.velocity.magnitude;
        }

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
        }
    }

    void Idle()
    {
        m_animation.CrossFade(m_moveAnimations[AnimationState.Idle]);
    }
    void WalkForward()
    {
        // Below 2 units per second the walk clip plays at speed / m_moveSpeed * 4, otherwise the
        // run clip at * 2. With m_moveSpeed 6, moving at 1.5 plays the walk clip at 1.0 and moving
        // at 6 plays the run clip at 2.0.
        if (m_moveAnimSpeed < 2f)
        {
            m_animation.CrossFade(m_moveAnimations[AnimationState.WalkForward]);
            m_animation[m_moveAnimations[AnimationState.WalkForward]].speed = m_moveAnimSpeed/m_moveSpeed * 4f;
        }
        else
        {
            m_animation.CrossFade(m_moveAnimations[AnimationState.RunForward]);
            m_animation[m_moveAnimations[AnimationState.RunForward]].speed = m_moveAnimSpeed / m_moveSpeed * 2f;
        }
    }
    void WalkBackward()
    {
        if (m_moveAnimSpeed < 2f)
        {
            m_animation.CrossFade(m_moveAnimations[AnimationState.WalkBackward]);
            m_animation[m_moveAnimations[AnimationState.WalkBackward]].speed = m_moveAnimSpeed / m_moveSpeed * 4f;
        }
        else
        {
            m_animation.CrossFade(m_moveAnimations[AnimationState.RunBackward]);
            m_animation[m_moveAnimations[AnimationState.RunBackward]].speed = m_moveAnimSpeed / m_moveSpeed * 2f;
        }
    }
    void WalkLeft()
    {
        m_animation.CrossFade(m_moveAnimations[AnimationState.WalkLeft]);
        // Sideways and diagonal clips use the * 2 scaling with no walk/run split: 3 units per
        // second against 6 plays at 1.0.
        m_animation[m_moveAnimations[AnimationState.WalkLeft]].speed = m_moveAnimSpeed / m_moveSpeed * 2f;
    }
    void WalkRight()
    {
        m_animation.CrossFade(m_moveAnimations[AnimationState.WalkRight]);
        m_animation[m_moveAnimations[AnimationState.WalkRight]].speed = m_moveAnimSpeed / m_moveSpeed * 2f;
    }
    void WalkLeftForward()
    {
        m_animation.CrossFade(m_moveAnimations[AnimationState.WalkLeftForward]);
        m_animation[m_moveAnimations[AnimationState.WalkLeftForward]].speed = m_moveAnimSpeed / m_moveSpeed * 2f;
    }
    void WalkRightForward()
    {
        m_animation.CrossFade(m_moveAnimations[AnimationState.WalkRightForward]);
        m_animation[m_moveAnimations[AnimationState.WalkRightForward]].speed = m_moveAnimSpeed / m_moveSpeed * 2f;
    }
}
