/*
 * Health for chopper-scene enemies that makes them targetable in Awake and fills health to
 * maxHealth on Start and on every Spawn. When killed, it runs the base handling and then asks the
 * level controller to respawn this enemy. The other overrides only call the base class.
 */
using UnityEngine;

public class Enemy_ChopperScene_Health : Enemy_Health_Base
{
	#region unity functions
	protected override void Awake()
	{
		base.Awake();

		m_isTargetable = true;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	protected override void Start()
	{
		base.Start();

		m_curHealth = maxHealth;
	}

	protected override void Update()
	{
		base.Update();
	}
	#endregion

	#region public functions
	public override void SetDamage(int amount, bool damagedByPlayer)
	{
		base.SetDamage(amount, damagedByPlayer);
	}

	public override void Kill(bool spawnRagdoll)
	{
		base.Kill(spawnRagdoll);

		// Runs after base.Kill, so the respawn request follows whatever the base does on death.
		Level_Skytek_ChopperSceneController.Instance.RequestEnemyRespawn(this);
	}

	public override bool GetIsTargetable()
	{
		return base.GetIsTargetable();
	}

	public override void SetIsTargetable(bool isTargetable)
	{
		base.SetIsTargetable(isTargetable);
	}

	public override Collider GetCollider()
	{
		return base.GetCollider();
	}

	public override void Spawn()
	{
		base.Spawn();

		m_curHealth = maxHealth;

		m_isTargetable = true;
	}

	protected override void OnHitByPlayer(Vector3 hitDirection)
	{
		base.OnHitByPlayer(hitDirection);
	}
	#endregion
}
