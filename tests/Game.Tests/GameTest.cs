using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

// Every test runs on the one static stand-in engine: one collection, so they run one at a time.
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection { }

// Starts each test on a fresh engine with its own empty save folder.
[Collection("Engine")]
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// A new folder per test instance, so no save outlives its test.
	/// </summary>
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		// Reset comes before setting persistentDataPath; the tests set the path again after every
		// Reset.
		Engine.Reset();
		Directory.CreateDirectory(dataPath);
		Application.persistentDataPath = dataPath;
	}

	public void Dispose()
	{
		Engine.Reset();
		Directory.Delete(dataPath, true);
	}

	// A finger on the screen, as Input.SetTouches takes it.
	protected static Touch Finger(int id, float x, float y, TouchPhase phase)
	{
		return new Touch { fingerId = id, position = new Vector2(x, y), phase = phase };
	}

	// The level with two objectives that most tests play: the first a trigger ahead of spawner 0.
	protected LevelScene LoadLevel(Level_Room[] rooms = null)
	{
		return LoadLevel(() => rooms);
	}

	// The same level with the rooms that buildRooms makes inside the scene (rooms are scene objects: their Awake needs the load).
	protected LevelScene LoadLevel(Func<Level_Room[]> buildRooms)
	{
		LevelScene level = null;
		Engine.LoadScene(() =>
		{
			Level_Objective[] objectives = {
				Scenes.ObjectiveTrigger("Reach the door", new Vector3(0f, 1f, 20f), new Vector3(4f, 2f, 2f)),
				Scenes.ObjectiveTrigger("Find the exit", new Vector3(0f, 1f, 60f), new Vector3(4f, 2f, 2f))
			};
			// Spawner 1 at z 30 lies between the objective triggers at z 20 and 60.
			level = Scenes.Level(objectives, buildRooms() ?? new Level_Room[0], new Vector3(0f, 0f, 2f), new Vector3(0f, 0f, 30f));
		});
		return level;
	}

	// Writes the save that the game writes, for the next level load to resume from.
	protected void WriteSave(SaveData save)
	{
		using(FileStream stream = File.Create(Path.Combine(dataPath, "savegame.xml")))
		{
			new XmlSerializer(typeof(SaveData)).Serialize(stream, save);
		}
	}

	// Loads the first scene of Scenes.levelNames[level] at its build index, resumed from save (of that scene) when there is one,
	// and runs its first half second.
	protected void LoadLevelAt(int level, SaveData save)
	{
		Scenes.RegisterLevels();
		int index = Scenes.firstLevelIndex[level];
		if(save != null)
		{
			// A save names the level it belongs to; a save of another index is not resumed.
			save.levelID = index;
			WriteSave(save);
		}
		Application.LoadLevel(index);
		Engine.Step();
		Engine.Run(0.5f);
	}

	// Moves the player straight to a point, as walking there would end, and runs a frame.
	protected static void Walk(LevelScene level, Vector3 to)
	{
		// Move takes a displacement, hence the difference from the current position.
		level.player.root.GetComponent<CharacterController>().Move(to - level.player.root.transform.position);
		Engine.Step();
	}

	// The menu's level select into level (Scenes.levelNames), as its button would: all weapons, the last one current.
	protected static void SelectLevel(int level)
	{
		MenuScene menu = null;
		Engine.LoadScene(() => menu = Scenes.Menu(1));
		Engine.Run(0.5f);
		Engine.Click(menu.playButton);
		Engine.Run(1f);
		Engine.Click(menu.levelButtons[level]);
		Engine.Step();
	}

	// The scripted player plays the loaded level until done (within seconds), and nothing threw.
	protected static void PlayUntil(ScriptedPlayer player, Func<bool> done, float seconds)
	{
		// done is checked before each half second of play, so the loop stops within half a second
		// of it.
		for(float t = 0f; t < seconds && !done(); t += 0.5f)
		{
			player.Play(Application.loadedLevel, Application.loadedLevel, 0.5f);
		}
		Assert.True(done());
		Assert.Empty(Engine.exceptions);
	}
}
