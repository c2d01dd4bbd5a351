// The start: the host's part that Unity plays. With no argument it registers the main menu (level 0) and the built-in
// level (level 1), starts at the menu, presses its load-level button, then plays the level with scripted touches (the
// left-half move stick forward, the fire button held) and prints what the game did. With a level's name (-- Lobby) it
// registers every level at its build index, goes through the menu's level select into that level and has the scripted
// player play it until the level loads the next one or the time limit passes.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	static MenuScene menu;
	static LevelScene level;

	public static void Main(string[] args)
	{
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Application.persistentDataPath);
		if(args.Length > 0)
		{
			PlayLevel(args[0]);
			Directory.Delete(Application.persistentDataPath, true);
			return;
		}
		Engine.RegisterLevel(0, "MainMenu", () => menu = Scenes.Menu(1));
		Engine.RegisterLevel(1, "Level", () => level = Scenes.StartLevel());

		Engine.LoadScene(() => menu = Scenes.Menu(1));
		Engine.Run(0.5f);
		Print("menu faded in, Main panel shown: " + menu.mainPanel.activeSelf);
		Engine.Click(menu.playButton);
		Engine.Run(1f);
		Print("Play pressed, Play panel shown: " + menu.playPanel.activeSelf + ", camera field of view " + menu.camera.fieldOfView);
		Engine.Click(menu.loadLevelButton);
		Engine.Step();
		Print("load-level button pressed, loaded level " + Application.loadedLevel);

		Stick(TouchPhase.Began);
		Stick(TouchPhase.Moved);
		Play(2, "walk into the room (move stick pushed forward)");
		Stick(TouchPhase.Ended);
		GUI_Ingame_FireButton.Instance.OnPointerDown();
		Play(6, "stand and hold the fire button");
		GUI_Ingame_FireButton.Instance.OnPointerUp();
		Stick(TouchPhase.Began);
		Stick(TouchPhase.Moved);
		Play(6, "walk on");

		Print("exceptions: " + Engine.exceptions.Count);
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
		Engine.Click(menu.playButton);
		Engine.Run(1f);
		Engine.Click(i >= 0 ? menu.levelButtons[i] : menu.loadLevelButton);
		Engine.Step();
		Print("level select: " + name + ", loaded level " + Application.loadedLevel);

		ScriptedPlayer player = new ScriptedPlayer { print = Print, extraInput = i >= 0 ? Scenes.LevelInput(name) : null };
		int first = Application.loadedLevel;
		player.Play(first, i >= 0 ? Scenes.lastLevelIndex[i] : first, 600f);
	}

	//the move stick: a finger on the left half of the screen, put down, then pushed up (forward), then lifted
	static void Stick(TouchPhase phase)
	{
		Vector2 start = new Vector2(Screen.width * 0.25f, Screen.height * 0.3f);
		Vector2 push = phase == TouchPhase.Moved ? new Vector2(0f, Screen.height * 0.15f) : Vector2.zero;
		Input.SetTouches(new Touch { fingerId = 0, position = start + push, phase = phase });
		if(phase != TouchPhase.Moved)
		{
			Engine.Step();
		}
		if(phase == TouchPhase.Ended)
		{
			Input.SetTouches();
		}
	}

	static void Play(int seconds, string what)
	{
		Print("-- " + what);
		for(int i = 0; i < seconds; i++)
		{
			Engine.Run(1f);
			Print(Time.timeSinceLevelLoad.ToString("0") + "s: " + Status());
		}
	}

	static string Status()
	{
		string text = "objective \"" + level.hud.objectiveText.objectiveText.text + "\", health " + level.player.health.CurHealth;
		text += ", player at z " + level.player.root.transform.position.z.ToString("0.0");
		foreach(Level_Room room in level.rooms)
		{
			text += ", " + room.name + ": killed " + room.enemiesKilled + "/" + room.TotalEnemies + (room.cleared ? " cleared" : "");
			text += room.doors[0].doorAnimator.GetBool("close") ? ", doors closed" : "";
		}
		text += level.hud.sectorClear.messageText.enabled ? ", sector clear shown" : "";
		foreach(Level_Objective objective in level.objectives)
		{
			text += objective.Complete ? ", \"" + objective.objectiveText + "\" reached" : "";
		}
		return text;
	}

	static void Print(string line)
	{
		Console.WriteLine("[play] " + line);
	}
}
