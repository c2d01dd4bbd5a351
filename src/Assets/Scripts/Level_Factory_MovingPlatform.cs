/*
 * Plays paired up or down animation clips on a set of platforms and tracks whether they are down.
 * The flag is static, so every instance reads and writes one shared value. Start sets that value
 * from whether the first platform's default clip is the first up clip.
 */
using UnityEngine;

public class Level_Factory_MovingPlatform : MonoBehaviour 
{    
    public Animation[] platformAnimators;
    public AnimationClip[] upClips;
    public AnimationClip[] downClips;
    
    private static bool m_platformDown;
    private bool m_enabled;

    public bool PlatformDown
    {
        get { return m_platformDown; }
    }

    // Unity callbacks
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
        // check if platforms should be up or down
        if (platformAnimators[0].clip == upClips[0])
        {
            m_platformDown = false;
        }
        else
        {
            m_platformDown = true;
        }
    }

    public void MovePlatformsDown()
    {        
        for (int i = 0; i < platformAnimators.Length; ++i)
        {
            // Clip i plays on animator i, so downClips and upClips need at least as many entries
            // as platformAnimators, in matching order.
            platformAnimators[i].Play(downClips[i].name);
        }

        m_platformDown = true;
    }

    public void MovePlatformsUp()
    {
        for (int i = 0; i < platformAnimators.Length; ++i)
        {
            platformAnimators[i].Play(upClips[i].name);
        }

        m_platformDown = false;
    }

    public void SetEnabled(bool isEnabled)
    {
        m_enabled = isEnabled;
    }
}
