/*
 * Runs the lobby gas cutscene. A Player entering the trigger fades the main camera out. When that
 * fade ends, HandleFadeIn starts the cutscene camera at the main camera's pose and steps through
 * camPoints, each with its own move and hold times and droid behavior. Meanwhile the player walks
 * to playerEndPos and the droids move, face and fire. When the total time runs out, or a touch is
 * held for a second, the cutscene camera fades out and HandleFadeOut loads the next level.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_Lobby_GasCutscene : MonoBehaviour 
{
	public enum DroidState
	{
		None,
		Move,
		FacePlayer,
		Fire
	};
	
	[System.Serializable]
	public class CameraPoint
	{
		public Transform targetPos;
		public Transform lookAtPoint;
		public float lookSpeed = 5f;
		/// <summary>
		/// Seconds taken to lerp from the previous point to this one.
		/// </summary>
		public float moveTime;
		/// <summary>
		/// Seconds spent on this point before advancing. The sum over all points is the cutscene
		/// length.
		/// </summary>
		public float totalTime;
        public DroidState droidState;
	}
	
	public Level_CutsceneCamera cutsceneCamera;
	public CameraPoint[] camPoints;
	public Level_Lobby_AndroidController[] droids;
	public AudioListener cutsceneCameraListener;
	public AudioListener mainCamListener;
	public ParticleSystem gasParticles;
	public AudioClip playerTauntClip;
	public Transform playerEndPos;
	public Transform playerLookPos;
    public TP_Camera mainCam;
	public TP_Animator playerAnimator;
	public TP_Motor playerMotor;
	public TP_Controller playerController;
	public Animator elevatorDoorAnimator;
	public Image skipFillImage;
	public Text skipText;

	private bool m_cutsceneFinished = false;
	private bool m_isPlaying = false;
    /// <summary>
    /// Set only by PlayCutscene, so that HandleFadeIn reacts only to a fade this class started.
    /// </summary>
    private bool m_isFading = false;
    private float m_moveCamTimer = 0f;
	private float m_nextPointTimer = 0f;
	private int m_curCamPointID = 0;
	private Vector3 m_prevPointPos;
	private float m_cutsceneTimer = 0f;
	private float m_cancelCutsceneTimer = 0f;
	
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
	}

	private void OnEnable()
	{
        // HandleFadeIn listens for the main camera's fade-out, and HandleFadeOut listens for the
        // cutscene camera's fade-out.
        mainCam.onFadeOutComplete += HandleFadeIn;
        cutsceneCamera.onFadeOutComplete += HandleFadeOut;
	}

	private void OnDisable()
	{
        mainCam.onFadeOutComplete -= HandleFadeIn;
        cutsceneCamera.onFadeOutComplete -= HandleFadeOut;
	}

	private void OnDestroy()
	{
	}

	private void Start() 
	{
		m_cutsceneFinished = false;
		m_isPlaying = false;
		cutsceneCamera.enabled = false;
		cutsceneCameraListener.enabled = false;

        for(int i=0; i<droids.Length; ++i)
        {
            droids[i].gameObject.SetActive(false);
        }
    }

	private void Update()
	{
		if(m_isPlaying)
		{
			for(int i=0; i<Input.touchCount; ++i)
			{
				Touch touch = Input.GetTouch(i);
				
				if(touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved)
				{
                    // The hold time counts down while a touch stays down. At zero the cutscene
                    // camera fades out, which ends the cutscene through HandleFadeOut.
                    m_cancelCutsceneTimer -= Time.deltaTime;
                    if(m_cancelCutsceneTimer <= 0)
                    {
                        skipFillImage.gameObject.SetActive(false);
                        skipText.gameObject.SetActive(false);
                        cutsceneCamera.StartFadeOut();
                    }
                }
                if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    m_cancelCutsceneTimer = 1f;
                    skipFillImage.enabled = false;
                    skipFillImage.fillAmount = 0f;
                }
			}
			
			// The player is walked at 2.5 units per second, with gravity added, until within 1.5
			// units of playerEndPos, then turned toward playerLookPos.
			if(Vector3.Distance(playerController.transform.position, playerEndPos.position) > 1.5f)
			{
				playerMotor.MoveVector = (playerEndPos.position - playerMotor.transform.position).normalized;
				playerController.controller.Move((playerMotor.MoveVector * 2.5f + Physics.gravity) * Time.deltaTime);
				playerAnimator.DetermineMoveDirection();
			}
			else
			{
				Quaternion rot = Quaternion.LookRotation(playerLookPos.position - playerController.transform.position);
				playerController.transform.rotation = Quaternion.Slerp(playerController.transform.rotation, rot, 6f * Time.deltaTime);
			}
			
			if(m_curCamPointID < camPoints.Length)
            {
                // The current camera point chooses what every droid does this frame.
                switch(camPoints[m_curCamPointID].droidState)
                {
                    case DroidState.None:
                        break;

                    case DroidState.Move:
                        for(int i=0; i<droids.Length; ++i)
                        {
                            droids[i].MoveToTarget();
                        }
                        break;

                    case DroidState.FacePlayer:
                        for(int i=0; i<droids.Length; ++i)
                        {
                            droids[i].FacePlayer();
                        }
                        break;

                    case DroidState.Fire:
                        for(int i=0; i<droids.Length; ++i)
                        {
                            droids[i].Fire();
                        }
                        break;

                    default:
                        break;
                }

                // Advances to the next point when the hold time is up. The old target becomes the
                // start of the next lerp, and the last point is held until the cutscene ends.
                if(m_nextPointTimer <= 0f && m_curCamPointID < camPoints.Length - 1)
				{
					m_prevPointPos = camPoints[m_curCamPointID].targetPos.position;
					m_curCamPointID++;
					m_nextPointTimer = camPoints[m_curCamPointID].totalTime;
					m_moveCamTimer = camPoints[m_curCamPointID].moveTime;

					// Gas and the delayed player taunt start once, on arrival at the last point.
					if(m_curCamPointID >= camPoints.Length-1 && !gasParticles.isPlaying)
					{
						gasParticles.Play();
						Audio_PlayerTauntController.Instance.tauntAudio.clip = playerTauntClip;
                        Audio_PlayerTauntController.Instance.tauntAudio.PlayDelayed(1.5f);
					}
				}
				m_nextPointTimer -= Time.deltaTime;
				
				if(m_moveCamTimer > 0f)
				{
					// The fraction rises from 0 to 1 as the move timer drains. For example,
					// moveTime 2 with 0.5 left gives 0.75.
					cutsceneCamera.transform.position = Vector3.Lerp(m_prevPointPos, camPoints[m_curCamPointID].targetPos.position, 1f - m_moveCamTimer/camPoints[m_curCamPointID].moveTime);
					m_moveCamTimer -= Time.deltaTime;
				}

				Quaternion rotation = Quaternion.LookRotation(camPoints[m_curCamPointID].lookAtPoint.position - cutsceneCamera.transform.position);
				// lookSpeed scales a per-frame slerp, so the camera eases toward each look point.
				cutsceneCamera.transform.rotation = Quaternion.Slerp(cutsceneCamera.transform.rotation, rotation, camPoints[m_curCamPointID].lookSpeed * Time.deltaTime);
			}

			// The elevator door is told to close in the last second.
			if(m_cutsceneTimer < 1f)
            {
                elevatorDoorAnimator.SetBool("open", false);
			}

			// After the total time runs out, the fade-out is requested. The level loads when that
			// fade completes.
			if(m_cutsceneTimer < 0)
			{
                skipFillImage.gameObject.SetActive(false);
                skipText.gameObject.SetActive(false);
				cutsceneCamera.StartFadeOut();
			}
			m_cutsceneTimer -= Time.deltaTime;
		}
	}

    public void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("Player"))
        {
            PlayCutscene();
        }
    }
	
	public void PlayCutscene()
	{
        mainCam.StartFadeOut();
        m_isFading = true;

        GUI_Ingame_Manager.Instance.ToggleGUI(false);

        Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
	}

    private void HandleFadeIn()
    {
        if(!m_isFading)
        {
            return;
        }
        m_isFading = false;

        m_cutsceneFinished = false;
        m_isPlaying = true;

        m_curCamPointID = 0;
        // camPoints needs at least one entry, because point 0 is read here.
        m_moveCamTimer = camPoints[m_curCamPointID].moveTime;
        m_nextPointTimer = camPoints[m_curCamPointID].totalTime;

        gasParticles.Stop();

        // Starting at the main camera's pose keeps the cut seamless, and this pose is also the
        // first lerp start.
        cutsceneCamera.transform.position = TP_Camera.Instance.cam.transform.position;
        cutsceneCamera.transform.rotation = TP_Camera.Instance.cam.transform.rotation;
        m_prevPointPos = cutsceneCamera.transform.position;
        cutsceneCamera.enabled = true;
        cutsceneCamera.StartFadeIn();

        mainCamListener.enabled = false;
        cutsceneCameraListener.enabled = true;

        m_cancelCutsceneTimer = 1f;
        skipText.gameObject.SetActive(true);
        skipFillImage.gameObject.SetActive(true);
        skipFillImage.fillAmount = 0f;

        m_cutsceneTimer = 0f;
        for(int i=0; i<droids.Length; ++i)
        {
            droids[i].gameObject.SetActive(true);
        }
        for(int i=0; i<camPoints.Length; ++i)
        {
            // The countdown is the sum of every point's totalTime. For example, points of 2, 3 and
            // 4 seconds give 9.
            m_cutsceneTimer += camPoints[i].totalTime;
        }
    }
    
    private void HandleFadeOut()
    {
        m_isPlaying = false;
        m_cutsceneFinished = true;

        // Loads the scene whose build index follows the current one.
        int nextLevel = Application.loadedLevel + 1;
        Application.LoadLevel(nextLevel);
    }
}
