/*
 * Runs a skydiving sequence. EnableFall swaps from the main camera and listener to the fall camera
 * and starts wind audio. Update then sinks the player and pivot, tracks the parachute bag, and
 * lets touch orbit the player around the pivot. Catching the parachute starts a timed camera move
 * that ends in DisableFall. Hitting an obstacle calls KillPlayer, which switches to ragdoll and
 * the death camera. When that camera raises onDisableCamera, HandlePlayerRespawn resets the
 * obstacles and restarts the fall from the stored start pose.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_Fall_PlayerController : MonoBehaviour {

	public GameObject playerObject;
	public Camera fallCamera;
	public Level_CutsceneCamera cameraFade;
	public Transform pivotPoint;
	public AudioSource fallSource;
	public AudioClip windClip;
	public AudioClip paraOpenClip;
	public AudioSource deathAudio;
	public GameObject[] fallObjects;
	public Level_Fall_DeathTrigger[] deathTriggers;
	public ParticleSystem fallParticles;
	public Animation playerAnimator;
	public AnimationClip fallAnimation;
	public AnimationClip paraAnimation;
	public GameObject paraObject;
	public Transform paraCamPosition;
	public GameObject paraGuiParent;
	public Image followMarker;
	public Text distanceText;
	public Transform paraBag;
	public Player_Ragdoll ragdoll;
	public Player_DeathCamera deathCamera;
	public Vector3 cameraDistance = new Vector3(0f, 5f, 0f);
	public float fallSpeed = 1f;
	public float rotationSpeed = 20f;
	public float openLerpTime = 5f;
	public bool disableFog;
	public bool skipFall;
	protected bool m_inFall;
	protected Rigidbody m_rigidbody;
	protected bool m_hasParachute;
	protected float m_paraLerpTimer;
	protected AudioListener m_mainCamListener;
	protected AudioListener m_fallCamListener;
	protected Vector3 m_fallStartPos;
	protected Quaternion m_fallStartRot;

	protected virtual void Awake() {
		m_rigidbody = playerObject.GetComponent<Rigidbody>();
		m_fallCamListener = fallCamera.GetComponent<AudioListener>();
		// The death camera stays hidden until KillPlayer shows it.
		deathCamera.gameObject.SetActive(false);
		for(int i = 0; i < fallObjects.Length; i++) {
			fallObjects[i].SetActive(false);
		}
	}

	protected virtual void OnEnable() {}
	protected virtual void OnDisable() {}
	/// <summary>
	/// Removes the handler that Start added.
	/// </summary>
	protected virtual void OnDestroy() {
		if(deathCamera) {
			deathCamera.onDisableCamera -= HandlePlayerRespawn;
		}
	}

	protected virtual void Start() {
		deathCamera.onDisableCamera += HandlePlayerRespawn;

		// The start pose is captured before the player is hidden, and EnableFall restores it on
		// every fall, respawns included.
		m_fallStartPos = playerObject.transform.position;
		m_fallStartRot = playerObject.transform.rotation;
		fallSource.Stop();
		paraObject.SetActive(false);
		fallParticles.Stop();
		playerObject.SetActive(false);
		fallCamera.enabled = false;

		// With skipFall set, the player stays hidden and DisableFall turns the fall pieces off.
		if(!skipFall) EnableFall();
		else {
			paraGuiParent.SetActive(false);
			DisableFall();
		}
	}

	protected virtual void Update() {
		if(!m_inFall) {
			return;
		}
		//handle viusal falling
		if(!m_hasParachute) {
			// Keeps the in-game GUI hidden on every frame of free fall, not only when EnableFall
			// runs.
			if(GUI_Ingame_Manager.Instance.GuiEnabled) GUI_Ingame_Manager.Instance.ToggleGUI(false);
			//animation
			playerAnimator.CrossFade(fallAnimation.name);
			//movement
			playerObject.transform.Translate(-Vector3.up * fallSpeed * Time.deltaTime);
			// The pivot moves down by the same amount as the player, so orbiting around it keeps a
			// constant radius.
			pivotPoint.transform.Translate(-Vector3.up * fallSpeed * Time.deltaTime);
			//update GUI
			followMarker.rectTransform.position = fallCamera.WorldToScreenPoint(paraBag.position);
			// The int cast truncates, so 12.8 units shows as "12".
			distanceText.text = ((int)Vector3.Distance(playerObject.transform.position, paraBag.position)).ToString();
			//handle input
			HandleInput();
		}
		//handle death / parachuting
		else {
			m_paraLerpTimer -= Time.deltaTime;
			//animate
			playerAnimator.CrossFade(paraAnimation.name);
			//lerp camera to new position
			fallCamera.transform.position = Vector3.Lerp(playerObject.transform.position + cameraDistance, paraCamPosition.position, 1f - m_paraLerpTimer / 5f);
			Quaternion camLookRotation = Quaternion.LookRotation(paraObject.transform.position - fallCamera.transform.position);
			fallCamera.transform.rotation = Quaternion.Slerp(fallCamera.transform.rotation, camLookRotation, 1f - m_paraLerpTimer/5f);
			//check if camera fades out
			if(cameraFade != null && m_paraLerpTimer <= cameraFade.fadeOutTime) {
				cameraFade.StartFadeOut();
			}

			//if finished lerping camera, stop doing this
			if(m_paraLerpTimer <= 0f) {
				// Clearing m_inFall here makes Update return early from the next frame on.
				DisableFall();
			}

		}
	}

	public virtual void EnableFall() {
		Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
		playerObject.transform.position = m_fallStartPos;
		playerObject.transform.rotation = m_fallStartRot;
		playerObject.SetActive(true);
		TP_Camera.Instance.cam.enabled = false;
		fallCamera.enabled = true;
		// The main listener is looked up on the first call only, then cached.
		if(m_mainCamListener == null) m_mainCamListener = Player_Health.Instance.GetComponent<AudioListener>();
		m_mainCamListener.enabled = false;
		m_fallCamListener.enabled = true;
		m_inFall = true;
		if(disableFog) RenderSettings.fog = false;
		paraGuiParent.SetActive(true);
		for(int i = 0; i < fallObjects.Length; i++) {
			fallObjects[i].SetActive(true);
		}
		fallSource.clip = windClip;
		fallSource.loop = true;
		fallSource.Play();
		fallParticles.Play();

		GUI_Ingame_Manager.Instance.ToggleGUI(false);
	}

	public virtual void DisableFall() {
		fallCamera.enabled = false;
		m_inFall = false;
		fallParticles.Stop();
		paraGuiParent.SetActive(false);
		if(disableFog) RenderSettings.fog = true;
		for(int i = 0; i < fallObjects.Length; i++) {
			fallObjects[i].SetActive(false);
		}
		m_fallCamListener.enabled = false;
	}

	/// <summary>
	/// The last touch in Input.touches decides the direction. A touch on the left half gives a
	/// positive angle and the right half a negative one. An ended or cancelled touch later in the
	/// list resets the input to zero, and with no touches nothing rotates.
	/// </summary>
	protected virtual void HandleInput() {
		//check which way player is touching
		Vector3 input = Vector3.zero;
		foreach(Touch touch in Input.touches) {
			if(touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved) {
				if(touch.position.x < Screen.width/2) {
					input = -Vector3.right;
				}
				else {
					input = Vector3.right;
				}
			}
			else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
				input = Vector3.zero;
			}
		}
		// For example, rotationSpeed 20 at 60 fps turns the player about 0.33 degrees per frame.
		playerObject.transform.RotateAround(pivotPoint.position, Vector3.up, -input.x * rotationSpeed * Time.deltaTime);
	}

	public virtual void OnCatchParachute() {
		// This switches Update to the camera-lerp branch, with the timer counting down from
		// openLerpTime.
		m_hasParachute = true;
		m_paraLerpTimer = openLerpTime;
		paraObject.SetActive(true);
		fallParticles.Stop();
		fallSource.clip = paraOpenClip;
		fallSource.loop = false;
		fallSource.Play();
		paraGuiParent.SetActive(false);
	}

	public virtual void KillPlayer(Vector3 contactPoint, Vector3 contactNormal) {
		//ragdoll
		ragdoll.SetForceAtPos(contactPoint, contactNormal);
		ragdoll.EnableRagdoll(-Vector3.up * 20f);
		//camera
		deathCamera.transform.position = fallCamera.transform.position;
		deathCamera.transform.rotation = fallCamera.transform.rotation;
		fallCamera.enabled = false;
		playerObject.SetActive(false);
		deathCamera.gameObject.SetActive(true);
		//turn off input
		Level_Manager.Instance.gameState = Level_Manager.GameState.GameOver;
		//gui
		deathAudio.Play();
		paraGuiParent.SetActive(false);
		m_fallCamListener.enabled = false;
	}

	protected virtual void HandlePlayerRespawn() {
		ragdoll.gameObject.SetActive(false);
		deathCamera.gameObject.SetActive(false);
		m_fallCamListener.enabled = true;
		fallCamera.enabled = true;

		// Triggers hidden by destroyOnHit are reactivated before Reset restores their pose and
		// clears their particles.
		for(int i = 0; i < deathTriggers.Length; i++) {
			if(deathTriggers[i].destroyOnHit) {
				deathTriggers[i].gameObject.SetActive(true);
			}
			deathTriggers[i].Reset();
		}

		EnableFall();
	}

}
