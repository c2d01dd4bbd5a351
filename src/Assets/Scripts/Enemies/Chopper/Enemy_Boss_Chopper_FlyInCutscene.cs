/*
 * Plays the boss's fly-in between two camera fades and exposes CutsceneFinished, which the boss
 * controller waits on. PlayCutscene fades out the gameplay camera. When that fade completes,
 * HandleCutsceneFadeIn shows the chopper, places the cutscene camera at the gameplay camera's
 * pose, fades it in and starts the fly-in animation. While it plays, Update turns the camera
 * toward the chopper faster as the animation goes on, then moves it to a target and calls
 * EndCutscene; a one second held touch also calls EndCutscene. When the cutscene camera finishes
 * fading out, HandleCutsceneFadeOut returns control to the gameplay camera, turns the GUI back on
 * and sets the game state to Play.
 */
using UnityEngine;
using UnityEngine.UI;

public class Enemy_Boss_Chopper_FlyInCutscene : MonoBehaviour {

    #region Attributes

    public GameObject chopperObject;
    public Level_CutsceneCamera cutsceneCamera;
    public Transform cutsceneCamPos;
    public Animation chopperAnimation;
    public Transform chopperToLookAt;
    public AnimationClip flyInAnimation;

    public Transform cameraMoveTarget;

    public GameObject guiObject;
    public Image skipFillImage;

    public Text skipText;

    private float m_minCameraLookSpeed = 1.0f;
    private float m_maxCameraLookSpeed = 8.0f;
    private float m_cameraLookSpeed;
    private bool m_isPlaying;
    private bool m_isFading;
    private bool m_cutsceneFinished;
    private bool m_cameraMoving;
    /// <summary>
    /// Set to 2 s at start and counted down only while the camera is near cameraMoveTarget.
    /// </summary>
    private float m_cameraHoverTimer;
    /// <summary>
    /// How long, in unscaled seconds, the GUI object stays visible after it appears.
    /// </summary>
    private float m_guiTimer = 2.0f + 0.23f;
    private bool m_guiPlayed;
    /// <summary>
    /// Hold-to-skip countdown, 1 second, reset when a touch ends.
    /// </summary>
    private float m_cancelCutsceneTimer;

    #endregion

    #region Properties

    public bool CutsceneFinished
    {
        get { return m_cutsceneFinished; }
    }

    public bool IsPlaying
    {
        get { return m_isPlaying; }
    }

    #endregion

    #region MonoBehaviour

    // Use this for initialization
    void Awake ()
    {
        // The chopper stays hidden until the cutscene starts.
        chopperObject.SetActive(false);
    }

    void OnEnable()
    {
        // Both events are fade-out completions on different cameras. The gameplay camera's
        // fade-out starts the cutscene, and the cutscene camera's fade-out ends it.
        TP_Camera.Instance.onFadeOutComplete += HandleCutsceneFadeIn;
        cutsceneCamera.onFadeOutComplete += HandleCutsceneFadeOut;
    }

    void OnDisable()
    {
        TP_Camera.Instance.onFadeOutComplete -= HandleCutsceneFadeIn;
        cutsceneCamera.onFadeOutComplete -= HandleCutsceneFadeOut;
    }

    void OnDestroy ()
    {

    }

    // Use this for initialization
    void Start ()
    {
        m_cameraLookSpeed = m_minCameraLookSpeed;

        skipFillImage.enabled = false;
        skipFillImage.fillAmount = 0;
        guiObject.SetActive(false);
    }

    // Update is called once per frame
    void Update ()
    {
        if (m_isPlaying)
        {
            foreach (var touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved)
                {
                    // This runs once per active touch each frame, so two held fingers count down
                    // twice as fast. For example, after 0.5 s of holding the timer is 0.5 and the
                    // fill is 0.5.
                    m_cancelCutsceneTimer -= Time.deltaTime;		
                    skipFillImage.enabled = true;
                    skipFillImage.fillAmount = 1 - m_cancelCutsceneTimer / 1.0f;

                    if (m_cancelCutsceneTimer <= 0)
                    {
                        EndCutscene();
                    }
                }
                
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    m_cancelCutsceneTimer = 1.0f;
                }
            }

            // The animation's normalizedTime from 0 to 1 maps the look speed from 1 to 8, clamped
            // by Mathf.Lerp.
            m_cameraLookSpeed = Mathf.Lerp(m_minCameraLookSpeed, 
                                           m_maxCameraLookSpeed, 
                                           chopperAnimation[flyInAnimation.name].normalizedTime);

            Quaternion desiredRotation = Quaternion.LookRotation(chopperToLookAt.position - cutsceneCamera.transform.position);
            cutsceneCamera.transform.rotation = Quaternion.Slerp(cutsceneCamera.transform.rotation, desiredRotation, m_cameraLookSpeed * Time.deltaTime);

            // Once the animation stops, the camera stops following cutsceneCamPos and moves toward
            // cameraMoveTarget.
            if (!chopperAnimation.IsPlaying(flyInAnimation.name))
            {
                m_cameraMoving = true;
            }
            else
            {
                if (!m_guiPlayed)
                {
                    // The GUI appears once, at 90% of the fly-in.
                    if (chopperAnimation[flyInAnimation.name].normalizedTime >= 0.9f)
                    {
                        m_guiPlayed = true;
                        guiObject.SetActive(true);
                    }
                }
            }

            if (m_cameraMoving)
            {
                cutsceneCamera.transform.position = Vector3.Lerp(cutsceneCamera.transform.position, 
                                                                 cameraMoveTarget.position, 
                                                                 8 * Time.deltaTime);

                if (Vector3.Distance(cutsceneCamera.transform.position, cameraMoveTarget.position) <= 0.5f)
                {
                    m_cameraHoverTimer -= Time.deltaTime;
                    // The cutscene ends early enough for the fade to finish as the timer runs out.
                    // For example, with fadeOutTime 0.5 it ends after 1.5 s near the target.
                    if (m_cameraHoverTimer <= cutsceneCamera.fadeOutTime)
                    {
                        EndCutscene();
                    }
                }
            }
            else
            {
                cutsceneCamera.transform.position = Vector3.Lerp(cutsceneCamera.transform.position, 
                                                                 cutsceneCamPos.position, 
                                                                 8 * Time.deltaTime);
            }

            if (guiObject.activeInHierarchy)
            {
                if (m_guiTimer <= 0.0f)
                {
                    guiObject.SetActive(false);
                    // Time scale is set back to 1 when the GUI hides. Unscaled time keeps this
                    // countdown running whatever the time scale is.
                    Time.timeScale = 1;
                }

                m_guiTimer -= Time.unscaledDeltaTime;
            }
        }
    }

    #endregion

    #region Public Methods

    public void PlayCutscene ()
    {
        // Marks that this fade belongs to the cutscene, so HandleCutsceneFadeIn ignores
        // gameplay-camera fade-outs it did not start.
        m_isFading = true;
        TP_Camera.Instance.StartFadeOut();
        GUI_Ingame_Manager.Instance.ToggleGUI(false);
        Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
    }

    public void EndCutscene ()
    {
        // Control is handed back only when this fade completes and HandleCutsceneFadeOut runs.
        cutsceneCamera.StartFadeOut();

        guiObject.SetActive(false);

        skipFillImage.gameObject.SetActive(false);
        skipText.gameObject.SetActive(false);
    }

    #endregion

    #region Handlers


    private void HandleCutsceneFadeIn ()
    {
        if (!m_isFading)
        {
            return;
        }

        m_isFading = false;

        chopperObject.SetActive(true);

        // Copying the gameplay camera's pose makes the cutscene start from the player's own view.
        cutsceneCamera.transform.position = TP_Camera.Instance.transform.position;
        cutsceneCamera.transform.rotation = TP_Camera.Instance.transform.rotation;
        cutsceneCamera.enabled = true;

        cutsceneCamera.StartFadeIn();
        chopperAnimation.Play(flyInAnimation.name);

        // Per-play state is reset here, not in Start, so each new playthrough starts clean.
        m_isPlaying = true;
        m_cutsceneFinished = false;
        m_cameraMoving = false;
        m_cameraHoverTimer = 2.0f;
        m_cancelCutsceneTimer = 1.0f;
        m_guiPlayed = false;

        skipFillImage.gameObject.SetActive(true);
        skipFillImage.fillAmount = 0;
        skipFillImage.enabled = false;

        skipText.gameObject.SetActive(true);
    }

    private void HandleCutsceneFadeOut ()
    {
        if (!chopperObject.activeInHierarchy)
        {
            // Makes sure the chopper is active when the fight begins, whichever way the cutscene
            // ended.
            chopperObject.SetActive(true);
        }
        TP_Camera.Instance.StartFadeIn();
        cutsceneCamera.enabled = false;

        m_isPlaying = false;
        m_cutsceneFinished = true;
        skipFillImage.enabled = false;
        GUI_Ingame_Manager.Instance.ToggleGUI(true);
        Level_Manager.Instance.gameState = Level_Manager.GameState.Play;
    }

    #endregion
}
