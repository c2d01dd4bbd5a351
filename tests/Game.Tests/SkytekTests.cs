/*
 * Plays through Skytek's scenes with a scripted player: the chopper scene's minigun fight and its
 * reload on death, and the entrance room. In the base it covers the boss's death rays, the jump
 * after the parachute bag, the Granzilla intro and the end cutscene that loads past the last
 * level. Scenes are found by build index counted from Scenes.firstLevelIndex[7]. Load opens a
 * scene directly, while LoadBase registers the base and goes through the menu's level select.
 * BeatBoss skips the boss fight by killing him outright, and the later base tests start from that
 * point.
 */
using System;
using UnityEngine;
using Xunit;

public class SkytekTests : GameTest
{
	SkytekBaseScene m_base;
	/// <summary>
	/// The scripted player's printed lines are dropped, and extraInput adds the Skytek steering;
	/// setting it to null leaves the diver unsteered.
	/// </summary>
	ScriptedPlayer m_player = new ScriptedPlayer { print = line => { }, extraInput = Scenes.SkytekInput };

	// the base (Skytek's third scene) after the menu's level select into Skytek (all weapons): the player walks into the hall and the boss's entrance cutscene plays
	void LoadBase()
	{
		Scenes.RegisterLevels();
		// The base is the third Skytek scene, so its index is two past the first; registering it
		// captures the built scene into m_base.
		int index = Scenes.firstLevelIndex[7] + 2;
		Engine.RegisterLevel(index, () => m_base = Scenes.SkytekBase());
		SelectLevel(7);
		Application.LoadLevel(index);
		Engine.Step();
		// Waits up to 20 s for the boss objective to be active, the boss enabled and the state
		// back in Play.
		PlayUntil(() => m_base.bossObjective.Active && m_base.boss.enabled && Level_Manager.Instance.gameState == Level_Manager.GameState.Play, 20f);
	}

	void PlayUntil(Func<bool> done, float seconds)
	{
		PlayUntil(m_player, done, seconds);
	}

	// the boss beaten, as the player's shots beat him once he is in reach (the test of his death rays plays that part)
	void BeatBoss()
	{
		// Kill(true) stands in for the fight; the wait then runs until the fall's parachute GUI is
		// up.
		m_base.boss.healthScript.Kill(true);
		PlayUntil(() => m_base.fall.paraGuiParent.activeSelf, 20f);
	}
	// loads Skytek's scene of that number (in build order) as the level before it would, and returns its build index
	static int Load(int scene)
	{
		Scenes.RegisterLevels();
		Application.LoadLevel(Scenes.firstLevelIndex[7] + scene);
		Engine.Step();
		// The index actually loaded is returned so that callers can compare it with the index
		// after the scene hands on.
		return Application.loadedLevel;
	}

	int Play(int level, float seconds)
	{
		return m_player.Play(level, level, seconds);
	}

	[Fact]
	public void TheChopperMinigunHoldsOffTheSoldiersThenFliesOutToTheNextScene()
	{
		int level = Load(0);
		Level_Skytek_ChopperSceneController scene = Level_Skytek_ChopperSceneController.Instance;
		int kills = 0;
		foreach(Enemy_Health_Base enemy in scene.enemyHealthList)
		{
			enemy.onKilled += killed => kills++;
		}

		Assert.Equal(level + 1, Play(level, 90f));
		// The chopper may fly out either on enough kills or when the player's health drops to
		// healthToFlyOut, so either condition passes.
		Assert.True(kills >= scene.killsToFlyOut || scene.playerHealth.CurHealth <= scene.healthToFlyOut);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheShotTankBlowsUpTheSoldiersAroundIt()
	{
		Load(0);
		Level_Skytek_ChopperSceneController scene = Level_Skytek_ChopperSceneController.Instance;
		int kills = 0;
		foreach(Enemy_Health_Base enemy in scene.enemyHealthList)
		{
			enemy.onKilled += killed => kills++;
		}
		Engine.Run(20f);
		Level_Observatory_PetrolTank tank = UnityEngine.Object.FindObjectOfType<Level_Observatory_PetrolTank>();
		// Damage equal to maxHealth sets the tank off, and within one second its blast must have
		// killed at least two soldiers.
		tank.SetDamage(tank.maxHealth);
		Engine.Run(1f);

		Assert.True(kills >= 2);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheChopperShotDownReloadsTheScene()
	{
		int level = Load(0);
		Level_Skytek_ChopperSceneController scene = Level_Skytek_ChopperSceneController.Instance;
		Engine.Run(5f);
		// The player's health is reached through the first soldier's weapon; maxHealth damage
		// kills him, and the run then waits just past levelRestartTime.
		scene.enemyControllers[0].weapon.playerHealth.SetDamage(scene.playerHealth.maxHealth);
		Engine.Run(scene.playerHealth.levelRestartTime + 0.5f);

		Assert.Equal(level, Application.loadedLevel);
		// A different controller instance shows the scene was loaded afresh, and the state returns
		// to Chopper.
		Assert.NotSame(scene, Level_Skytek_ChopperSceneController.Instance);
		Assert.Equal(Level_Manager.GameState.Chopper, Level_Manager.Instance.gameState);
	}

	[Fact]
	public void TheEntranceEnemiesDefeatedTheEndCutsceneLoadsTheNextScene()
	{
		int level = Load(1);
		Level_Room room = Level_Manager.Instance.roomList[0];

		Assert.Equal(level + 1, Play(level, 60f));
		Assert.True(room.cleared);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheBossWalksInWithHisDeathRaysOnAndIsInReachOnceBothAreShotOut()
	{
		LoadBase();
		Assert.True(m_base.boss.enabled);
		Assert.All(m_base.boss.lasers, ray => Assert.True(ray.deathTrigger.enabled));
		Assert.True(m_base.boss.lasers[0].GetIsTargetable());

		// The boss only becomes targetable after the player has shot every death ray down to 0
		// health, which may take up to 150 s.
		PlayUntil(() => m_base.boss.healthScript.GetIsTargetable(), 150f);
		Assert.All(m_base.boss.lasers, ray => Assert.Equal(0, ray.CurHealth));
		Assert.True(m_base.boss.rpg.gameObject.activeSelf);
	}

	[Fact]
	public void TheBeatenBossKicksTheBagOffAndThePlayerJumpsAfterIt()
	{
		LoadBase();
		BeatBoss();

		Assert.True(m_base.bossObjective.Complete);
		Assert.False(m_base.boss.gameObject.activeSelf);
		Assert.False(m_base.jumpCutscene.paraBagBody.gameObject.activeSelf);
		Assert.False(m_base.level.player.controller.overrideMoveFromCutscene);
		Assert.Equal(Level_Manager.GameState.Cutscene, Level_Manager.Instance.gameState);
	}

	[Fact]
	public void TheDiverSteeredOntoTheBagOpensTheParachute()
	{
		LoadBase();
		BeatBoss();
		PlayUntil(() => m_base.jumpObjective.Complete, 90f);

		Assert.True(m_base.fall.paraObject.activeSelf);
		Assert.False(m_base.parachute.gameObject.activeSelf);
		Assert.False(m_base.fall.fallCamera.enabled);
		Assert.True(m_base.fallExplosion.ragdolls[0].activeSelf);
		Assert.Same(m_base.granzillaObjective, Level_Manager.Instance.CurObjective);
	}

	[Fact]
	public void TheDiverLeftUnsteeredHitsTheTowerFallsAgainAndCatchesTheBag()
	{
		LoadBase();
		BeatBoss();
		m_player.extraInput = null;
		Play(Application.loadedLevel, 1f);
		// The distance text is the player-to-bag distance cut to whole metres by the int cast, so
		// 37.8 m shows "37".
		Assert.Equal(((int)Vector3.Distance(m_base.fall.playerObject.transform.position, m_base.fall.paraBag.position)).ToString(), m_base.fall.distanceText.text);
		// Unsteered, the diver ends in GameOver with the ragdoll in place of the player, and
		// within 10 s the fall restarts in the Cutscene state.
		PlayUntil(() => Level_Manager.Instance.gameState == Level_Manager.GameState.GameOver, 30f);
		Assert.False(m_base.fall.playerObject.activeSelf);
		Assert.True(m_base.fall.ragdoll.gameObject.activeSelf);

		PlayUntil(() => Level_Manager.Instance.gameState == Level_Manager.GameState.Cutscene, 10f);
		Assert.True(m_base.fall.playerObject.activeSelf);
		Assert.True(m_base.fall.fallCamera.enabled);
		Assert.False(m_base.fall.ragdoll.gameObject.activeSelf);

		//steered this time, he catches the bag and the parachute opens
		m_player.extraInput = Scenes.SkytekInput;
		PlayUntil(() => m_base.jumpObjective.Complete, 60f);
		Assert.True(m_base.fall.paraObject.activeSelf);
	}

	[Fact]
	public void TheGranzillaIntroPowersHimUpAndHandsThePlayerTheFight()
	{
		LoadBase();
		BeatBoss();
		PlayUntil(() => m_base.granzillaSpawner.CutsceneCompleted, 90f);

		Assert.True(m_base.granzillaSpawner.granzillaController.gameObject.activeSelf);
		Assert.False(m_base.granzillaSpawner.cutsceneRobotObject.activeSelf);
		Assert.True(m_base.granzillaSpawner.bossSeatedObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(Level_Manager.GameState.Play, Level_Manager.Instance.gameState);
		Assert.True(Vector3.Distance(m_base.granzillaSpawner.playerPosition.position, Player_Health.Instance.transform.position) < 1f);
	}

	[Fact]
	public void GranzillaBeatenTheEndCutsceneLoadsPastTheLastLevel()
	{
		LoadBase();
		BeatBoss();
		int level = Application.loadedLevel;
		// Waits up to 300 s for any other level to load, then checks it is the one after Skytek's
		// last.
		PlayUntil(() => Application.loadedLevel != level, 300f);

		Assert.Equal(Scenes.lastLevelIndex[7] + 1, Application.loadedLevel);
		Assert.True(m_base == null || m_base.granzillaObjective == null);
	}
}
