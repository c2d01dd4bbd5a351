/*
 * Plays the level's ending cutscene once a chosen room is cleared. Clearing that room completes
 * the objective and fades the main camera out. That fade-out's event is handled by
 * HandleFadeInComplete, which starts PlayCutscene, and m_isFading limits this to the fade the
 * objective started. During the cutscene Update turns the cutscene camera toward its target, walks
 * the player toward playerEndPos, and counts down both the cutscene timer and a hold-to-skip
 * timer. Either timer starts the cutscene camera's fade-out, whose completion loads the next scene
 * by build index.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_Observatory_EndCutscene : Level_Objective {

	public Level_CutsceneCamera cutsceneCamera;

	public Level_Room room;

	public Transform playerStartPos;
	public Transform playerEndPos;
	public TP_Animator playerAnimator;
	public TP_Motor playerMotor;

	//cutscene move
	public Transform cameraPosition;
	public Transform cameraLookTarget;

	//end cutscene
	public TP_Camera mainCam;
	public TP_Controller playerController;
	public AudioListener cutsceneCameraListener;
	public AudioListener mainCameraListener;

    public Image skipFillImage;
    public Text skipText;
	public float cutsceneTime = 5.0f;

	private bool m_cutsceneFinished;
	private bool m_isPlaying;
	private bool m_isFading;
	private Vector3 m_cameraStartPosition;
	private float m_cutsceneTimer;
	private float m_rotorTimer = 2.0f;
	private float m_cancelCutsceneTimer;

    public bool CutsceneFinished {
        get { return m_cutsceneFinished; }
    }

    public bool IsPlaying {
        get { return m_isPlaying; }
    }

    protected override void Awake () {

	}
	
	protected override void OnEnable () {
	    mainCam.onFadeOutComplete += HandleFadeInComplete;
        cutsceneCamera.onFadeOutComplete += HandleFadeOutComplete;
	}
	
	protected override void OnDisable () {
	    mainCam.onFadeOutComplete -= HandleFadeInComplete;
        cutsceneCamera.onFadeOutComplete -= HandleFadeOutComplete;
	}
	
	protected override void OnDestroy () {
	
	}
	
	protected override void Start () {
	
		m_cutsceneFinished = false;
		m_isPlaying = false;
		// The cutscene camera and its listener start off, and PlayCutscene swaps the listeners so
		// that only one of them is enabled.
		cutsceneCamera.enabled = false;
		cutsceneCameraListener.enabled = false;
	}

	protected override void Update () {

        if(m_isPlaying) {

	        for(int i = 0; i < Input.touchCount; i++) {
	            Touch touch = Input.GetTouch(i);

	            // Each held or moving touch subtracts deltaTime from the 1 second skip timer. One
	            // finger held for about a second skips, and two fingers do it in about half that.
	            if(touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved) {
	                m_cancelCutsceneTimer -= Time.deltaTime;

                    if(m_cancelCutsceneTimer <= 0.0f) {

                        skipFillImage.gameObject.SetActive(false);
                        skipText.gameObject.SetActive(false);
                        cutsceneCamera.StartFadeOut();
                    }
	            }

                // Lifting a finger resets the skip timer to 1 second and clears the fill.
                if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
                    m_cancelCutsceneTimer = 1.0f;
                    skipFillImage.enabled = false;
                    skipFillImage.fillAmount = 0.0f;
	            }
	        }

		    Quaternion curRotation = Quaternion.LookRotation(cameraLookTarget.position - cutsceneCamera.transform.position);
		    cutsceneCamera.transform.rotation = Quaternion.Slerp(cutsceneCamera.transform.rotation, curRotation, 3.0f * Time.deltaTime);
    	    
    	    // The player is moved straight through the character controller at 2.5 units per
    	    // second toward the end point, with gravity added.
    	    playerMotor.MoveVector = (playerEndPos.position - playerMotor.transform.position).normalized;
    	    playerController.controller.Move((playerMotor.MoveVector * 2.5f + Physics.gravity) * Time.deltaTime);
    	    playerAnimator.DetermineMoveDirection();

	        // The check runs before the decrement, so the fade-out starts on the first frame after
	        // cutsceneTime (5 seconds by default) has elapsed.
	        if(m_cutsceneTimer < 0.0f) {
	        	
	        	skipFillImage.gameObject.SetActive(false);
	        	skipText.gameObject.SetActive(false);
	            cutsceneCamera.StartFadeOut();
	        }
	    	m_cutsceneTimer -= Time.deltaTime;
        }
	}
	
	public void PlayCutscene() {

		m_cutsceneFinished = false;
		m_isPlaying = true;
		cutsceneCamera.enabled = true;
		cutsceneCamera.StartFadeIn();
		
		mainCameraListener.enabled = false;
		cutsceneCameraListener.enabled = true;

		// The controller's cutscene flag is set before Update starts moving the player directly.
		playerController.overrideMoveFromCutscene = true;

		m_cameraStartPosition = cutsceneCamera.transform.position;
		m_cancelCutsceneTimer = 1.0f;
		
		playerMotor.transform.LookAt(playerEndPos);
		playerMotor.transform.position = playerStartPos.position;
		
		GUI_Ingame_Manager.Instance.ToggleGUI(false);

        skipText.gameObject.SetActive(true);
        skipFillImage.gameObject.SetActive(true);
        skipFillImage.fillAmount = 0.0f;
		m_rotorTimer = 2.0f;
		// Switching the game state to Cutscene marks the level as being in the cutscene.
		Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
		m_cutsceneTimer = cutsceneTime;
	}

    public override void SetActive() {
	    base.SetActive();
	    m_active = true;
	    m_complete = false;
	    
	    Level_Manager.Instance.onRoomCleared += HandleRoomCleared;
    }

    public override void SetComplete() {
	    base.SetComplete();
	    m_active = false;
	    m_complete = true;
	    m_isFading = true;
	    mainCam.StartFadeOut();
	    Level_Manager.Instance.onRoomCleared -= HandleRoomCleared;
    }

	private void HandleFadeInComplete() {
	    if(!m_isFading) {
            return;
        }
        
        m_isFading = false;
		PlayCutscene();
	}

    private void HandleFadeOutComplete() {
	    m_isPlaying = false;
        
        m_cutsceneFinished = true;
        
		// Adding one to the loaded level index loads the next scene in build order.
		int nextSceneID = Application.loadedLevel + 1;
		Application.LoadLevel(nextSceneID);
    }

    private void HandleRoomCleared(Level_Room room) {
    	// Only the room assigned to this objective completes it, and SetComplete removes the
    	// subscription.
    	if(room == this.room) {

		     SetComplete();
        }
    }
}
