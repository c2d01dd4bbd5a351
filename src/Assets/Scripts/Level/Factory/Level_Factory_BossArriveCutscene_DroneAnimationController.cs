/*
 * Adds an animation event to the drone clip so that, at a set time, the boss switches to its grab
 * animation and is reparented to the drone. Start sets up the grab clip on the boss Animation and
 * registers the event, which calls AnimEvent on this object.
 */
using UnityEngine;

public class Level_Factory_BossArriveCutscene_DroneAnimationController : MonoBehaviour
{
    public AnimationClip droneClip;

    public float time;
    public Animation bossAnimator;
    public AnimationClip bossGrabClip;
    public Transform bossMixingTransform;
    public Transform bossDroneParent;
    public Enemy_Boss_BigBoss_CutsceneAnimator bossCutsceneAnimator;

    private Animation m_animator;
    private bool m_eventFired;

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
        // The grab clip only drives bones under bossMixingTransform, holds its last frame, and is
        // given weight 10.
        bossAnimator[bossGrabClip.name].AddMixingTransform(bossMixingTransform);
        bossAnimator[bossGrabClip.name].weight = 10.0f;
        bossAnimator[bossGrabClip.name].wrapMode = WrapMode.ClampForever;

        AnimationEvent animEvent = new AnimationEvent();
        animEvent.functionName = "AnimEvent";
        animEvent.messageOptions = SendMessageOptions.DontRequireReceiver;
        animEvent.time = time;

        m_animator[droneClip.name].clip.AddEvent(animEvent);
    }

#endregion

    public void AnimEvent()
    {
        // Snapping the boss onto bossDroneParent before parenting puts it at the drone's attach
        // point. Turning off the cutscene animator stops that component's own updates on the boss.
        bossAnimator.CrossFade(bossGrabClip.name);
        bossAnimator.transform.position = bossDroneParent.position;
        bossAnimator.transform.rotation = bossDroneParent.rotation;
        bossAnimator.transform.parent = bossDroneParent;
        bossCutsceneAnimator.enabled = false;

        m_eventFired = true;
    }
}
