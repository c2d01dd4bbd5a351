/*
 * Completes when the boss dies. SetActive subscribes to the boss health's onKilled event. When the
 * killed enemy is this boss, SetComplete starts the kill cutscene and unsubscribes. The Unity
 * callbacks are overridden as empty without base calls, so the base class's Awake, Start and
 * Update do not run here.
 */
using UnityEngine;
using MarchingBytes;

public class Level_Arena_KillGoliswathObjective : Level_Objective
{
	#region Events
	#endregion

	#region Delegates
	#endregion
	
	#region Constants
	#endregion
	
	#region Variables
	
	public Enemy_Health_Base bossHealth;

	public Level_Arena_KillGoliswathCutscene killCutscene;

	#endregion
	
	#region Properties
	#endregion
	
	#region Methods
	
	#region Unity Methods
	protected override void Awake()
	{
		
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
		
	}
	
	protected override void Update()
	{
	}
	
	#endregion
	
	public override void SetActive()
	{
		base.SetActive();
		
		m_active = true;
		m_complete = false;

		bossHealth.onKilled += HandleBossKilled;
	}
	
	public override void SetComplete()
	{
		base.SetComplete();
		
		m_active = false;
		m_complete = true;

		killCutscene.PlayCutscene();

		bossHealth.onKilled -= HandleBossKilled;
	}

	#region Helper Methods

	void HandleBossKilled(Enemy_Health_Base enemyHealth)
	{
		if (enemyHealth == bossHealth)
		{
			SetComplete();
		}
	}
	#endregion
	#endregion
}
