/*
 * Plays the boss run cutscene by switching straight from the main camera to a cutscene camera,
 * with no fades. PlayCutscene starts the drone clip and shows the cutscene boss. Once the drone
 * controller sets bossDetached, Update walks the boss toward its target. The cutscene ends when
 * its timer runs out or the player holds a touch for one second, and EndCutscene restores the main
 * camera, listener, GUI and Play state.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_Factory_BossRunCutscene : MonoBehaviour
{
    public Camera cutsceneCamera;
    public GameObject cutsceneBossObject;
    public Transform bossMoveTarget;
    public GameObject droneObject;
    public Animation droneAnimator;
    public AnimationClip droneClip;
    public AudioListener mainCamListener;
    public AudioListener cutsceneCamListener;
    public Image skipFillImage;
    public Text skipText;
    public TP_Camera mainCam;
    public float cutsceneTime = 5.0f;

    /// <summary>
    /// Set from outside by the drone animation event to let Update move the boss.
    /// </summary>
    [HideInInspector]
    public bool bossDetached;

    private float m_cutsceneTimer;
    private bool m_cutsceneFinished;
    private bool m_isPlaying;
    /// <summary>
    /// Seconds of held touch left before skipping; starts at 1 in PlayCutscene.
    /// </summary>
    private float m_cancelCutsceneTimer;

    public bool CutsceneFinished { get { return m_cutsceneFinished; } }
    public bool IsPlaying { get { return m_isPlaying; } }

#region MonoBehaviour

    void Awake()
    {
        if (!m_isPlaying)
        {
            this.cutsceneCamListener.enabled = false;
        }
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
        if (!m_isPlaying)
        {
            m_cutsceneFinished = false;
            m_isPlaying = false;
            this.cutsceneCamera.enabled = false;
        }
    }

    void Update()
    {
        if (m_isPlaying)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch myTouch = Input.GetTouch(i);
                // A held or moving touch drains the skip timer: after 0.6 s held, the timer is 0.4
                // and the fill is 0.6. Ending or cancelling the touch resets it.
                if (myTouch.phase == TouchPhase.Moved ||
                    myTouch.phase == TouchPhase.Stationary)
                {
                    if (!m_cutsceneFinished)
                    {
                        m_cancelCutsceneTimer -= Time.deltaTime;
                        this.skipFillImage.enabled = true;
                        this.skipFillImage.fillAmount = 1.0f - (m_cancelCutsceneTimer / 1.0f);
                    }

                    if (m_cancelCutsceneTimer <= 0.0f)
                    {
                        m_isPlaying = false;
                        m_cutsceneFinished = true;
                        EndCutscene();
                    }
                }

                if (myTouch.phase == TouchPhase.Canceled ||
                    myTouch.phase == TouchPhase.Ended)
                {
                    m_cancelCutsceneTimer = 1.0f;
                    this.skipFillImage.enabled = false;
                    this.skipFillImage.fillAmount = 0;
                }
            }

            // Nothing here moves the boss until bossDetached is set. After that it turns toward
            // the target on the ground plane and moves forward at 5 units per second until it is
            // within 1 unit.
            if (bossDetached)
            {
                Vector3 heading = bossMoveTarget.position - cutsceneBossObject.transform.position;
                heading.y = 0.0f;

                Quaternion lookAtRot = Quaternion.LookRotation(heading);
                cutsceneBossObject.transform.rotation = Quaternion.Slerp(cutsceneBossObject.transform.rotation, lookAtRot, 6.0f * Time.deltaTime);

                if (heading.sqrMagnitude <= 1.0f)
                {
                    cutsceneBossObject.rigidbody.velocity = Vector3.zero;
                }
                else
                {
                    cutsceneBossObject.rigidbody.velocity = cutsceneBossObject.transform.forward * 5.0f;
                }
            }

            // EndCutscene clears m_isPlaying, so this branch runs once; the timer is decremented
            // after the check.
            if (m_cutsceneTimer <= 0)
            {
                EndCutscene();
            }

            m_cutsceneTimer -= Time.deltaTime;
        }
    }

#endregion

    /// <summary>
    /// Switches cameras and listeners at once by enabling the cutscene camera and disabling the
    /// main camera's Camera component.
    /// </summary>
    public void PlayCutscene()
    {
        m_cutsceneFinished = false;
        m_isPlaying = true;

        mainCamListener.enabled = false;
        cutsceneCamListener.enabled = true;
        this.cutsceneCamera.enabled = true;
        this.mainCam.cam.enabled = false;

        m_cancelCutsceneTimer = 1.0f;

        droneObject.SetActive(true);
        this.droneAnimator.Play(droneClip.name);

        this.cutsceneBossObject.SetActive(true);

        GUI_Ingame_Manager.Instance.ToggleGUI(false);
        Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;

        skipText.gameObject.SetActive(true);
        skipFillImage.gameObject.SetActive(true);
        skipFillImage.fillAmount = 0;

        m_cutsceneTimer = cutsceneTime;
    }

    /// <summary>
    /// Reverses PlayCutscene. It runs on skip and on timeout, and sets the flag that
    /// CutsceneFinished exposes.
    /// </summary>
    public void EndCutscene()
    {
        this.mainCam.cam.enabled = true;
        this.cutsceneCamera.enabled = false;
        this.cutsceneCamListener.enabled = false;
        this.mainCamListener.enabled = true;

        m_isPlaying = false;
        m_cutsceneFinished = true;

        this.cutsceneBossObject.SetActive(false);
        droneObject.SetActive(false);

        GUI_Ingame_Manager.Instance.ToggleGUI(true);

        skipText.gameObject.SetActive(false);
        skipFillImage.gameObject.SetActive(false);

        Level_Manager.Instance.gameState = Level_Manager.GameState.Play;
    }
}
