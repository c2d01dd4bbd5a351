/*
 * Plays the engine-kill sequence. PlayCutscene moves the boss to its engine fall position and
 * mutes the main and chopper listeners. It then fades in a cutscene camera that turns toward the
 * engine. After enableEngineBodyDelay the engine body drops, and 0.7 s later the live boss is
 * swapped for a posed ragdoll. After flyOutDelay the cutscene camera fades out, and that fade-out
 * event switches to the fly-out camera and shows the chopper. When cutsceneTime more has passed,
 * or the player holds a touch for one second, EndCutscene fades the fly-out camera out. Its
 * completion event then loads the next scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MarchingBytes;
using UnityEngine.UI;

public class Level_Arena_GoliswathKillCutscene : MonoBehaviour
{
	#region Events
	#endregion

	#region Delegates
	#endregion

	#region Constants
	#endregion

	#region Variables

	public Level_CutsceneCamera cutsceneCamera;
	public Level_CutsceneCamera flyOutCamera;
	/// <summary>
	/// Seconds after PlayCutscene before the engine body is released to fall.
	/// </summary>
	public float enableEngineBodyDelay = 1.5f;
	/// <summary>
	/// Seconds after PlayCutscene before the cutscene camera starts fading out toward the fly-out
	/// shot.
	/// </summary>
	public float flyOutDelay = 4.0f;
	/// <summary>
	/// Counted only after flyOutDelay has run out, so with the defaults EndCutscene comes about 4 +
	/// 5 = 9 seconds after PlayCutscene.
	/// </summary>
	public float cutsceneTime = 5.0f;

	public Image skipFillImage;
	public Text skipText;

	public Rigidbody engineBody;
	public Enemy_Boss_Goliswath_Controller bossController;
	public GameObject ragdollObject;
	public GameObject flyOutChopperObject;

	public Transform bossMesh;
	public Transform ragdollMesh;

	public TP_Camera mainCam;

	bool m_cutsceneFinished = false;
	bool m_isPlaying = false;

	float m_cancelCutsceneTimer;
	AudioListener m_mainCamListener;
	AudioListener m_cutsceneCamListener;
	AudioListener m_leaveCamListener;
	AudioListener m_chopperCamListener;

	float m_cutsceneTimer;
	float m_enableEngineBodyTimer;
	float m_flyOutTimer;

	/// <summary>
	/// Latches that make Update call StartFadeOut and EndCutscene once each.
	/// </summary>
	bool m_engineFading = false;
	bool m_flyOutFading = false;
	
	/// <summary>
	/// The object the camera turns toward: first the engine, then the fly-out chopper.
	/// </summary>
	Transform m_camLookTarget;
	#endregion
	
	#region Properties

	public bool CutsceneFinished
	{
		get { return m_cutsceneFinished; }
	}
	
	public bool IsPlaying
	{
		get { return m_isPlaying; }
	}

	#endregion
	
	#region Methods
	
	#region Unity Methods
	
	void Awake()
	{
		m_mainCamListener = FindObjectOfType<TP_Controller>().GetComponent<AudioListener>();
		m_cutsceneCamListener = cutsceneCamera.GetComponent<AudioListener>();
		m_leaveCamListener = flyOutCamera.GetComponent<AudioListener>();
		// Needs a Level_Arena_GoliswathEngineCutscene in the scene; its chopper listener is
		// silenced while this cutscene plays.
		m_chopperCamListener = FindObjectOfType<Level_Arena_GoliswathEngineCutscene>().firstChopperListener;
		m_cutsceneCamListener.enabled = false;
		m_leaveCamListener.enabled = false;
	}
	
	void OnEnable()
	{
		// Both handlers react to fade-out completions: the cutscene camera's fade-out starts the
		// fly-out shot, and the fly-out camera's fade-out loads the next level.
		cutsceneCamera.onFadeOutComplete += HandleFlyOutFadeIn;
		flyOutCamera.onFadeOutComplete += HandleFlyOutFadeOut;
	}
	
	void OnDisable()
	{
		cutsceneCamera.onFadeOutComplete -= HandleFlyOutFadeIn;
		flyOutCamera.onFadeOutComplete -= HandleFlyOutFadeOut;
	}
	
	void OnDestroy()
	{
	}
	
	void Start()
	{
		m_cutsceneFinished = false;
		m_isPlaying = false;
		cutsceneCamera.enabled = false;
		// The engine hangs in place, kinematic and without gravity, until the release timer frees
		// it.
		engineBody.useGravity = false;
		engineBody.isKinematic = true;
		flyOutCamera.enabled = false;
		flyOutChopperObject.SetActive(false);
	}
	
	void Update()
	{
		if (m_isPlaying)
		{
			for (int i = 0; i < Input.touchCount; ++i)
			{
				Touch touchToMonitor = Input.GetTouch(i);
				if (touchToMonitor.phase == TouchPhase.Stationary || 
				    touchToMonitor.phase == TouchPhase.Moved)
				{
					if (!m_cutsceneFinished)
					{
						m_cancelCutsceneTimer -= Time.deltaTime; 
						skipFillImage.enabled = true;
						skipFillImage.fillAmount = 1.0f - (m_cancelCutsceneTimer / 1.0f);
					}
					
					if (m_cancelCutsceneTimer <= 0.0f)
					{
						m_isPlaying = false;
						m_cutsceneFinished = true;
						EndCutscene();
					}
				}
				
				if (touchToMonitor.phase == TouchPhase.Canceled || 
				    touchToMonitor.phase == TouchPhase.Ended)
				{
					m_cancelCutsceneTimer = 1.0f;
					skipFillImage.enabled = false;
					skipFillImage.fillAmount = 0.0f;
				}
			}
			

			// Eases the camera toward the target by a factor of 6 × deltaTime per frame, so it
			// follows the target instead of snapping to it.
			Quaternion rot = Quaternion.LookRotation(m_camLookTarget.position - cutsceneCamera.transform.position);
			
			cutsceneCamera.transform.rotation = Quaternion.Slerp(cutsceneCamera.transform.rotation, rot, 6.0f * Time.deltaTime);
			
			// The ragdoll check and the kinematic flag together make the release happen once,
			// because the body is no longer kinematic afterwards.
			if (m_enableEngineBodyTimer <= 0.0f && !ragdollObject.activeInHierarchy)
			{
				if (engineBody.isKinematic)
				{
					engineBody.isKinematic = false;
					engineBody.useGravity = true;
					// Every matched ragdoll rigidbody starts with a downward velocity of one unit
					// per second.
					StartCoroutine(EnableRagdoll(-Vector3.up));
				}
			}
			
			// m_cutsceneTimer is decremented only inside this branch, so cutsceneTime counts from
			// the start of the fade-out.
			if (m_flyOutTimer <= 0.0f)
			{
				if (!m_engineFading)
				{
					cutsceneCamera.StartFadeOut();
					m_engineFading = true;
				}
				if (m_cutsceneTimer < 0.0f
				    && !m_flyOutFading)
				{
					EndCutscene();
					m_flyOutFading = true;
				}
				m_cutsceneTimer -= Time.deltaTime;
			}
			
			m_enableEngineBodyTimer -= Time.deltaTime;
			m_flyOutTimer -= Time.deltaTime;
		}
	}
	
	void LateUpdate()
	{
		
	}
	
	#endregion
	
	/// <summary>
	/// Turns off the main and chopper listeners and the main camera, fades the cutscene camera in,
	/// starts all three timers and moves the boss to bossController.engineFallPosition.
	/// </summary>
	public void PlayCutscene()
	{
		m_cutsceneFinished = false;
		m_isPlaying = true;

		m_mainCamListener.enabled = false;
		m_chopperCamListener.enabled = false;
		m_cutsceneCamListener.enabled = true;
		cutsceneCamera.enabled = true;
		cutsceneCamera.StartFadeIn();
		mainCam.cam.enabled = false;

		m_cancelCutsceneTimer = 1.0f;

		GUI_Ingame_Manager.Instance.ToggleGUI(false);
		Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
		skipText.gameObject.SetActive(true);
		skipFillImage.gameObject.SetActive(true);
		skipFillImage.fillAmount = 0.0f;
		
		m_cutsceneTimer = cutsceneTime;
		m_enableEngineBodyTimer = enableEngineBodyDelay;
		m_flyOutTimer = flyOutDelay;

		bossController.transform.position = bossController.engineFallPosition.position;

		m_camLookTarget = engineBody.transform;
	}
	
	/// <summary>
	/// Does not restore the cameras, GUI or game state; it hides the skip prompt and starts the
	/// fly-out fade-out, whose completion loads the next level.
	/// </summary>
	public void EndCutscene()
	{
		skipText.gameObject.SetActive(false);
		skipFillImage.gameObject.SetActive(false);
		flyOutCamera.StartFadeOut();
		m_isPlaying = false;
		m_cutsceneFinished = true;
	}

	#region Helper Methods

	/// <summary>
	/// Runs when the cutscene camera finishes fading out: view and audio move to the fly-out
	/// camera, and the chopper becomes visible and the look target.
	/// </summary>
	void HandleFlyOutFadeIn()
	{
		cutsceneCamera.enabled = false;
		flyOutCamera.enabled = true;
		flyOutCamera.StartFadeIn();
		m_cutsceneCamListener.enabled = false;
		m_leaveCamListener.enabled = true;

		m_camLookTarget = flyOutChopperObject.transform;
		flyOutChopperObject.SetActive(true);

		Quaternion rot = Quaternion.LookRotation(m_camLookTarget.position - flyOutCamera.transform.position);
		
		flyOutCamera.transform.rotation = Quaternion.Slerp(flyOutCamera.transform.rotation, rot, 6.0f * Time.deltaTime);
	}

	void HandleFlyOutFadeOut()
	{
		cutsceneCamera.enabled = false;
		flyOutCamera.enabled = false;
		// Loads the scene with the next build index, for example index 4 after index 3.
		int level = Application.loadedLevel + 1;
		Application.LoadLevel(level);
	}

	/// <summary>
	/// Runs 0.7 s after the engine is released. It places the ragdoll at the boss mesh and copies
	/// the pose bone by bone, then deactivates the live boss.
	/// </summary>
	IEnumerator EnableRagdoll(Vector3 velocity) 
	{
		yield return new WaitForSeconds(0.7f);

        ragdollObject.transform.position = bossMesh.transform.position;
		CopyTransformsRecursive(bossMesh, ragdollMesh, velocity);
		
		ragdollObject.SetActive(true);
		bossController.gameObject.SetActive(false);
	}


	/// <summary>
	/// Walks the ragdoll hierarchy and matches each child to a direct child of the source with the
	/// same name; unmatched children and their subtrees are skipped. Each rigidbody is kinematic
	/// while it is moved, then released with the given velocity and with gravity on.
	/// </summary>
	void CopyTransformsRecursive(Transform src, Transform dst, Vector3 velocity) 
	{
		Rigidbody dstRigidbody = dst.GetComponent<Rigidbody>();
		if(dstRigidbody != null) 
		{
			dstRigidbody.isKinematic = true;
		}

		dst.position = src.position;
		dst.rotation = src.rotation;

		if(dstRigidbody != null) 
		{
			dstRigidbody.isKinematic = false;
			dstRigidbody.velocity = velocity;
			dstRigidbody.useGravity = true;
		}
		
		foreach(Transform child in dst) 
		{
			var curSrc = src.Find(child.name);
			if(curSrc)
				CopyTransformsRecursive(curSrc, child, velocity);
		}
	}
	#endregion
	#endregion
}
