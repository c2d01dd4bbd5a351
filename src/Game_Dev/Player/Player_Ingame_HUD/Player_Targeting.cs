/*
 * Aims the player's weapon each frame during play. It picks an auto-aim target inside the current
 * weapon's cone, points the muzzle at it, and moves the crosshair and enemy health bar onto it.
 * With no target, it raycasts from the screen centre and aims at whatever it hits. The target
 * persists in m_targetTransform across frames and is cleared on onPlayerKilled. SetCurrentWeapon
 * has to run before Update reaches the Play branch, since Update reads currentWeapon and the
 * cached muzzle.
 */
using UnityEngine;
using UnityEngine.UI;

public class Player_Targeting : MonoBehaviour
{
	public TP_Camera cameraScript;

	[HideInInspector]
	public Player_Weapon_Base currentWeapon;
	
	public float sensitivity = 200.0f;
	
	private Transform m_targetTransform;
	
	public Image crosshair;
	public Image enemyHealthBar;
	
	
	private float m_targetDistance;

	public float minRotation = -20.0f;
	public float maxRotation = 20.0f;
	
	
	Transform m_muzzle;
	
	
	
	public LayerMask visibilityLayers;
	
	private Ray m_ray;
	private RaycastHit m_hit;
	
	private Transform m_transform;
	
	private bool m_aimMode;
	
	private float m_autoAimSpeed = 5.0f;
	
	private Vector3 m_screenCenter;
	
	public Transform TargetTransform
	{
		get
		{
			return m_targetTransform;	
		}	
	}
	
	public float TargetDistance
	{
		get
		{
			return m_targetDistance;	
		}	
	}
	
	/// <summary>
	/// m_hit is refreshed only on frames without a target. A hit counts when it lies more than two
	/// units beyond the camera distance; a camera distance of 4 means beyond 6 units. Otherwise,
	/// including a miss that leaves distance 0, this returns the point one unit in front of the
	/// player.
	/// </summary>
	public Vector3 HitPosition
	{
		get
		{
			if(m_hit.distance > cameraScript.distance + 2.0f)
			{
				return m_hit.point;
			}
			
			return m_transform.position + m_transform.forward;
		}
	}
	
	public bool AimMode
	{
		get
		{
			return m_aimMode;	
		}
		set
		{
			m_aimMode = value;
		}
	}
	
	void Awake()
	{
		m_transform = transform;
		
		if(!cameraScript)
		{
			cameraScript = Camera.main.GetComponent<TP_Camera>();
		}
	}

	void OnEnable()
	{
		Player_Health.onPlayerKilled += HandlePlayerKilled;
	}
	
	void OnDisable()
	{
		Player_Health.onPlayerKilled -= HandlePlayerKilled;
	}
	
	// Use this for initialization
	void Start()
	{
		m_targetTransform = null;

		// Computed once with integer division, so 1920x1080 gives (960, 540).
		m_screenCenter = new Vector3(Screen.width / 2, Screen.height / 2, 0.0f);

		Screen.showCursor = true;
	}
	
	// Update is called once per frame
	void Update()
	{
		if(Level_Manager.Instance.gameState != Level_Manager.GameState.Play)
		{
			return;	
		}
		
		// With a zero aim angle no cone check runs, and the previous target is kept.
		if(currentWeapon.aimAngle > 0.0f)
		{
			m_targetTransform = CheckShootingCone();
		}

		if(m_targetTransform != null && Level_Manager.Instance.CurrentRoom != null)
		{
			m_muzzle.LookAt(m_targetTransform.collider.bounds.center);
			cameraScript.hasAutoAimTarget = true;
			cameraScript.autoAimTargetPos = m_targetTransform.position;
			
			crosshair.rectTransform.position = cameraScript.cam.WorldToScreenPoint(m_targetTransform.position);
			enemyHealthBar.enabled = true;
			enemyHealthBar.rectTransform.position = crosshair.rectTransform.position;
			
			// Linear search for the room health component on the target's transform; fill is
			// current over max, so 30 of 100 gives 0.3.
			for(int i = 0; i < Level_Manager.Instance.CurrentRoom.HealthList.Count; i++)
			{
				if(Level_Manager.Instance.CurrentRoom.HealthList[i].transform == m_targetTransform)
				{
					enemyHealthBar.fillAmount = (float) Level_Manager.Instance.CurrentRoom.HealthList[i].CurHealth / (float) Level_Manager.Instance.CurrentRoom.HealthList[i].maxHealth;
					break;
				}
			}
		}
		
		else
		{
			m_ray = cameraScript.camera.ScreenPointToRay(m_screenCenter);
			// Reset so that a missed raycast leaves distance at 0, which HitPosition treats as no
			// usable hit.
			m_hit = new RaycastHit();
			
			enemyHealthBar.enabled = false;
			
			cameraScript.hasAutoAimTarget = false;
		
			if(Physics.Raycast(m_ray, out m_hit, Mathf.Infinity, visibilityLayers))
			{
				if(m_hit.distance > cameraScript.distance + 2.0f && cameraScript != null && cameraScript.enabled)
				{
					for(int i = 0; i < Level_Manager.destructibles.Count; i++)
					{
						if(Level_Manager.destructibles[i].GetCollider() == m_hit.collider)
						{
							enemyHealthBar.enabled = true;
							enemyHealthBar.rectTransform.position = crosshair.rectTransform.position;
							enemyHealthBar.fillAmount = (float)Level_Manager.destructibles[i].GetCurHealth() / (float) Level_Manager.destructibles[i].GetMaxHealth();
							break;
						}
					}
				
					m_muzzle.LookAt(m_hit.point);
				}
				
				crosshair.rectTransform.position = m_screenCenter;
				crosshair.enabled = true;
			}
		}
	}

	/// <summary>
	/// Returns the nearest targetable that is flagged targetable, inside the aim cone and not
	/// blocked on visibilityLayers, or null. The angle test flattens the target to the player's
	/// height, but the distance uses full 3D positions. An aimAngle of 30 allows 15 degrees either
	/// side. closestDist starts at maxProjectileDistance, so farther targets never win, and
	/// m_targetDistance stays -1 when nothing qualifies.
	/// </summary>
	Transform CheckShootingCone()
	{
		float closestDist = currentWeapon.maxProjectileDistance;
		
		Transform retVal = null;
		
		m_targetDistance = -1.0f;
		
		if(Level_Manager.targetables != null)
		{
			foreach(ITargetable<Collider> targetable in Level_Manager.targetables)
			{
				if(!targetable.GetIsTargetable())
				{
					continue;	
				}
				
				Vector3 dir = targetable.GetCollider().transform.position;
				dir.y = m_transform.position.y;
				if(Vector3.Angle(m_transform.forward, dir - m_transform.position) < (currentWeapon.aimAngle * 0.5f) && !Physics.Linecast(m_transform.position, targetable.GetCollider().transform.position, visibilityLayers))
				{
					float dist = Vector3.Distance(m_transform.position, targetable.GetCollider().transform.position);
				
					if(dist < closestDist)
					{
						closestDist = dist;
						retVal = targetable.GetCollider().transform;
						
						m_targetDistance = dist;
					}
				}
			}
		}
		
		// Compared with the previous frame's target, so the sighted line plays on every change,
		// including losing the target to null.
		if(m_targetTransform != retVal)
		{
			Audio_PlayerTauntController.Instance.PlayEnemySighted();
		}
		
		return retVal;
	}
	
	public void SetCurrentWeapon(Player_Weapon_Base weapon)
	{
		currentWeapon = weapon;
		m_muzzle = currentWeapon.muzzle;
	}
	
	void HandlePlayerKilled()
	{
		m_targetTransform = null;
	}
}
