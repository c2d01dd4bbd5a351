// The start: the host's part that Unity plays. It registers the main menu (level 0) and the levels, starts at the
// menu and goes through its Play panel into a level: with no argument the built-in level (level 1, a room fight and
// two objectives) through the load-level button; with a level's name (-- Lobby) every level at its build index and
// that level through the menu's level select. The scripted player then plays the level until it loads the next one
// or the time limit passes, printing what the game did.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	static MenuScene menu;

	public static void Main(string[] args)
	{
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Application.persistentDataPath);
		PlayLevel(args.Length > 0 ? args[0] : "Level");
		Directory.Delete(Application.persistentDataPath, true);
	}

	//the menu's level select into the named level (or the built-in one, "Level"), then the scripted player plays it
	static void PlayLevel(string name)
	{
		int i = Array.IndexOf(Scenes.levelNames, name);
		if(i >= 0)
		{
			Scenes.RegisterLevels();
		}
		else
		{
			Engine.RegisterLevel(0, "MainMenu", () => menu = Scenes.Menu(1));
			Engine.RegisterLevel(1, "Level", () => Scenes.StartLevel());
		}
		Engine.LoadScene(() => menu = Scenes.Menu(1));
		Engine.Run(0.5f);
		Print("menu faded in, Main panel shown: " + menu.mainPanel.activeSelf);
		Engine.Click(menu.playButton);
		Engine.Run(1f);
		Print("Play pressed, Play panel shown: " + menu.playPanel.activeSelf + ", camera field of view " + menu.camera.fieldOfView);
		Engine.Click(i >= 0 ? menu.levelButtons[i] : menu.loadLevelButton);
		Engine.Step();
		Print((i >= 0 ? "level select: " : "load-level button: ") + name + ", loaded level " + Application.loadedLevel);

		ScriptedPlayer player = new ScriptedPlayer { print = Print, extraInput = i >= 0 ? Scenes.LevelInput(name) : null };
		int first = Application.loadedLevel;
		player.Play(first, i >= 0 ? Scenes.lastLevelIndex[i] : first, i >= 0 ? 600f : 30f);
	}

	static void Print(string line)
	{
		Console.WriteLine("[play] " + line);
	}
}
