/*
 * Switches the view from the first chopper camera to a cutscene camera for a fixed time and then
 * back again. While it plays, the in-game GUI is hidden and the level state is Cutscene; when it
 * ends, the state is Chopper. PlayCutscene starts it, and Update counts the play timer down.
 * Update also watches touches, so holding a finger down for one second skips the cutscene. Both
 * the timer and the skip end in EndCutscene, which restores the cameras, audio listeners and GUI.
 * Awake must run before PlayCutscene, because it caches the cutscene camera's listener.
 */
using UnityEngine;
using MarchingBytes;
using UnityEngine.UI;

public class Level_Arena_GoliswathEngineCutscene : MonoBehaviour
{
	#region Events
	#endregion

	#region Delegates
	#endregion

	#region Constants
	#endregion

	#region Variables

	public Camera cutsceneCamera;
	/// <summary>
	/// Seconds the cutscene runs before Update ends it on its own; PlayCutscene copies this into
	/// m_cutsceneTimer.
	/// </summary>
	public float cutsceneTime = 3.0f;

	public Enemy_Boss_Goliswath_Controller goliswathController;

	public Image skipFillImage;
	public Text skipText;
	public GUI_Ingame_ActionButton actionButton;

	public Camera firstChopperCamera;
	public AudioListener firstChopperListener;

	bool m_cutsceneFinished = false;
	bool m_isPlaying = false;

	/// <summary>
	/// Remaining hold time in seconds before a touch skips the cutscene; it is set to 1 on play and
	/// whenever a touch ends.
	/// </summary>
	float m_cancelCutsceneTimer;
	float m_cutsceneTimer;

	AudioListener m_mainCamListener;
	AudioListener m_cutsceneCamListener;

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
		// The cutscene camera's listener stays off until PlayCutscene turns it on.
		m_cutsceneCamListener.enabled = false;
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
		m_cutsceneFinished = false;
		m_isPlaying = false;
		cutsceneCamera.enabled = false;
	}
	
	void Update()
	{
		if (m_isPlaying)
		{
			for (int i = 0; i < Input.touchCount; ++i)
			{
				Touch touchToMonitor = Input.GetTouch(i);
				// A held or moving finger drains the skip timer and the fill image shows the
				// progress; for example, after 0.25 s of holding, the timer is 0.75 and the fill
				// is 0.25.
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

				// Lifting the finger restarts the one-second hold from zero and hides the fill.
				if (touchToMonitor.phase == TouchPhase.Canceled || 
					touchToMonitor.phase == TouchPhase.Ended)
				{
					m_cancelCutsceneTimer = 1.0f;
					skipFillImage.enabled = false;
					skipFillImage.fillAmount = 0.0f;
				}
			}

			// The timer is checked before it is decremented, so the cutscene ends on the first
			// frame after cutsceneTime seconds of frame time have passed.
			if (m_cutsceneTimer <= 0.0f)
				EndCutscene();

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

		firstChopperListener.enabled = false;
		m_cutsceneCamListener.enabled = true;
		cutsceneCamera.enabled = true;
		firstChopperCamera.enabled = false;

		m_cancelCutsceneTimer = 1.0f;

		GUI_Ingame_Manager.Instance.ToggleGUI(false);
		Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
		skipText.gameObject.SetActive(true);
		skipFillImage.gameObject.SetActive(true);
		skipFillImage.fillAmount = 0.0f;
		
		m_cutsceneTimer = cutsceneTime;
	}

	/// <summary>
	/// Hands the view and audio back to the first chopper and brings back the GUI with the action
	/// button hidden. It also puts the level in Chopper state. The skip path calls this as well,
	/// after it has already set the flags.
	/// </summary>
	public void EndCutscene()
	{
		firstChopperCamera.enabled = true;
		cutsceneCamera.enabled = false;
		m_cutsceneCamListener.enabled = false;
		firstChopperListener.enabled = true;

		m_isPlaying = false;
		m_cutsceneFinished = true;

		GUI_Ingame_Manager.Instance.ToggleGUI(true);
		actionButton.HideButton();
		skipText.gameObject.SetActive(false);
		skipFillImage.gameObject.SetActive(false);
		Level_Manager.Instance.gameState = Level_Manager.GameState.Chopper;
	}

	#region Helper Methods
	#endregion
	#endregion
}
