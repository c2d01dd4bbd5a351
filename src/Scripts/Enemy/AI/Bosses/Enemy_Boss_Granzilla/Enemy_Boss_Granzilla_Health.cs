using UnityEngine;

public class Enemy_Boss_Granzilla_Health : Enemy_Health_Base, ITargetable<Collider>
{
	//PROPERTIES --------------------------
	public bool IsInvincible { get; set; }

	//MONODEVELOP METHODS -----------------
	protected override void Start()
	{
		base.Start();
		m_curHealth = maxHealth;
	}

	//METHODS -----------------------------
	public override void SetDamage(int amount, bool damagedByPlayer)
	{
		if(!m_isTargetable || IsInvincible)
		{
			return;
		}

		m_curHealth -= amount;
		// A negative amount heals. The two clamps keep health within 0..maxHealth, so 95 hit by
		// -10 stays at 100.
		if(m_curHealth > maxHealth)
		{
			m_curHealth = maxHealth;
		}
		if(m_curHealth < 0)
		{
			m_curHealth = 0;
		}

		//the controller sums the parts' health on every hit and moves on when this part is down
		OnHitByPlayer(hitDirection);

		if(m_curHealth <= 0)
		{
			Kill(true);
		}
	}

	public override void Kill(bool spawnRagdoll)
	{
		m_curHealth = 0;
		// Clearing targetability makes later SetDamage calls return early, so a hit cannot kill
		// this part a second time.
		m_isTargetable = false;
		OnKilled(this);
	}
}
