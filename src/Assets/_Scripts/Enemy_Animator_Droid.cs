/*
 * Drives a droid enemy's legacy Animation component in two parts. Each frame a locomotion step
 * crossfades between the move and idle clips. On top of it, an action state machine plays fire,
 * aim, hit and hit-shield clips on layer 10, limited to the spine transform. Callers only set the
 * requested state. Update then runs the handler delegate, which switches to the requested state's
 * Enter handler when the two differ, and that handler installs a per-frame State_ handler. Shield
 * up/down clips are played directly on layer 10, limited to the shield hand.
 */
using System.Collections.Generic;
using UnityEngine;

public class Enemy_Animator_Droid : Enemy_Animator_Base {
    [System.Serializable]
    public class WeaponAnimation {
        public FireAnimationType type;
        public AnimationClip fireAnimation;
        public AnimationClip aimAnimation;
    }

    public enum ActionAnimationState { Idle, Fire, Aim, Hit, HitShield, }
    public delegate void ActionAnimationHandler();

    public Enemy_Controller_Base enemyController;
    public NavMeshAgent agent;
    public Transform enemyMeshTransform;
    public Transform enemyMixingSpine;
    public Transform enemyShieldHand;
    public AnimationClip idleAnimation;
    public AnimationClip moveAnimation;
    public WeaponAnimation[] weaponAnimations;
    public AnimationClip[] hitAnimations;
    public AnimationClip[] hitShieldAnimations;
    public AnimationClip shieldUpAnimation;
    public AnimationClip shieldDownAnimation;

    /// <summary>
    /// Holds either an EnterState_ method, which runs for one frame, or a State_ method, which runs
    /// every frame until the requested state changes.
    /// </summary>
    ActionAnimationHandler m_actionStateHandler;
    Transform m_transform;
    Animation m_animation;

    Dictionary <FireAnimationType, string> m_fireAnimations;
    Dictionary <FireAnimationType, string> m_aimAnimations;

    Enemy_Weapon_Base m_weapon;
    /// <summary>
    /// Clip driven by the active action state; exit handlers use it to drop that clip back to layer
    /// 0.
    /// </summary>
    string m_curActionName;

    /// <summary>
    /// The requested state, set by the public setters; m_previousActionState keeps only one level
    /// of history for restoring.
    /// </summary>
    ActionAnimationState m_currentActionState;
    ActionAnimationState m_previousActionState;

    /// <summary>
    /// Maps each state to its Enter handler, so a State_ handler can switch to whatever state is
    /// now requested.
    /// </summary>
    Dictionary<ActionAnimationState, ActionAnimationHandler> m_actionStateHendlers;

    Vector3 m_prevPos;
    bool m_shielded;

    protected override void Awake() {
        if(!enemyController) {
            enemyController = GetComponent<Enemy_Controller_Base>();
        }
        if(agent == null) {
            agent = GetComponent<NavMeshAgent>();
        }

        if(m_animation == null) {
            // enemyMeshTransform must be assigned in the inspector, since the Animation is read
            // from it.
            m_animation = enemyMeshTransform.GetComponent<Animation>();
        }

        m_aimAnimations = new Dictionary<FireAnimationType, string>();
        m_fireAnimations = new Dictionary<FireAnimationType, string>();
        foreach(WeaponAnimation weaponAnimation in weaponAnimations) {
            m_aimAnimations.Add(weaponAnimation.type, weaponAnimation.aimAnimation.name);
            m_fireAnimations.Add(weaponAnimation.type, weaponAnimation.fireAnimation.name);
        }

        m_transform = transform;
        // Needs m_animation resolved above, because it indexes clip states by name.
        SetMixingTransforms();

        m_actionStateHendlers = new Dictionary<ActionAnimationState, ActionAnimationHandler>();
        m_actionStateHendlers.Add(ActionAnimationState.Idle, EnterState_Idle);
        m_actionStateHendlers.Add(ActionAnimationState.Fire, EnterState_Fire);
        m_actionStateHendlers.Add(ActionAnimationState.Aim, EnterState_Aim);
        m_actionStateHendlers.Add(ActionAnimationState.Hit, EnterState_Hit);
        m_actionStateHendlers.Add(ActionAnimationState.HitShield, EnterState_HitShield);

        // The first Update therefore runs EnterState_Idle, which installs State_Idle.
        m_actionStateHandler = EnterState_Idle;
        m_prevPos = m_transform.position;
    }

    protected override void Update() {
        ProcessMovement();
        if(m_actionStateHandler != null) {
            m_actionStateHandler ();
        }
    }

    protected override void LateUpdate() {

    }

    void ProcessMovement() {
        Vector3 velocity = Vector3.zero;
        
        if(agent.enabled) {
            // Velocity is normalized, so its magnitude is either 0 or 1, and any nonzero speed
            // selects the move clip. For example, (0,0,0.2) becomes (0,0,1).
            velocity = m_transform.InverseTransformDirection(agent.velocity.normalized);
        } else {
            velocity = m_transform.InverseTransformDirection(rigidbody.velocity.normalized);
        }

        m_prevPos = m_transform.position;
        if(velocity.magnitude > 0.0f) {
            m_animation.CrossFade(moveAnimation.name);
        } else {
            m_animation.CrossFade(idleAnimation.name);
        }
    }

    /// <summary>
    /// AddMixingTransform restricts each action clip to the spine (and its children by default), so
    /// upper-body actions overlay the locomotion clip. Shield clips affect only the shield hand.
    /// </summary>
    void SetMixingTransforms() {
        foreach(WeaponAnimation weaponAnimation in weaponAnimations) {
            m_animation[weaponAnimation.fireAnimation.name].AddMixingTransform(enemyMixingSpine);
            m_animation[weaponAnimation.aimAnimation.name].AddMixingTransform(enemyMixingSpine);
        }
        foreach(AnimationClip hitAnimation in hitAnimations) {
            m_animation[hitAnimation.name].AddMixingTransform(enemyMixingSpine);
        }
        foreach(AnimationClip hitShieldAnimation in hitShieldAnimations) {
            m_animation[hitShieldAnimation.name].AddMixingTransform(enemyMixingSpine);
        }
        m_animation[shieldUpAnimation.name].AddMixingTransform(enemyShieldHand);
        m_animation[shieldDownAnimation.name].AddMixingTransform(enemyShieldHand);
    }

    /// <summary>
    /// Only resets the requested states; the running State_ handler sees Idle on the next Update
    /// and switches to EnterState_Idle.
    /// </summary>
    public override void ResetActionState() {
        m_currentActionState = ActionAnimationState.Idle;
        m_previousActionState = ActionAnimationState.Idle;
    }

    /// <summary>
    /// Turning on saves the current state as previous; turning off restores it only if Fire is
    /// still current. Example: Aim, then Fire(true) gives previous=Aim, current=Fire, and
    /// Fire(false) returns to Aim.
    /// </summary>
    public override void FireWeapon(bool isFiring) {
        if(isFiring) {
            if(m_currentActionState != ActionAnimationState.Fire) {
                m_previousActionState = m_currentActionState;
                m_currentActionState = ActionAnimationState.Fire;
            }
        } else {
            if(m_currentActionState == ActionAnimationState.Fire) {
                m_currentActionState = m_previousActionState;
            }
        }
    }

    public override void SetAimMode(bool isAiming) {
        if(isAiming) {
            if(m_currentActionState != ActionAnimationState.Aim) {
                m_previousActionState = m_currentActionState;
                m_currentActionState = ActionAnimationState.Aim;
            }
        } else {
            if(m_currentActionState == ActionAnimationState.Aim) {
                m_currentActionState = m_previousActionState;
            }
        }
    }

    /// <summary>
    /// Unlike fire and aim, ending a hit also clears previous to Idle. Example: in Fire, Hit(true)
    /// gives previous=Fire; Hit(false) gives current=Fire, previous=Idle; a later Fire(false) then
    /// returns to Idle.
    /// </summary>
    public override void SetHitAnimation(bool inHit) {
        if(inHit) {
            if (m_currentActionState != ActionAnimationState.Hit) {
                m_previousActionState = m_currentActionState;
                m_currentActionState = ActionAnimationState.Hit;
            }
        } else {
            if(m_currentActionState == ActionAnimationState.Hit) {
                m_currentActionState = m_previousActionState;
                m_previousActionState = ActionAnimationState.Idle;
            }
        }
    }

    public void SetHitShieldAnimation(bool inHit) {
        if(inHit) {
            if(m_currentActionState != ActionAnimationState.HitShield) {
                m_previousActionState = m_currentActionState;
                m_currentActionState = ActionAnimationState.HitShield;
            }
        } else {
            if(m_currentActionState == ActionAnimationState.HitShield) {
                m_currentActionState = m_previousActionState;
                m_previousActionState = ActionAnimationState.Idle;
            }
        }
    }

    /// <summary>
    /// The m_shielded flag keeps repeated calls from replaying the clip. The opposite clip is moved
    /// to layer 0 so only one shield clip sits on layer 10, and ClampForever holds its last frame
    /// so the shield stays up or down.
    /// </summary>
    public void SetShieldAnimation(bool shieldUp) {
        if(shieldUp) {
            if(!m_shielded) {
                m_animation[shieldDownAnimation.name].layer = 0;
                m_animation[shieldUpAnimation.name].wrapMode = WrapMode.ClampForever;
                m_animation[shieldUpAnimation.name].layer = 10;
                m_animation.Play(shieldUpAnimation.name);
                m_shielded = true;
            }
        } else {
            if(m_shielded) {
                m_animation[shieldUpAnimation.name].layer = 0;
                m_animation[shieldDownAnimation.name].wrapMode = WrapMode.ClampForever;
                m_animation[shieldDownAnimation.name].layer = 10;
                m_animation.Play(shieldDownAnimation.name);
                m_shielded = false;
            }
        }
    }

    void EnterState_Idle() {
        m_actionStateHandler = State_Idle;
    }

    /// <summary>
    /// Plays no action clip; it only hands control to the requested state's Enter handler, which
    /// runs on the next Update.
    /// </summary>
    void State_Idle() {
        if(m_currentActionState != ActionAnimationState.Idle) {
            ExitState_Idle(m_actionStateHendlers[m_currentActionState]);
        }
    }

    void ExitState_Idle(ActionAnimationHandler targetState) {
        m_actionStateHandler = targetState;
    }

    void EnterState_Fire() {
        // The weapon is read again on every entry, so a weapon swap picks up its own clip and fire
        // rate.
        m_weapon = this.enemyController.weapon;
        m_curActionName = m_fireAnimations[m_weapon.animationType];

        // Rewinds only when the clip is not already looping, so re-entering Fire while it loops
        // keeps its phase.
        if(m_animation[m_curActionName].wrapMode != WrapMode.Loop) {
            m_animation.Rewind(m_curActionName);
        }

        m_animation[m_curActionName].wrapMode = WrapMode.Loop;
        m_animation[m_curActionName].layer = 10;
        // Speed equals clip length divided by seconds per shot, so one loop plays per shot.
        // Example: 600 per minute gives 0.1 s per shot, and a 0.5 s clip gets speed 5. A rate of 0
        // gives 60f/0 = infinity and speed 0.
        m_animation[m_curActionName].speed = (m_animation[m_curActionName].length / (60f / m_weapon.fireRatePerMinute));

        m_actionStateHandler = State_Fire;
    }

    void State_Fire() {
        // Crossfading every frame keeps the action clip weighted in, even after locomotion
        // crossfades.
        m_animation.CrossFade(m_curActionName);
        if(m_currentActionState != ActionAnimationState.Fire) {
            ExitState_Fire(m_actionStateHendlers[m_currentActionState]);   
        }
    }

    void ExitState_Fire(ActionAnimationHandler targetState) {
        // When leaving for Aim, the fire clip stays on layer 10 alongside the aim clip.
        if(m_currentActionState != ActionAnimationState.Aim) {
            m_animation[m_curActionName].layer = 0;
        }
        m_actionStateHandler = targetState;
    }

    void EnterState_Aim() {
        m_weapon = this.enemyController.weapon;
        m_curActionName = m_aimAnimations[m_weapon.animationType];
 
        // ClampForever holds the final aim pose for as long as the state lasts.
        m_animation[m_curActionName].wrapMode = WrapMode.ClampForever;
        m_animation[m_curActionName].layer = 10;

        m_actionStateHandler = State_Aim;
    }

    void State_Aim() {
        m_animation.CrossFade(m_curActionName);
        if(m_currentActionState != ActionAnimationState.Aim) {
            ExitState_Aim(m_actionStateHendlers[m_currentActionState]);   
        }
    }

    void ExitState_Aim(ActionAnimationHandler targetState) {
        m_animation[m_curActionName].layer = 0;
        m_actionStateHandler = targetState;
    }

    void EnterState_Hit() {
        // Random.Range with ints excludes the upper bound, so any clip index from 0 to Length-1
        // can be picked; an empty array makes the indexing throw.
        m_curActionName = hitAnimations[Random.Range(0, hitAnimations.Length)].name;

        m_animation[m_curActionName].layer = 10;
        // Resetting time to 0 replays the hit from the start on every entry.
        m_animation[m_curActionName].time = 0.0f;

        m_actionStateHandler = State_Hit;
    }

    void State_Hit() {
        m_animation.CrossFade(m_curActionName);
        if(m_currentActionState != ActionAnimationState.Hit) {
            ExitState_Hit(m_actionStateHendlers[m_currentActionState]);   
        }
    }

    void ExitState_Hit(ActionAnimationHandler targetState) {
        // Dropping to layer 0 lets the next state's clip, or locomotion, take over the upper body.
        m_animation[m_curActionName].layer = 0;
        m_actionStateHandler = targetState;
    }

    void EnterState_HitShield() {
        // Picks a clip the same way as EnterState_Hit, from the shield-hit set.
        m_curActionName = hitShieldAnimations[Random.Range(0, hitShieldAnimations.Length)].name;

        m_animation[m_curActionName].layer = 10;
        m_animation[m_curActionName].time = 0.0f;

        m_actionStateHandler = State_HitShield;
    }

    void State_HitShield() {
        m_animation.CrossFade(m_curActionName);
        if(m_currentActionState != ActionAnimationState.HitShield) {
            ExitState_HitShield(m_actionStateHendlers[m_currentActionState]);
        }
    }

    void ExitState_HitShield(ActionAnimationHandler targetState) {
        m_animation[m_curActionName].layer = 0;
        m_actionStateHandler = targetState;
    }
}
