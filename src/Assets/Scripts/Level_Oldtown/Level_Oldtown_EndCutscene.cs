/*
 * Plays the level's closing chopper cutscene and then loads the next scene. PlayCutscene fades the
 * main camera out, and HandleCutsceneFadeIn, guarded by m_isFading, starts the shot. Update moves
 * the camera, spins the rotors up and then plays the fly-out clip. EndCutscene is reached when
 * cutsceneTime runs out or after a one-second touch hold, and it fades the cutscene camera out.
 * HandleCutsceneFadeOut then loads the scene whose build index follows the current one.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_Oldtown_EndCutscene : MonoBehaviour
{
	public Level_CutsceneCamera cutsceneCamera;
	public Transform cameraStartPos;
	public Transform cameraPosition;
	public Transform cameraLookTarget;
	public Animation chopperAnimator;
	public AnimationClip flyOutClip;
	public GameObject playerGunnerObject;
	public TP_Controller playerController;
	public AudioListener cutsceneCameraListener;
	public Image skipFillImage;
	public Text skipText;
	public Transform chopper;
	public RoatateMe_Euler[] rotors;
	public float cutsceneTime = 5f;
	public AudioSource chopperFlyAudio;

	bool m_cutsceneFinished = false;
	bool m_isPlaying = false;
	bool m_isFading = false;
	
	Vector3 m_cameraStartPosition;
	
	float m_cutsceneTimer = 0;
	float m_cancelCutsceneTimer = 0;

	/// <summary>
	/// Seconds of rotor spin-up before the fly-out clip starts.
	/// </summary>
	float m_rotorTimer = 2f;
	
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
	{}

	void OnEnable()
	{
		TP_Camera.Instance.onFadeOutComplete += HandleCutsceneFadeIn;
		cutsceneCamera.onFadeOutComplete += HandleCutsceneFadeOut;
	}
	
	void OnDisable()
	{
		TP_Camera.Instance.onFadeOutComplete -= HandleCutsceneFadeIn;
		cutsceneCamera.onFadeOutComplete -= HandleCutsceneFadeOut;
	}
	
	void OnDestroy()	
	{}
	
	// Use this for initialization
	void Start()
	{
		// Keeps the gunner, the cutscene listener, the fly audio and the rotors off until the
		// cutscene begins.
		playerGunnerObject.SetActive(false);
		m_cutsceneFinished = false;
		m_isPlaying = false;
		cutsceneCamera.enabled = false;
		cutsceneCameraListener.enabled = false;

		chopperFlyAudio.Stop();

		for(int i = 0; i < rotors.Length; i++)
		{
			rotors[i].speed = 0;
		}
	}
	
	// Update is called once per frame
	void Update()
	{		
		if(m_isPlaying)
		{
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
			
			// Camera position follows t = 1 − timer / cutsceneTime, so with cutsceneTime 5 and 4 s
			// left, t is 0.2.
			cutsceneCamera.transform.position = Vector3.Lerp(m_cameraStartPosition,cameraPosition.position, 1f - m_cutsceneTimer / cutsceneTime);
			Quaternion look = Quaternion.LookRotation(cameraLookTarget.position - cutsceneCamera.transform.position);
			cutsceneCamera.transform.rotation = Quaternion.Slerp(cutsceneCamera.transform.rotation, look, 3f * Time.deltaTime);
		
			if(m_rotorTimer > 0)
			{
				for(int i = 0; i < rotors.Length; i++)
				{
					// Rotor speed ramps linearly from 0 to 1200 over 2 s; with 0.5 s left it is
					// 900.
					rotors[i].speed = Mathf.Lerp(0,1200,1f - m_rotorTimer/2f);
				}
				m_rotorTimer -= Time.deltaTime;
			}
            else
            {
				// The clip is restarted whenever it stops, so the fly-out repeats until the
				// cutscene ends.
				if(!chopperAnimator.IsPlaying(flyOutClip.name))
				{
					chopperAnimator.Play(flyOutClip.name);
				}
			}
			if(m_cutsceneTimer < 0)
			{
				EndCutscene();
			}
			
			m_cutsceneTimer -= Time.deltaTime;
		}
	}

	public void PlayCutscene()
	{
		m_isFading = true;
		TP_Camera.Instance.StartFadeOut();
		GUI_Ingame_Manager.Instance.ToggleGUI(false);
		Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
	}
	
    void EndCutscene()
    {
		cutsceneCamera.StartFadeOut();


		skipFillImage.gameObject.SetActive(false);
		skipText.gameObject.SetActive(false);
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
		cutsceneCamera.transform.position = cameraStartPos.position;
		cutsceneCamera.transform.rotation = Quaternion.LookRotation(cameraLookTarget.position);
		// The cutscene listener is switched on in the same step that deactivates the player
		// controller object.
		playerController.gameObject.SetActive(false);
		cutsceneCameraListener.enabled = true;
		playerGunnerObject.SetActive(true);
		chopperFlyAudio.Play();
		m_cameraStartPosition = cutsceneCamera.transform.position;
		m_cancelCutsceneTimer = 1f;
		skipText.gameObject.SetActive(true);
		skipFillImage.gameObject.SetActive(true);
		skipFillImage.fillAmount = 0;
		m_rotorTimer = 2f;
		m_cutsceneTimer = cutsceneTime;
	}

	void HandleCutsceneFadeOut()
	{
		m_isPlaying = false;
		m_cutsceneFinished = true;
		// Application.loadedLevel is the current scene's build index, so the next scene in the
		// build list is loaded.
		int index = Application.loadedLevel + 1;
		Application.LoadLevel(index);
	}
}
