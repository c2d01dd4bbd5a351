/*
 * Runs the closing cutscene of a trip level and then loads the next scene. SetActive subscribes to
 * the level manager's room-cleared event, and clearing the configured room calls SetComplete,
 * which sets m_isFading and fades the main camera out. When that fade-out completes,
 * HandleFadeInComplete calls PlayCutscene, which switches view and audio to the cutscene camera
 * and hands player movement to this script. Update then walks the player toward playerEndPos each
 * frame. It starts the cutscene camera's fade-out when cutsceneTime runs out or after a one-second
 * held touch, and that fade's completion loads the next build index.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_Trip_EndCutscene : Level_Objective
{
	public Level_CutsceneCamera cutsceneCamera;
	public Level_Room room;
	public Transform playerStartPos;
	public Transform playerEndPos;
	public TP_Animator playerAnimator;
	public TP_Motor playerMotor;
	public Transform cameraPosition;
	public Transform cameraLookTarget;
	/// <summary>
	/// Seconds the cutscene plays before it fades out by itself; PlayCutscene copies it into
	/// m_cutsceneTimer.
	/// </summary>
	public float cutsceneTime = 5;

	public TP_Camera mainCam;
	public TP_Controller playerController;

	public AudioListener cutsceneCameraListener;
	public AudioListener mainCameraListener;

	private bool m_cutsceneFinished;
	private bool m_isPlaying;
	/// <summary>
	/// Set only by SetComplete, so HandleFadeInComplete starts the cutscene only after a
	/// main-camera fade that this objective began.
	/// </summary>
	private bool m_isFading;

	private Vector3 m_cameraStartPosition;
	private float m_cutsceneTimer;
	/// <summary>
	/// Seconds of unbroken touch still needed to skip; reset to 1 by PlayCutscene and on every
	/// touch release.
	/// </summary>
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
	
	protected override void Awake ()
	{
	
	}

	protected override void OnEnable ()
	{
		// The main camera's fade-out completion starts the cutscene, and the cutscene camera's
		// fade-out completion ends the level; both are removed in OnDisable.
		mainCam.onFadeOutComplete += HandleFadeInComplete;
		cutsceneCamera.onFadeOutComplete += HandleFadeOutComplete;
	}

	protected override void OnDisable ()
	{
		mainCam.onFadeOutComplete -= HandleFadeInComplete;
		cutsceneCamera.onFadeOutComplete -= HandleFadeOutComplete;
	}
	
	protected override void OnDestroy ()
	{
	
	}
	
	protected override void Start ()
	{
		m_cutsceneFinished = false;
		m_isPlaying = false;
		// The cutscene camera and its listener stay off until PlayCutscene, so the main camera's
		// listener is the only one active until then.
		cutsceneCamera.enabled = false;
		cutsceneCameraListener.enabled = false;
	}
	
	protected override void Update ()
	{
		if (m_isPlaying)
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch t = Input.GetTouch(i);

				// Each held finger drains the skip timer once per frame, so two fingers drain it
				// twice as fast.
				if (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)
				{
					if (!m_cutsceneFinished)
					{
						m_cancelCutsceneTimer -= Time.deltaTime;

						skipFillImage.enabled = true;
						// Fill grows as the timer drains: with 0.25 s left, fillAmount is 1 - 0.25
						// = 0.75.
						skipFillImage.fillAmount = 1f - (m_cancelCutsceneTimer / 1f);
					}

					// This check runs on every frame the touch stays down, so StartFadeOut is
					// called again each frame until the fade-out event loads the next scene.
					if (m_cancelCutsceneTimer <= 0)
					{
						skipFillImage.gameObject.SetActive(false);
						skipText.gameObject.SetActive(false);
						cutsceneCamera.StartFadeOut();
					}
				}
				
				// Releasing or cancelling any touch restores the full second, so a skip needs one
				// unbroken hold.
				if (t.phase == TouchPhase.Canceled || t.phase == TouchPhase.Ended)
				{
					m_cancelCutsceneTimer = 1f;
					skipFillImage.enabled = false;
					skipFillImage.fillAmount = 0;

				}
			}
		
			// set the cutscene cameras rotation
			Quaternion targetRotation = Quaternion.LookRotation(cameraLookTarget.position - cutsceneCamera.transform.position);
			// The rotation moves a fraction of 3 * deltaTime toward the target, so at 60 fps each
			// frame closes about 5% of the remaining angle.
			cutsceneCamera.transform.rotation = Quaternion.Slerp(cutsceneCamera.transform.rotation, targetRotation, 3f * Time.deltaTime);
			
			// The direction is normalized, so the player always moves at 2.5 units per second plus
			// gravity however far away the end point is; this takes effect because PlayCutscene
			// set overrideMoveFromCutscene.
			playerMotor.MoveVector = (playerEndPos.position - playerMotor.transform.position).normalized;
			playerController.controller.Move((playerMotor.MoveVector * 2.5f + Physics.gravity) * Time.deltaTime);
			playerAnimator.DetermineMoveDirection();
			
			// The timer is tested before it is decremented, so the fade starts on the frame after
			// it drops below zero and is requested again on each later frame.
			if (m_cutsceneTimer < 0)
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
		// The cutscene camera's listener is enabled and the main one disabled, keeping a single
		// active AudioListener.
		m_cutsceneFinished = false;
		m_isPlaying = true;
		
		cutsceneCamera.enabled = true;
		cutsceneCamera.StartFadeIn();
		mainCameraListener.enabled = false;
		cutsceneCameraListener.enabled = true;
		playerController.overrideMoveFromCutscene = true;
		
		m_cameraStartPosition = cutsceneCamera.transform.position;
		m_cancelCutsceneTimer = 1f;

		playerMotor.transform.LookAt(playerEndPos);
		playerMotor.transform.position = playerStartPos.position;

		// Hides the in-game GUI and shows the skip prompt with an empty fill.
		GUI_Ingame_Manager.Instance.ToggleGUI(false);

		skipText.gameObject.SetActive(true);
		skipFillImage.gameObject.SetActive(true);
		
		skipFillImage.fillAmount = 0;

		m_rotorTimer = 2f;

		// Sets the game state to Cutscene; no code in this class sets it back before the next
		// scene loads.
		Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
		m_cutsceneTimer = cutsceneTime;
	}

	public override void SetActive()
	{
		base.SetActive();
		
		m_active = true;
		m_complete = false;

		// Subscribes to room clears here and unsubscribes in SetComplete, so completing the
		// objective stops further HandleRoomCleared calls.
		Level_Manager.Instance.onRoomCleared += HandleRoomCleared;
	}
	
	public override void SetComplete ()
	{
		base.SetComplete ();
		
		m_active = false;
		m_complete = true;
		// Marks the next main-camera fade-out as this objective's, so that fade's completion
		// starts the cutscene.
		m_isFading = true;

		mainCam.StartFadeOut();

		Level_Manager.Instance.onRoomCleared -= HandleRoomCleared;
	}

	private void HandleFadeInComplete()
	{
		// Main-camera fade-outs begun elsewhere are ignored; clearing the flag makes the cutscene
		// start only once per SetComplete.
		if (!m_isFading)
		{
			return;
		}

		m_isFading = false;
		PlayCutscene();
	}
	
	private void HandleFadeOutComplete()
	{
		m_isPlaying = false;
		m_cutsceneFinished = true;

		// Loads the scene with the next build index, so scene 3 is followed by scene 4.
		int nextLevel = Application.loadedLevel + 1;

		Application.LoadLevel(nextLevel);
	}

	private void HandleRoomCleared(Level_Room room)
	{
		// Only the room assigned in the Inspector completes this objective; clears of other rooms
		// are ignored.
		if (room == this.room)
		{
			SetComplete();
		}
	}
}
