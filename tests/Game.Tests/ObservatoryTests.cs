/*
 * Plays the Observatory through its objectives. Load goes through GameTest.LoadLevelAt with a save
 * whose objectiveID chooses where to begin, and takes the built scene from Scenes.observatory. The
 * chopper-ride test is played by a ScriptedPlayer with the level's extra input; the other tests
 * walk, deal damage and let time run directly.
 */
using UnityEngine;
using Xunit;

public class ObservatoryTests : GameTest
{
	// Loads the Observatory at its build index, resumed at the given objective through a save as the game writes it.
	ObservatoryScene Load(int objective = 0)
	{
		// Objective 0 writes no save, so the level starts fresh; Load(2) writes objectiveID 2 with
		// spawner 1, and Load(1) writes spawner 0.
		LoadLevelAt(5, objective > 0 ? new SaveData { objectiveID = objective, currentPlayerSpawnerID = objective > 1 ? 1 : 0, clearedSectorIDs = new bool[1] } : null);
		return Scenes.observatory;
	}

	[Fact]
	public void Ob1_ChopperRideMinigunDownsTheEnemyChoppersAndLandsThePlayer()
	{
		ObservatoryScene s = Load();
		Assert.Equal(Level_Manager.GameState.Chopper, s.level.manager.gameState);
		Assert.False(TP_Camera.Instance.enabled);

		// The scripted player plays 31 seconds with its printing silenced.
		new ScriptedPlayer { print = line => { }, extraInput = Scenes.ObservatoryInput }.Play(0, 99, 31f);

		Assert.Empty(Engine.exceptions);
		Assert.All(s.enemyChoppers, e => Assert.True(e.CurHealth <= 0));
		Assert.True(s.level.objectives[0].Complete);
		Assert.Same(s.level.objectives[1], s.level.manager.CurObjective);
		Assert.Equal(Level_Manager.GameState.Play, s.level.manager.gameState);
		Assert.True(TP_Camera.Instance.enabled && TP_Camera.Instance.cam.enabled);
		Assert.False(s.minigun.chopperCamera.enabled);

		//resumed after the landing (ExitChopperOnLoad), the player's camera follows him
		Application.LoadLevel(Application.loadedLevel);
		Engine.Run(1f);
		s = Scenes.observatory;
		Assert.Same(s.level.objectives[1], s.level.manager.CurObjective);
		Assert.Equal(Level_Manager.GameState.Play, s.level.manager.gameState);
		Assert.True(TP_Camera.Instance.enabled && TP_Camera.Instance.cam.enabled);
		Assert.False(s.minigun.chopperCamera.enabled);
	}

	[Fact]
	public void Ob1_ChopperShotDownRetriesTheRide()
	{
		ObservatoryScene s = Load();
		// Twelve seconds without return fire are enough for the chopper to be shot down; the next
		// six restart the ride on objective 0.
		Engine.Run(12f);

		Assert.True(s.chopperHealth.Dead);
		Assert.True(s.chopperHealth.wastedText.enabled);
		Assert.False(s.chopperScene.playerAnimator.isPlaying);

		Engine.Run(6f);

		Assert.Empty(Engine.exceptions);
		Assert.False(s.chopperHealth.Dead);
		Assert.True(s.chopperScene.playerAnimator.isPlaying);
		Assert.Equal(Level_Manager.GameState.Chopper, s.level.manager.gameState);
		Assert.Same(s.level.objectives[0], s.level.manager.CurObjective);
	}

	[Fact]
	public void Ob2_PassingChopperFliesInAtTheTriggerAndItsStrafeKillsThePlayer()
	{
		ObservatoryScene s = Load(1);
		// z 16 is the trigger that sends the passing chopper in.
		Walk(s.level, new Vector3(0f, 0f, 16f));
		Assert.True(s.passChopper.chopperTransform.gameObject.activeSelf);
		Assert.True(s.passChopper.chopperPathAnimator.IsPlaying("passArrive"));

		// Stepping out to (20, 0, 30) puts the player in the strafe, which kills him within 5
		// seconds.
		Walk(s.level, new Vector3(20f, 0f, 30f));
		Engine.Run(5f);

		Assert.Equal(0, s.level.player.health.CurHealth);
		Assert.Equal(Level_Manager.GameState.GameOver, s.level.manager.gameState);

		// Six seconds after game over, the passing chopper is hidden again.
		Engine.Run(6f);

		Assert.Empty(Engine.exceptions);
		Assert.False(s.passChopper.chopperTransform.gameObject.activeSelf);
	}

	[Fact]
	public void Ob3_ShootingABarrelOffTheHeavierPlatformLowersThePlayersPlatform()
	{
		ObservatoryScene s = Load(2);
		// Standing on platform 0 at z 80 sends it up and platform 1 down.
		Walk(s.level, new Vector3(0f, 0f, 80f));
		Assert.True(s.platforms[0].PlayerInTrigger);
		Assert.True(s.platforms[0].platformAnimator.IsPlaying("platformUp"));
		Assert.True(s.platforms[1].platformAnimator.IsPlaying("platformDown"));

		// 101 damage destroys barrel 1; platform 1 is left with a weight of 1 and both animations
		// reverse, carrying the player, who is parented to platform 0.
		s.barrels[1].SetDamage(101);
		Engine.Step();

		Assert.False(s.barrels[1].gameObject.activeSelf);
		Assert.Equal(1, s.platforms[1].CurWeight);
		Assert.True(s.platforms[0].platformAnimator.IsPlaying("platformDown"));
		Assert.True(s.platforms[1].platformAnimator.IsPlaying("platformUp"));
		Assert.Same(s.platforms[0].transform, s.level.player.root.transform.parent);

		// z 94 is the exit gate trigger.
		Walk(s.level, new Vector3(0f, 0f, 94f));
		Assert.True(s.gateTrigger.gateAnimator.IsPlaying("exitGateUp"));
	}

	[Fact]
	public void Ob4_PetrolTankBurnsDownAndExplodes()
	{
		ObservatoryScene s = Load(4);
		// A hit of 10 sets the tank burning; five seconds later it is destroyed and a pooled
		// explosion is active at its position.
		s.petrolTank.SetDamage(10);
		Assert.True(s.petrolTank.burningParticles.isPlaying);

		Engine.Run(5f);

		Assert.False(s.petrolTank.tankObject.activeSelf);
		Assert.True(s.petrolTank.destroyedObject.activeSelf);
		Assert.Contains(Level_Manager.explosions, e => e.gameObject.activeSelf && e.transform.position == s.petrolTank.transform.position);
	}

	[Fact]
	public void Ob5_ClearingTheObservatoryPlaysTheEndCutsceneAndLoadsTheNextLevel()
	{
		ObservatoryScene s = Load(4);
		int level = Application.loadedLevel;
		// Clearing room 0 starts the end cutscene within a second, and the next six seconds load a
		// higher build index.
		s.level.manager.SetRoomCleared(s.level.rooms[0]);
		Engine.Run(1f);

		Assert.True(s.endCutscene.IsPlaying);
		Assert.Equal(Level_Manager.GameState.Cutscene, s.level.manager.gameState);
		Assert.True(s.endCutscene.cutsceneCamera.cam.enabled);

		Engine.Run(6f);

		Assert.Empty(Engine.exceptions);
		Assert.True(Application.loadedLevel > level);
	}
}
