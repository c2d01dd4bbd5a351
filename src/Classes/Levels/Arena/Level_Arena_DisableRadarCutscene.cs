/*
 * Plays the radar-disable cutscene as a chain of camera fades. PlayCutscene fades out the main
 * camera and sets the game state to Cutscene. When that fade finishes, HandleFadeIn enables the
 * cutscene camera, clears the room, swaps audio listeners and starts the outside camera clip.
 * Update then handles hold-to-skip, slows the radar to a stop and follows the outside clip with
 * the inside clip. When the inside clip ends, EndCutscene fades out the cutscene camera.
 * HandleFadeOut then restores the main camera, GUI and play state, shows the real boss object and
 * spawns the boss.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Cutscene played when the radar is disabled
/// </summary>



public class Level_Arena_DisableRadarCutscene : MonoBehaviour {

    public Level_CutsceneCamera cutsceneCamera;
    public Animation cutsceneCameraAnimator;
    public Animation cutsceneBossAnimator;
    public AnimationClip outsideCameraClip;
    public AnimationClip insideCameraClip;
    public AudioListener mainCamListener;
    public AudioListener cutsceneCamListener;
    public AnimationClip bossClip;
    public GameObject guiObject;
    public GameObject swatBossObject;
    public Enemy_Boss_Goliswath_Controller bossController;
    public Level_Room room;
    public Image skipFillImage;
    public Text skipText;
    public TP_Camera mainCam;
    public RoatateMe_Euler radarRotation;
    /// <summary>
    /// Seconds over which the radar's rotation speed falls from its default to zero.
    /// </summary>
    public float stopRotationTime = 3f;

    private bool m_cutsceneFinished;
    private bool m_isPlaying;
    private bool m_isFading;
    private float m_cancelCutsceneTimer;
	/// <summary>
	/// Counted in unscaled seconds, and only while guiObject is active, so it keeps running even
	/// when Time.timeScale is 0.
	/// </summary>
	private float m_guiTimer = 2.23f;
	private float m_stopRotationTimer;
	private float m_defaultRotationSpeed;

	private bool m_outsidePlayed;

	public bool CutsceneFinished {
		get { return m_cutsceneFinished; }
	}
	public bool IsPlaying {
		get { return m_isPlaying; }
	}

	void Awake () {

		// Keeps the cutscene listener off so only the main camera's listener is active outside the
		// cutscene.
		if (!m_isPlaying) cutsceneCamListener.enabled = false;

	}

	void OnEnable () {

        // The main camera finishing a fade-out starts the cutscene view, and the cutscene camera
        // finishing a fade-out returns to gameplay.
        mainCam.onFadeOutComplete += HandleFadeIn;
        cutsceneCamera.onFadeOutComplete += HandleFadeOut;

	}

	void OnDisable () {

        mainCam.onFadeOutComplete -= HandleFadeIn;
        cutsceneCamera.onFadeOutComplete -= HandleFadeOut;


	}

	void OnDestroy () {

	}

	void Start () {

		if (!m_isPlaying) {

			m_cutsceneFinished = false;
			cutsceneCamera.enabled = false;
			// The default speed is captured once here, so the Lerp in Update has a fixed starting
			// value.
			m_defaultRotationSpeed = radarRotation.speed;

		}
		swatBossObject.SetActive (false);

	}

	void Update () {

		if (m_isPlaying) {

			// Every held touch runs this block, so with two fingers down the skip timer drops by
			// twice deltaTime per frame.
			for (int i = 0; i < Input.touchCount; i++) {

				Touch t = Input.GetTouch (i);

				if (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary) {

					if (!m_cutsceneFinished) {

						m_cancelCutsceneTimer -= Time.deltaTime;

                        skipFillImage.enabled = true;
                        // The fill grows as the one-second timer drains; for example, a timer of
                        // 0.25 gives a fill of 0.75.
                        skipFillImage.fillAmount = 1 - m_cancelCutsceneTimer / 1.0f;
					}

					if (m_cancelCutsceneTimer <= 0) {

						m_isPlaying = false;
						m_cutsceneFinished = true;
                        
						EndCutscene ();

					}

				}

				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {

					// Lifting any finger restores the full one-second hold and clears the fill.
					m_cancelCutsceneTimer = 1.0f;
                    
                    skipFillImage.enabled = false;
                    skipFillImage.fillAmount = 0f;

				}

			}
			// Speed falls linearly toward zero; with stopRotationTime 3, speed is half the default
			// after 1.5 seconds. Once the timer passes stopRotationTime, the last value set is
			// kept.
			if (m_stopRotationTimer <= stopRotationTime) radarRotation.speed = Mathf.Lerp (m_defaultRotationSpeed, 0f, m_stopRotationTimer / stopRotationTime);
			m_stopRotationTimer += Time.deltaTime;

			// m_outsidePlayed is set only once the outside clip has stopped and the inside clip
			// has started. The cutscene therefore ends when the inside clip is no longer playing.
			if (m_outsidePlayed && !cutsceneCameraAnimator.IsPlaying (insideCameraClip.name)) {
                        EndCutscene ();
			}

			if (!cutsceneCameraAnimator.IsPlaying (outsideCameraClip.name)) {

				cutsceneCameraAnimator.Play (insideCameraClip.name);
				m_outsidePlayed = true;
			}
            if (guiObject.activeInHierarchy) {
                // After the timer runs out, the GUI object is hidden and normal time scale is
                // restored.
                if (m_guiTimer <= 0) {
                    guiObject.SetActive (false);
                    Time.timeScale = 1f;
                }
            

                m_guiTimer -= Time.unscaledDeltaTime;
            }
        }
	}

	public void PlayCutscene () {

        // Only starts the fade; the cutscene itself begins in HandleFadeIn once mainCam reports
        // its fade-out complete.
        mainCam.StartFadeOut ();
		m_isFading = true;

		GUI_Ingame_Manager.Instance.ToggleGUI (false);
		Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;

	}
    
    public void EndCutscene () {

        cutsceneCamera.StartFadeOut ();
        skipText.gameObject.SetActive (false);
        skipFillImage.gameObject.SetActive (false);

        m_isPlaying = false;
        m_cutsceneFinished = true;
    }

	private void HandleFadeIn() {

		// The m_isFading guard ensures that only a fade-out requested by PlayCutscene starts this
		// cutscene, not any other mainCam fade.
		if (!m_isFading) return;
		
		m_isFading = false;

		cutsceneCamera.enabled = true;
		cutsceneCamera.StartFadeIn ();
		m_cutsceneFinished = false;
		m_isPlaying = true;

        // The room is marked cleared once, and every entry in its HealthList is killed with
        // Kill(false).
        if (!room.cleared) {

            room.cleared = true;

            for (int i = 0; i < room.HealthList.Count; i++) {

                room.HealthList[i].Kill (false);

            }
        }

		mainCamListener.enabled = false;
		cutsceneCamListener.enabled = true;
		// The skip needs a one-second hold, matching the 1.0f divisor used for the fill in Update.
		m_cancelCutsceneTimer = 1.0f;

		skipText.gameObject.SetActive (true);
		skipFillImage.gameObject.SetActive (true);
		skipFillImage.fillAmount = 0f;
        
        cutsceneBossAnimator.Play ();
		cutsceneCameraAnimator.Play (outsideCameraClip.name);


	}

	private void HandleFadeOut () {

        // Runs whenever the cutscene camera completes a fade-out, which EndCutscene triggers.
        mainCam.StartFadeIn ();
		cutsceneCamera.enabled = false;
		cutsceneCamListener.enabled = false;
		mainCamListener.enabled = true;

		cutsceneCameraAnimator.Stop ();
		cutsceneBossAnimator.Stop ();
        

		GUI_Ingame_Manager.Instance.ToggleGUI (true);
		Level_Manager.Instance.gameState = Level_Manager.GameState.Play;

		cutsceneBossAnimator.gameObject.SetActive (false);
		swatBossObject.SetActive (true);

		// The boss is spawned at its own spawner, only after the real boss object has been
		// activated.
		bossController.Spawn (bossController.spawner);


	}



}
