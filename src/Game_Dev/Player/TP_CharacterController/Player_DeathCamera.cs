/*
 * Runs the camera shown after the player dies. While the level is in GameOver, it turns toward the
 * ragdoll's follow point and backs away unless an occluder would block the view. It also fades the
 * image to grey and slows time. After levelRestartTime seconds of unscaled time, it restores
 * normal time and raises onDisableCamera, which Player_Health uses to respawn the player.
 */
using UnityEngine;
using UnityEngine.UI;

public class Player_DeathCamera : MonoBehaviour
{


	public delegate void EventHandler();
	public event EventHandler onDisableCamera;
	
	public Camera deathCamera;
	
	public float timescaleLerpTime = 2.0f;
	public float levelRestartTime = 5.0f;
	

	
	public bool moveCamera = true;
	
	public Player_Ragdoll ragdoll;
	
	public Text wastedText;
	
	public Vector3 followCameraDist = Vector3.zero;
	
	public LayerMask occlusionLayers;
	
	public bool followCamera = false;
	
	protected float m_timescaleLerpTimer;
	protected float m_levelRestartTimer;
	
	protected Player_Ragdoll m_ragdoll;
	protected Transform m_transform;
	
	protected AudioListener m_audioListener;
	
	protected FX_Saturation m_saturation;
	
	
	protected virtual void Awake()
	{
		m_transform = transform;
		m_saturation = GetComponent<FX_Saturation>();
		m_audioListener = GetComponent<AudioListener>();
	}
	
	protected virtual void OnEnable()
	{
		deathCamera.enabled = true;
	}
	
	protected virtual void OnDisable()
	{
		deathCamera.enabled = false;
		
		if(wastedText != null)
		{
			wastedText.enabled = false;
		}
	}
	
	protected virtual void OnDestroy()
	{
		Time.timeScale = 1.0f;
	}
	
	protected virtual void Start()
	{
		// Both timers count down in unscaled seconds, so they keep pace while timeScale is
		// lowered, and they are reset together when the restart fires.
		m_timescaleLerpTimer = timescaleLerpTime;
		m_levelRestartTimer = levelRestartTime;
		
		if(ragdoll == null)
		{
			m_ragdoll = Player_Health.Instance.ragdoll;
		}
		
		else
		{
			m_ragdoll = ragdoll;	
		}
		
		// Matches the main camera's clip planes and field of view so the switch keeps the same
		// framing.
		deathCamera.nearClipPlane = TP_Camera.Instance.cam.nearClipPlane;
		deathCamera.farClipPlane = TP_Camera.Instance.cam.farClipPlane;
		deathCamera.fieldOfView = TP_Camera.Instance.cam.fieldOfView;
		
		m_audioListener.enabled = true;
		
		if(m_saturation)
		{
			m_saturation.enabled = false;	
		}
	}
	
	protected virtual void Update()
	{
		if(gameObject.activeInHierarchy)
		{
			if(Level_Manager.Instance.gameState != Level_Manager.GameState.GameOver)
			{
				return;	
			}
			
			if(moveCamera)
			{
				Quaternion rot = Quaternion.LookRotation(m_ragdoll.DeathCamFollowTransform.position - m_transform.position);
				m_transform.rotation = Quaternion.Slerp(m_transform.rotation, rot, 5.0f * Time.unscaledDeltaTime);
				
				// Steps a fraction of a unit back along the view direction each frame; the step is
				// skipped when CheckCameraPoints reports the new spot occluded.
				Vector3 to = Vector3.Lerp(m_transform.position, m_transform.position - m_transform.forward, 3.0f * Time.unscaledDeltaTime);
				
				if(!CheckCameraPoints(m_ragdoll.transform.position, to))
					m_transform.position = to;
			}
			
			if(followCamera)
			{
				m_transform.position = Vector3.Lerp(m_transform.position, m_ragdoll.DeathCamFollowTransform.position + followCameraDist, 5.0f * Time.deltaTime);	
			}
			if(wastedText != null)
			{
				wastedText.enabled = true;
			}
			
			
			if(m_saturation)
			{
				m_saturation.enabled = true;
				// t climbs from 0 as the lerp timer runs down. With timescaleLerpTime 2, one
				// unscaled second gives t 0.5, so grayscale 0.5 and a time scale of 0.45. Once the
				// timer goes negative, Mathf.Lerp clamps at 1 and 0.1.
				m_saturation.GrayscaleAmount = Mathf.Lerp(0.0f, 1.0f, 1.0f - (m_timescaleLerpTimer / timescaleLerpTime));
			}
			
			
			Time.timeScale = Mathf.Lerp(0.8f, 0.1f, 1.0f - (m_timescaleLerpTimer / timescaleLerpTime));
			m_timescaleLerpTimer -= Time.unscaledDeltaTime;
			
			m_levelRestartTimer -= Time.unscaledDeltaTime;
			
			// Timers and timeScale are reset before the event fires, so the respawn handler starts
			// from normal time.
			if(m_levelRestartTimer <= 0.0f)
			{
				m_levelRestartTimer = levelRestartTime;
				m_timescaleLerpTimer = timescaleLerpTime;
				Time.timeScale = 1.0f;
				
				OnDisableCamera();
			}
		}
	}
	
	/// <summary>
	/// Returns true when a line from the ragdoll to any near-plane corner at the candidate
	/// position, or to a point one near-plane distance behind it, hits occlusionLayers.
	/// </summary>
	protected virtual bool CheckCameraPoints(Vector3 from, Vector3 to)
	{
		RaycastHit hitInfo;
		
		TP_Helper.ClipPlanePoints clipPoints = TP_Helper.ClipPlaneAtNear(deathCamera, to);

		if(Physics.Linecast(from, clipPoints.upperLeft, out hitInfo, occlusionLayers))
		{
			if(hitInfo.collider != null)
			{
				return true;
			}
		}
		
		if(Physics.Linecast(from, clipPoints.lowerLeft, out hitInfo, occlusionLayers))
		{
			if(hitInfo.collider != null)
			{
				return true;
			}
		}
		
		if(Physics.Linecast(from, clipPoints.upperRight, out hitInfo, occlusionLayers))
		{
			if(hitInfo.collider != null)
			{
				return true;
			}
		}
		
		if(Physics.Linecast(from, clipPoints.lowerRight, out hitInfo, occlusionLayers))
		{
			if(hitInfo.collider != null)
			{
				return true;
			}
		}
		
		if(Physics.Linecast(from, (to + m_transform.forward * -deathCamera.nearClipPlane), out hitInfo, occlusionLayers))
		{
			if(hitInfo.collider != null)
			{
				return true;
			}
		}
		
		return false;
	}
	
	protected virtual void OnDisableCamera()
	{
		if(onDisableCamera != null)
		{
			onDisableCamera();	
		}
	}
}
