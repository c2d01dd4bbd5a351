/*
 * Acts as a destructible engine objective with its own health, registered in
 * Level_Manager.destructibles on Awake. SetDamage lowers health and starts damage particles as
 * their thresholds are crossed. It also updates the health bar and fires two one-time triggers.
 * The first, at goliswathChaseHealthThreshold, switches the boss to chase and lands the chopper.
 * The second, at zero health, plays the kill cutscene. When the player respawns, full health is
 * restored and both triggers are re-armed.
 */
using UnityEngine;
using System.Collections.Generic;
using MarchingBytes;
using UnityEngine.UI;

public class Level_Arena_GoliswathEngineObjective : Level_Objective, IDestructible
{
	#region Events
	#endregion

	#region Delegates
	#endregion
	
	#region Constants
	#endregion
	
	#region Variables

	public Collider hitBox;
	public int maxHealth = 5000;
	/// <summary>
	/// The first time health drops to this value or below, SetDamage starts the boss chase and
	/// lands the chopper, once.
	/// </summary>
	public int goliswathChaseHealthThreshold = 2500;
	public int goliswathMoveToEngineDeathHealth = 500;

	public Level_Arena_GoliswathKillCutscene killCutscene;

	public Image healthBar;
	public Image healthFrame;

	public Enemy_Boss_Goliswath_Controller goliswathController;
	public Level_Arena_PlayerChopperTakeOff chopperTakeOff;

	/// <summary>
	/// Pairs a particle effect with a health value; the effect starts once health is at or below
	/// that value, and this class does not stop it.
	/// </summary>
	[System.Serializable]
	public class DamagedParticles 
	{
		public ParticleSystem particles;
		public int health;
	}
	public DamagedParticles[] damagedParticles;

	int m_curHealth;
	/// <summary>
	/// Keeps the chase trigger from firing on every hit below the threshold; it is cleared on
	/// player respawn.
	/// </summary>
	bool m_switchedToChase = false;

	Vector3 m_hitPos;

	/// <summary>
	/// Makes sure only the first hit that reaches zero starts the kill cutscene; it is cleared on
	/// player respawn.
	/// </summary>
	bool m_killed = false;

	#endregion
	
	#region Properties

	public int CurHealth
	{
		get { return m_curHealth; }
	}

	#endregion
	
	#region Methods
	
	#region Unity Methods
	protected override void Awake()
	{
		base.Awake();

		// The first destructible to wake creates the shared list, and the Contains check stops
		// this object from being registered twice.
		if (Level_Manager.destructibles == null)
			Level_Manager.destructibles = new List<IDestructible>();
		
		if (!Level_Manager.destructibles.Contains(this))
			Level_Manager.destructibles.Add(this);
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();

		// Subscribed while enabled and removed in OnDisable, so a disabled objective does not
		// reset on respawn.
		Player_Health.onPlayerRespawn += HandlePlayerRespawn;
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();

		Player_Health.onPlayerRespawn -= HandlePlayerRespawn;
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
		// Outside the Play and Chopper states, for example during a cutscene, the base update is
		// skipped and the health bar is not shown again.
		if (Level_Manager.Instance.gameState != Level_Manager.GameState.Play
			 && Level_Manager.Instance.gameState != Level_Manager.GameState.Chopper)
			return;
		
		if (!healthBar.gameObject.activeInHierarchy)
		{
			healthBar.gameObject.SetActive(true);
			healthFrame.gameObject.SetActive(true);
		}
		base.Update();
		
		
	}
	
	#endregion
	
	public override void SetActive()
	{
		base.SetActive();
		
		m_active = true;
		m_complete = false;
		m_curHealth = maxHealth;
		healthBar.enabled = true;
		healthFrame.enabled = true;
	}
	
	public override void SetComplete()
	{
		base.SetComplete();
		
		m_active = false;
		m_complete = true;
		healthBar.enabled = false;
		healthFrame.enabled = false;
	}
	
	/// <summary>
	/// Ignored while the objective is inactive. Negative damage heals, and the final clamp keeps
	/// health at or below maxHealth. With the defaults, a 3000 hit on 5000 health leaves 2000,
	/// which is under 2500, so the chase starts and the bar fills to 0.4.
	/// </summary>
	public void SetDamage(int damage)
	{
		if (!m_active)
			return;
	
		m_curHealth -= damage;
		
		for (int i = 0; i < damagedParticles.Length; ++i)
		{
			if (m_curHealth <= damagedParticles[i].health && !damagedParticles[i].particles.isPlaying)
				damagedParticles[i].particles.Play();
		}
		
		healthBar.fillAmount = (float) m_curHealth / (float) maxHealth;
		
		if (m_curHealth <= goliswathChaseHealthThreshold && !m_switchedToChase)
		{
			goliswathController.SwitchToChase();
			m_switchedToChase = true;
			chopperTakeOff.LandChopper();
			chopperTakeOff.DisableTrigger();
		}
		
		if (m_curHealth < goliswathMoveToEngineDeathHealth)
		{
		}
		
		// After the kill, health is pinned at zero, so later hits cannot push it further negative.
		if (m_curHealth <= 0)
		{
			if (!m_killed)
				killCutscene.PlayCutscene();

			m_killed = true;
			m_curHealth = 0;
		}
		
		if (m_curHealth > maxHealth)
			m_curHealth = maxHealth;
	}

	public Collider GetCollider()
	{
		return hitBox;
	}
	
	public void SetHitPosition(Vector3 pos)
	{
		m_hitPos = pos;
	}
	
	public int GetCurHealth()
	{
		return m_curHealth;
	}
	
	public int GetMaxHealth()
	{
		return maxHealth;
	}

	/// <summary>
	/// Restores full health and the bar, and re-arms the chase and kill triggers so the fight can
	/// run again after a respawn.
	/// </summary>
	void HandlePlayerRespawn ()
	{
		m_killed = false;

		m_curHealth = maxHealth;
		healthBar.fillAmount = (float) m_curHealth / (float) maxHealth;
		m_switchedToChase = false;
	}

	#region Helper Methods
	#endregion
	#endregion
}
