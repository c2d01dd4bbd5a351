/*
 * Checks how a level starts, how it treats a save left by another level, and how completing
 * objectives saves and then hands over to the next level. Each test builds its scene in code,
 * advances time with Engine.Step and Engine.Run, and reads back through the level's serializer
 * what the game wrote to the save file.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class LevelFlowTests : GameTest
{
	[Fact]
	public void LevelStartActivatesTheFirstObjectiveSpawnsThePlayerAndSaves()
	{
		LevelScene level = LoadLevel();
		// A few frames let the level's start-up run (objective activation, spawning, the first
		// save) before anything is checked.
		Engine.Run(0.3f);

		Assert.Empty(Engine.exceptions);
		Assert.True(level.objectives[0].Active);
		Assert.False(level.objectives[1].Active);
		Assert.Equal("Reach the door", level.hud.objectiveText.objectiveText.text);
		Assert.Equal(level.spawners[0].transform.position, level.player.root.transform.position);
		Assert.Single(level.player.weapons.weapons);
		Assert.Same(level.player.weapons.weapons[0], level.player.weapons.currentWeapon);
		Assert.True(level.player.weapons.currentWeapon.gameObject.activeSelf);
		Assert.Equal(12, Level_Manager.explosions.Length);
		// The save is written as soon as the level starts, not only when an objective completes.
		SaveData save = level.serializer.Load();
		Assert.Equal(0, save.objectiveID);
		Assert.Equal(0, save.currentPlayerSpawnerID);
	}

	[Fact]
	public void ALevelWithoutObjectivesStartsOnAnotherLevelsSave()
	{
		// A save from another build index (levelID 7) with objective 2: this level has no
		// objectives, and the test checks that it neither crashes nor resumes into that save, but
		// overwrites levelID with its own index.
		WriteSave(new SaveData { levelID = 7, objectiveID = 2, clearedSectorIDs = new bool[0] });
		LevelScene level = null;
		Engine.LoadScene(() => level = Scenes.Level(new Level_Objective[0], new Level_Room[0], new Vector3(0f, 0f, 2f)));
		Engine.Run(0.3f);

		Assert.Empty(Engine.exceptions);
		Assert.Equal(level.spawners[0].transform.position, level.player.root.transform.position);
		Assert.Equal(Application.loadedLevel, level.serializer.Load().levelID);
	}

	[Fact]
	public void ObjectiveTriggerAdvancesTheObjectiveAndTheLastLoadsTheNextLevel()
	{
		LevelScene level = null, next = null;
		Engine.LoadScene(() =>
		{
			Level_Objective[] objectives = {
				Scenes.ObjectiveTrigger("Reach the door", new Vector3(0f, 1f, 20f), new Vector3(4f, 2f, 2f)),
				Scenes.NextLevelTrigger("Find the exit", new Vector3(0f, 1f, 60f), new Vector3(4f, 2f, 2f))
			};
			objectives[0].saveOnCompleted = true;
			level = Scenes.Level(objectives, new Level_Room[0], new Vector3(0f, 0f, 2f), new Vector3(0f, 0f, 30f));
			// The spawner is assigned after Scenes.Level, because the spawners exist only once it
			// has built them.
			objectives[0].playerSpawner = level.spawners[1];
		});
		// Index 1 is registered as the loading scene and index 2 as the next level; the final
		// assertions expect index 2 to be loaded.
		Engine.RegisterLevel(1, () => Scenes.LoadingScene());
		Engine.RegisterLevel(2, () => next = Scenes.Level(new Level_Objective[] {
			Scenes.ObjectiveTrigger("Level two", new Vector3(0f, 1f, 20f), new Vector3(4f, 2f, 2f)) }, new Level_Room[0], new Vector3(0f, 0f, 5f)));
		Engine.Run(0.3f);
		CharacterController body = level.player.root.GetComponent<CharacterController>();

		// From spawner 0 at z 2, a move of 18 ends at z 20, the first trigger.
		body.Move(new Vector3(0f, 0f, 18f));
		Engine.Step();

		Assert.True(level.objectives[0].Complete);
		Assert.True(level.objectives[1].Active);
		Assert.Equal("Find the exit", level.hud.objectiveText.objectiveText.text);
		Assert.True(level.hud.objectiveIcon.icon.enabled);
		Assert.Equal(1, level.manager.CurrentPlayerSpawnerID);
		SaveData save = level.serializer.Load();
		Assert.Equal(1, save.objectiveID);
		Assert.Equal(1, save.currentPlayerSpawnerID);

		// From z 20, a move of 40 ends at z 60, the next-level trigger.
		body.Move(new Vector3(0f, 0f, 40f));
		Engine.Run(0.2f);

		Assert.Empty(Engine.exceptions);
		Assert.Equal(2, Application.loadedLevel);
		Assert.NotNull(next);
		// The new level's manager has replaced the old one as the static Instance.
		Assert.Same(next.manager, Level_Manager.Instance);
		Assert.True(next.objectives[0].Active);
		Assert.Equal("Level two", next.hud.objectiveText.objectiveText.text);
	}
}
