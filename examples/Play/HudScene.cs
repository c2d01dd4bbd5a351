// The in-game menus of a level's HUD, built in code from the game's real classes (src/Assets/_Scripts/GUI_Ingame/,
// src/Assets/Scripts/_GameControllers/GUI_Unlock_Controller.cs): the pause menu with the minimap and the weapons preview, the
// weapons menu (the switch button and a slot a weapon), the weapon unlock screen, and the level's music and ambient sound.
// Each uGUI button's OnClick calls the game's public method, as the scene file wires it.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds what HudMenus builds: the game's menu components, and every button they wire, so later
/// code can reach each one directly.
/// </summary>
public class HudMenus
{
	public GUI_Ingame_PauseMenu pauseMenu;
	public GUI_Ingame_Minimap minimap;
	public GUI_Ingame_ShowWeaponsMenu showWeaponsMenu;
	public GUI_Ingame_WeaponSelectionButton weaponSelection;
	public GUI_Unlock_Controller unlock;
	public Button pauseButton, resumeButton, mainMenuButton, soundButton, musicButton, showWeaponsButton, sensitivityPlus, sensitivityMinus;
	public Button switchButton, showWeaponsExitButton, unlockCloseButton;
	public Button[] weaponSlots;
	public AudioSource music, ambience;
}

public static partial class Scenes
{
	// Builds the level's HUD menus for its player; Scenes.Level calls it.
	public static HudMenus HudMenus(Hud hud, PlayerRig player)
	{
		HudMenus menus = new HudMenus();
		Transform canvas = hud.manager.transform;
		// One slot per weapon prefab. Every per-weapon array below has this length and uses the
		// same index. With no prefabs they are all empty, and only the preview still gets its two
		// points.
		int slots = player.weapons.weaponPrefabs.Length;

		//the minimap: its camera and its frame, shown while paused
		menus.minimap = Obj("Minimap", canvas).AddComponent<GUI_Ingame_Minimap>();
		menus.minimap.minimapCamera = Obj("MinimapCamera", null, new Vector3(0f, 60f, 0f)).AddComponent<Camera>();
		menus.minimap.minimapParent = Obj("MinimapFrame", menus.minimap.transform);

		//the weapons menu: the switch button opens a slot a weapon with its ammo; a slot switches to its weapon
		menus.weaponSelection = Obj("WeaponSelection", canvas).AddComponent<GUI_Ingame_WeaponSelectionButton>();
		// Shorthand for the component, so the lambdas and assignments below stay short.
		GUI_Ingame_WeaponSelectionButton selection = menus.weaponSelection;
		selection.weaponController = player.weapons;
		selection.selectedBackgroundColor = Color.yellow;
		menus.switchButton = MenuButton("SwitchWeaponButton", selection.transform, selection.OnWeaponSelectionOpenClick);
		// The same button is kept on the menus object and on the selection component. Both must
		// refer to this one instance.
		selection.switchButton = menus.switchButton;
		selection.weaponSelectionParent = Obj("WeaponSlots", selection.transform);
		menus.weaponSlots = new Button[slots];
		selection.weaponIcons = new Image[slots];
		selection.slotBackgrounds = new Image[slots];
		selection.curAmmoTexts = new Text[slots];
		selection.maxAmmoTexts = new Text[slots];
		selection.slashTexts = new Text[slots];
		for(int i = 0; i < slots; i++)
		{
			// Each lambda gets its own copy of the index. A for loop's i is a single variable, so
			// capturing it directly would make every slot call OnSelectWeaponClick(slots) once the
			// loop ends.
			int id = i;
			menus.weaponSlots[i] = MenuButton("Slot" + i, selection.weaponSelectionParent.transform, () => selection.OnSelectWeaponClick(id));
			// The slot's own button image doubles as its background, which the selection tints
			// with selectedBackgroundColor.
			selection.slotBackgrounds[i] = menus.weaponSlots[i].image;
			selection.weaponIcons[i] = Image("Icon", menus.weaponSlots[i].transform);
			selection.curAmmoTexts[i] = Text("CurAmmo", menus.weaponSlots[i].transform);
			selection.slashTexts[i] = Text("Slash", menus.weaponSlots[i].transform);
			selection.maxAmmoTexts[i] = Text("MaxAmmo", menus.weaponSlots[i].transform);
		}

		//the pause menu and its buttons
		menus.pauseMenu = Obj("PauseMenu", canvas).AddComponent<GUI_Ingame_PauseMenu>();
		GUI_Ingame_PauseMenu pause = menus.pauseMenu;
		pause.minimap = menus.minimap;
		pause.weaponSelection = selection;
		pause.mainCamera = player.camera;
		// This camera must exist before the preview is built, because preview.pauseCamera reuses
		// it.
		pause.backgroundCamera = Obj("PauseBackgroundCamera").AddComponent<Camera>();
		pause.background = Image("PauseBackground", pause.transform);
		pause.mainMenuLevelID = 0;
		// The chained assignment stores one Button in both the pause menu and menus, so clicking
		// either reference is the same click.
		pause.pauseMenuButton = menus.pauseButton = MenuButton("PauseButton", pause.transform, pause.OnPauseMenuButton);
		pause.mainMenuButton = menus.mainMenuButton = MenuButton("MainMenuButton", pause.transform, pause.OnMainMenuButton);
		pause.resumeButton = menus.resumeButton = MenuButton("ResumeButton", pause.transform, pause.OnResumeButton);
		pause.toggleSoundButton = menus.soundButton = MenuButton("SoundButton", pause.transform, pause.OnToggleSoundButton);
		pause.soundOnImage = Image("SoundOn", menus.soundButton.transform);
		pause.soundOffImage = Image("SoundOff", menus.soundButton.transform);
		pause.toggleMusicButton = menus.musicButton = MenuButton("MusicButton", pause.transform, pause.OnToggleMusicButton);
		pause.musicOnImage = Image("MusicOn", menus.musicButton.transform);
		pause.musicOffImage = Image("MusicOff", menus.musicButton.transform);
		pause.showWeaponsButton = menus.showWeaponsButton = MenuButton("ShowWeaponsButton", pause.transform, pause.OnShowWeaponsButton);
		pause.sensitivityPlusButton = menus.sensitivityPlus = MenuButton("SensitivityPlus", pause.transform, pause.OnSensitivityPlus);
		pause.sensitivityMinusButton = menus.sensitivityMinus = MenuButton("SensitivityMinus", pause.transform, pause.OnSensitivityMinus);
		pause.sensitivityLabel = Text("SensitivityLabel", pause.transform);
		pause.sensitivityText = Text("Sensitivity", pause.transform);

		//the pause menu's weapons preview: a placeholder model a weapon on the preview points
		menus.showWeaponsMenu = Obj("WeaponsPreview", null, new Vector3(0f, -100f, 0f)).AddComponent<GUI_Ingame_ShowWeaponsMenu>();
		GUI_Ingame_ShowWeaponsMenu preview = menus.showWeaponsMenu;
		// The pause menu gets its preview only after the preview exists, so the pause menu is
		// built first.
		pause.showWeaponsMenu = preview;
		preview.weaponController = player.weapons;
		preview.pauseMenu = pause;
		preview.pauseCamera = pause.backgroundCamera;
		preview.backgroundCanvas = Image("PreviewBackground", canvas);
		preview.exitButton = menus.showWeaponsExitButton = MenuButton("PreviewExit", canvas, preview.HideMenu);
		// There are at least two preview points even when there are fewer weapons. For example, 1
		// weapon gives 2 points and 4 weapons give 4.
		preview.previewPoints = new Transform[Mathf.Max(2, slots)];
		for(int i = 0; i < preview.previewPoints.Length; i++)
		{
			// The points are 2 units apart along x from the preview's own position. Point 3 sits
			// at +6 on x.
			preview.previewPoints[i] = Obj("PreviewPoint" + i, preview.transform, preview.transform.position + new Vector3(i * 2f, 0f, 0f)).transform;
		}
		preview.weapons = new GUI_Ingame_ShowWeaponsMenu.SelectableWeapon[slots];
		for(int i = 0; i < slots; i++)
		{
			preview.weapons[i] = new GUI_Ingame_ShowWeaponsMenu.SelectableWeapon();
			preview.weapons[i].weapon = Obj("Preview " + player.weapons.weaponPrefabs[i].name, preview.transform);
			// Each preview weapon starts at the preview point with its own index, so point i must
			// exist for every weapon. The Max above ensures this.
			preview.weapons[i].curPreviewPoint = i;
		}

		//the weapon unlock screen: its own camera fades in on the new weapon's icon, name and description
		menus.unlock = Obj("UnlockScreen", canvas).AddComponent<GUI_Unlock_Controller>();
		GUI_Unlock_Controller unlock = menus.unlock;
		unlock.mainCam = player.camera;
		unlock.weaponController = player.weapons;
		unlock.weaponSelection = selection;
		unlock.guiParent = Obj("UnlockPanel", unlock.transform);
		unlock.unlockText = Text("UnlockText", unlock.guiParent.transform);
		unlock.closeButtonParent = Obj("CloseParent", unlock.transform);
		menus.unlockCloseButton = MenuButton("Close", unlock.closeButtonParent.transform, unlock.HandleCloseClick);
		GameObject unlockCamera = Obj("UnlockCamera");
		// The cutscene camera and its Camera share one object, and the cutscene camera reaches
		// that Camera through cam.
		unlock.unlockCamera = unlockCamera.AddComponent<Level_CutsceneCamera>();
		unlock.unlockCamera.cam = unlockCamera.AddComponent<Camera>();
		unlock.unlockCamera.fadePlane = Image("UnlockFadePlane", canvas);
		unlock.weapons = new GUI_Unlock_Controller.Weapon[slots];
		for(int i = 0; i < slots; i++)
		{
			unlock.weapons[i] = new GUI_Unlock_Controller.Weapon();
			// A weapon's id equals its index here, so unlock.weapons[k] is the entry for weapon k.
			unlock.weapons[i].id = i;
			unlock.weapons[i].weaponIcon = Image("Icon" + i, unlock.guiParent.transform);
			unlock.weapons[i].weaponName = Image("Name" + i, unlock.guiParent.transform);
			unlock.weapons[i].weaponDescription = Text("Description" + i, unlock.guiParent.transform);
		}

		//the level's music and ambient sound, which follow the pause menu's toggles
		menus.music = Audio(Obj("LevelMusic"), 60f);
		// Only the music loops. The ambience keeps its default looping.
		menus.music.loop = true;
		menus.music.gameObject.AddComponent<Audio_MusicPlayer>();
		menus.ambience = Audio(Obj("Ambience"), 10f);
		menus.ambience.gameObject.AddComponent<Audio_SoundSource>();
		return menus;
	}

	// A boss's taunts: the boss portrait on the HUD shows while a taunt plays.
	public static Audio_BigBoss_TauntController BossTaunts(Transform canvas)
	{
		Audio_BigBoss_TauntController taunts = Obj("BossTaunts").AddComponent<Audio_BigBoss_TauntController>();
		taunts.tauntAudio = Audio(taunts.gameObject, 2f);
		taunts.bossGUI = Image("BossPortrait", canvas);
		// Each taunt list holds a single 2-second placeholder clip, so every taunt of a kind plays
		// the same clip.
		taunts.noClips = new AudioClip[] { new AudioClip { name = "no", length = 2f } };
		taunts.youCannotClips = new AudioClip[] { new AudioClip { name = "youCannot", length = 2f } };
		taunts.storyClips = new AudioClip[] { new AudioClip { name = "story", length = 2f } };
		return taunts;
	}

	// A trigger that unlocks weapon weaponID through the level's unlock screen when the player walks in. Call inside
	// Engine.LoadScene, after the level is built.
	public static Level_UnlockWeaponTrigger UnlockWeaponTrigger(LevelScene level, int weaponID, Vector3 position, Vector3 size)
	{
		BoxCollider box = Box("UnlockWeapon" + weaponID, position, size, true);
		// Layer 2 is Unity's built-in Ignore Raycast layer, so raycasts using default masks pass
		// through this trigger box.
		box.gameObject.layer = 2;
		Level_UnlockWeaponTrigger trigger = box.gameObject.AddComponent<Level_UnlockWeaponTrigger>();
		// The level must already have its HUD menus. Otherwise level.hud.menus.unlock is null and
		// the trigger has no unlock screen.
		trigger.weaponUnlockGUI = level.hud.menus.unlock;
		trigger.playerWeaponController = level.player.weapons;
		trigger.weaponID = weaponID;
		return trigger;
	}
}
