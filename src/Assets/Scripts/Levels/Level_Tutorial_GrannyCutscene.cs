/*
 * Runs the tutorial's granny introduction. PlayCutscene fades the main camera out, and that fade's
 * completion, HandleFadeIn, switches to the cutscene camera, places granny at her start and sends
 * her toward her end point. While the cutscene plays, the camera tracks granny and a GUI panel
 * shows once, with 1.5 seconds left. The timer pauses while the panel is up. When the timer ends
 * or a one-second hold skips, EndCutscene fades the cutscene camera out and restores the Play
 * state. HandleFadeOut then brings back the main camera and GUI and scatters the followers around
 * granny.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_Tutorial_GrannyCutscene : MonoBehaviour
{
	public GameObject grannyObject;
	public Level_CutsceneCamera cutsceneCamera;
	public TP_Camera mainCam;

	public AudioListener cutsceneCamListener;
	public AudioListener mainCamListener;
	
	public NavMeshAgent grannyAgent;
	public Transform grannyStartPos;
	public Transform grannyEndPos;

	public Transform[] followerTransforms;

	public float cutsceneTime = 5;
	private bool m_isPlaying;
	private bool m_isFading;

	private bool m_cutsceneFinished;
	private float m_cutsceneTimer;
	private float m_cancelCutsceneTimer;
	
	public GameObject guiObject;
	/// <summary>
	/// Seconds the GUI panel stays up, counted in unscaled time so it keeps running if the time
	/// scale changes.
	/// </summary>
	private float m_guiTimer = 2.23f;
	private bool m_guiPlayed;

	public Image skipFillImage;
	public Text skipText;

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
		mainCam.onFadeOutComplete += HandleFadeIn;
		cutsceneCamera.onFadeOutComplete += HandleFadeOut;
	}
	
	private void OnDisable ()
	{
		mainCam.onFadeOutComplete -= HandleFadeIn;
		cutsceneCamera.onFadeOutComplete -= HandleFadeOut;
	}
	
	private void OnDestroy ()
	{
	
	}
	
	private void Start ()
	{
		if (!m_isPlaying)
		{
			// The cutscene camera and its listener stay off until HandleFadeIn enables them.
			cutsceneCamera.enabled = false;
			cutsceneCamListener.enabled = false;
		}

		skipFillImage.enabled = false;
		skipFillImage.fillAmount = 0f;

		guiObject.SetActive(false);
	}
	
	private void Update ()
	{
		if (m_isPlaying)
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch t = Input.GetTouch(i);
				
				if (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)
				{
					m_cancelCutsceneTimer -= Time.deltaTime;
					
					if (m_cancelCutsceneTimer <= 0)
					{
						EndCutscene();
					}
				}
				
				// Releasing a touch restores the full second, so skipping needs an unbroken hold.
				if (t.phase == TouchPhase.Canceled || t.phase == TouchPhase.Ended)
				{
					m_cancelCutsceneTimer = 1f;
				}
			}

			cutsceneCamera.cam.transform.LookAt(grannyObject.transform);

			// m_guiPlayed keeps the panel from opening more than once per cutscene.
			if (m_cutsceneTimer <= 1.5f && m_guiPlayed == false)
			{
				EnableGUI();
			}

			// EndCutscene is requested on each frame until HandleFadeOut clears m_isPlaying.
			if (m_cutsceneTimer <= 0)
			{
				EndCutscene();
			}
			
			// The cutscene timer is frozen while the panel is up. With cutsceneTime 5, the panel
			// opens after 3.5 s, stays for about 2.23 s of real time, and then the last 1.5 s run.
			if (guiObject.activeInHierarchy)
			{
				if (m_guiTimer <= 0f)
				{
					guiObject.SetActive(false);
					// Closing the panel also sets Time.timeScale back to 1.
					Time.timeScale = 1f;
				}

				m_guiTimer -= Time.unscaledDeltaTime;
			}
			else
			{
				m_cutsceneTimer -= Time.deltaTime;
			}
		}
	}

	public void PlayCutscene()
	{
		mainCam.StartFadeOut();
		m_isFading = true;

		GUI_Ingame_Manager.Instance.ToggleGUI(false);
		
		Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
	}
	
	public void EndCutscene()
	{
		cutsceneCamera.StartFadeOut();
		m_cutsceneFinished = true;
		skipFillImage.enabled = false;

		// Sets the game state back to Play at once, before the fade-out finishes.
		Level_Manager.Instance.gameState = Level_Manager.GameState.Play;
	}

	private void HandleFadeIn()
	{
		// Main-camera fade-outs not begun by PlayCutscene are ignored.
		if (!m_isFading)
		{
			return;
		}

		m_isFading = false;

		cutsceneCamera.enabled = true;
		cutsceneCamera.StartFadeIn();
		mainCamListener.enabled = false;
		cutsceneCamListener.enabled = true;

		m_cutsceneTimer = cutsceneTime;
		m_isPlaying = true;
		m_cutsceneFinished = false;
		m_cancelCutsceneTimer = 1f;
		m_guiPlayed = false;

		skipFillImage.gameObject.SetActive(true);
		skipFillImage.fillAmount = 0f;
		skipFillImage.enabled = false;
		skipText.gameObject.SetActive(true);

		grannyObject.transform.position = grannyStartPos.position;
		grannyObject.transform.rotation = grannyStartPos.rotation;
		grannyObject.SetActive(true);

		// Granny is moved and activated first, then sent to her end point.
		grannyAgent.SetDestination(grannyEndPos.position);
	}

	private void HandleFadeOut()
	{
		mainCam.StartFadeIn();
		cutsceneCamListener.enabled = false;
		mainCamListener.enabled = true;
		guiObject.SetActive(false);

		// Each follower gets x and z offsets of up to 5 units around granny, each offset from a
		// separate random circle sample. It snaps to the nearest point on the Default NavMesh area
		// within 10 units, and stays where it was if no point is found.
		for (int i = 0; i < followerTransforms.Length; ++i)
		{
			NavMeshHit hit;
			Vector3 pos = grannyAgent.transform.position;
			pos.x += Random.insideUnitCircle.x * 5f;
			pos.z += Random.insideUnitCircle.y * 5f;

			if (NavMesh.SamplePosition(pos, out hit, 10f, 1 << NavMesh.GetNavMeshLayerFromName("Default")))
			{
				followerTransforms[i].position = hit.position;
			}
		}

		m_isPlaying = false;
		// Gives the in-game GUI back to the player and removes the skip prompt.
		GUI_Ingame_Manager.Instance.ToggleGUI(true);

		skipFillImage.gameObject.SetActive(false);
		skipText.gameObject.SetActive(false);
	}

	public void EnableGUI()
	{
		m_guiPlayed = true;
		guiObject.SetActive(true);
	}
}
