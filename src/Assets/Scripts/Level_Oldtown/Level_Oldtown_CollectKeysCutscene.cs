/*
 * Plays a three-shot camera cutscene between two fades, and the player can skip it by holding a
 * touch for one second. PlayCutscene fades the main camera out. When that fade completes,
 * HandleCutsceneFadeIn switches to the cutscene camera and starts the first clip, and Update then
 * chains the Cans, Keys and Mouth clips. EndCutscene is reached after the last clip or by
 * skipping, and it fades the cutscene camera out. HandleCutsceneFadeOut then hands control back to
 * the main camera, the GUI and the Play game state.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_Oldtown_CollectKeysCutscene : MonoBehaviour
{
	/// <summary>
	/// Which camera clip Update is waiting on; each state moves on once its clip stops playing.
	/// </summary>
	public enum CameraAnimationState
	{
		Cans,
		Keys,
		Mouth
	};

	public Level_CutsceneCamera cutsceneCamera;
	public Level_Oldtown_PushCart cartObjective;
	public Animation cameraAnimator;
	public AnimationClip jerryCansClip;
	public AnimationClip chopperKeysClip;
	public AnimationClip mouthOpenClip;
	public Animation containerDoorAnimator;
	public AnimationClip containerCloseClip;
	public AudioSource voiceAudio;
	public AudioClip enoughClip;
	public Image skipFillImage;
	public Text skipText;

	CameraAnimationState m_camState;

	bool m_cutsceneFinished = false;
	bool m_isPlaying = false;
	bool m_isFading = false;

	float m_cutsceneTimer = 0;
	float m_cancelCutsceneTimer = 0;

	public bool CutsceneFinished
	{
		get
		{ 
			return m_cutsceneFinished; 
		}
	}

	public bool IsPlaying
	{
		get
		{ 
			return m_isPlaying; 
		}
	}

	void Awake()
	{
	}

	void OnEnable()
	{
		// TP_Camera's fade-out event can fire for fades this class did not start, so
		// HandleCutsceneFadeIn checks m_isFading and reacts only to the fade begun in
		// PlayCutscene.
		TP_Camera.Instance.onFadeOutComplete += HandleCutsceneFadeIn;
		cutsceneCamera.onFadeOutComplete += HandleCutsceneFadeOut;
	}

	void OnDisable()
	{
		TP_Camera.Instance.onFadeOutComplete -= HandleCutsceneFadeIn;
		cutsceneCamera.onFadeOutComplete -= HandleCutsceneFadeOut;
	}

	void OnDestroy()
	{

	}

	// Use this for initialization
	void Start()
	{
		m_cutsceneFinished = false;
		m_isPlaying = false;
		cutsceneCamera.enabled = false;
	}

	// Update is called once per frame
	void Update()
	{
		if(m_isPlaying)
		{
			// Every held touch subtracts the frame time, so two fingers drain the one-second skip
			// timer twice as fast, and lifting any finger resets it to 1. Example: after 0.25 s of
			// holding, the timer is 0.75 and the fill shows 0.25.
			for (int i = 0; i < Input.touchCount; ++i)
			{
				Touch touch = Input.GetTouch(i);
				
				if (touch.phase == TouchPhase.Moved ||
				    touch.phase == TouchPhase.Stationary)
				{
					m_cancelCutsceneTimer -= Time.deltaTime;
					skipFillImage.enabled = true;
					skipFillImage.fillAmount = 1f - m_cancelCutsceneTimer / 1f;

					if(m_cancelCutsceneTimer <= 0)
					{
						EndCutscene();
					}
				}
				else if (touch.phase == TouchPhase.Canceled ||
				         touch.phase == TouchPhase.Ended)
				{					
					m_cancelCutsceneTimer = 1f;
					skipFillImage.enabled = false;
					skipFillImage.fillAmount = 0;
				}
			}
			// Clips run in the order jerry cans, chopper keys, mouth open, and each case starts
			// the next clip only after the current one has stopped.
			switch(m_camState)
			{
			case CameraAnimationState.Cans:
				if(!cameraAnimator.IsPlaying(jerryCansClip.name))
				{
					cameraAnimator.Play(chopperKeysClip.name);
					m_camState = CameraAnimationState.Keys;
				}
				break;
			case CameraAnimationState.Keys:
				if(!cameraAnimator.IsPlaying(chopperKeysClip.name))
				{
					cameraAnimator.Play(mouthOpenClip.name);
					m_camState = CameraAnimationState.Mouth;
				}
				break;
			case CameraAnimationState.Mouth:
				if(!cameraAnimator.IsPlaying(mouthOpenClip.name))
				{
					EndCutscene();
				}
				break;
			}
			
			m_cutsceneTimer -= Time.deltaTime;
		}
	}
	
	public void PlayCutscene()
	{
		// Only marks the fade; the cutscene itself starts in HandleCutsceneFadeIn once the main
		// camera's fade-out completes.
		m_isFading = true;
		TP_Camera.Instance.StartFadeOut();
		GUI_Ingame_Manager.Instance.ToggleGUI(false);
		m_camState = CameraAnimationState.Cans;
		Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
	}

	public void EndCutscene()
	{
		// Playback flags are cleared later, in HandleCutsceneFadeOut, when this fade finishes.
		cutsceneCamera.StartFadeOut();
		skipText.gameObject.SetActive(false);
		skipFillImage.gameObject.SetActive(false);
	}

	void HandleCutsceneFadeIn()
	{
		if(!m_isFading)
			return;

		m_isFading = false;
		cutsceneCamera.enabled = true;
		cutsceneCamera.StartFadeIn();
		m_cutsceneFinished = false;
		m_isPlaying = true;
		cameraAnimator.Play(jerryCansClip.name);
		m_cancelCutsceneTimer = 1f;
		skipText.gameObject.SetActive(true);
		skipFillImage.gameObject.SetActive(true);
		skipFillImage.fillAmount = 0;
	}

	/// <summary>
	/// Runs when the cutscene camera's fade-out completes and reverses what PlayCutscene and
	/// HandleCutsceneFadeIn set up.
	/// </summary>
	void HandleCutsceneFadeOut()
	{
		cutsceneCamera.enabled = false;
		TP_Camera.Instance.StartFadeIn();
		m_isPlaying = false;
		m_cutsceneFinished = true;
		GUI_Ingame_Manager.Instance.ToggleGUI(true);
		skipText.gameObject.SetActive(false);
		skipFillImage.gameObject.SetActive(false);
		Level_Manager.Instance.gameState = Level_Manager.GameState.Play;
	}

	/// <summary>
	/// These public hooks act on the container door, the voice line and the cart objective, and
	/// they are not called from within this class.
	/// </summary>
	public void CloseContainerDoor()
	{
		containerDoorAnimator.Play(containerCloseClip.name);
	}

	public void PlayNotEnoughAudio()
	{
		voiceAudio.clip = enoughClip;
		voiceAudio.Play();
	}

	public void MoveJerryCans()
	{

		StartCoroutine(cartObjective.FlyCansToChoper());
	}

	public void OpenMouth()
	{
		StartCoroutine(cartObjective.AnimateEyes());
		cartObjective.ghostHouseDoorParticles.Play();
		cartObjective.ghostHouseOpenAudio.Play();
		cartObjective.ghostHouseDoorAnimator.SetBool("open", true);
	}
}
