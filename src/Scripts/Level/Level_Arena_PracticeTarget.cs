/*
 * A pop-up practice target that counts as a destructible: it raises itself with upClip, drops with
 * downClip when hit while up, and rises again upDelay seconds later. Its reported health is 1
 * while up and 0 otherwise.
 */
using UnityEngine;

public class Level_Arena_PracticeTarget : MonoBehaviour, IDestructible
{
    public Animation targetAnimator;
    public AnimationClip upClip;
    public AnimationClip downClip;
    public Collider hitBox;
    public float upDelay = 5.0f;
    public AudioSource hitAudio;
    public AudioClip[] hitClips;

    private float m_upTimer;
    private Vector3 m_hitPos;
    private bool m_isUp;
    private bool m_animPlaying;

    private void Awake()
    {
        if (Level_Manager.destructibles == null) { Level_Manager.destructibles = new System.Collections.Generic.List<IDestructible>(); }
        if (!Level_Manager.destructibles.Contains(this)) { Level_Manager.destructibles.Add(this); }
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    private void OnDestroy()
    {
    }

    private void Start()
    {
    }

    private void Update()
    {
        // m_upTimer starts at 0, so the target rises on the first frame. m_animPlaying marks that
        // upClip has started, and the target counts as up only after that clip ends.
        if (!m_isUp)
        {
            if (m_upTimer <= 0.0f)
            {
                if (!m_animPlaying)
                {
                    targetAnimator.Play(upClip.name);
                    m_animPlaying = true;
                }
                else if (!targetAnimator.IsPlaying(upClip.name))
                {
                    m_isUp = true;
                    m_animPlaying = false;
                }
            }
            m_upTimer -= Time.deltaTime;
        }
    }

    public void SetDamage(int damage)
    {
        // Hits while the target is down or still rising are ignored.
        if (m_isUp)
        {
            targetAnimator.Play(downClip.name);
            m_isUp = false;
            m_upTimer = upDelay;
            // Random.Range with ints excludes the maximum, so any clip in hitClips can be picked.
            hitAudio.clip = hitClips[Random.Range(0, hitClips.Length)];
            hitAudio.Play();
        }
    }

    public Collider GetCollider()
    {
        return hitBox;
    }

    public void SetHitPosition(Vector3 pos)
    {
        m_hitPos = pos;
    }

    public int GetCurHealth()
    {
        int health = 1;
        if (!m_isUp)
        {
            health = 0;
        }
        return health;
    }

    public int GetMaxHealth()
    {
        return 1;
    }
}
