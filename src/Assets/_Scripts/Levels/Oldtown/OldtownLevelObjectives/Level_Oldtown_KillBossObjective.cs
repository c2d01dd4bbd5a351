/*
 * Boss objective. When activated, it plays the chopper fly-in cutscene and subscribes to player
 * hits on the targetable of every hover state. After each hit it sums the current health of all of
 * them. Once that sum reaches zero or below, it plays the kill cutscene, completes itself (which
 * unsubscribes) and advances the level.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_Oldtown_KillBossObjective : Level_Objective
{
	public Enemy_Boss_Chopper_Controller chopperController;
	public Enemy_Boss_Chopper_FlyInCutscene chopperCutscene;
	public Level_Oldtown_KillBossCutscene killBossCutscene;

	// Use this for initialization
	protected override void Awake ()
	{
		base.Awake ();
	}

	protected override void OnEnable()
	{
		base.OnEnable ();
	}

	protected override void OnDisable()
	{
		base.OnDisable ();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy ();
	}

	protected override void Start ()
	{
		base.Start ();
	}

	protected override void Update ()
	{
		base.Update ();
	}

	public override void SetActive()
	{
		base.SetActive();	
		m_active = true;
		m_complete = false;

		chopperCutscene.PlayCutscene();

		for (int i = 0; i < chopperController.hoverStates.Length; i++)
		{
			chopperController.hoverStates[i].targetable.onHitByPlayer += HandleGunnerHit;
		}
	}

	public override void SetComplete()
	{
		base.SetComplete();
		m_active = false;
		m_complete = true;

		for (int i = 0; i < chopperController.hoverStates.Length; i++)
		{
			chopperController.hoverStates[i].targetable.onHitByPlayer -= HandleGunnerHit;
		}
	}

	private void HandleGunnerHit(Vector3 pos)
	{
		// Example: healths of 0, 0 and 10 sum to 10 and nothing happens; the objective ends only
		// when the summed health drops to zero or below.
		int totalRotorHealth = 0;
		for (int i = 0; i < chopperController.hoverStates.Length; i++)
		{
			totalRotorHealth += chopperController.hoverStates[i].targetable.CurHealth;
		}

		if (totalRotorHealth <= 0)
		{
			killBossCutscene.PlayCutscene();
			SetComplete();
			Level_Manager.Instance.SetNextObjective();
		}
	}
}
