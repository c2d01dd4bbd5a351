/*
 * Plays a timed drone pickup cutscene with its own camera and no fade. PlayCutscene copies the
 * main camera's pose into the cutscene camera, swaps the cameras, turns the GUI off, replaces the
 * player follower with playerFollowerCutscene and starts the drone fly-in. Update then moves the
 * camera and switches to the fly-out. The scene ends when cutsceneTime runs out or when a touch is
 * held for one second.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_Oldtown_DroneCutscene : MonoBehaviour
{
	public Camera cutsceneCamera;
	public Transform cameraPosition;
	public Transform cameraLookTarget;
	public Image skipFillImage;
	public GameObject drone;
	public Animation droneAnimator;
	public AnimationClip droneFlyInClip;
	public AnimationClip droneFlyOutClip;
	public Transform droneArm;
	public float cutsceneTime = 10f;
	public Player_Follower_Controller playerFollower;
	public GameObject playerFollowerCutscene;

	bool m_cutsceneFinished = false;
	bool m_isPlaying = false;
	bool m_droneFlyInPlaying = false;

	Vector3 m_cameraStartPosition;

	float m_cutsceneTimer = 0;
	float m_cancelCutsceneTimer = 0;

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
	{}

	void OnDisable()
	{}

	void OnDestroy()	
	{}
	
	// Use this for initialization
	void Start()
	{
		m_cutsceneFinished = false;
		m_isPlaying = false;
		cutsceneCamera.enabled = false;
		playerFollowerCutscene.SetActive(false);
		drone.SetActive(false);
	}
	
	// Update is called once per frame
	void Update()
	{
		if(m_isPlaying)
		{
			// Holding a touch for one second jumps straight to the same teardown used when the
			// timer runs out.
			for (int i = 0; i < Input.touchCount; ++i)
			{
				Touch touch = Input.GetTouch(i);
				
				if (touch.phase == TouchPhase.Moved ||
				    touch.phase == TouchPhase.Stationary)
				{
					m_cancelCutsceneTimer -= Time.deltaTime;

					if(m_cancelCutsceneTimer <= 0)
					{
						drone.SetActive(false);
						playerFollowerCutscene.SetActive(false);
						TP_Camera.Instance.cam.enabled = true;
						cutsceneCamera.enabled = false;
						m_isPlaying = false;
						m_cutsceneFinished = true;
						GUI_Ingame_Manager.Instance.ToggleGUI(true);
						Level_Manager.Instance.gameState = Level_Manager.GameState.Play;
						skipFillImage.enabled = false;
					}
				}
				else if (touch.phase == TouchPhase.Canceled ||
				         touch.phase == TouchPhase.Ended)
				{
					m_cancelCutsceneTimer = 1f;
				}
			}

			// The camera slides from its start pose to cameraPosition over cutsceneTime. With
			// cutsceneTime 10 and 7.5 s left, t is 0.25, and because Vector3.Lerp clamps t, the
			// camera stays at the end once the timer goes negative. The rotation eases toward the
			// look target by 3 × deltaTime each frame.
			cutsceneCamera.transform.position = Vector3.Lerp(m_cameraStartPosition,cameraPosition.position, 1f - m_cutsceneTimer / cutsceneTime);
			Quaternion look = Quaternion.LookRotation(cameraLookTarget.position - cutsceneCamera.transform.position);
			cutsceneCamera.transform.rotation = Quaternion.Slerp(cutsceneCamera.transform.rotation, look, 3f * Time.deltaTime);

			if(m_droneFlyInPlaying)
			{
				// Past 70% of the fly-in clip, the camera turns to follow the drone arm instead of
				// the original target.
				if(droneAnimator[droneFlyInClip.name].normalizedTime > 0.7f && cameraLookTarget != droneArm)
				{
					cameraLookTarget = droneArm;
				}

				if(!droneAnimator.IsPlaying(droneFlyInClip.name))
				{
					m_droneFlyInPlaying = false;
					droneAnimator.CrossFade(droneFlyOutClip.name);
					// Parenting the follower to the arm makes it move with the drone during the
					// fly-out.
					playerFollowerCutscene.transform.parent = droneArm;
				}
			}

			if(m_cutsceneTimer < 0)
			{
				drone.SetActive(false);
				playerFollowerCutscene.SetActive(false);
				TP_Camera.Instance.cam.enabled = true;
				cutsceneCamera.enabled = false;
				m_isPlaying = false;
				m_cutsceneFinished = true;
				GUI_Ingame_Manager.Instance.ToggleGUI(true);
				Level_Manager.Instance.gameState = Level_Manager.GameState.Play;
				skipFillImage.enabled = false;

				
			}
			
			m_cutsceneTimer -= Time.deltaTime;
		}
	}
	
	public void PlayCutscene()
	{	
		m_cutsceneFinished = false;
		m_isPlaying = true;
		cutsceneCamera.transform.position = TP_Camera.Instance.cam.transform.position;
		cutsceneCamera.transform.rotation = TP_Camera.Instance.cam.transform.rotation;
		cutsceneCamera.enabled = true;
		TP_Camera.Instance.cam.enabled = false;
		m_cameraStartPosition = cutsceneCamera.transform.position;
		playerFollower.gameObject.SetActive(false);
		playerFollowerCutscene.SetActive(true);
		drone.SetActive(true);
		droneAnimator.CrossFade(droneFlyInClip.name);
		m_droneFlyInPlaying = true;
		m_cancelCutsceneTimer = 1f;
		GUI_Ingame_Manager.Instance.ToggleGUI(false);
		Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
		m_cutsceneTimer = cutsceneTime;
		
	}

}
