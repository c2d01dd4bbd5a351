/*
 * A breakable shield held in a hand. SetDamage lowers its health and steps through damaged meshes
 * as thresholds are crossed; at zero the shield detaches and falls under an explosion force. Init
 * registers it in the Level_Manager lists and Kill removes it, and a player respawn runs Init
 * again to put the shield back in the hand.
 */
using UnityEngine;

public class Enemy_Shield : MonoBehaviour, ITargetable<Collider>, IDestructible
{
	public delegate void HitEventHandler ();
	public event HitEventHandler onHitByPlayer;

	[System.Serializable]
	public class ShieldState
	{
		public GameObject shield;
		public int health;
	}
	public Collider shieldCollider;

	public Transform handTransform;

	public ShieldState[] damagedStates;
	/// <summary>
	/// Index of the damagedStates entry currently shown.
	/// </summary>
	private int m_curDamageState;

	public int maxHealth = 100;
	private int m_curHealth;

	private Vector3 m_hitPos;

	public ParticleSystem hitParticles;

	private bool m_destroyed;
	public bool Destroyed
	{
		get{ return m_destroyed; }
	}

	private bool m_isTargetable;

	private void Awake ()
	{

	}

	private void OnEnable ()
	{
		Player_Health.onPlayerRespawn += HandlePlayerRespawn;
	}

	private void OnDisable ()
	{
		Player_Health.onPlayerRespawn -= HandlePlayerRespawn;
	}
	
	private void OnDestroy ()
	{
		
	}

	private void Start ()
	{
		Init ();
	}

	private void Update ()
	{

	}

	/// <summary>
	/// Call SetHitPosition first, since the particles play at the stored hit position. Negative
	/// damage heals, capped at maxHealth. At most one state advances per call, and never past the
	/// last: with thresholds 70 and 40, a hit from 100 down to 35 only reaches state 1.
	/// </summary>
	public void SetDamage (int damage)
	{
		m_curHealth -= damage;
		OnHitByPlayer ();

		hitParticles.transform.position = m_hitPos;
		hitParticles.Play ();

		if (m_curHealth > maxHealth)
		{
			m_curHealth = maxHealth;
		}

		if (m_curDamageState < damagedStates.Length - 1 && m_curHealth <= damagedStates[m_curDamageState].health)
		{
			damagedStates[m_curDamageState].shield.SetActive (false);
			m_curDamageState++;
			damagedStates[m_curDamageState].shield.SetActive (true);
		}

		if (m_curHealth <= 0)
		{
			m_curHealth = 0;
			Kill ();
		}
	}

	public Collider GetCollider ()
	{
		return shieldCollider;
	}

	public void SetIsTargetable (bool isTargetable)
	{
		m_isTargetable = isTargetable;
	}

	public bool GetIsTargetable ()
	{
		return m_isTargetable;
	}

	public void SetHitPosition (Vector3 pos)
	{
		m_hitPos = pos;
	}

	public int GetCurHealth ()
	{
		return m_curHealth;
	}
	
	public int GetMaxHealth ()
	{
		return maxHealth;
	}

	/// <summary>
	/// Unparenting frees the body from the hand, and the force of 100 with radius 10 is centred on
	/// the hand. Removal from both lists stops the shield from being treated as a target or a
	/// destructible.
	/// </summary>
	public void Kill ()
	{
		transform.parent = null;

		rigidbody.isKinematic = false;
		rigidbody.useGravity = true;

		rigidbody.AddExplosionForce (100, handTransform.position, 10);

		if (Level_Manager.destructibles.Contains (this))
		{
			Level_Manager.destructibles.Remove (this);
		}

		if (Level_Manager.targetables.Contains (this))
		{
			Level_Manager.targetables.Remove (this);
		}

		m_destroyed = true;
		
		m_isTargetable = false;
	}
	
	/// <summary>
	/// Restores full health and the first mesh and hides the others. It creates the shared lists if
	/// they are null and adds itself only once. It then snaps back to the hand as a kinematic
	/// child.
	/// </summary>
	public void Init ()
	{
		m_curHealth = maxHealth;
		m_curDamageState = 0;

		m_destroyed = false;

		m_isTargetable = true;

		for (int i = 1; i < damagedStates.Length; i++)
		{
			damagedStates[i].shield.SetActive (false);
		}

		if (Level_Manager.destructibles == null)
		{
			Level_Manager.destructibles = new System.Collections.Generic.List<IDestructible> ();
		}
		if (!Level_Manager.destructibles.Contains (this))
		{
			Level_Manager.destructibles.Add (this);
		}
		
		if (Level_Manager.targetables == null)
		{
			Level_Manager.targetables = new System.Collections.Generic.List<ITargetable<Collider>> ();
		}
		if (!Level_Manager.targetables.Contains (this))
		{
			Level_Manager.targetables.Add (this);
		}

		hitParticles.Stop ();

		damagedStates[0].shield.SetActive (true);

		rigidbody.isKinematic = true;
		rigidbody.useGravity = false;

		transform.position = handTransform.position;
		transform.rotation = handTransform.rotation;

		transform.parent = handTransform;
	}

	private void OnHitByPlayer ()
	{
		if (onHitByPlayer != null)
		{
			onHitByPlayer ();
		}
	}

	private void HandlePlayerRespawn ()
	{
		Init ();
	}
}
