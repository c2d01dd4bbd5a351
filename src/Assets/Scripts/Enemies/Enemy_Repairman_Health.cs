/*
 * Tracks the repair enemy's health and exposes the current health and impact threshold that the
 * controller reads. Kill can hand the body to a ragdoll, then makes the enemy untargetable, raises
 * onKilled with this script and deactivates the object.
 */
using UnityEngine;

public class Enemy_Repairman_Health : Enemy_Health_Base, ITargetable<Collider>
{
	public delegate void EventHandler (Enemy_Health_Base healthScript);
	public event EventHandler onKilled;

	public int CurHealth
	{
		get{ return m_curHealth; }
	}
	public int CurImpactThreshold
	{
		get{ return m_curImpactThreshold; }
	}

	/// <summary>
	/// Does not call base.Awake, so only the agent and transform are cached here.
	/// </summary>
	protected override void Awake ()
	{
		// Get components
		m_agent = GetComponent<NavMeshAgent> ();
		m_transform = transform;
	}

	protected override void OnEnable ()
	{

	}
	
	// Called when the behaviour becomes disabled or inactive
	protected override void OnDisable ()
	{
		
	}
	
	// Called when the MonoBehaviour will be destroyed
	protected override void OnDestroy ()
	{
		
	}

	protected override void Start ()
	{
		base.Start ();
	}

	protected override void Update ()
	{
		base.Update ();
	}

	public override void SetDamage (int amount, bool damagedByPlayer)
	{
		base.SetDamage (amount, damagedByPlayer);
	}
	
	/// <summary>
	/// The ragdoll takes the rigidbody's velocity when the agent is missing or disabled, as during
	/// the physics-driven walk-in, and the agent's velocity otherwise. onKilled is raised before
	/// deactivation, so listeners still see an active object.
	/// </summary>
	public override void Kill (bool spawnRagdoll)
	{
		if (spawnRagdoll)
		{
			ragdoll.SetForceAtPos (hitPoint, hitDirection);
			
			Vector3 vel;
			if (m_agent == null || !m_agent.enabled)
			{
				vel = rigidbody.velocity;
			}
			else
			{
				vel = m_agent.velocity;
			}
			
			ragdoll.EnableRagdoll (vel);
		}
		
		m_isTargetable = false;
	
		OnKilled (this);

		this.gameObject.SetActive (false);
	}

	public override void Spawn ()
	{
		base.Spawn ();
	}

	protected override void OnHitByPlayer (Vector3 hitDirection)
	{
		base.OnHitByPlayer (hitDirection);
	}

	public override void SetIsTargetable (bool isTargetable)
	{
		base.SetIsTargetable (isTargetable);
	}
	
	public override bool GetIsTargetable ()
	{
		return base.GetIsTargetable ();
	}
	
	public override Collider GetCollider ()
	{
		return base.GetCollider ();
	}

	private void OnKilled (Enemy_Health_Base healthScript)
	{
		if (onKilled != null)
		{
			onKilled (healthScript);
		}
	}
}
