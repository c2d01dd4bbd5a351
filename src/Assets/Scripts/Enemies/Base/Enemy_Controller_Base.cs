/*
 * Runs a base enemy's per-frame behaviour. Each frame it measures the distance to the player and
 * then calls a swappable state delegate, unless any status effect is active, in which case the
 * whole frame is skipped. Awake caches the player and the NavMeshAgent, and Spawn resets status
 * effects and health. Hits reported by the health component record a hit flag and direction, but
 * only while health is above zero. m_stateHandler starts null, so nothing runs until a subclass
 * assigns a behaviour.
 */
using UnityEngine;

[RequireComponent(typeof(NavMeshAgent))]
public class Enemy_Controller_Base : MonoBehaviour
{
	public Enemy_Animator_Base animationScript;
    public Enemy_Health_Base healthScript;
	public Enemy_Weapon_Base weapon;
	public Enemy_StatusEffect_Base[] statusEffects;
	public Level_Room currentRoom;
	public Enemy_Spawner spawner;
	public AudioSource speechAudio;
	public LayerMask visibilityLayers;

	protected NavMeshAgent m_agent;
	protected Enemy_Spawner m_currentSpawner;
	//Holds the current behaviour
	protected HandleState m_stateHandler;
	protected Transform m_playerTransform;
	protected Transform m_transform;
	protected bool m_hit;
	protected float m_hitTimer;
	protected Vector3 m_hitDirection;

	private Vector3 m_lastKnownPlayerPosition;
	/// <summary>
	/// Until the first unblocked Update measures the real distance, PlayerDistance reads 999.
	/// </summary>
	private float m_playerDistance = 999;

	public delegate void HandleState();

	//Properties
	public Vector3 LastKnownPlayerPosition
	{
		get { return m_lastKnownPlayerPosition; }
	}

	public float PlayerDistance
	{
		get { return m_playerDistance; }
	}

	//MonoBehaviour functions
	protected virtual void Awake()
	{
		m_transform = transform;
		// The player is located once through its TP_Controller component; if the scene has none,
		// the null result makes the .transform access throw here.
		m_playerTransform = GameObject.FindObjectOfType<TP_Controller>().transform;

		if (m_agent == null)
		{
			m_agent = GetComponent<NavMeshAgent>();
		}

		m_stateHandler = null;
		// The int overload of Random.Range excludes the maximum, so each agent gets a priority
		// from 30 to 69, and nearby agents differ in which one yields.
		m_agent.avoidancePriority = Random.Range(30, 70);
	}

	protected virtual void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable keeps at most one SetHit handler
		// attached while the object is enabled.
		healthScript.onHitByPlayer += SetHit;
	}

	protected virtual void OnDisable()
	{
		healthScript.onHitByPlayer -= SetHit;
	}

	protected virtual void OnDestroy()
	{

	}

	protected virtual void Start()
	{
		m_lastKnownPlayerPosition = m_playerTransform.position;
	}

	protected virtual void Update()
	{
		// Any single active status effect returns early, so neither the distance nor the state
		// handler updates that frame.
		if ( statusEffects != null )
		{
			for (var i = 0; i < statusEffects.Length; ++i)
			{
				if (statusEffects[i].StatusEffectActive)
				{
					return;
				}
			}
		}

		//Monitor the distance between player
		m_playerDistance = Vector3.Distance(m_playerTransform.position, m_transform.position);
	
		//Run the current state's function
		if (m_stateHandler != null)
		{
			m_stateHandler();
		}
	}

	public virtual void SetIdle()
	{
		healthScript.Spawn();
	}

	public virtual void Spawn( Enemy_Spawner currentSpawner )
	{
		if (statusEffects != null)
		{
			for ( var i = 0; i < statusEffects.Length; ++i )
			{
				statusEffects[i].ResetStatusEffect();
			}
		}

		m_currentSpawner = currentSpawner;
		healthScript.Spawn();
	}

	protected virtual bool CanSeePlayer()
	{
		// The player counts as seen only if three things hold: nothing on visibilityLayers blocks
		// the line, the player is within 120 degrees of forward on either side (a 240 degree
		// cone), and the player object is active.
		if (!Physics.Linecast(m_transform.position, m_playerTransform.position, visibilityLayers) && Vector3.Angle(m_transform.forward, m_playerTransform.transform.position - m_transform.position) < 120.0f && m_playerTransform.gameObject.activeInHierarchy)
		{
			m_lastKnownPlayerPosition = m_playerTransform.position;
			return true;
		}

		return false;
	}

	protected virtual void SetHit(Vector3 hitDirection)
	{
		// Hits that arrive at zero health or below are ignored.
		if (healthScript.CurHealth > 0)
		{
			m_hit = true;
			m_hitDirection = hitDirection;
		}
	}
}
