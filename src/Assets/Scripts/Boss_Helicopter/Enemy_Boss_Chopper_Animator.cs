/*
 * Animates the helicopter boss through its legacy Animation component and spins its rotor
 * transforms every frame. PlayMoveAnimation and PlayMeleeAnimation start a clip once and raise a
 * busy flag. Update polls the Animation each frame, and when that clip is no longer playing it
 * sets MoveFinished or MeleeFinished for callers to poll. Hover and killed clips are cross-faded
 * without tracking when they end. MeleeFinished can also be cleared by callers, while MoveFinished
 * is cleared only by starting a new move.
 */
using UnityEngine;

public class Enemy_Boss_Chopper_Animator : MonoBehaviour
{
    public Animation chopperAnimator;
    public Transform[] rotors;
    public float rotorSpeed = 1200.0f;

    public bool MoveFinished
    {
        get
        {
            return m_moveFinished;
        }
    }

    public bool MeleeFinished
    {
        get
        {
            return m_meleeFinished;
        }
        set
        {
            m_meleeFinished = value;
        }
    }

    public AnimationClip killedAnimation;

    bool m_isMoving = false;
    bool m_moveFinished = false;
    string m_moveClipName = "";

    bool m_inMelee = false;
    bool m_meleeFinished = false;
    string m_meleeClipName = "";

    void Awake()
    {

    }

    void OnEnable()
    {

    }

    void OnDisable()
    {

    }

    void OnDestroy()
    {

    }

    void Start()
    {

    }

    void Update()
    {
        for (int i = 0; i < rotors.Length; ++i)
        {
            // Spins each rotor about its local Z axis at rotorSpeed degrees per second; at 1200
            // and 60 fps each step is 20 degrees.
            rotors[i].localEulerAngles += Vector3.forward * rotorSpeed * Time.deltaTime;
        }

        if (m_isMoving)
        {
            // A Once clip stops playing when it reaches its end, so the finish flag is set on the
            // first frame after the clip has played out.
            if (!chopperAnimator.IsPlaying(m_moveClipName))
            {
                m_moveFinished = true;
                m_isMoving = false;
            }
        }

        if (m_inMelee)
        {
            if (!chopperAnimator.IsPlaying(m_meleeClipName))
            {
                m_meleeFinished = true;
                m_inMelee = false;
            }
        }
    }

    public void PlayHoverAnimation(AnimationClip clip)
    {
        // The half speed is stored on the clip's AnimationState, so it stays in effect for later
        // plays of the same clip.
        chopperAnimator[clip.name].speed = 0.5f;
        chopperAnimator.CrossFade(clip.name);
    }

    public void PlayMoveAnimation(AnimationClip clip)
    {
        m_moveClipName = clip.name;
        // WrapMode.Once lets the clip end so that IsPlaying turns false. Rewinding to 0 makes a
        // repeat of the same clip start over instead of resuming at its end.
        chopperAnimator[m_moveClipName].wrapMode = WrapMode.Once;
        chopperAnimator[m_moveClipName].time = 0;
        chopperAnimator.CrossFade(m_moveClipName);
        // The flags are set after CrossFade, so the check in Update begins on the next frame.
        m_isMoving = true;
        m_moveFinished = false;
    }

    public void PlayMeleeAnimation(AnimationClip clip)
    {
        m_meleeClipName = clip.name;
        chopperAnimator[m_meleeClipName].wrapMode = WrapMode.Once;
        chopperAnimator[m_meleeClipName].time = 0;
        chopperAnimator.CrossFade(m_meleeClipName);
        m_inMelee = true;
        m_meleeFinished = false;
    }

    public void PlayKilledAnimation()
    {
        chopperAnimator.CrossFade(killedAnimation.name);
    }
}
