/*
 * Plays the boss arrival cutscene as a fade-out, camera switch and fade-in between the main camera
 * and a cutscene camera. PlayCutscene fades the main camera out, and that camera's fade-out
 * callback (HandleFadeIn) swaps listeners and cameras, hides the real boss, puts the cutscene boss
 * on an animated platform and starts the timer. Update then handles hold-to-skip input, walks the
 * cutscene boss to its target once the platform clip ends, shows a timed overlay, and calls
 * EndCutscene when time runs out. EndCutscene fades the cutscene camera out, and its callback
 * (HandleFadeOut) restores the main camera, GUI and real boss and sets the game state back to
 * Play.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_Factory_BossArriveCutscene : MonoBehaviour
{
    public Level_CutsceneCamera cutsceneCamera;
    public Animation platformAnimator;
    public AnimationClip platformClip;
    public Level_Factory_MovingPlatform movingPlatformController;
    public Enemy_Boss_FlyingBigBoss_Controller bossController;
    public GameObject cutsceneBossObject;
    public Transform bossMoveTarget;
    public GameObject droneObject;
    public GameObject guiObject;
    public AudioListener mainCamListener;
    public AudioListener cutsceneCamListener;
    public Image skipFillImage;
    public Text skipText;
    public TP_Camera mainCam;
    public float cutsceneTime = 5.0f;

    private float m_cutsceneTimer;
    /// <summary>
    /// Seconds the overlay stays up, counted in unscaled time. It is never reset, matching the
    /// one-time m_guiPlayed flag.
    /// </summary>
    private float m_guiTimer = 2.23f;
    private bool m_cutsceneFinished;
    private bool m_isPlaying;
    private bool m_isFading;
    private bool m_guiPlayed;

    /// <summary>
    /// Seconds of continuous touch left before the cutscene is skipped; reset to 1 on each fade-in
    /// and whenever a touch ends.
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
        // The two fade-out events drive the sequence: the main camera finishing its fade starts
        // the cutscene, and the cutscene camera finishing its fade ends it.
        mainCam.onFadeOutComplete += HandleFadeIn;
        cutsceneCamera.onFadeOutComplete += HandleFadeOut;
    }

    void OnDisable()
    {
        mainCam.onFadeOutComplete -= HandleFadeIn;
        cutsceneCamera.onFadeOutComplete -= HandleFadeOut;
    }

    void OnDestroy()
    {

    }

    void Start()
    {
        if (!m_isPlaying)
        {
            m_cutsceneFinished = false;
            this.cutsceneCamera.enabled = false;
            droneObject.SetActive(false);
            cutsceneBossObject.SetActive(false);
        }
    }

    void Update()
    {
        if (m_isPlaying)
        {
            // Any touch that is held or moving drains the skip timer. With 1 second in total,
            // after 0.25 s the timer is 0.75 and the fill shows 0.25. Lifting the finger resets
            // both.
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch myTouch = Input.GetTouch(i);
                if (myTouch.phase == TouchPhase.Moved ||
                    myTouch.phase == TouchPhase.Stationary)
                {
                    if (!m_cutsceneFinished)
                    {
                        m_cancelCutsceneTimer -= Time.deltaTime;
                        this.skipFillImage.enabled = true;
                        this.skipFillImage.fillAmount = 1.0f - (m_cancelCutsceneTimer / 1.0f);
                    }

                    // Skipping clears m_isPlaying first, so Update stops running the cutscene
                    // while the fade-out completes.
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

            // Only after the platform clip stops does the boss leave the platform's hierarchy and
            // move on its own.
            if (!platformAnimator.IsPlaying(platformClip.name))
            {
                if (cutsceneBossObject.transform.parent == platformAnimator.transform)
                {
                    cutsceneBossObject.transform.parent = null;
                }

                Vector3 heading = bossMoveTarget.position - cutsceneBossObject.transform.position;
                // Flattening the heading keeps the boss upright and makes the arrival test use
                // horizontal distance only.
                heading.y = 0.0f;

                Quaternion lookAtRot = Quaternion.LookRotation(heading);
                cutsceneBossObject.transform.rotation = Quaternion.Slerp(cutsceneBossObject.transform.rotation, lookAtRot, 6.0f * Time.deltaTime);

                // sqrMagnitude of at most 1 means within 1 unit of the target. The boss stops and
                // the drone is switched on once; on later frames the camera turns toward the drone
                // instead of the boss.
                if (heading.sqrMagnitude <= 1.0f)
                {
                    cutsceneBossObject.rigidbody.velocity = Vector3.zero;

                    if (!droneObject.activeInHierarchy)
                    {
                        droneObject.SetActive(true);
                    }
                    else
                    {
                        Quaternion camLookAtRot = Quaternion.LookRotation(droneObject.transform.position - this.cutsceneCamera.transform.position);
                        this.cutsceneCamera.transform.rotation = Quaternion.Slerp(this.cutsceneCamera.transform.rotation, camLookAtRot, 5.0f * Time.deltaTime);
                    }
                }
                else
                {
                    Quaternion camLookAtRot = Quaternion.LookRotation(cutsceneBossObject.transform.position - this.cutsceneCamera.transform.position);
                    this.cutsceneCamera.transform.rotation = Quaternion.Slerp(this.cutsceneCamera.transform.rotation, camLookAtRot, 5.0f * Time.deltaTime);

                    // Otherwise the boss moves forward at 5 units per second while turning toward
                    // the target.
                    cutsceneBossObject.rigidbody.velocity = cutsceneBossObject.transform.forward * 5.0f;
                }
            }

            if(m_cutsceneTimer <= 0)
            {
                EndCutscene();
            }

            // The overlay appears once, when 1.5 seconds or less of cutscene time remain.
            if(m_cutsceneTimer <= 1.5f && !m_guiPlayed)
            {
                EnableGUI();
            }

            // While the overlay is up, the cutscene timer is paused and the overlay timer runs on
            // unscaled time, so it counts down whatever Time.timeScale is. After 2.23 seconds the
            // overlay hides itself and timeScale is set back to 1.
            if(guiObject.activeInHierarchy)
            {
                if (m_guiTimer <= 0)
                {
                    guiObject.SetActive(false);
                    Time.timeScale = 1.0f;
                }
                m_guiTimer -= Time.unscaledDeltaTime;
            }
            else
            {
                m_cutsceneTimer -= Time.deltaTime; 
            }
        }
    }

#endregion

    /// <summary>
    /// Only starts the main camera fade; the cutscene itself begins in HandleFadeIn, and m_isFading
    /// marks this fade as one started here.
    /// </summary>
    public void PlayCutscene()
    {
        this.mainCam.StartFadeOut();
        m_isFading = true;

        GUI_Ingame_Manager.Instance.ToggleGUI(false);
        Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
    }

    /// <summary>
    /// Hides the skip and overlay UI at once; the rest of the teardown waits for HandleFadeOut.
    /// </summary>
    public void EndCutscene()
    {
        this.cutsceneCamera.StartFadeOut();
        guiObject.SetActive(false);
        skipText.gameObject.SetActive(false);
        skipFillImage.gameObject.SetActive(false);
    }

    private void HandleFadeIn()
    {
        // Ignores main camera fade-outs that PlayCutscene did not start.
        if (!m_isFading)
            return;

        m_isFading = false;

        m_cutsceneFinished = false;
        m_isPlaying = true;

        mainCamListener.enabled = false;
        cutsceneCamListener.enabled = true;

        this.cutsceneCamera.enabled = true;
        this.cutsceneCamera.StartFadeIn();

        m_cancelCutsceneTimer = 1.0f;

        this.bossController.Despawn();
        droneObject.SetActive(false);

        // Parenting the boss to the animated platform makes it ride the clip until Update
        // unparents it.
        this.cutsceneBossObject.transform.parent = this.platformAnimator.transform;
        this.platformAnimator.Play(platformClip.name);

        if (this.movingPlatformController.PlatformDown)
        {
            this.movingPlatformController.MovePlatformsUp();
        }

        this.cutsceneBossObject.SetActive(true);

        GUI_Ingame_Manager.Instance.ToggleGUI(false);
        Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;

        skipText.gameObject.SetActive(true);
        skipFillImage.gameObject.SetActive(true);
        skipFillImage.fillAmount = 0;

        m_cutsceneTimer = cutsceneTime;
    }

    /// <summary>
    /// Runs on any fade-out completion of the cutscene camera, with no flag check.
    /// </summary>
    private void HandleFadeOut()
    {
        mainCam.StartFadeIn();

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

        this.bossController.Spawn();
        Level_Manager.Instance.gameState = Level_Manager.GameState.Play;
    }

    public void EnableGUI()
    {
        m_guiPlayed = true;
        guiObject.SetActive(true);
    }
}
