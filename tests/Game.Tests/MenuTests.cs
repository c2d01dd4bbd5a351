using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
	MenuScene menu;

	void LoadMenu()
	{
		Engine.LoadScene(() => menu = Scenes.Menu());
		Engine.Run(0.5f);
	}

	[Fact]
	public void M1_MainMenuFadesInChangesStateAndQuitsThroughItsDialog()
	{
		LoadMenu();
		Assert.True(menu.mainPanel.activeSelf);
		Assert.Equal(60f, menu.camera.fieldOfView);

		Engine.Click(menu.optionsButton);
		Engine.Run(0.1f);
		Animator animator = menu.controller.cameraAnimator;
		Assert.True(animator.GetBool("options") && !animator.GetBool("main"));
		Assert.False(menu.mainPanel.activeSelf || menu.optionsPanel.activeSelf || menu.backButtonParent.activeSelf);
		Assert.InRange(menu.camera.fieldOfView, 50.1f, 59.9f);
		Engine.Run(0.3f);
		Assert.True(menu.optionsPanel.activeSelf && menu.backButtonParent.activeSelf);

		Input.SetKeyDown(KeyCode.Escape);
		Engine.Step();
		Assert.True(menu.quitGameParent.activeSelf);
		Assert.False(menu.optionsPanel.activeSelf);
		Engine.Click(menu.quitCancelButton);
		Assert.False(menu.quitGameParent.activeSelf);
		Assert.True(menu.optionsPanel.activeSelf);
		Input.SetKeyDown(KeyCode.Escape);
		Engine.Step();
		Engine.Click(menu.quitOKButton);
		Assert.True(Engine.quitRequested);
	}

	[Fact]
	public void M2_OptionsWriteTheSettingsMuteTheMusicAndHoldOnTheNextStart()
	{
		LoadMenu();
		Assert.True(menu.music.mute);
		Assert.False(menu.musicOnButton.gameObject.activeSelf);

		Engine.Click(menu.optionsButton);
		Engine.Run(0.4f);
		Engine.Click(menu.musicOffButton);
		Engine.Click(menu.soundOffButton);
		Assert.False(menu.music.mute);
		Assert.True(menu.musicOnButton.gameObject.activeSelf && !menu.musicOffButton.gameObject.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("settings_music_on"));
		Assert.Equal(1, PlayerPrefs.GetInt("settings_sound_on"));

		//the next start: the level's music and sound follow the choice
		Engine.Reset();
		Application.persistentDataPath = dataPath;
		HudMenus menus = LoadLevel().hud.menus;
		Engine.Step();
		Assert.True(menus.music.isPlaying && !menus.music.mute);
		Assert.False(menus.ambience.mute);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void M5_PauseMenuPausesTogglesSoundSetsSensitivityAndLoadsTheMainMenu()
	{
		MenuScene menu = null;
		Engine.RegisterLevel(0, () => menu = Scenes.Menu());
		LevelScene level = LoadLevel();
		HudMenus menus = level.hud.menus;
		Engine.Run(0.3f);

		Engine.Click(menus.pauseButton);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(Level_Manager.GameState.Pause, level.manager.gameState);
		Assert.False(level.hud.manager.GuiEnabled);
		Assert.True(menus.minimap.minimapCamera.enabled && menus.minimap.minimapParent.activeSelf);

		Engine.Click(menus.soundButton);
		Engine.Click(menus.musicButton);
		Engine.Click(menus.sensitivityPlus);
		Assert.Equal(1, PlayerPrefs.GetInt("settings_sound_on"));
		Assert.False(menus.ambience.mute);
		Assert.True(menus.music.isPlaying && !menus.music.mute);
		Assert.Equal(6, PlayerPrefs.GetInt("settings_sensitivity"));
		Assert.Equal(1.1f, level.player.camera.touchSensitivity, 3);

		Engine.Click(menus.resumeButton);
		Engine.Step();
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(Level_Manager.GameState.Play, level.manager.gameState);
		Assert.True(level.hud.manager.GuiEnabled);
		Assert.False(menus.minimap.minimapParent.activeSelf);

		Engine.Click(menus.pauseButton);
		Engine.Click(menus.mainMenuButton);
		Engine.Step();
		Assert.Empty(Engine.exceptions);
		Engine.Run(1f);
		Assert.True(menu.mainPanel.activeSelf);
		Assert.Equal(0, Application.loadedLevel);
	}

	//the footsteps heard in a second of running with the stick pushed as far as push (of the stick's radius)
	static int Footsteps(LevelScene level, float push)
	{
		AudioSource steps = level.player.root.GetComponent<Audio_FootstepPlayer>().footstepAudio;
		Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(300f, 200f), phase = TouchPhase.Began });
		Engine.Step();
		Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(300f, 200f + push * 108f), phase = TouchPhase.Moved });
		int count = 0;
		for(int i = 0; i < 30; i++)
		{
			Engine.Step();
			count += steps.isPlaying && steps.time < Engine.frameTime * 1.5f ? 1 : 0;
		}
		Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(300f, 200f), phase = TouchPhase.Ended });
		Engine.Step();
		return count;
	}

	[Fact]
	public void M8_FootstepsTauntsAnimationEventsAndSeagullsPlayTheirSounds()
	{
		Audio_BigBoss_TauntController boss = null;
		Audio_AnimationAudioPlayer door = null;
		Level_Seagull_Audio seagull = null;
		LevelScene level = LoadLevel();
		Engine.LoadScene(() =>
		{
			boss = Scenes.BossTaunts(level.hud.manager.transform);
			door = Scenes.Obj("Door").AddComponent<Audio_AnimationAudioPlayer>();
			Scenes.Animation(door.gameObject, "open");
			door.animation.clip = door.animation.GetClip("open");
			door.audioSource = Scenes.Audio(door.gameObject);
			door.timePoints = new[] { new Audio_AnimationAudioPlayer.AnimationTimePoint { clip = new AudioClip { name = "creak" }, time = 0.5f } };
			seagull = Scenes.Obj("Seagull").AddComponent<Level_Seagull_Audio>();
			seagull.flyAudio = Scenes.Audio(seagull.gameObject);
			seagull.flyClips = new[] { new AudioClip { name = "flap" } };
		});
		Engine.Run(0.3f);
		Assert.NotEqual("creak", door.audioSource.clip.name);
		Engine.Run(2f);
		Assert.Equal("creak", door.audioSource.clip.name);
		Assert.Equal("flap", seagull.flyAudio.clip.name);

		//footsteps come faster the harder the stick is pushed, and stop when he stands
		int running = Footsteps(level, 1f), walking = Footsteps(level, 0.5f);
		Assert.True(running > walking && walking > 1, running + " steps running, " + walking + " walking");
		Engine.Run(0.3f);
		Assert.False(level.player.root.GetComponent<Audio_FootstepPlayer>().footstepAudio.isPlaying);

		//a hit makes the player call out; the boss portrait shows while a boss taunt plays
		Audio_PlayerTauntController.Instance.hitAudioChance = 1f;
		Audio_PlayerTauntController.Instance.fartOnHitChance = 0f;
		level.player.health.SetDamage(10);
		Assert.Equal("hit", Audio_PlayerTauntController.Instance.tauntAudio.clip.name);
		Assert.False(boss.bossGUI.gameObject.activeSelf);
		boss.PlayTaunt(Audio_BigBoss_TauntController.BossTauntState.NoNo);
		Engine.Run(1f);
		Assert.True(boss.bossGUI.enabled && boss.tauntAudio.isPlaying);
		Engine.Run(1.2f);
		Assert.False(boss.bossGUI.gameObject.activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void M9_CinematicFrameRateAndDeviceStatsPrinter()
	{
		Text stats = null;
		Engine.LoadScene(() =>
		{
			Scenes.Obj("Cinematic").AddComponent<CinematicFrameRate>();
			stats = Scenes.Text("Stats", null);
			stats.gameObject.AddComponent<DeviceStatsPrinter>().textField = stats;
		});
		Engine.Step();
		Assert.Equal(60, Application.targetFrameRate);
		Assert.Equal("Graphics Memery: " + SystemInfo.graphicsMemorySize + "\nPixel Fillrate: " + SystemInfo.graphicsPixelFillrate, stats.text);
	}
}
