/*
 * Registers an animation event on the drone clip that, at the set time, releases the boss from its
 * parent and re-enables its cutscene animator. It also sets bossDetached on the run cutscene so
 * that cutscene starts moving the boss.
 */
using UnityEngine;

public class Level_Factory_BossRunCutscene_DroneAnimationController : MonoBehaviour
{
    public AnimationClip droneClip;

    public float time;
    public Transform bossMixingTransform;
    public Enemy_Boss_BigBoss_CutsceneAnimator bossCutsceneAnimator;
    public Level_Factory_BossRunCutscene bossRunCutscene;
         
    private Animation m_animator;
    private bool m_eventFired;

    private Transform m_explosion;

#region MonoBehaviour

    void Awake()
    {
        m_animator = GetComponent<Animation>();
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
        AnimationEvent animEvent = new AnimationEvent();
        animEvent.functionName = "AnimEvent";
        animEvent.messageOptions = SendMessageOptions.DontRequireReceiver;
        animEvent.time = time;

        // The event calls AnimEvent by name on this object; DontRequireReceiver avoids an error if
        // no component defines it.
        m_animator[droneClip.name].clip.AddEvent(animEvent);
    }

    void Update()
    {
        if (m_eventFired && !m_animator.isPlaying)
        {

        }
    }

#endregion
    
    public void AnimEvent()
    {
        bossCutsceneAnimator.transform.parent = null;
        bossCutsceneAnimator.enabled = true;
        bossRunCutscene.bossDetached = true;

        m_eventFired = true;
    }
}
