/*
 * Health for the chopper gunner: most base lifecycle hooks are replaced with empty bodies, and
 * Start adds it once to Level_Manager.targetables and fills its health. SetDamage reports a hit on
 * every call and kills at zero; Kill deactivates the object and Spawn reactivates it with full
 * health.
 */
using UnityEngine;

public class Enemy_Boss_Chopper_GunnerHealth : Enemy_Health_Base, ITargetable<Collider>
{
	private bool m_killed;

	public bool Killed
	{
		get
		{
			return m_killed;
		}
	}

	protected override void Awake()
	{
		// Only the transform is cached; base Awake is not called.
		m_transform = base.transform;
	}

	protected override void OnEnable()
	{
	}

	protected override void OnDisable()
	{
	}

	protected override void OnDestroy()
	{
	}

	protected override void Start()
	{
		if (Level_Manager.targetables == null)
		{
			Level_Manager.targetables = new System.Collections.Generic.List<ITargetable<Collider>>();
		}
		if (!Level_Manager.targetables.Contains(this))
		{
			Level_Manager.targetables.Add(this);
		}
		m_curHealth = maxHealth;
	}

	protected override void Update()
	{
	}

	/// <summary>
	/// damagedByPlayer is ignored, and OnHitByPlayer runs with a zero direction on every call. A
	/// negative amount heals, capped at maxHealth.
	/// </summary>
	public override void SetDamage(int amount, bool damagedByPlayer)
	{
		m_curHealth -= amount;
		if (m_curHealth > maxHealth)
		{
			m_curHealth = maxHealth;
		}
		OnHitByPlayer(Vector3.zero);
		if (m_curHealth <= 0)
		{
			m_curHealth = 0;
			Kill(true);
		}
	}

	public override void Kill(bool spawnRagdoll)
	{
		if (ragdoll != null && spawnRagdoll)
		{
			// The force is applied just behind and slightly above the gunner, pushing it forward.
			ragdoll.SetForceAtPos(m_transform.position - m_transform.forward + m_transform.up * 0.3f, m_transform.forward);
			ragdoll.EnableRagdoll(m_transform.forward * 10f);
		}
		m_isTargetable = false;
		m_killed = true;
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Clears the killed flag but does not set m_isTargetable back.
	/// </summary>
	public override void Spawn()
	{
		if (ragdoll)
		{
			ragdoll.gameObject.SetActive(false);
		}
		m_curHealth = maxHealth;
		base.gameObject.SetActive(true);
		m_killed = false;
	}

	protected override void OnHitByPlayer(Vector3 hitDirection)
	{
		base.OnHitByPlayer(hitDirection);
	}

	public override void SetIsTargetable(bool isTargetable)
	{
		m_isTargetable = isTargetable;
	}

	public override bool GetIsTargetable()
	{
		return m_isTargetable;
	}

	public override Collider GetCollider()
	{
		return hitBox;
	}
}
