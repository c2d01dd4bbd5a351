/*
 * Runs the level's closing cutscene. When the player's collider enters this trigger, PlayCutscene
 * fades out the main camera. Only when that fade reports completion does HandleFadeIn switch the
 * audio and the view to the cutscene camera and start the timer. While it plays, Update walks the
 * player toward playerEndPos, turns the camera toward its look target and opens the door partway
 * through. Running out of time, or holding a touch for about a second, fades the cutscene camera
 * out, and that fade's completion loads the next scene.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Collider))]
public class Level_Factory_EndCutscene : MonoBehaviour
{
    public Level_CutsceneCamera cutsceneCamera;
    public TP_Camera mainCamera;
    public Collider playerCollider;
    public Animator doorAnimator;
    public float cutsceneTime = 5.0f;
    public float doorOpenDelay = 1.5f;

    public Transform playerStartPos;
    public Transform playerEndPos;
    public TP_Animator playerAnimator;
    public TP_Motor playerMotor;

    public Transform cameraPosition;
    public Transform cameraLookTarget;

    public TP_Controller playerController;
    public AudioListener playerListener;
    public AudioListener cutsceneCameraListener;

    public Image skipFillImage;
    public Text skipText;
    
    private bool m_cutsceneFinished;
    private bool m_isPlaying;
    private bool m_isFading;
    private float m_rotorTimer = 2.0f;

    private Vector3 m_cameraStartPosition;
    private float m_cutsceneTimer;
    private float m_cancelCutsceneTimer;

    public bool CutsceneFinished
    {
        get { return m_cutsceneFinished; }
    }

    public bool IsPlaying
    {
        get { return m_isPlaying; }
    }

    // Unity callbacks
    void Awake()
    {
    }

    void OnEnable()
    {
        // Both handlers are attached only while this component is enabled, so disabling it also
        // detaches the fade callbacks.
        mainCamera.onFadeOutComplete += HandleFadeIn;
        cutsceneCamera.onFadeOutComplete += HandleFadeOut;       
    }

    void OnDisable()
    {
        mainCamera.onFadeOutComplete -= HandleFadeIn;
        cutsceneCamera.onFadeOutComplete -= HandleFadeOut;        
    }

    void OnDestroy()
    {
    }

    void Start()
    {        
        // The cutscene camera's listener stays off until HandleFadeIn swaps it with the player's.
        doorAnimator.SetBool("close", true);
        m_cutsceneFinished = false;
        m_isPlaying = false;
        cutsceneCamera.enabled = false;
        cutsceneCameraListener.enabled = false;
    }

    void Update()
    {
        if (m_isPlaying)
        {
            // check if player is canceling the cutscene
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);

                // player is canceling the cutscene
                if (touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved)
                {
                    // Each held touch subtracts the frame time, so one finger cancels after about
                    // a second and two fingers count down twice as fast.
                    m_cancelCutsceneTimer -= Time.deltaTime;                    

                    // cancel the cutscene
                    if (m_cancelCutsceneTimer <= 0.0f)
                    {
                        m_isPlaying = false;
                        m_cutsceneFinished = true;
                        skipFillImage.gameObject.SetActive(false);
                        skipText.gameObject.SetActive(false);
                        // m_isPlaying is only tested at the top of Update, so the camera, door and
                        // movement code below still runs once more this frame.
                        cutsceneCamera.StartFadeOut();
                    }                    
                }

                // player stopped touching the screen, reset the cancel timer
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    // Lifting the finger restarts the full one-second hold.
                    m_cancelCutsceneTimer = 1.0f;

                    skipFillImage.enabled = false;
                    skipFillImage.fillAmount = 0.0f;                    
                }
            }

            // make camera track the target
            Quaternion lookTargetRotation = Quaternion.LookRotation(cameraLookTarget.position - cutsceneCamera.transform.position);
            // Slerp by 3 × deltaTime eases the camera toward the target each frame instead of
            // snapping; at 60 fps that closes about 5% of the remaining angle per frame.
            cutsceneCamera.transform.rotation = Quaternion.Slerp(cutsceneCamera.transform.rotation, lookTargetRotation, 3.0f * Time.deltaTime);

            // check if we should open the bunker door
            if (m_cutsceneTimer < (cutsceneTime - doorOpenDelay))
            {
                // The timer counts down from cutsceneTime. With the defaults 5.0 and 1.5, the door
                // opens once fewer than 3.5 seconds remain, about 1.5 seconds in.
                doorAnimator.SetBool("close", false);
            }

            // move to the exit
            playerMotor.MoveVector = (playerEndPos.position - playerMotor.transform.position).normalized;
                        
            // The direction is recomputed each frame and scaled to 2.5 units per second, with
            // Physics.gravity added as a constant velocity.
            playerController.controller.Move((playerMotor.MoveVector * 2.5f + Physics.gravity) * Time.deltaTime);
            playerAnimator.DetermineMoveDirection();

            // running out of time
            if (m_cutsceneTimer < 0.0f)
            {
                // The check comes before the decrement, so the fade starts on the first frame the
                // timer is already below zero.
                skipFillImage.gameObject.SetActive(false);
                skipText.gameObject.SetActive(false);

                m_isPlaying = false;
                m_cutsceneFinished = true;
                cutsceneCamera.StartFadeOut();
            }

            m_cutsceneTimer -= Time.deltaTime;
        }
    }

    // set the cutscene     
    void OnTriggerEnter(Collider other)
    {
        // Unity also sends trigger messages to disabled components, so this check is what stops
        // the cutscene from starting while it is disabled.
        if (enabled)
        {            
            if (!m_isPlaying)
            {
                if (other == playerCollider)
                {
                    PlayCutscene();   
                }              
            }
        }
    }    

    public void PlayCutscene()
    {
        // Only the fade starts here; m_isFading lets HandleFadeIn begin the cutscene when this
        // fade completes.
        mainCamera.StartFadeOut();

        // turn off gui
        GUI_Ingame_Manager.Instance.ToggleGUI(false);

        // place the player to start location
        playerMotor.transform.LookAt(playerEndPos);        
        // LookAt runs first, so the facing is computed from where the player stood before being
        // moved to playerStartPos.
        playerMotor.transform.position = playerStartPos.position;
        playerController.overrideMoveFromCutscene = true;

        Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;        

        m_isFading = true;        
    }

    // handle fading in the cutscene
    void HandleFadeIn()
    {        
        if (!m_isFading)
            return;

        m_isFading = false;
        m_cutsceneFinished = false;
        m_isPlaying = true;
        
        cutsceneCamera.enabled = true;
        cutsceneCamera.StartFadeIn();
        playerListener.enabled = false;
        cutsceneCameraListener.enabled = true;

        m_cameraStartPosition = cutsceneCamera.transform.position;
        m_cancelCutsceneTimer = 1.0f;

        skipText.gameObject.SetActive(true);        
        skipFillImage.gameObject.SetActive(true);
        skipFillImage.fillAmount = 0.0f;
        
        m_cutsceneTimer = cutsceneTime;
        m_rotorTimer = 2.0f;

        m_cutsceneTimer = cutsceneTime;
    }

    // handle fading out of the cutscene
    void HandleFadeOut()
    {
        int nextLevel = Application.loadedLevel + 1;
        // LoadLevel takes a build index, so this loads the scene listed right after the current
        // one.
        Application.LoadLevel(nextLevel);
    }
}
