using UnityEngine;
using UnityEngine.UI;

public class Level_Factory_StartCutscene : MonoBehaviour 
{
	public Level_CutsceneCamera cutsceneCamera;
	public Animation doorAnimator;
    public AnimationClip doorOpenClip;
	public Transform cameraPosition;
	public Transform cameraLookTarget;
	public AudioSource elevatorAudio;
	public AudioClip elevatorMoveClip;
	public AudioClip elevatorStopClip;
	public AudioClip elevatorDoorClip;
    public GameObject fakePlayer;
	public float cutsceneTime = 5f;
	public ParticleSystem gasParticles;
	public TP_Controller playerController;
	public Image skipFillImage;
	public Text skipText;
    public TP_Camera mainCam;
	
	private bool m_cutsceneFinished = false;
	private bool m_isPlaying = false;
	private float m_cutsceneTimer = 0f;
	private float m_cancelCutsceneTimer = 0f;
	private AudioListener m_mainCamListener;
	private AudioListener m_cutsceneCamListener;
	/// <summary>
	/// Seconds the shake has run so far. It is compared against m_shakeDuration.
	/// </summary>
	private float m_shakeTimer = 0f;
	private float m_shakeDuration = 0f;
	private bool m_inShake = false;
	private float m_shakeMagnitude = 0.3f;
	/// <summary>
	/// Camera position captured when the cutscene starts. Each shake offset is added to it, so the
	/// shake never drifts from the start point.
	/// </summary>
	private Vector3 m_cutsceneCamStartPos;

	public bool CutsceneFinished
	{
		get { return m_cutsceneFinished; }
	}

	public bool IsPlaying
	{
		get { return m_isPlaying; }
	}

	private void Awake()
	{
		// The player's listener is found through the TP_Controller object. The cutscene listener
		// starts disabled, so only one listener is active at a time.
		m_mainCamListener = FindObjectOfType<TP_Controller>().GetComponent<AudioListener>();
		m_cutsceneCamListener = cutsceneCamera.GetComponent<AudioListener>();
		m_cutsceneCamListener.enabled = false;
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
	}

	private void OnDestroy()
	{
	}

	private void Start()
	{
		if(!m_isPlaying)
		{
			cutsceneCamera.enabled = false;
			m_cutsceneFinished = true;
			fakePlayer.SetActive(false);
		}
	}

	private void Update()
	{
		if(m_isPlaying)
		{
			for(int i=0; i<Input.touchCount; ++i)
			{
				Touch touch = Input.GetTouch(i);
				
				// Only the first held touch is handled, because of the break. Holding for one
				// second in total ends the cutscene early.
				if(touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved)
				{
					if(!m_cutsceneFinished)
					{
						m_cancelCutsceneTimer -= Time.deltaTime;
						skipFillImage.enabled = true;
						// The fill grows as the timer drains. For example, a timer at 0.4 gives a
						// fill of 0.6.
						skipFillImage.fillAmount = 1f - (m_cancelCutsceneTimer / 1f);
					}
					if(m_cancelCutsceneTimer <= 0)
					{
						EndCutscene();
					}
					break;
				}
				if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					// Lifting or cancelling a touch resets the hold, so the second of holding has
					// to be continuous.
					m_cancelCutsceneTimer = 1f;
					skipFillImage.enabled = false;
					skipFillImage.fillAmount = 0f;
				}
			}

			// With cutsceneTime at 5, the stop sound and the 0.8-second shake begin after 3.5
			// seconds, once 1.5 seconds remain.
			if(m_cutsceneTimer < 1.5f && !m_inShake)
			{
				m_inShake = true;
				m_shakeDuration = 0.8f;
				elevatorAudio.loop = false;
				elevatorAudio.clip = elevatorStopClip;
				if(!elevatorAudio.isPlaying)
                {
                    elevatorAudio.Play();
                }
			}

			if(m_inShake)
			{
				cutsceneCamera.transform.position = m_cutsceneCamStartPos + Shake();
			}

			// EndCutscene clears m_isPlaying, so this branch and the skip check run no more after
			// it.
			if(m_cutsceneTimer < 0)
			{
				EndCutscene();
			}
			m_cutsceneTimer -= Time.deltaTime;
		}
	}

	public void PlayCutscene()
	{
		m_cutsceneTimer = cutsceneTime;
		m_cutsceneFinished = false;
		m_isPlaying = true;
        mainCam.cam.enabled = false;
		cutsceneCamera.enabled = true;
		// Captured before any shake, so Shake offsets around this point.
		m_cutsceneCamStartPos = cutsceneCamera.transform.position;
		
		m_mainCamListener.enabled = false;
		m_cutsceneCamListener.enabled = true;

        GUI_Ingame_Manager.Instance.ToggleGUI(false);

		elevatorAudio.clip = elevatorMoveClip;
		elevatorAudio.loop = true;
		elevatorAudio.Play();

		m_cancelCutsceneTimer = 1f;
		skipText.gameObject.SetActive(true);
		skipFillImage.gameObject.SetActive(true);
		skipFillImage.fillAmount = 0f;

		gasParticles.Play();
        fakePlayer.SetActive(true);

        Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
	}

	public void EndCutscene()
	{
		skipFillImage.fillAmount = 0f;
        // Copying the cutscene camera pose onto the main camera keeps the view from jumping when
        // control returns.
        mainCam.transform.position = cutsceneCamera.transform.position;
        mainCam.transform.rotation = cutsceneCamera.transform.rotation;

		mainCam.cam.enabled = true;
		m_cutsceneCamListener.enabled = false;
		m_mainCamListener.enabled = true;

		cutsceneCamera.enabled = false;
		m_isPlaying = false;
        m_cutsceneFinished = true;

		elevatorAudio.loop = false;
		elevatorAudio.clip = elevatorDoorClip;
		if(!elevatorAudio.isPlaying)
        {
            elevatorAudio.Play();
        }

		doorAnimator.Play(doorOpenClip.name);
        GUI_Ingame_Manager.Instance.ToggleGUI(true);
		
		skipText.gameObject.SetActive(false);
		skipFillImage.gameObject.SetActive(false);
		
		playerController.transform.position = fakePlayer.transform.position;
		playerController.transform.rotation = fakePlayer.transform.rotation;
        fakePlayer.SetActive(false);

        Level_Manager.Instance.gameState = Level_Manager.GameState.Play;
	}

	private Vector3 Shake()
	{
		if(m_shakeTimer < m_shakeDuration)
		{
			m_shakeTimer += Time.deltaTime;
			
			float strength = m_shakeTimer/m_shakeDuration;
			
			// Strength runs from 0 to 1 over the shake. Magnitude stays at 1 until strength
			// reaches 0.75, then falls to 0. For example, strength 0.875 gives 1 - 0.5 = 0.5, so
			// each axis moves by at most 0.3 * 0.5 = 0.15.
			float magnitude = 1f - Mathf.Clamp(4 * strength - 3, 0, 1);
			
			// multiply by magnitude
			
			float diffx = Random.value * 2 - 1;
			float diffy = Random.value * 2 - 1;
			
			diffx *= m_shakeMagnitude * magnitude;
			diffy *= m_shakeMagnitude * magnitude;
			
			return new Vector3(diffx, diffy, 0);
		}
		return Vector3.zero;
	}
}
