/*
 * Plays the boss-kill sequence in three shots, driven by the cameras' onFadeOutComplete events.
 * First the main camera fades out. Next the cutscene camera fades in at the main camera's pose and
 * turns toward the boss ragdoll. After cutsceneTime it fades out, and the fly-out camera fades in
 * and tracks the chopper for five more seconds. EndCutscene then starts the fly-out fade-out, and
 * its completion loads the next level. Holding a touch for one second jumps straight to that final
 * fade.
 */
using UnityEngine;
using MarchingBytes;
using UnityEngine.UI;

public class Level_Arena_KillGoliswathCutscene : MonoBehaviour
{
	#region Events
	#endregion

	#region Delegates
	#endregion

	#region Constants
	#endregion

	#region Variables

	public Level_CutsceneCamera cutsceneCamera;
	public Level_CutsceneCamera flyOutCamera;
	public float cutsceneTime = 5.0f;
	
	public Image skipFillImage;
	public Text skipText;

	public Enemy_Boss_Goliswath_Controller bossController;
	public GameObject flyOutChopperObject;

	public TP_Camera mainCam;

	bool m_cutsceneFinished = false;
	bool m_isPlaying = false;
	/// <summary>
	/// Set by PlayCutscene so that HandleCutsceneFadeIn acts only once, on the first main camera
	/// fade-out after it.
	/// </summary>
	bool m_isFading = false;
	/// <summary>
	/// False during the ragdoll shot and true during the fly-out shot; it selects which camera
	/// Update turns and what the shared timer measures.
	/// </summary>
	bool m_inFlyOut = false;

	float m_cancelCutsceneTimer;
	AudioListener m_mainCamListener;
	AudioListener m_cutsceneCamListener;
	AudioListener m_flyOutCameraListener;

	float m_cutsceneTimer;

	Transform m_camLookTarget;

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
	
	#region Methods
	
	#region Unity Methods
	
	void Awake()
	{
		m_mainCamListener = FindObjectOfType<TP_Controller>().GetComponent<AudioListener>();
		m_cutsceneCamListener = cutsceneCamera.GetComponent<AudioListener>();
		m_cutsceneCamListener.enabled = false;

		m_flyOutCameraListener = flyOutCamera.GetComponent<AudioListener>();
		m_flyOutCameraListener.enabled = false;
	}
	
	void OnEnable()
	{
		mainCam.onFadeOutComplete += HandleCutsceneFadeIn;
		cutsceneCamera.onFadeOutComplete += HandleCutsceneFadeOut;
		flyOutCamera.onFadeOutComplete += HandleFlyOutFadeOut;
	}
	
	void OnDisable()
	{
		mainCam.onFadeOutComplete -= HandleCutsceneFadeIn;
		cutsceneCamera.onFadeOutComplete -= HandleCutsceneFadeOut;
		flyOutCamera.onFadeOutComplete -= HandleFlyOutFadeOut;
	}
	
	void OnDestroy()
	{
	}
	
	void Start()
	{
		m_cutsceneFinished = false;
		m_isPlaying = false;
		cutsceneCamera.enabled = false;
		flyOutCamera.enabled = false;
		flyOutChopperObject.SetActive(false);
	}
	
	void Update()
	{
		if (m_isPlaying)
		{
			for (int i = 0; i < Input.touchCount; ++i)
			{
				Touch touchToMonitor = Input.GetTouch(i);
				if (touchToMonitor.phase == TouchPhase.Stationary || 
				    touchToMonitor.phase == TouchPhase.Moved)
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

				if (touchToMonitor.phase == TouchPhase.Canceled || 
					touchToMonitor.phase == TouchPhase.Ended)
				{
					m_cancelCutsceneTimer = 1.0f;
					skipFillImage.enabled = false;
					skipFillImage.fillAmount = 0.0f;
				}
			}


			// One timer serves both shots: it runs cutsceneTime for the ragdoll shot, then is
			// reset to 5 for the fly-out, so the defaults give about 10 seconds in all.
			if (!m_inFlyOut)
			{
				// Reads the ragdoll through the boss's health script every frame, so that ragdoll
				// must exist while the cutscene plays.
				Quaternion rotCutscene = Quaternion.LookRotation(bossController.healthScript.ragdoll.transform.position - cutsceneCamera.transform.position);
				
				cutsceneCamera.transform.rotation = Quaternion.Slerp(cutsceneCamera.transform.rotation, rotCutscene, 6.0f * Time.deltaTime);

				if (m_cutsceneTimer <= 0.0f)
				{
					m_cutsceneTimer = 5.0f;
					cutsceneCamera.StartFadeOut();
					m_inFlyOut = true;
				}
			}
			else
			{
				Quaternion rot = Quaternion.LookRotation(flyOutChopperObject.transform.position - flyOutCamera.transform.position);
				
				flyOutCamera.transform.rotation = Quaternion.Slerp(flyOutCamera.transform.rotation, rot, 6.0f * Time.deltaTime);

				if (m_cutsceneTimer <= 0.0f)
				{
					// EndCutscene clears m_isPlaying, so Update calls it only once from here.
					EndCutscene();
				}
			}

			m_cutsceneTimer -= Time.deltaTime;
		}
	}
	
	void LateUpdate()
	{
		
	}
	
	#endregion
	
	public void PlayCutscene()
	{
		m_cutsceneFinished = false;
		m_isPlaying = true;

		m_mainCamListener.enabled = false;
		m_cutsceneCamListener.enabled = true;

		m_isFading = true;
		m_camLookTarget = bossController.healthScript.ragdoll.transform;
		// The cutscene camera starts at the player's view before it turns toward the ragdoll.
		cutsceneCamera.transform.position = mainCam.transform.position;
		cutsceneCamera.transform.rotation = mainCam.transform.rotation;
		mainCam.StartFadeOut();

		m_cancelCutsceneTimer = 1.0f;

		GUI_Ingame_Manager.Instance.ToggleGUI(false);
		Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
		skipText.gameObject.SetActive(true);
		skipFillImage.gameObject.SetActive(true);
		skipFillImage.fillAmount = 0.0f;
		
		m_cutsceneTimer = cutsceneTime;
	}
	
	public void EndCutscene()
	{
		skipText.gameObject.SetActive(false);
		skipFillImage.gameObject.SetActive(false);
		flyOutCamera.StartFadeOut();
		m_isPlaying = false;
		m_cutsceneFinished = true;
	}

	#region Helper Methods

	void HandleCutsceneFadeIn()
	{
		if (!m_isFading)
			return;
	
		m_isFading = false;

		cutsceneCamera.enabled = true;
		cutsceneCamera.StartFadeIn();
		m_mainCamListener.enabled = false;
		m_cutsceneCamListener.enabled = true;
	}

	/// <summary>
	/// Runs when the cutscene camera finishes fading out: view and audio move to the fly-out
	/// camera, and the chopper it tracks is shown.
	/// </summary>
	void HandleCutsceneFadeOut()
	{
		cutsceneCamera.enabled = false;
		flyOutCamera.enabled = true;
		flyOutCamera.StartFadeIn();
		m_cutsceneCamListener.enabled = false;
		m_flyOutCameraListener.enabled = true;

		flyOutChopperObject.SetActive(true);

		m_camLookTarget = flyOutChopperObject.transform;
	}

	void HandleFlyOutFadeOut()
	{
		// Loads the scene with the next build index after the current one.
		int level = Application.loadedLevel + 1;
		Application.LoadLevel(level);
	}
	#endregion
	#endregion
}
