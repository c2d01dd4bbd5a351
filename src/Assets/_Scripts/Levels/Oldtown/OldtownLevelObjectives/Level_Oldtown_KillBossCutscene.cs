/*
 * Runs a camera cutscene through a chain of fade events. PlayCutscene fades the main camera out;
 * that fade-out starts the cutscene camera, swaps the audio listener and starts the timers. Update
 * then moves the camera from its start position to cameraEndPosition over cutsceneTime while
 * turning it toward cameraLookTarget, and holding a touch for one second skips the cutscene. Both
 * the timeout and the skip call EndCutscene, which fades the cutscene camera out; that fade-out
 * restores the main camera, the listener and the GUI.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_Oldtown_KillBossCutscene : MonoBehaviour
{
	public Level_CutsceneCamera cutsceneCamera;
	public Transform cameraEndPosition;
	public Transform cameraLookTarget;
	public Image skipFillImage;
	public Text skipText;
	public TP_Camera mainCam;
	public float cutsceneTime = 5f;

	private bool m_cutsceneFinished;
	private bool m_isPlaying;
	/// <summary>
	/// Set by PlayCutscene so that HandleCutsceneFadeIn reacts only to a main-camera fade-out this
	/// class requested; any other fade-out of mainCam is ignored.
	/// </summary>
	private bool m_isFading;
	private Vector3 m_cameraStartPosition;
	private float m_cutsceneTimer;
	/// <summary>
	/// Seconds of held touch left before the skip fires; it resets to 1 whenever a touch ends or is
	/// cancelled.
	/// </summary>
	private float m_cancelCutsceneTimer;
	private AudioListener m_mainCamListener;
	private AudioListener m_cutsceneCamListener;

	public bool CutsceneFinished { get { return m_cutsceneFinished; }}
	public bool IsPlaying { get { return m_isPlaying; }}

	// Use this for initialization
	void Awake ()
	{
		// The main listener is taken from the TP_Controller object in the scene, so one must exist
		// when Awake runs.
		m_mainCamListener = FindObjectOfType<TP_Controller>().GetComponent<AudioListener>();
		m_cutsceneCamListener = cutsceneCamera.GetComponent<AudioListener>();
		m_cutsceneCamListener.enabled = false;
	}

	void OnEnable()
	{
		mainCam.onFadeOutComplete += HandleCutsceneFadeIn;
		cutsceneCamera.onFadeOutComplete += HandleCutsceneFadeOut;
	}

	void OnDisable()
	{
		mainCam.onFadeOutComplete -= HandleCutsceneFadeIn;
		cutsceneCamera.onFadeOutComplete -= HandleCutsceneFadeOut;
	}

	void OnDestroy()
	{
	
	}

	// Use this for initialization
	void Start ()
	{
		m_cutsceneFinished = false;
		m_isPlaying = false;
		cutsceneCamera.enabled = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_isPlaying)
		{
			// Each held finger subtracts deltaTime on its own, so holding with two fingers fills
			// the skip bar twice as fast.
			for(int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
				{
					if (!m_cutsceneFinished)
					{
						m_cancelCutsceneTimer -= Time.deltaTime;
						skipFillImage.enabled = true;
						// Example: after 0.25 s of holding, the timer is 0.75 and the fill is
						// 0.25.
						skipFillImage.fillAmount = 1f - (m_cancelCutsceneTimer / 1f);
					}
					if (m_cancelCutsceneTimer <= 0f)
					{ 
						m_isPlaying = false;
						m_cutsceneFinished = true;
						EndCutscene();
					}
				}
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{ 
					m_cancelCutsceneTimer = 1f;
					skipFillImage.enabled = false;
					skipFillImage.fillAmount = 0f;
				}
			}

			// The timer counts down from cutsceneTime, so the fraction rises from 0 to 1; with 5 s
			// in total and 2 s left, the camera is 60% of the way along.
			cutsceneCamera.transform.position = Vector3.Lerp(m_cameraStartPosition, cameraEndPosition.position, 1f - m_cutsceneTimer / cutsceneTime);
			Quaternion newRotation = Quaternion.LookRotation(cameraLookTarget.position - cutsceneCamera.transform.position);
			// Slerping by 3 × deltaTime eases the camera toward the look direction instead of
			// snapping to it.
			cutsceneCamera.transform.rotation = Quaternion.Slerp(cutsceneCamera.transform.rotation, newRotation, 3f * Time.deltaTime);

			// After the timer passes zero, a fade-out is requested; playback only stops when the
			// cutscene camera reports that the fade-out is complete.
			if (m_cutsceneTimer < 0f)
			{ EndCutscene(); }
			m_cutsceneTimer -= Time.deltaTime;
		}
	}

	public void PlayCutscene()
	{
		m_isFading = true;
		mainCam.StartFadeOut();
		GUI_Ingame_Manager.Instance.ToggleGUI(false);
		Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
	}

	public void EndCutscene()
	{
		cutsceneCamera.StartFadeOut();
		skipText.gameObject.SetActive(false);
		skipFillImage.gameObject.SetActive(false);
		// The game state returns to Play as soon as the fade-out starts, not when it finishes.
		Level_Manager.Instance.gameState = Level_Manager.GameState.Play;
	}

	private void HandleCutsceneFadeIn()
	{
		if (!m_isFading)
		{ return; }
		m_isFading = false;
		cutsceneCamera.enabled = true;
		cutsceneCamera.StartFadeIn();
		m_cutsceneFinished = false;
		m_isPlaying = true;
		m_mainCamListener.enabled = false;
		m_cutsceneCamListener.enabled = true;
		m_cameraStartPosition = cutsceneCamera.transform.position;
		m_cancelCutsceneTimer = 1f;
		skipText.gameObject.SetActive(true);
		skipFillImage.gameObject.SetActive(true);
		skipFillImage.fillAmount = 0f;
		m_cutsceneTimer = cutsceneTime;
	}

	/// <summary>
	/// Called from the cutscene camera's fade-out event; it hands control back to the main camera
	/// by fading it in.
	/// </summary>
	private void HandleCutsceneFadeOut()
	{
		mainCam.StartFadeIn();
		m_cutsceneCamListener.enabled = false;
		m_mainCamListener.enabled = true;
		cutsceneCamera.enabled = false;
		m_isPlaying = false;
		m_cutsceneFinished = true;
		GUI_Ingame_Manager.Instance.ToggleGUI(true);
	}
}
