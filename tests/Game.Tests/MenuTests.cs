/*
 * Covers the main menu, the in-level pause, weapon and unlock menus, the sound and sensitivity
 * settings, saves across levels, and a few small audio and display components. Each test builds
 * its scenes in code, presses buttons through Engine.Click or Input, and checks panels, game
 * state, Time.timeScale, PlayerPrefs and the save file. The save lives in GameTest's temporary
 * folder, so a test that calls Engine.Reset itself has to set persistentDataPath again.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
	/// <summary>
	/// Set by whichever menu scene the test builds, including a menu registered for a later build
	/// index, so after a load it refers to the newest menu.
	/// </summary>
	MenuScene menu;

	/// <summary>
	/// Half a second is enough for the menu's fade-in to finish before the first click.
	/// </summary>
	void LoadMenu()
	{
		Engine.LoadScene(() => menu = Scenes.Menu());
		Engine.Run(0.5f);
	}

	[Fact]
	public void MainMenuFadesInChangesStateAndQuitsThroughItsDialog()
	{
		Engine.LoadScene(() => menu = Scenes.Menu());
		Engine.Step();
		// Escape arrives one frame after the load, during the fade-in; the main panel must still
		// come up and the camera must keep its field of view of 60.
		Input.SetKeyDown(KeyCode.Escape);
		Engine.Run(0.5f);
		Assert.Empty(Engine.exceptions);
		Assert.True(menu.mainPanel.activeSelf);
		Assert.Equal(60f, menu.camera.fieldOfView);

		//the quit dialog on the main screen closes without the back button, by Cancel or by Escape
		Input.SetKeyDown(KeyCode.Escape);
		Engine.Step();
		// Cancel closes the dialog; the back button stays hidden because the main screen has none.
		Engine.Click(menu.quitCancelButton);
		Assert.False(menu.backButtonParent.activeSelf);
		// The first Escape opens the dialog and the second closes it, ending on the main panel
		// with neither the dialog nor the back button showing.
		Input.SetKeyDown(KeyCode.Escape);
		Engine.Step();
		Input.SetKeyDown(KeyCode.Escape);
		Engine.Step();
		Assert.True(menu.mainPanel.activeSelf);
		Assert.False(menu.backButtonParent.activeSelf || menu.quitGameParent.activeSelf);

		// Mid-move, 0.1 seconds in, the animator has already switched its bools, every panel is
		// hidden, and the camera's field of view lies strictly between its two ends; by 0.4
		// seconds the options panel and back button are up.
		Engine.Click(menu.optionsButton);
		Engine.Run(0.1f);
		Animator animator = menu.controller.cameraAnimator;
		Assert.True(animator.GetBool("options") && !animator.GetBool("main"));
		Assert.False(menu.mainPanel.activeSelf || menu.optionsPanel.activeSelf || menu.backButtonParent.activeSelf);
		Assert.InRange(menu.camera.fieldOfView, 50.1f, 59.9f);
		Engine.Run(0.3f);
		Assert.True(menu.optionsPanel.activeSelf && menu.backButtonParent.activeSelf);

		// On the options screen, Escape swaps the panel for the quit dialog, and Cancel brings the
		// panel back.
		Input.SetKeyDown(KeyCode.Escape);
		Engine.Step();
		Assert.True(menu.quitGameParent.activeSelf);
		Assert.False(menu.optionsPanel.activeSelf);
		Engine.Click(menu.quitCancelButton);
		Assert.False(menu.quitGameParent.activeSelf);
		Assert.True(menu.optionsPanel.activeSelf);
		Input.SetKeyDown(KeyCode.Escape);
		Engine.Step();
		// OK only sets Engine.quitRequested, so the test process keeps running.
		Engine.Click(menu.quitOKButton);
		Assert.True(Engine.quitRequested);
	}

	[Fact]
	public void OptionsWriteTheSettingsMuteTheMusicAndHoldOnTheNextStart()
	{
		LoadMenu();
		// On a first start, music is muted and the music-on button is hidden.
		Assert.True(menu.music.mute);
		Assert.False(menu.musicOnButton.gameObject.activeSelf);

		Engine.Click(menu.optionsButton);
		Engine.Run(0.4f);
		// Clicking the off buttons is what turns music and sound on here: mute clears, the on
		// button takes the off button's place, and both settings are written as 1.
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
	public void LevelSelectLoadsTheLevelWithAllWeapons()
	{
		LevelScene level = null;
		// RegisterLevels fills firstLevelIndex; entry 1 is the lobby, whose build index is
		// replaced by SaveLevel here so the weapon list can be checked on a simple level.
		Scenes.RegisterLevels();
		int lobby = Scenes.firstLevelIndex[1];
		Engine.RegisterLevel(lobby, () => level = SaveLevel());
		LoadMenu();
		Engine.Click(menu.playButton);
		Engine.Run(0.4f);

		Engine.Click(menu.levelButtons[1]);
		// The level button turns on the serializer's debugOverride at the click, before the load.
		Assert.True(menu.serializer.debugOverride);
		Engine.Run(1f);
		Assert.Equal(lobby, Application.loadedLevel);
		// A Test_AddAllWeapons component is left on the serializer; the assertions show that it
		// gives one weapon per prefab, with the last one current and the only one active.
		Assert.NotNull(menu.serializer.GetComponent<Test_AddAllWeapons>());
		Player_WeaponController weapons = level.player.weapons;
		Assert.Equal(weapons.weaponPrefabs.Length, weapons.weapons.Count);
		Assert.Same(weapons.weapons[weapons.weapons.Count - 1], weapons.currentWeapon);
		Assert.Single(weapons.weapons, w => w.gameObject.activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	// A level with a room, two objectives (the first saves and moves the respawn to spawner 1) and two spawners.
	static LevelScene SaveLevel()
	{
		// One room around z 40 with a single guard spawner, so SetRoomCleared has a room to
		// record.
		Level_Room room = Scenes.Room("Room", new Vector3(0f, 1f, 40f), new Vector3(8f, 2f, 8f),
			Scenes.EnemySpawner(new Vector3(0f, 0f, 42f), new Vector3(0f, 0f, 40f), Scenes.GuardPrefab()));
		Level_Objective[] objectives = {
			Scenes.ObjectiveTrigger("Reach the door", new Vector3(0f, 1f, 20f), new Vector3(4f, 2f, 2f)),
			Scenes.ObjectiveTrigger("Find the exit", new Vector3(0f, 1f, 60f), new Vector3(4f, 2f, 2f))
		};
		objectives[0].saveOnCompleted = true;
		LevelScene level = Scenes.Level(objectives, new[] { room }, new Vector3(0f, 0f, 2f), new Vector3(0f, 0f, 30f));
		// Assigned after Scenes.Level, because spawner 1 exists only once the level is built.
		objectives[0].playerSpawner = level.spawners[1];
		return level;
	}

	[Fact]
	public void ASaveResumesItsLevelKeepsTheWeaponsInTheNextAndTheMenuDeletesIt()
	{
		LevelScene level = null;
		// Index 0 is the menu for the delete at the end; indices 1 and 2 are the same level, and
		// each load reassigns level, so it always refers to the current scene.
		Engine.RegisterLevel(0, () => menu = Scenes.Menu());
		Engine.RegisterLevel(1, () => level = SaveLevel());
		Engine.RegisterLevel(2, () => level = SaveLevel());
		Engine.LoadScene(() => menu = Scenes.Menu());
		Application.LoadLevel(1);
		Engine.Run(0.3f);

		//he unlocks a weapon, the room is cleared and he reaches the first objective, which saves
		level.player.weapons.UnlockWeapon(1);
		level.manager.SetRoomCleared(level.rooms[0]);
		// From spawner 0 at z 2, a move of 18 ends at z 20, the first objective, which saves the
		// unlocked weapon, the cleared room and spawner 1.
		level.player.controller.controller.Move(new Vector3(0f, 0f, 18f));
		Engine.Step();

		// Reloading the same index resumes from that save.
		Application.LoadLevel(1);
		Engine.Run(0.3f);
		Assert.True(level.rooms[0].cleared);
		Assert.True(level.objectives[0].Complete && level.objectives[1].Active);
		Assert.Equal("Find the exit", level.hud.objectiveText.objectiveText.text);
		Assert.Equal(level.spawners[1].transform.position, level.player.root.transform.position);
		Assert.Equal(2, level.player.weapons.weapons.Count);

		//the next level keeps only the weapons
		Application.LoadLevel(2);
		Engine.Run(0.3f);
		Assert.False(level.rooms[0].cleared || level.objectives[0].Complete);
		Assert.True(level.objectives[0].Active);
		Assert.Equal(level.spawners[0].transform.position, level.player.root.transform.position);
		Assert.Equal(2, level.player.weapons.weapons.Count);
		// The save now belongs to index 2, so a reload there would start from it.
		Assert.Equal(2, level.serializer.Load().levelID);

		//the menu's delete saves button
		Application.LoadLevel(0);
		Engine.Run(0.5f);
		Engine.Click(menu.optionsButton);
		Engine.Run(0.4f);
		Engine.Click(menu.deleteSavesButton);
		// After the delete, Load finds no save and returns null.
		Assert.Null(menu.serializer.Load());
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void PauseMenuPausesTogglesSoundSetsSensitivityAndLoadsTheMainMenu()
	{
		// The main-menu button loads index 0, so a menu is registered there for the end of the
		// test.
		Engine.RegisterLevel(0, () => menu = Scenes.Menu());
		LevelScene level = LoadLevel();
		HudMenus menus = level.hud.menus;
		Engine.Run(0.3f);

		// Pausing stops time at a scale of 0, switches the state, hides the play GUI and shows the
		// minimap.
		Engine.Click(menus.pauseButton);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(Level_Manager.GameState.Pause, level.manager.gameState);
		Assert.False(level.hud.manager.GuiEnabled);
		Assert.True(menus.minimap.minimapCamera.enabled && menus.minimap.minimapParent.activeSelf);

		// From the default off state, one click each turns sound and music on; one plus click
		// stores sensitivity 6 and gives the camera a touch sensitivity of 1.1.
		Engine.Click(menus.soundButton);
		Engine.Click(menus.musicButton);
		Engine.Click(menus.sensitivityPlus);
		Assert.Equal(1, PlayerPrefs.GetInt("settings_sound_on"));
		Assert.False(menus.ambience.mute);
		Assert.True(menus.music.isPlaying && !menus.music.mute);
		Assert.Equal(6, PlayerPrefs.GetInt("settings_sensitivity"));
		Assert.Equal(1.1f, level.player.camera.touchSensitivity, 3);

		//the weapons preview and back: resume still returns to play
		Engine.Click(menus.showWeaponsButton);
		Assert.True(menus.showWeaponsMenu.MenuEnabled);
		//a slow drag released where it began: the previews still settle on their points
		GUI_Ingame_ShowWeaponsMenu.SelectableWeapon preview = menus.showWeaponsMenu.weapons[0];
		// The finger goes 60 px right and comes back to 300 over three frames; the empty
		// SetTouches lifts all fingers, and two seconds let the previews settle on their points.
		Input.SetTouches(Finger(0, 300f, 200f, TouchPhase.Began));
		Engine.Step();
		Input.SetTouches(Finger(0, 360f, 200f, TouchPhase.Moved));
		Engine.Step();
		Input.SetTouches(Finger(0, 300f, 200f, TouchPhase.Ended));
		Engine.Step();
		Input.SetTouches();
		Engine.Run(2f);
		Assert.Equal(menus.showWeaponsMenu.previewPoints[preview.curPreviewPoint].position, preview.weapon.transform.position);
		Engine.Click(menus.showWeaponsExitButton);
		// Resume is clicked after the weapons menu is closed, and one step lets time and the GUI
		// come back.
		Engine.Click(menus.resumeButton);
		Engine.Step();
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(Level_Manager.GameState.Play, level.manager.gameState);
		Assert.True(level.hud.manager.GuiEnabled);
		Assert.False(menus.minimap.minimapParent.activeSelf);

		Engine.Click(menus.pauseButton);
		Engine.Click(menus.mainMenuButton);
		// Exceptions are checked right after the step in which the main menu starts loading; the
		// following second lets the menu fade in.
		Engine.Step();
		Assert.Empty(Engine.exceptions);
		Engine.Run(1f);
		Assert.True(menu.mainPanel.activeSelf);
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void WeaponsMenuPausesShowsEachSlotsAmmoAndSwitchesToTheChosenWeapon()
	{
		LevelScene level = LoadLevel();
		HudMenus menus = level.hud.menus;
		Player_WeaponController weapons = level.player.weapons;
		Engine.Run(0.3f);
		// Weapon 1 is unlocked and fire is held for half a second, so weapon 0 has spent ammo and
		// its slot shows a number below startAmmo.
		weapons.UnlockWeapon(1);
		level.hud.fireButton.OnPointerDown();
		Engine.Run(0.5f);
		level.hud.fireButton.OnPointerUp();

		// The switch button toggles: the first click opens the menu at a time scale of 0, and the
		// second returns to play.
		Engine.Click(menus.switchButton);
		Assert.Equal(Level_Manager.GameState.SwitchWeapon, level.manager.gameState);
		Assert.Equal(0f, Time.timeScale);
		Assert.False(level.hud.manager.GuiEnabled);
		Assert.True(weapons.weapons[0].CurAmmo < weapons.weapons[0].startAmmo);
		Assert.Equal(weapons.weapons[0].CurAmmo.ToString(), menus.weaponSelection.curAmmoTexts[0].text);
		Assert.Equal(weapons.weapons[1].maxAmmo.ToString(), menus.weaponSelection.maxAmmoTexts[1].text);
		Engine.Click(menus.switchButton);
		Assert.Equal(Level_Manager.GameState.Play, level.manager.gameState);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(level.hud.manager.GuiEnabled);

		Engine.Click(menus.switchButton);
		// Choosing slot 1 closes the menu; one second lets the swap finish, so only weapon 1 is
		// active.
		Engine.Click(menus.weaponSlots[1]);
		Engine.Run(1f);
		Assert.Equal(Level_Manager.GameState.Play, level.manager.gameState);
		Assert.Same(weapons.weapons[1], weapons.currentWeapon);
		Assert.True(weapons.currentWeapon.gameObject.activeSelf);
		Assert.False(weapons.weapons[0].gameObject.activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void UnlockTriggerShowsTheNewWeaponCurrentAndSavesIt()
	{
		LevelScene level = LoadLevel();
		HudMenus menus = level.hud.menus;
		Player_WeaponController weapons = level.player.weapons;
		// The trigger is built in a second scene against the loaded level, at z 10 for weapon 1.
		Engine.LoadScene(() => Scenes.UnlockWeaponTrigger(level, 1, new Vector3(0f, 1f, 10f), new Vector3(4f, 2f, 2f)));
		Engine.Run(0.3f);

		// From z 2, a move of 8 ends at z 10, inside the trigger, which starts a cutscene and
		// hides the GUI and pause button.
		level.player.controller.controller.Move(new Vector3(0f, 0f, 8f));
		Engine.Step();
		Assert.Equal(Level_Manager.GameState.Cutscene, level.manager.gameState);
		Assert.False(level.hud.manager.GuiEnabled || menus.pauseButton.gameObject.activeSelf);
		// After a second the unlock screen shows only weapon 1's icon; the weapon is already added
		// and current.
		Engine.Run(1f);
		Assert.True(menus.unlock.guiParent.activeSelf && menus.unlockCloseButton.gameObject.activeInHierarchy);
		Assert.True(menus.unlock.weapons[1].weaponIcon.enabled && !menus.unlock.weapons[0].weaponIcon.enabled);
		Assert.Equal(2, weapons.weapons.Count);
		Assert.Same(weapons.weapons[1], weapons.currentWeapon);
		Assert.False(weapons.weapons[0].gameObject.activeSelf);

		Engine.Click(menus.unlockCloseButton);
		Engine.Run(0.5f);
		Assert.Equal(Level_Manager.GameState.Play, level.manager.gameState);
		Assert.True(level.hud.manager.GuiEnabled && level.player.camera.cam.enabled);
		Assert.False(menus.unlock.guiParent.activeSelf);
		// The unlock reaches the save file, whose lastUnlockedWeaponID is 1.
		Assert.Equal(1, level.serializer.Load().lastUnlockedWeaponID);
		Assert.Empty(Engine.exceptions);
	}

	//the footsteps heard in a second of running with the stick pushed as far as push (of the stick's radius)
	static int Footsteps(LevelScene level, float push)
	{
		AudioSource steps = level.player.root.GetComponent<Audio_FootstepPlayer>().footstepAudio;
		// The touch begins at (300, 200) and moves up by push times 108 px, held for 30 frames;
		// push 0.5 moves it 54 px.
		Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(300f, 200f), phase = TouchPhase.Began });
		Engine.Step();
		Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(300f, 200f + push * 108f), phase = TouchPhase.Moved });
		int count = 0;
		for(int i = 0; i < 30; i++)
		{
			Engine.Step();
			// A step counts only in the frame its clip starts, where the playing time is still
			// under one and a half frames, so a long clip is not counted twice.
			count += steps.isPlaying && steps.time < Engine.frameTime * 1.5f ? 1 : 0;
		}
		// Ending the touch releases the stick before the next call or assertion.
		Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(300f, 200f), phase = TouchPhase.Ended });
		Engine.Step();
		return count;
	}

	[Fact]
	public void FootstepsTauntsAnimationEventsAndSeagullsPlayTheirSounds()
	{
		Audio_BigBoss_TauntController boss = null;
		Audio_AnimationAudioPlayer door = null;
		Level_Seagull_Audio seagull = null;
		LevelScene level = LoadLevel();
		// The audio components are built in a second scene so they sit next to the loaded level.
		Engine.LoadScene(() =>
		{
			boss = Scenes.BossTaunts(level.hud.manager.transform);
			door = Scenes.Obj("Door").AddComponent<Audio_AnimationAudioPlayer>();
			Scenes.Animation(door.gameObject, "open");
			door.animation.clip = door.animation.GetClip("open");
			door.audioSource = Scenes.Audio(door.gameObject);
			// The creak is tied to 0.5 seconds into the door's open clip: it has not played after
			// 0.3 seconds, and has after another 2.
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
		// 0.3 seconds after the last touch ends, the footstep audio has stopped.
		Engine.Run(0.3f);
		Assert.False(level.player.root.GetComponent<Audio_FootstepPlayer>().footstepAudio.isPlaying);

		//a hit makes the player call out; the boss portrait shows while a boss taunt plays
		Audio_PlayerTauntController.Instance.hitAudioChance = 1f;
		// A hit chance of 1 and a fart chance of 0 make the hit clip certain.
		Audio_PlayerTauntController.Instance.fartOnHitChance = 0f;
		level.player.health.SetDamage(10);
		Assert.Equal("hit", Audio_PlayerTauntController.Instance.tauntAudio.clip.name);
		Assert.False(boss.bossGUI.gameObject.activeSelf);
		// The portrait shows while the taunt plays (checked after 1 second) and is hidden again
		// 1.2 seconds later.
		boss.PlayTaunt(Audio_BigBoss_TauntController.BossTauntState.NoNo);
		Engine.Run(1f);
		Assert.True(boss.bossGUI.enabled && boss.tauntAudio.isPlaying);
		Engine.Run(1.2f);
		Assert.False(boss.bossGUI.gameObject.activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void CinematicFrameRateAndDeviceStatsPrinter()
	{
		Text stats = null;
		Engine.LoadScene(() =>
		{
			Scenes.Obj("Cinematic").AddComponent<CinematicFrameRate>();
			stats = Scenes.Text("Stats", null);
			stats.gameObject.AddComponent<DeviceStatsPrinter>().textField = stats;
		});
		Engine.Step();
		// One frame sets the target frame rate to 60 and fills the text; the expected string is
		// spelled exactly as the printer writes it.
		Assert.Equal(60, Application.targetFrameRate);
		Assert.Equal("Graphics Memery: " + SystemInfo.graphicsMemorySize + "\nPixel Fillrate: " + SystemInfo.graphicsPixelFillrate, stats.text);
	}
}
