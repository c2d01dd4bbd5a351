/*
 * Plays the factory level objective by objective, loading it as a reload would and driving the
 * player and engine through each stage. Load registers the levels, writes a save for any objective
 * above zero so loading resumes there, then loads the level by index and keeps the scene its
 * builder made in f. Press and Clear act on f's level and rooms, so Load must come first in every
 * test. TwoRepairmenALine is passed to Load as a build hook that changes the hall before play
 * starts, and AssertSentOutOnce follows a repairman's distance from the side door.
 */
using UnityEngine;
using Xunit;

public class FactoryTests : GameTest
{
	FactoryScene f;

	// Loads the factory as its build index would, resumed at the given objective from a save of this level (as a reload does).
	FactoryScene Load(int objective, System.Action<FactoryScene> build = null)
	{
		Scenes.RegisterLevels();
		// The factory's build index is taken from Scenes.firstLevelIndex[2].
		int index = Scenes.firstLevelIndex[2];
		// The builder runs when the level is loaded, stores the new scene in f, then applies any
		// build hook to it.
		Engine.RegisterLevel(index, () => { f = Scenes.Factory(); if(build != null) build(f); });
		if(objective > 0)
		{
			// The save sets both the objective and the player spawner to the same ID, with all
			// three sector flags cleared.
			WriteSave(new SaveData { levelID = index, objectiveID = objective, currentPlayerSpawnerID = objective, clearedSectorIDs = new bool[3] });
		}
		Application.LoadLevel(index);
		Engine.Run(0.2f);
		return f;
	}

	void Press()
	{
		// Asserting the button is showing first makes a press out of range fail instead of quietly
		// doing nothing.
		Assert.True(f.level.hud.actionButton.button.gameObject.activeInHierarchy);
		Engine.Click(f.level.hud.actionButton.button);
		Engine.Step();
	}

	void Clear(Level_Room room)
	{
		// At most 20 rounds of 1000 damage to every enemy in the room, with half a second between
		// them, so it gives up after about 10 s.
		for(int i = 0; i < 20 && !room.cleared; i++)
		{
			foreach(Enemy_Health_Base enemy in room.HealthList.ToArray()) enemy.SetDamage(1000, true);
			Engine.Run(0.5f);
		}
	}

	// The hall with two repairmen a line (line 0's, then line 1's), each line with a second repair position.
	static void TwoRepairmenALine(FactoryScene f)
	{
		Level_Factory_ProductionLineObjective lines = f.productionLines;
		GameObject prefab = Scenes.RepairmanPrefab();
		Enemy_Repairman_Controller[] men = new Enemy_Repairman_Controller[4];
		for(int i = 0; i < 4; i++)
		{
			men[i] = i % 2 == 0 ? lines.repairmen[i / 2] : ((GameObject)Object.Instantiate(prefab, men[i - 1].transform.position, Quaternion.identity)).GetComponent<Enemy_Repairman_Controller>();
			men[i].spawner = lines.repairmen[0].spawner;
		}
		lines.repairmen = men;
		foreach(Level_Factory_ProductionLine line in lines.productionLines)
		{
			// The added position sits one unit to the right of the first and is parented to the
			// line.
			line.repairPositions = new Transform[] { line.repairPositions[0], Scenes.Obj("RepairPosition2", line.transform, line.repairPositions[0].position + Vector3.right).transform };
		}
	}

	// Runs for seconds and fails if the repairman, once out of the side door, is sent out through it again.
	static void AssertSentOutOnce(Enemy_Repairman_Controller repairman, float seconds)
	{
		Vector3 door = repairman.spawner.spawnPosition.position;
		bool left = false;
		// Once the man has been more than 2 units from the door, coming back within 0.5 units
		// fails at once; he must leave at least once in the time given.
		for(float t = 0f; t < seconds; t += Time.unscaledDeltaTime)
		{
			Engine.Step();
			float distance = Vector3.Distance(repairman.transform.position, door);
			Assert.False(left && distance < 0.5f);
			left |= distance > 2f;
		}
		Assert.True(left);
	}

	[Fact]
	public void StartCutsceneRidesTheElevatorThenTheJarsAreTakenWithTheActionButton()
	{
		// Objective 0 writes no save, so the level opens in the start cutscene with the player's
		// camera off.
		Load(0);
		Assert.Equal(Level_Manager.GameState.Cutscene, f.level.manager.gameState);
		Assert.False(f.level.player.camera.cam.enabled);
		Assert.True(f.startCutscene.fakePlayer.activeSelf);
		Engine.Run(5.5f);

		Assert.Equal(Level_Manager.GameState.Play, f.level.manager.gameState);
		Assert.True(f.level.player.camera.cam.enabled);
		Assert.Equal(f.startCutscene.fakePlayer.transform.position, f.level.player.root.transform.position);
		Assert.True(f.startCutscene.doorAnimator.IsPlaying("doorOpen"));
		// Fourteen units along z bring the player to the jars, where the action button takes them.
		Walk(f.level, new Vector3(0f, 0f, 14f));
		Press();

		Assert.True(f.jars.Complete);
		Assert.False(f.jars.jarObjects[0].activeSelf);
		Assert.True(f.pumps.Active);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void EachPumpStationCountsAndTheLastCompletesTheObjective()
	{
		// The first press, at z 21.5, fills station 1 and moves the count to 1/2; the second
		// press, at z 24, completes the objective.
		Load(1);
		Assert.Equal("Activate the pump stations 0/2", f.level.hud.objectiveText.objectiveText.text);
		Walk(f.level, new Vector3(0f, 0f, 21.5f));
		Press();
		Assert.Equal("Activate the pump stations 1/2", f.level.hud.objectiveText.objectiveText.text);
		Assert.True(f.pumps.pumpStations[1].fullJar.activeSelf);
		Assert.False(f.pumps.pumpStations[1].gameObject.activeSelf);
		Assert.False(f.pumps.Complete);
		Walk(f.level, new Vector3(0f, 0f, 24f));
		Press();

		Assert.True(f.pumps.Complete);
		Assert.True(f.botStorage.Active);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void BurnedBarrelsSetOffTheSprinklersAndTheClearedRoomEndsTheBotStorage()
	{
		Load(2);
		foreach(Level_Factory_AcidSprinkler sprinkler in f.botStorage.sprinklers)
		{
			// Each sprinkler's first barrel takes 80 damage; within 5 s of burning, sprinkler 1
			// must be running while the objective stays open until the room is cleared.
			sprinkler.barrels[0].SetDamage(80);
		}
		Engine.Run(5f);	//burning down
		Assert.True(f.botStorage.sprinklers[1].Activated);
		Assert.True(f.botStorage.sprinklers[1].sprinklerParticles[0].isPlaying);
		Assert.False(f.botStorage.Complete);

		Walk(f.level, new Vector3(0f, 0f, 40f));
		Engine.Run(1f);
		Clear(f.botStorageRoom);

		Assert.True(f.botStorage.Complete);
		Assert.True(f.botStorage.movingPlatforms.enabled);
		Assert.True(f.productionLines.Active);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void DamagedLinesCallRepairmenAndDestroyedLinesInAClearedHallEndTheObjective()
	{
		Load(3);
		Level_Factory_ProductionLine line = f.productionLines.productionLines[0];
		Assert.False(line.enabled);
		// The line stays disabled until the player reaches the hall at z 63.
		Walk(f.level, new Vector3(0f, 0f, 63f));
		Assert.True(line.enabled && line.CurHealth == line.maxHealth);
		Assert.False(f.productionLines.platformController.PlatformDown);

		line.SetDamage(30);
		Engine.Run(4f);
		Enemy_Repairman_Controller repairman = f.productionLines.repairmen[0];
		Assert.True(repairman.Spawned && repairman.gameObject.activeSelf);
		Assert.Same(line, repairman.repairTarget);
		Clear(f.productionHall);
		Assert.False(f.productionLines.Complete);

		foreach(Level_Factory_ProductionLine each in f.productionLines.productionLines)
		{
			// Two hundred damage destroys each line, and one frame is enough to complete the
			// objective.
			each.SetDamage(200);
		}
		Engine.Step();
		Assert.True(f.productionLines.Complete);
		Assert.True(f.defeatBoss.Active);
		Engine.Run(4f);	//a repairman killed before the lines went down is not sent again
		Assert.False(repairman.Spawned || repairman.gameObject.activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void EachLineCallsItsOwnRepairmenOnceAndTheDoorClosesBehindThem()
	{
		Load(3, TwoRepairmenALine);
		Level_Factory_ProductionLineObjective lines = f.productionLines;
		Enemy_Repairman_Controller[] men = lines.repairmen;
		Level_Factory_ProductionLine line = lines.productionLines[1];
		Walk(f.level, new Vector3(0f, 0f, 63f));

		//below half health both of line 1's men are called, the second 2 s after the first; a hit meanwhile sends him once
		line.SetDamage(60);
		Assert.True(men[2].Spawned && line == men[2].repairTarget && line == men[3].repairTarget);
		Engine.Run(1f);
		line.SetDamage(5);
		AssertSentOutOnce(men[3], 4f);
		Assert.False(lines.spawnerDoorAnimator.GetBool("open"));
		// Another hit afterwards must not reopen the spawner door.
		line.SetDamage(5);
		Assert.False(lines.spawnerDoorAnimator.GetBool("open"));

		//line 0 calls its own man
		lines.productionLines[0].SetDamage(30);
		Assert.True(men[0].Spawned && lines.productionLines[0] == men[0].repairTarget);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ARepairmanKilledBeforeThePlayerDiesIsNotSentAgainAfterTheRespawn()
	{
		Load(3);
		Level_Factory_ProductionLine line = f.productionLines.productionLines[0];
		Enemy_Repairman_Controller repairman = f.productionLines.repairmen[0];
		Walk(f.level, new Vector3(0f, 0f, 63f));
		line.SetDamage(30);
		Engine.Run(1f);
		// The repairman is killed and then the player dies; 6 s cover the respawn before the line
		// is hit again.
		repairman.healthScript.SetDamage(1000, true);
		f.level.player.health.SetDamage(1000);
		Engine.Run(6f);
		Assert.True(f.level.player.root.activeSelf);

		line.SetDamage(30);
		AssertSentOutOnce(repairman, 4f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheBossArrivesOnTheLiftIsGrabbedByHisDroneAndRunsWhenBeaten()
	{
		Load(4);
		Engine.Run(1f);
		Assert.Equal(Level_Manager.GameState.Cutscene, f.level.manager.gameState);
		Level_Factory_BossArriveCutscene arrive = f.defeatBoss.arriveCutscene;
		Assert.True(arrive.IsPlaying);
		Engine.Run(3f);
		Transform hook = arrive.droneObject.GetComponent<Level_Factory_BossArriveCutscene_DroneAnimationController>().bossDroneParent;
		// Three seconds into the arrival, the boss mesh must hang from the drone's hook.
		Assert.Equal(hook, arrive.cutsceneBossObject.GetComponent<Enemy_Boss_BigBoss_CutsceneAnimator>().enemyMeshTransform.parent);
		Engine.Run(5f);

		Assert.Equal(Level_Manager.GameState.Play, f.level.manager.gameState);
		Assert.True(f.defeatBoss.bossController.healthScript.GetIsTargetable());
		// 295 damage must beat the boss, complete the objective and spawn his running version.
		f.defeatBoss.bossController.healthScript.SetDamage(295, true);
		Assert.True(f.defeatBoss.Complete);
		Assert.True(f.followBoss.Active);
		Assert.True(f.defeatBoss.runController.Spawned);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheBossRunCutsceneThenFollowingHimToTheBunkerPlaysTheEndCutsceneWhichLoadsTheNextLevel()
	{
		Load(5);
		Assert.True(f.bossRun.IsPlaying);
		Assert.Equal(Level_Manager.GameState.Cutscene, f.level.manager.gameState);
		Engine.Run(1f);
		Assert.True(f.bossRun.bossDetached);
		Assert.Null(f.bossRun.cutsceneBossObject.transform.parent);
		Engine.Run(5f);
		Assert.Equal(Level_Manager.GameState.Play, f.level.manager.gameState);
		Assert.True(f.defeatBoss.runController.Landed);
		Assert.True(f.followBoss.platformController.PlatformDown);

		Walk(f.level, new Vector3(0f, 0f, 127f));
		Engine.Run(1f);
		Assert.True(f.endCutscene.IsPlaying);
		// Steps at most 300 frames while the factory is still the loaded level, waiting for the
		// end cutscene to load the next one.
		for(int i = 0; i < 300 && Application.loadedLevel == Scenes.firstLevelIndex[2]; i++)
		{
			Engine.Step();
		}

		Assert.Empty(Engine.exceptions);
		Assert.Equal(Scenes.firstLevelIndex[2] + 1, Application.loadedLevel);
	}
}
