/*
 * Plays the helicopter cutscene that ends in a fall, starting on Start when the fall objective is
 * active and not complete. PlayCutscene swaps the main camera and audio listener for an animated
 * cutscene camera and puts the level in the Cutscene state. Update then handles hold-to-skip,
 * pulses a low-health light and sound, and schedules seagull calls until OnSeagullCrash swaps the
 * player for a ragdoll and turns the camera toward the falling chopper. When the camera clip stops
 * or the skip completes, EndCutscene fades out, and the fade-out callback hides the cutscene
 * objects and calls fallController.EnableFall.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_Oldtown_ChopperFallCutscene : MonoBehaviour {
	public Level_Oldtown_FallController fallController;
	public Level_Oldtown_FallChopper fallChopper;
	public Level_CutsceneCamera cutsceneCamera;
	public Level_CutsceneCamera fallCameraFade;
	
	public Animation cutsceneCameraAnimator;
	public AnimationClip cutsceneCameraClip;
	
	public GameObject seagullObject;
	public GameObject chopperObject;
	public GameObject playerObject;
	
	public Player_Ragdoll playerRagdoll;
	
	public Rigidbody ragdollAddForcePos;
	
	public GameObject[] backgroundSeagulls;
	
	public AudioSource seagullAudio;
	public AudioClip[] seagullClips;
	
	public ParticleSystem seagullKillParticles;
	
	public float lowHealthLightIntensity = 3;
	public float lowHealthLerpTime = 0.7f;
	
	public Image skipFillImage;
	public Text skipText;
	
	public TP_Camera mainCam;
	
	public Light lowHealthLight;
	public AudioSource lowHealthAudio;
	
	private float m_lowHealthLerpTimer;
	
	private bool m_cutsceneFinished = false;
	private bool m_isPlaying = false;
	
	private float m_cancelCutsceneTimer = 0;
	
	private AudioListener m_mainCamListener;
	private AudioListener m_cutsceneCamListener;

	public bool CutsceneFinished {
		get { return m_cutsceneFinished; }
	}
	
	public bool IsPlaying {
		get { return m_isPlaying; }
	}
	
	private bool m_lookAtFallChopper = false;

	void Awake() {
		m_mainCamListener = FindObjectOfType<TP_Controller>().GetComponent<AudioListener>();
		m_cutsceneCamListener = cutsceneCamera.GetComponent<AudioListener>();
		m_cutsceneCamListener.enabled = false;
	}
	void OnEnable() {
		cutsceneCamera.onFadeOutComplete += HandleCutsceneFadeOut;
	}
	void OnDisable() {
		cutsceneCamera.onFadeOutComplete -= HandleCutsceneFadeOut;
	}
	void OnDestroy() {
		
	}
	
	// Use this for initialization
	void Start() {
		m_cutsceneFinished = false;
		m_isPlaying = false;
		
		cutsceneCamera.enabled = false;
		fallChopper.gameObject.SetActive(false);
		// Detached so the particles can be moved to the seagull and keep playing after the seagull
		// is hidden.
		seagullKillParticles.transform.parent = null;
		cutsceneCameraAnimator.Stop();
		playerRagdoll.gameObject.SetActive(false);
		
		if (fallController.fallObjective.Active && !fallController.fallObjective.Complete)
			PlayCutscene();
	}
	
	// Update is called once per frame
	void Update() {
		
		if (m_isPlaying) {
			for (int i = 0; i < Input.touchCount; i++) {
				
				Touch mainTouch = Input.GetTouch(i);
				
				// Any held touch drains the one-second skip timer, and the loop runs once per
				// touch, so two held fingers drain it twice as fast. Fill is 1 − timer, so 0.4 s
				// left shows 0.6.
				if (mainTouch.phase == TouchPhase.Stationary || mainTouch.phase == TouchPhase.Moved) {
					m_cancelCutsceneTimer -= Time.deltaTime;
					skipFillImage.enabled = true;
					skipFillImage.fillAmount = 1 - (m_cancelCutsceneTimer / 1.0f);
					if (m_cancelCutsceneTimer <= 0) {
						cutsceneCameraAnimator.Stop();
						seagullObject.SetActive(false);
						chopperObject.SetActive(false);
						skipFillImage.enabled = false;
						EndCutscene();
					}
				}
				// Lifting a finger restarts the hold from a full second.
				if (mainTouch.phase == TouchPhase.Ended || mainTouch.phase == TouchPhase.Canceled) {
					m_cancelCutsceneTimer = 1.0f;
					skipFillImage.enabled = false;
					skipFillImage.fillAmount = 0;
				}
				
			}
			
			if (m_lookAtFallChopper) {
				// After OnSeagullCrash sets the flag, the camera eases toward the falling chopper,
				// covering a fraction 2·deltaTime of the remaining turn each frame.
				Quaternion wantedRotation = Quaternion.LookRotation(fallChopper.transform.position - cutsceneCamera.transform.position);
				cutsceneCamera.transform.rotation = Quaternion.Slerp(cutsceneCamera.transform.rotation, wantedRotation, 2.0f * Time.deltaTime);
			}
			else {
				// The light ramps from 0 to lowHealthLightIntensity over lowHealthLerpTime, then
				// snaps back to 0 and replays the warning sound: one pulse per 0.7 s with the
				// defaults.
				if (m_lowHealthLerpTimer >= lowHealthLerpTime) {
					m_lowHealthLerpTimer = 0;
					lowHealthAudio.Play();
				}
				lowHealthLight.intensity = Mathf.Lerp(0, lowHealthLightIntensity, m_lowHealthLerpTimer / lowHealthLerpTime);
				m_lowHealthLerpTimer += Time.deltaTime;
					
				// Invoke works by method name, and the IsInvoking check keeps only one seagull
				// call pending, each 1 to 3 s after the last.
				if (!IsInvoking("PlaySeagullAudio"))
					Invoke("PlaySeagullAudio", Random.Range(1.0f, 3.0f));
			}
			
			if (!cutsceneCameraAnimator.IsPlaying(cutsceneCameraClip.name)) {
				EndCutscene();
			}
		}
	}
	
	public void PlayCutscene() {
		cutsceneCamera.enabled = true;
		cutsceneCamera.StartFadeIn();
		TP_Camera.Instance.cam.enabled = false;
		GUI_Ingame_Manager.Instance.ToggleGUI(false);
		m_mainCamListener.enabled = false;
		m_cutsceneCamListener.enabled = true;
		m_cutsceneFinished = false;
		m_isPlaying = true;
		cutsceneCameraAnimator.Play(cutsceneCameraClip.name);
		
		// Arms the skip UI right away instead of waiting for a fade event.
		HandleCutsceneFadeIn();
		
		Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
	}
	
	public void EndCutscene() {
		skipFillImage.fillAmount = 0;
		cutsceneCamera.StartFadeOut();
	}
	
	private void HandleCutsceneFadeIn() {
		m_cancelCutsceneTimer = 1.0f;
		skipText.gameObject.SetActive(true);
		skipFillImage.gameObject.SetActive(true);
		skipFillImage.fillAmount = 0;
	}
	
	/// <summary>
	/// Runs when the cutscene camera's fade-out finishes, whether EndCutscene came from a skip or
	/// from the camera clip stopping.
	/// </summary>
	private void HandleCutsceneFadeOut() {
		fallCameraFade.StartFadeIn();
		m_cutsceneCamListener.enabled = false;
		for (int i = 0; i < backgroundSeagulls.Length; i++)
			backgroundSeagulls[i].SetActive(false);
		playerRagdoll.gameObject.SetActive(false);
		seagullKillParticles.gameObject.SetActive(false);
		cutsceneCamera.enabled = false;
		skipFillImage.gameObject.SetActive(false);
		skipText.gameObject.SetActive(false);
		m_isPlaying = false;
		m_cutsceneFinished = true;
		fallController.EnableFall();
	}
	
	public void OnSeagullCrash() {
		// Places the first inactive explosion from the shared pool at the seagull; none is shown
		// if all are in use.
		for (int i = 0; i < Level_Manager.explosions.Length; i++) {
			if (!Level_Manager.explosions[i].gameObject.activeInHierarchy) {
				Transform explosion = Level_Manager.explosions[i].transform;
				explosion.position = seagullObject.transform.position;
				Level_Manager.explosions[i].gameObject.SetActive(true);
				break;
			}
		}
		seagullKillParticles.transform.position = seagullObject.transform.position;
		seagullKillParticles.Play();
		playerRagdoll.transform.parent = null;
		playerRagdoll.transform.position = playerObject.transform.position;
		playerRagdoll.transform.rotation = playerObject.transform.rotation;
		playerRagdoll.SetForceAtPos(ragdollAddForcePos.transform.position, playerObject.transform.forward);
		// The vector passed is forward × 10 minus up × 10; facing +Z that is (0, -10, 10).
		playerRagdoll.EnableRagdoll(playerObject.transform.forward*10.0f - Vector3.up * 10.0f);
		playerObject.SetActive(false);
		seagullObject.SetActive(false);
		chopperObject.SetActive(false);
		fallChopper.gameObject.SetActive(true);
		m_lookAtFallChopper = true;
	}
	
	private void PlaySeagullAudio() {
		if (seagullAudio.enabled) {
			seagullAudio.clip = seagullClips[Random.Range(0, seagullClips.Length)];
			seagullAudio.Play();
		}
	}
}
