/*
 * Plays the tutorial's closing cutscene. PlayCutscene, which the defeat-granny objective calls on
 * completion, sends granny by NavMesh from playerStartPos to playerEndPos while the cutscene
 * camera watches her. When she arrives, the helicopter animation, rotors and particles start and
 * the camera turns to the first rotor. The cutscene fades out when the time left falls below the
 * camera's fadeOutTime, or after a one-second held touch. That fade's completion loads the next
 * build index.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_Tutorial_EndCutscene : MonoBehaviour
{
	public Level_CutsceneCamera cutsceneCamera;
	public Transform playerStartPos;
	public Transform playerEndPos;

	public Transform cameraPosition;
	public Transform cameraLookTarget;

	public Animation chopperAnimator;
	public RoatateMe_Euler[] chopperRotors;
	public ParticleSystem chopperParticles;
	public AudioSource chopperAudio;
	/// <summary>
	/// A ramp from 0 up to about 1 that serves as the Lerp factor for rotor speed.
	/// </summary>
	private float m_chopperRotorTimer;

	public float cutsceneTime = 5;

	public TP_Camera mainCam;

	public NavMeshAgent grannyAgent;

	public AudioListener cutsceneCameraListener;
	public AudioListener mainCameraListener;

	private bool m_cutsceneFinished;
	private bool m_isPlaying;
	private bool m_isFading;

	private Vector3 m_cameraStartPosition;
	private float m_cutsceneTimer;
	private float m_cancelCutsceneTimer;

	public Image skipFillImage;
	public Text skipText;

	private float m_rotorTimer = 2;

	public bool CutsceneFinished {
		get { return m_cutsceneFinished; }
	}

	public bool IsPlaying {
		get { return m_isPlaying; }
	}
	
	private void Awake ()
	{
	
	}

	private void OnEnable ()
	{
		// Only the cutscene camera's fade-out is subscribed; when it completes,
		// HandleFadeOutComplete loads the next scene.
		cutsceneCamera.onFadeOutComplete += HandleFadeOutComplete;
	}
	
	private void OnDisable ()
	{
		cutsceneCamera.onFadeOutComplete -= HandleFadeOutComplete;
	}
	
	private void OnDestroy ()
	{
	
	}
	
	private void Start ()
	{
		m_cutsceneFinished = false;
		m_isPlaying = false;
		cutsceneCamera.enabled = false;
		cutsceneCameraListener.enabled = false;
	}
	
	private void Update ()
	{
		if (m_isPlaying)
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch t = Input.GetTouch(i);

				// A held touch drains the skip timer, but the fill image is not advanced here; it
				// is only hidden again on release.
				if (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)
				{
					m_cancelCutsceneTimer -= Time.deltaTime;

					if (m_cancelCutsceneTimer <= 0)
					{
						skipFillImage.gameObject.SetActive(false);
						skipText.gameObject.SetActive(false);
						cutsceneCamera.StartFadeOut();
					}
				}
				
				if (t.phase == TouchPhase.Canceled || t.phase == TouchPhase.Ended)
				{
					m_cancelCutsceneTimer = 1f;
					skipFillImage.enabled = false;
					skipFillImage.fillAmount = 0;

				}
			}

			// Granny has arrived once she has a path and is within her stopping distance;
			// requiring hasPath keeps this from firing before a path exists, and the isPlaying
			// test keeps it from restarting a running animation.
			if (grannyAgent.hasPath && grannyAgent.remainingDistance <= grannyAgent.stoppingDistance && !chopperAnimator.isPlaying)
			{
				chopperAnimator.Play();
				grannyAgent.gameObject.SetActive(false);

				// Resets the ramp so the rotors spin up from rest.
				m_chopperRotorTimer = 0f;
				for (int i = 0; i < chopperRotors.Length; ++i)
				{
					chopperRotors[i].enabled = true;
				}
				chopperParticles.Play();
			}

			if (!chopperAnimator.isPlaying)
			{
				cutsceneCamera.cam.transform.LookAt(grannyAgent.transform);
			}
			else
			{
				// The ramp stops growing once it reaches 1. Mathf.Lerp clamps its factor, so rotor
				// speed tops out at 600; at a ramp value of 0.5 the speed is 300.
				if (m_chopperRotorTimer < 1f)
				{
					m_chopperRotorTimer += Time.deltaTime;
				}
				for (int i = 0; i < chopperRotors.Length; ++i)
				{
					chopperRotors[i].speed = Mathf.Lerp(0f, 600, m_chopperRotorTimer);
				}
				// Needs at least one entry in chopperRotors while the animation plays.
				cutsceneCamera.cam.transform.LookAt(chopperRotors[0].transform);
			}
		
			// set the cutscene cameras rotation
			Quaternion targetRotation = Quaternion.LookRotation(cameraLookTarget.position - cutsceneCamera.transform.position);
			// Eases toward the look target by a factor of 3 * deltaTime each frame, about 5% of
			// the remaining angle at 60 fps.
			cutsceneCamera.transform.rotation = Quaternion.Slerp(cutsceneCamera.transform.rotation, targetRotation, 3f * Time.deltaTime);
			
			// The fade begins early enough to end as the timer runs out: with cutsceneTime 5 and
			// fadeOutTime 1, it starts after about 4 seconds of play.
			if (m_cutsceneTimer < cutsceneCamera.fadeOutTime)
			{
				skipFillImage.gameObject.SetActive(false);
				skipText.gameObject.SetActive(false);
				cutsceneCamera.StartFadeOut();
			}
			
			m_cutsceneTimer -= Time.deltaTime;
		}
	}
	
	public void PlayCutscene()
	{
		m_cutsceneFinished = false;
		m_isPlaying = true;
		
		cutsceneCamera.enabled = true;
		cutsceneCamera.StartFadeIn();
		mainCameraListener.enabled = false;
		cutsceneCameraListener.enabled = true;
		
		m_cameraStartPosition = cutsceneCamera.transform.position;
		m_cancelCutsceneTimer = 1f;

		// The player start and end transforms set granny's route: she is placed at the start,
		// turned to face the end and sent there.
		grannyAgent.transform.position = playerStartPos.position;
		grannyAgent.transform.rotation = Quaternion.LookRotation(playerEndPos.position - playerStartPos.position);

		grannyAgent.SetDestination(playerEndPos.position);

		GUI_Ingame_Manager.Instance.ToggleGUI(false);

		skipText.gameObject.SetActive(true);
		skipFillImage.gameObject.SetActive(true);
		
		skipFillImage.fillAmount = 0;

		// The helicopter sound starts at once, before the helicopter animation.
		chopperAudio.Play();
		m_rotorTimer = 2f;

		Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
		m_cutsceneTimer = cutsceneTime;
	}
	
	private void HandleFadeInComplete()
	{
		if (!m_isFading)
		{
			return;
		}

		m_isFading = false;
	}
	
	private void HandleFadeOutComplete()
	{
		m_isPlaying = false;
		m_cutsceneFinished = true;

		int nextLevel = Application.loadedLevel + 1;

		// Loads the scene with the next build index.
		Application.LoadLevel(nextLevel);
	}
}
