// The build order that the levels' own code implies: the main menu is 0, then the levels in the order they are played,
// each level's scenes one after another (each scene's end loads loadedLevel + 1), and a loading scene (LoadNextScene)
// between two levels. Each level's file (examples/Play/<Level>Scene.cs) gives its scenes and any extra input that its
// scripts read (skydive steering, a chopper's minigun) to the start's scripted player.
using System;
using UnityEngine;

public static partial class Scenes
{
	public static readonly string[] levelNames = { "Tutorial", "Lobby", "Factory", "Trip", "Oldtown", "Observatory", "Arena", "Skytek" };

	// the build index of each level's first and last scene, in levelNames order (set by RegisterLevels)
	public static int[] firstLevelIndex = new int[levelNames.Length], lastLevelIndex = new int[levelNames.Length];

	public static Action[] LevelScenes(string level)
	{
		switch(level)
		{
			case "Tutorial": return TutorialScenes();
			case "Lobby": return LobbyScenes();
			case "Factory": return FactoryScenes();
			case "Trip": return TripScenes();
			case "Oldtown": return OldtownScenes();
			case "Observatory": return ObservatoryScenes();
			case "Arena": return ArenaScenes();
			case "Skytek": return SkytekScenes();
		}
		return null;
	}

	public static Action<ScriptedPlayer> LevelInput(string level)
	{
		switch(level)
		{
			case "Oldtown": return OldtownInput;
			case "Observatory": return ObservatoryInput;
			case "Arena": return ArenaInput;
			case "Skytek": return SkytekInput;
		}
		return null;
	}

	// Registers the main menu, whose level select loads each level's first scene, and every level's scenes.
	public static void RegisterLevels()
	{
		int index = 1;
		for(int i = 0; i < levelNames.Length; i++)
		{
			if(i > 0)
			{
				Engine.RegisterLevel(index++, "Loading" + i, () => LoadingScene());
			}
			firstLevelIndex[i] = index;
			Action[] scenes = LevelScenes(levelNames[i]);
			for(int j = 0; j < scenes.Length; j++)
			{
				Engine.RegisterLevel(index++, levelNames[i] + (j > 0 ? j.ToString() : ""), scenes[j]);
			}
			lastLevelIndex[i] = index - 1;
		}
		Engine.RegisterLevel(0, "MainMenu", () => Menu());
	}
}
