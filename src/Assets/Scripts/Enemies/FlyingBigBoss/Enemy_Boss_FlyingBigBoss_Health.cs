/*
 * Health for the flying big boss: Spawn makes the boss's room current, adds itself to that room's
 * health list once, and sets full targetable health. Damage is ignored while it cannot be
 * targeted. When health falls to runAwayHealth it taunts and runs Kill, which places a pooled
 * explosion, completes the boss objective and advances the level objective without deactivating
 * the boss.
 */
using UnityEngine;

public class Enemy_Boss_FlyingBigBoss_Health : Enemy_Health_Base, ITargetable<Collider>
{
	public Level_Room room;

	public Level_Factory_DefeatBossObjective bossObjective;

	/// <summary>
	/// Threshold that ends the fight: with maxHealth 100 and runAwayHealth 10, a hit that leaves 10
	/// or less triggers Kill.
	/// </summary>
	public int runAwayHealth = 10;

	public Audio_BigBoss_TauntController tauntController;

	/// <summary>
	/// Set on the first run-away, so Kill is not run a second time from SetDamage.
	/// </summary>
	private bool m_killed;

	private Transform m_explosion;

	protected override void Awake()
	{
		base.Awake();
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
	}

	protected override void Update()
	{
		base.Update();
	}

	public override void Spawn()
	{
		base.Spawn();
		if (Level_Manager.Instance.CurrentRoom != room)
		{
			Level_Manager.Instance.SetCurrentRoom(room);
		}
		if (room.HealthList == null)
		{
			room.HealthList = new System.Collections.Generic.List<Enemy_Health_Base>();
		}
		if (!room.HealthList.Contains(this))
		{
			room.HealthList.Add(this);
		}
		m_curHealth = maxHealth;
		m_isTargetable = true;
	}

	public override void SetDamage(int amount, bool damagedByPlayer)
	{
		// The controller clears targetability during moves, so hits in that window are dropped
		// entirely.
		if (!m_isTargetable)
		{
			return;
		}
		m_curHealth -= amount;
		if (m_curHealth > maxHealth)
		{
			m_curHealth = maxHealth;
		}
		// The run-away branch takes priority, so the final hit does not also report through
		// OnHitByPlayer.
		if (m_curHealth <= runAwayHealth && !m_killed)
		{
			tauntController.PlayTaunt(Audio_BigBoss_TauntController.BossTauntState.NoNo);
			m_killed = true;
			Kill(true);
		}
		else if (damagedByPlayer)
		{
			OnHitByPlayer(hitDirection);
		}
	}

	public override void Kill(bool spawnRagdoll)
	{
		m_isTargetable = false;
		// Takes the first inactive explosion from the shared list and moves it to the boss's pose;
		// if all of them are active, none is shown.
		foreach (Level_Explosion explosion in Level_Manager.explosions)
		{
			Transform explosionTransform = explosion.transform;
			if (!explosionTransform.gameObject.activeInHierarchy)
			{
				m_explosion = explosionTransform;
				m_explosion.position = base.transform.position;
				m_explosion.rotation = base.transform.rotation;
				explosionTransform.gameObject.SetActive(true);
				break;
			}
		}
		// The objective is completed even if no explosion was available.
		bossObjective.SetComplete();
		Level_Manager.Instance.SetNextObjective();
	}

	public override Collider GetCollider()
	{
		return base.GetCollider();
	}

	public override void SetIsTargetable(bool isTargetable)
	{
		base.SetIsTargetable(isTargetable);
	}

	public override bool GetIsTargetable()
	{
		return base.GetIsTargetable();
	}

	protected override void OnHitByPlayer(Vector3 hitDirection)
	{
		base.OnHitByPlayer(hitDirection);
	}
}
