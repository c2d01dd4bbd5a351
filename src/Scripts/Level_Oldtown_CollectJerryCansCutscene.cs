/*
 * Plays a two-shot cutscene, chopper then gas station, with a hold-to-skip touch control.
 * PlayCutscene only fades the main camera out; the main camera's fade-out callback then enables
 * the cutscene camera, swaps audio listeners and starts the first clip. Update moves on to the
 * second clip and then to EndCutscene. The cutscene camera's fade-out callback restores the main
 * camera, its listener, the GUI and the Play game state.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_Oldtown_CollectJerryCansCutscene : MonoBehaviour {
    public Level_CutsceneCamera cutsceneCamera;
    public AudioListener cutsceneCamListener;
    public AudioListener mainCamListener;

    public Animation chopperCamAnimator;
    public AnimationClip chopperClip;
    public AnimationClip gasStationClip;

    public AudioSource voiceAudio;
    public AudioClip outOfGasClip;

    
    public Image skipFillImage;
    public Text skipText;

    private bool m_cutsceneFinished = false;
    private bool m_isPlaying = false;
    /// <summary>
    /// PlayCutscene sets this so that HandleCutsceneFadeIn reacts only to the main-camera fade-out
    /// this class asked for.
    /// </summary>
    private bool m_isFading = false;

    private float m_cutsceneTimer;
    private float m_cancelCutsceneTimer;

    private enum State {
        Chopper,
        GasStation
    }
    private State m_curState;

    public bool CutsceneFinished {
        get { return m_cutsceneFinished; }
    }

    public bool IsPlaying {
        get { return m_isPlaying; }
    }

    void Awake() {

    }
    void OnEnable() {
        // The cutscene's start is chained to the main camera's fade-out, and its end to the
        // cutscene camera's fade-out.
        TP_Camera.Instance.onFadeOutComplete += HandleCutsceneFadeIn;
        cutsceneCamera.onFadeOutComplete += HandleCutsceneFadeOut;
    }
    void OnDisable() {
        TP_Camera.Instance.onFadeOutComplete -= HandleCutsceneFadeIn;
        cutsceneCamera.onFadeOutComplete -= HandleCutsceneFadeOut;
    }
    void OnDestroy() {

    }

    // Use this for initialization
    void Start() {
        m_cutsceneFinished = false;
        m_isPlaying = false;

        cutsceneCamera.enabled = false;
    }
    // Update is called once per frame
    void Update() {
        if (m_isPlaying) {
            for (int i = 0; i < Input.touchCount; i++) {
                Touch mainTouch = Input.GetTouch(i);

                // Each held touch drains the one-second skip timer per frame, with fill = 1 −
                // timer (0.25 s left shows 0.75). At zero the cutscene ends.
                if (mainTouch.phase == TouchPhase.Stationary || mainTouch.phase == TouchPhase.Moved) {
                    m_cancelCutsceneTimer -= Time.deltaTime;
                    skipFillImage.enabled = true;
                    skipFillImage.fillAmount = 1 - (m_cancelCutsceneTimer / 1.0f);
                    if (m_cancelCutsceneTimer <= 0) {
                        EndCutscene();
                    }
                }
                // Releasing restarts the hold from a full second.
                if (mainTouch.phase == TouchPhase.Ended || mainTouch.phase == TouchPhase.Canceled) {
                    m_cancelCutsceneTimer = 1.0f;
                    skipFillImage.enabled = false;
                    skipFillImage.fillAmount = 0;
                }

            }

            // Two-step sequence: when the chopper clip stops, the gas-station clip starts, and
            // when that one stops, the cutscene ends.
            if (m_curState == State.Chopper) {
                if(!chopperCamAnimator.IsPlaying(chopperClip.name)) {
                    chopperCamAnimator.Play(gasStationClip.name);
                    m_curState = State.GasStation;
                }
            } else if (m_curState == State.GasStation) {
                if(!chopperCamAnimator.IsPlaying(gasStationClip.name)) {
                    EndCutscene();
                }
            }
            
            m_cutsceneTimer -= Time.deltaTime;
        }
    }

    public void PlayCutscene() {
        m_isFading = true;
        TP_Camera.Instance.StartFadeOut();
        GUI_Ingame_Manager.Instance.ToggleGUI(false);
        Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
    }

    public void EndCutscene() {
        skipText.gameObject.SetActive(false);
        skipFillImage.gameObject.SetActive(false);
        cutsceneCamera.StartFadeOut();
    }

    private void HandleCutsceneFadeIn() {

        // Ignores main-camera fade-outs that PlayCutscene did not start.
        if (!m_isFading)
            return;
        m_isFading = false;
        cutsceneCamera.enabled = true;
        cutsceneCamera.StartFadeIn();
        m_cutsceneFinished = false;
        m_isPlaying = true;
        mainCamListener.enabled = false;
        cutsceneCamListener.enabled = true;

        chopperCamAnimator.Play(chopperClip.name);
        m_curState = State.Chopper;

        m_cancelCutsceneTimer = 1.0f;
        skipText.gameObject.SetActive(true);
        skipFillImage.gameObject.SetActive(true);
        skipFillImage.fillAmount = 0;
    }
    /// <summary>
    /// Undoes PlayCutscene and HandleCutsceneFadeIn, giving control back to the player.
    /// </summary>
    private void HandleCutsceneFadeOut() {
        cutsceneCamera.enabled = false;
        TP_Camera.Instance.StartFadeIn();
        cutsceneCamListener.enabled = false;
        mainCamListener.enabled = true;
        m_isPlaying = false;
        m_cutsceneFinished = true;

        GUI_Ingame_Manager.Instance.ToggleGUI(true);
        Level_Manager.Instance.gameState = Level_Manager.GameState.Play;
    }

    public void PlayVoiceAudio() {
        // Plays the out-of-gas line on voiceAudio, replacing whatever clip it held.
        voiceAudio.clip = outOfGasClip;
        voiceAudio.Play();
    }
}
