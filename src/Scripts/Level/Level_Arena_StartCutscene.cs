/*
 * Plays the arena's opening cutscene on its own camera and audio listener, hiding the game GUI and
 * setting the Cutscene game state. Holding a touch for one second skips it. Either the skip or the
 * end of the animation calls EndCutscene, which starts the cutscene camera's fade-out. The
 * fade-out-complete event then calls HandleFadeOut, which gives audio and GUI back to the main
 * camera and sets the state to Play.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_Arena_StartCutscene : MonoBehaviour
{
    public Level_CutsceneCamera cutsceneCamera;
    public Animation cutsceneAnimator;
    public AudioListener mainCamListener;
    public AudioListener cutsceneCamListener;
    public Image skipFillImage;
    public Text skipText;
    public TP_Camera mainCam;

    private bool m_cutsceneFinished;
    private bool m_isPlaying;
    private float m_cancelCutsceneTimer;

    public bool CutsceneFinished { get { return m_cutsceneFinished; } }

    public bool IsPlaying { get { return m_isPlaying; } }

    private void Awake()
    {
        // If PlayCutscene has already run, this guard and the one in Start keep the listener and
        // camera it switched on.
        if (!m_isPlaying)
        {
            cutsceneCamListener.enabled = false;
        }
    }

    private void OnEnable()
    {
        cutsceneCamera.onFadeOutComplete += HandleFadeOut;
    }

    private void OnDisable()
    {
        cutsceneCamera.onFadeOutComplete -= HandleFadeOut;
    }

    private void OnDestroy()
    {
    }

    private void Start()
    {
        if (!m_isPlaying)
        {
            m_cutsceneFinished = false;
            m_isPlaying = false;
            cutsceneCamera.enabled = false;
        }
    }

    private void Update()
    {
        if (m_isPlaying)
        {
            // Every held touch, moved or stationary, subtracts the frame time, so two held fingers
            // skip twice as fast. Example: after 0.25 seconds of one held touch the timer is 0.75
            // and the fill shows 0.25.
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch info = Input.GetTouch(i);
                if (info.phase == TouchPhase.Moved || info.phase == TouchPhase.Stationary)
                {
                    if (!m_cutsceneFinished)
                    {
                        m_cancelCutsceneTimer -= Time.deltaTime;
                        skipFillImage.enabled = true;
                        skipFillImage.fillAmount = 1.0f - (m_cancelCutsceneTimer / 1.0f);
                    }

                    if (m_cancelCutsceneTimer <= 0.0f)
                    {
                        m_isPlaying = false;
                        m_cutsceneFinished = true;
                        EndCutscene();
                    }
                }

                // Lifting or cancelling a touch restarts the full one-second hold and hides the
                // fill.
                if (info.phase == TouchPhase.Canceled || info.phase == TouchPhase.Ended)
                {
                    m_cancelCutsceneTimer = 1.0f;
                    skipFillImage.enabled = false;
                    skipFillImage.fillAmount = 0.0f;
                }
            }

            // The animation ending on its own also starts the fade-out.
            if (!cutsceneAnimator.isPlaying)
            {
                EndCutscene();
            }
        }
    }

    public void PlayCutscene()
    {
        m_cutsceneFinished = false;
        m_isPlaying = true;
        mainCamListener.enabled = false;
        cutsceneCamListener.enabled = true;
        cutsceneCamera.enabled = true;
        cutsceneCamera.StartFadeIn();
        mainCam.cam.enabled = false;

        // Skipping needs one second of holding.
        m_cancelCutsceneTimer = 1.0f;
        GUI_Ingame_Manager.Instance.ToggleGUI(false);
        Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
        skipText.gameObject.SetActive(true);
        skipFillImage.gameObject.SetActive(true);
        skipFillImage.fillAmount = 0.0f;

        cutsceneAnimator.Play();
    }

    /// <summary>
    /// Only starts the fade-out and stops the animation; switching back to the main camera waits
    /// for HandleFadeOut.
    /// </summary>
    public void EndCutscene()
    {
        cutsceneCamera.StartFadeOut();
        cutsceneAnimator.Stop();
    }

    private void HandleFadeOut()
    {
        mainCam.StartFadeIn();
        cutsceneCamListener.enabled = false;
        mainCamListener.enabled = true;
        GUI_Ingame_Manager.Instance.ToggleGUI(true);
        skipText.gameObject.SetActive(false);
        skipFillImage.gameObject.SetActive(false);
        skipFillImage.fillAmount = 0.0f;
        m_isPlaying = false;
        m_cutsceneFinished = true;
        Level_Manager.Instance.gameState = Level_Manager.GameState.Play;
    }
}
