/*
 * Plays the level's opening cutscene. PlayCutscene fades the skydiver camera out; that fade-out
 * starts the cutscene camera, swaps the audio listener and starts the timers. Update slides the
 * skydiver from startDivePos to endDivePos over skydiveTime. Over cutsceneTime it also moves the
 * cutscene camera toward cameraPosition, turns it toward cameraLookTarget and blends its field of
 * view into the main camera's; a one-second held touch skips. EndCutscene fades the cutscene
 * camera out, and that event hands back to the main camera, hides the skydiver and skip UI,
 * restores the GUI and sets the state to Play.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_Oldtown_StartCutscene : MonoBehaviour
{
	public Level_CutsceneCamera cutsceneCamera;
	public Transform cameraPosition;
	public Transform cameraLookTarget;
	public Transform startDivePos;
	public Transform endDivePos;
	public GameObject skydiverObject;
	public Level_CutsceneCamera skydiverCamera;
	public Image skipFillImage;
	public Text skipText;
	public TP_Camera mainCam;
	public float skydiveTime = 3f;
	public float cutsceneTime = 5f;

	private bool m_cutsceneFinished;
	private bool m_isPlaying;
	private Vector3 m_cameraStartPosition;
	private float m_cutsceneTimer;
	private float m_cancelCutsceneTimer;
	private AudioListener m_mainCamListener;
	private AudioListener m_cutsceneCamListener;
	private float m_skydiveTimer;
	/// <summary>
	/// The cutscene camera's field of view as read at Start; it is the starting point of the
	/// field-of-view blend.
	/// </summary>
	private float m_startFOV;

	public bool CutsceneFinished { get { return m_cutsceneFinished; }}
	public bool IsPlaying { get { return m_isPlaying; }}

	// Use this for initialization
	void Awake ()
	{
		// The main listener comes from the TP_Controller object in the scene, so one must exist
		// when Awake runs.
		m_mainCamListener = FindObjectOfType<TP_Controller>().GetComponent<AudioListener>();
		m_cutsceneCamListener = cutsceneCamera.GetComponent<AudioListener>();
		m_cutsceneCamListener.enabled = false;
	}

	void OnEnable()
	{
		skydiverCamera.onFadeOutComplete += HandleCutsceneFadeIn;
		cutsceneCamera.onFadeOutComplete += HandleCutsceneFadeOut;
	}

	void OnDisable()
	{
		skydiverCamera.onFadeOutComplete -= HandleCutsceneFadeIn;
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
		m_startFOV = cutsceneCamera.cam.fieldOfView;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_isPlaying)
		{
			// The dive stops updating once the timer reaches skydiveTime, leaving the skydiver at
			// or near endDivePos; with skydiveTime 3 and 1.5 s elapsed, it is halfway.
			if (m_skydiveTimer < skydiveTime)
			{
				skydiverObject.transform.rotation = startDivePos.rotation;
				skydiverObject.transform.position = Vector3.Lerp(startDivePos.position, endDivePos.position, m_skydiveTimer / skydiveTime);
				m_skydiveTimer += Time.deltaTime;
			}

			for(int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
				{
					if (!m_cutsceneFinished)
					{
						m_cancelCutsceneTimer -= Time.deltaTime;
						skipFillImage.enabled = true;
						skipFillImage.fillAmount = 1f - (m_cancelCutsceneTimer / 1f);
					}
					// A finished hold only requests the fade-out; the skip UI stays visible until
					// the fade-out completes.
					if (m_cancelCutsceneTimer <= 0f)
					{ EndCutscene(); }
				}
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{ 
					m_cancelCutsceneTimer = 1f;
					skipFillImage.enabled = false;
					skipFillImage.fillAmount = 0f;
				}
			}

			cutsceneCamera.transform.position = Vector3.Lerp(m_cameraStartPosition, cameraPosition.position, 1f - m_cutsceneTimer / cutsceneTime);
			Quaternion newRotation = Quaternion.LookRotation(cameraLookTarget.position - cutsceneCamera.transform.position);
			cutsceneCamera.transform.rotation = Quaternion.Slerp(cutsceneCamera.transform.rotation, newRotation, 3f * Time.deltaTime);
			// Example: a start FOV of 60, a main camera FOV of 40 and 1 s left of a 5 s cutscene
			// give a blend of 0.8 and a FOV of 44.
			cutsceneCamera.cam.fieldOfView = Mathf.Lerp(m_startFOV, mainCam.cam.fieldOfView, 1f - m_cutsceneTimer / cutsceneTime);

			if (m_cutsceneTimer < 0f)
			{ EndCutscene(); }
			m_cutsceneTimer -= Time.deltaTime;
		}
	}

	public void PlayCutscene()
	{
		skydiverCamera.StartFadeOut();
		GUI_Ingame_Manager.Instance.ToggleGUI(false);
		Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
	}

	/// <summary>
	/// May run on several frames before the fade-out event arrives, because m_isPlaying stays true
	/// until HandleCutsceneFadeOut clears it.
	/// </summary>
	public void EndCutscene()
	{
		skipFillImage.fillAmount = 0f;
		cutsceneCamera.StartFadeOut();
	}

	private void HandleCutsceneFadeIn()
	{
		m_cutsceneFinished = false;
		m_isPlaying = true;
		m_mainCamListener.enabled = false;
		m_cutsceneCamListener.enabled = true;
		cutsceneCamera.enabled = true;
		cutsceneCamera.StartFadeIn();
		// The skydiver is placed back at the dive start before the cutscene camera's start
		// position is captured for the camera move.
		skydiverObject.transform.position = startDivePos.position;
		m_cameraStartPosition = cutsceneCamera.transform.position;
		m_cancelCutsceneTimer = 1f;
		skipText.gameObject.SetActive(true);
		skipFillImage.gameObject.SetActive(true);
		skipFillImage.fillAmount = 0f;
		m_cutsceneTimer = cutsceneTime;
	}

	private void HandleCutsceneFadeOut()
	{
		mainCam.StartFadeIn();
		m_cutsceneCamListener.enabled = false;
		m_mainCamListener.enabled = true;
		cutsceneCamera.enabled = false;
		skydiverObject.SetActive(false);
		m_isPlaying = false;
		m_cutsceneFinished = true;
		GUI_Ingame_Manager.Instance.ToggleGUI(true);
		skipText.gameObject.SetActive(false);
		skipFillImage.gameObject.SetActive(false);
		// The game state returns to Play only after the cutscene camera's fade-out has finished.
		Level_Manager.Instance.gameState = Level_Manager.GameState.Play;
	}
}
