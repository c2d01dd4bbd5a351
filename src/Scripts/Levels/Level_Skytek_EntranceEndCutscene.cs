using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// End cutscene for the entrance of "Skytek" used to transition between the player's camera and the cutscene camera and to give a small effect of the doors opening.
/// </summary>
public class Level_Skytek_EntranceEndCutscene : MonoBehaviour {
	public Level_CutsceneCamera cutsceneCamera;	// Cutscene fade camera used to fadeout/in for transitionaory effect between controllable camera and animation camera.
	public Level_Room room;						// Room to listen for objective complete on (Level manager).
	public Animation doorAnimator;				// Animator used to play animation for door opening.
	public Transform playerStartPos;			// Position player will start in when cutscene starts.
	public Transform playerEndPos;				// Position player wll move to during cutscene.
	public TP_Camera mainCam;					// Main TP_Camera used both to fade out and pass back control to the player after it's done fading in.
	public TP_Animator playerAnimator;			// Animator for player, used to transition to walking state and to determine movement.
	public TP_Motor playerMotor;				// Motor for player, used to get movement from.
	public Transform cameraPosition;			// Position cutscene camera will move to during cutscene.
	public Transform cameraLookTarget;			// Position cutscene camera will look at during cutscene.
	public TP_Controller playerController;		// Instance of player's controller to tell it to stop controlling player and instead respond to cutscene requests.

	public AudioListener cutsceneCameraListener;// Audio listener for cutscene camera, used to disable current camera (main) and enable cutscene camera.
	public AudioListener mainCamListener;		// Audio listener for main camera, used to disable cutscene's camera listener while it's in progress.

	public Image skipFillImage;					// Reference to image indicating how long until the cutscene is cancelled.
	public Text skipText;						// The text that blinks over the cancel indicator image.

	// Private //
	private bool m_cutsceneFinished;			// Has the cutscene reached its conclusion?
	private bool m_isPlaying;					// Is the cutscene playing?
	private bool m_isFading;					// Is the cutscene playing outro transition? (fade to black then fade out),
	private Vector3 m_cameraStartPosition;		// Position the camera start on for the MoveTowards operation.
	private float m_cutsceneTimer;				// Time cutscene is in progress.
	private float m_cancelCutsceneTimer;		// Time until cancelling the cutscene.
	public float doorOpenDelay = 1.5f;			// Delay until doors open into cutscene.
	public float cutsceneTime = 5.0f;			// Length of cutscene when it's active.

	private float m_rotorTimer = 2.0f;

	// Properties //
	public bool CutsceneFinished { get { return m_cutsceneFinished; } }
	public bool IsPlaying { get { return m_isPlaying; } }


	// Functions //
	private void Awake () {
	
	}
	
	/// <summary>
	/// The main camera finishing its fade-out starts the cutscene. The cutscene camera finishing
	/// its fade-out loads the next level.
	/// </summary>
	private void OnEnable () {
		// Event Subscriptions
		Level_Manager.Instance.onRoomCleared += HandleRoomCleared;
		mainCam.onFadeOutComplete += HandleFadeIn;
		cutsceneCamera.onFadeOutComplete += HandleFadeOut;
	}
	
	private void OnDisable () {
		// Event Unsubscriptions
		Level_Manager.Instance.onRoomCleared -= HandleRoomCleared;
		mainCam.onFadeOutComplete -= HandleFadeIn;
		cutsceneCamera.onFadeOutComplete -= HandleFadeOut;
	}
	
	private void OnDestroy () {
		
	}
	
	private void Start () {
		// Setup
		m_cutsceneFinished = false;
		m_isPlaying = false;
		cutsceneCamera.enabled = false;
		cutsceneCameraListener.enabled = false;

	}
	
	private void Update() {
		if (m_isPlaying) {

			// Check for cancelling the cutscene
			for (int i = 0; i < Input.touchCount; i++) {
				Touch touch = Input.GetTouch(i);

				// starting press
				if (touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved) {
					// Each held touch subtracts time, so two fingers drain the 1-second skip hold
					// twice as fast. A Began touch does not count.
					m_cancelCutsceneTimer -= Time.deltaTime;
					// Once the hold runs out, StartFadeOut is called every frame the touch stays
					// held.
					if (m_cancelCutsceneTimer <= 0) {
						skipFillImage.gameObject.SetActive(false);
						skipText.gameObject.SetActive(false);
						cutsceneCamera.StartFadeOut();
					}

					// releasing press or cancelling
				} 
				// Lifting or cancelling a touch restores the full 1-second hold.
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
					m_cancelCutsceneTimer = 1.0f;
					skipFillImage.enabled = false;
					skipFillImage.fillAmount = 0;
				}
			}


			Quaternion lookRotation = Quaternion.LookRotation(cameraLookTarget.position - cutsceneCamera.transform.position);
			cutsceneCamera.transform.rotation = Quaternion.Slerp(cutsceneCamera.transform.rotation, lookRotation, 3.0f*Time.deltaTime);

			// Animations
			// Door open
			if (m_cutsceneTimer < (cutsceneTime-doorOpenDelay) && !doorAnimator.isPlaying) {
				doorAnimator.Play();
			}


			// Movement
			// Player
			playerMotor.MoveVector = (playerEndPos.position - playerMotor.transform.position).normalized;
			// The player walks at 2.5 units per second toward the end point. Gravity is added so
			// the controller stays grounded.
			playerController.controller.Move((playerMotor.MoveVector * 2.5f + Physics.gravity) * Time.deltaTime);
			playerAnimator.DetermineMoveDirection();


			// End cutscene
			if (m_cutsceneTimer < 0.0f) {
				// Start fade out
				skipFillImage.gameObject.SetActive(false);
				skipText.gameObject.SetActive(false);
				cutsceneCamera.StartFadeOut();
			}

			m_cutsceneTimer -= Time.deltaTime;
		}
	}

	public void PlayCutscene () {
		// Start cutscene
		mainCam.StartFadeOut();
		m_isFading = true;

		// Tell level manager to change game state (to call player off, we are ignoring game update states of all kinds)
		Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
	}

	// EventHandlers //
	private void HandleFadeIn () {
		// The main camera can finish fading out for other reasons. Only a fade started by
		// PlayCutscene begins the cutscene.
		if (!m_isFading)
			return;
		m_isFading = false;

		// Cutscene time!
		m_cutsceneFinished = false;
		m_isPlaying = true;
		m_cutsceneTimer = cutsceneTime;

		mainCamListener.enabled = false;
		cutsceneCameraListener.enabled = true;

		// Transition
		cutsceneCamera.enabled = true;
		cutsceneCamera.StartFadeIn();

		// Determine positions
		m_cameraStartPosition = cutsceneCamera.transform.position;
		m_cancelCutsceneTimer = 1.0f;

		// Player start position
		playerMotor.transform.LookAt(playerEndPos);
		playerMotor.transform.position = playerStartPos.position;
		// Hands player movement to the cutscene, which moves the character controller directly in
		// Update.
		playerController.overrideMoveFromCutscene = true;

		GUI_Ingame_Manager.Instance.ToggleGUI(false);

		skipText.gameObject.SetActive(true);
		skipFillImage.gameObject.SetActive(true);
		skipFillImage.fillAmount = 0f;

		m_rotorTimer = 2.0f;
	}

	private void HandleFadeOut () {
		m_isPlaying = false;
		m_cutsceneFinished = true;

		// Load next scene
		int nextLevel = Application.loadedLevel + 1;
		// Loads the scene whose build index follows the current one.
		Application.LoadLevel(nextLevel);
	}


	private void HandleRoomCleared (Level_Room room) {
		if (room == this.room) {
			// IsInvoking stops a second schedule if the room-cleared event fires again within the
			// 1.5 s delay.
			if (!IsInvoking("StartCutscene"))
				Invoke("StartCutscene", 1.5f);
		}
	}

	private void StartCutscene () {
		PlayCutscene();
	}
}
