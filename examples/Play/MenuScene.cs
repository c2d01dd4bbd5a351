// The main menu scene, built in code from the game's real classes (src/Assets/Scripts/MainMenu/), and the level
// that its load-level button starts.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds every object that Menu builds, so a caller can reach and click the menu's buttons after
/// the scene is made.
/// </summary>
public class MenuScene
{
	public SaveGame_Serializer serializer;
	public MainMenu_Controller controller;
	public MainMenu_Options options;
	public GameObject mainPanel, playPanel, optionsPanel, creditsPanel, backButtonParent, quitGameParent;
	public Button playButton, optionsButton, creditsButton, backButton, loadLevelButton, deleteSavesButton;
	public Button[] levelButtons;
	public Button musicOnButton, musicOffButton, soundOnButton, soundOffButton, quitOKButton, quitCancelButton;
	public AudioSource music;
	public Camera camera;
}

public static partial class Scenes
{
	/// <summary>
	/// A bare button: a new object under parent with an Image and a Button and no listener yet.
	/// </summary>
	public static Button MenuButton(string name, Transform parent)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<Image>();
		return go.AddComponent<Button>();
	}

	// A button whose OnClick calls onClick.
	static Button MenuButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
	{
		Button button = MenuButton(name, parent);
		button.onClick.AddListener(onClick);
		return button;
	}

	/// <summary>
	/// Adds listeners that, on a click, hide the clicked button and show its partner; earlier
	/// listeners on the same buttons stay in place.
	/// </summary>
	static void Swap(Button a, Button b)
	{
		a.onClick.AddListener(() => { a.gameObject.SetActive(false); b.gameObject.SetActive(true); });
		b.onClick.AddListener(() => { b.gameObject.SetActive(false); a.gameObject.SetActive(true); });
	}

	public static Button ChangeStateButton(string name, Transform parent, MainMenu_Controller controller, MainMenu_Controller.State state)
	{
		Button button = MenuButton(name, parent);
		// The state change is carried by a MainMenu_ChangeStateButton on the button's own object,
		// and the Button's click calls its HandleClick.
		MainMenu_ChangeStateButton change = button.gameObject.AddComponent<MainMenu_ChangeStateButton>();
		change.menuController = controller;
		change.targetState = state;
		button.onClick.AddListener(change.HandleClick);
		return button;
	}

	// The main menu: the camera that fades in and eases between the menu states, one panel per state, the back
	// button, the quit dialog, the options and the button that loads levelToLoad. Call inside Engine.LoadScene.
	public static MenuScene Menu(int levelToLoad = 1)
	{
		MenuScene menu = new MenuScene();
		// Reuses the existing serializer instance when one exists and otherwise creates one, so
		// reloading the menu does not add a second serializer.
		menu.serializer = SaveGame_Serializer.Instance != null ? SaveGame_Serializer.Instance : Serializer();
		menu.music = Audio(Obj("Music"), 60f);
		menu.music.loop = true;
		menu.music.playOnAwake = true;

		Transform canvas = Obj("Canvas").transform;
		GameObject cameraObj = Obj("MainCamera", null, new Vector3(0f, 1.5f, -6f));
		// The tag lets Camera.main find this camera.
		cameraObj.tag = "MainCamera";
		menu.camera = cameraObj.AddComponent<Camera>();
		cameraObj.AddComponent<AudioListener>();
		Animator cameraAnimator = cameraObj.AddComponent<Animator>();
		// A Level_CutsceneCamera on the menu camera, with a fade plane on the canvas, is handed to
		// the controller as its camera fade.
		Level_CutsceneCamera fade = cameraObj.AddComponent<Level_CutsceneCamera>();
		fade.cam = menu.camera;
		fade.fadePlane = Image("FadePlane", canvas);

		menu.controller = Obj("MainMenu").AddComponent<MainMenu_Controller>();
		menu.controller.mainCam = menu.camera;
		menu.controller.cameraFade = fade;
		menu.controller.cameraAnimator = cameraAnimator;
		menu.mainPanel = Obj("MainPanel", canvas);
		menu.playPanel = Obj("PlayPanel", canvas);
		menu.optionsPanel = Obj("OptionsPanel", canvas);
		menu.creditsPanel = Obj("CreditsPanel", canvas);
		// The four arrays are read together by index, and index i is cast to State, so their order
		// has to match the State values: for example, i = 1 gives State 1, the play panel, hash
		// "play" and a field of view of 45.
		GameObject[] anchors = { menu.mainPanel, menu.playPanel, menu.optionsPanel, menu.creditsPanel };
		string[] hashes = { "main", "play", "options", "credits" };
		float[] fovs = { 60f, 45f, 50f, 70f };
		menu.controller.states = new MainMenu_Controller.MenuState[4];
		for(int i = 0; i < 4; i++)
		{
			menu.controller.states[i] = new MainMenu_Controller.MenuState();
			menu.controller.states[i].state = (MainMenu_Controller.State)i;
			menu.controller.states[i].guiAnchor = anchors[i];
			menu.controller.states[i].animationHash = hashes[i];
			menu.controller.states[i].cameraFOV = fovs[i];
		}

		menu.playButton = ChangeStateButton("PlayButton", menu.mainPanel.transform, menu.controller, MainMenu_Controller.State.Play);
		menu.optionsButton = ChangeStateButton("OptionsButton", menu.mainPanel.transform, menu.controller, MainMenu_Controller.State.Options);
		menu.creditsButton = ChangeStateButton("CreditsButton", menu.mainPanel.transform, menu.controller, MainMenu_Controller.State.Credits);
		menu.backButtonParent = Obj("BackButtonParent", canvas);
		menu.backButton = ChangeStateButton("BackButton", menu.backButtonParent.transform, menu.controller, MainMenu_Controller.State.Main);
		// The back button starts hidden; the controller gets its parent object.
		menu.backButtonParent.SetActive(false);
		menu.controller.backButtonParent = menu.backButtonParent;

		menu.quitGameParent = Obj("QuitGameParent", canvas);
		// OK and Cancel call the controller's quit handlers directly.
		menu.quitOKButton = MenuButton("OK", menu.quitGameParent.transform, menu.controller.OnQuitOK);
		menu.quitCancelButton = MenuButton("Cancel", menu.quitGameParent.transform, menu.controller.OnQuitCancel);
		menu.controller.quitGameParent = menu.quitGameParent;

		//the play panel's button that starts the level
		menu.loadLevelButton = MenuButton("LoadLevelButton", menu.playPanel.transform);
		MainMenu_LoadLevelButton loadLevel = menu.loadLevelButton.gameObject.AddComponent<MainMenu_LoadLevelButton>();
		// The lambda captures levelToLoad; the default of 1 is the first build index after the
		// main menu, which RegisterLevels gives to Tutorial's first scene because no loading scene
		// precedes the first level.
		menu.loadLevelButton.onClick.AddListener(() => loadLevel.OnClick(levelToLoad));

		//the level select: a button a level, each loading that level's first scene
		menu.levelButtons = new Button[levelNames.Length];
		for(int i = 0; i < levelNames.Length; i++)
		{
			// Copied to a local in each pass so each lambda captures its own build index;
			// firstLevelIndex is filled by RegisterLevels, so it has to run before Menu, or every
			// entry is still 0.
			int level = firstLevelIndex[i];
			menu.levelButtons[i] = MenuButton("Level " + levelNames[i], menu.playPanel.transform);
			// Each level button gets its own MainMenu_LoadLevelButton.
			MainMenu_LoadLevelButton select = menu.levelButtons[i].gameObject.AddComponent<MainMenu_LoadLevelButton>();
			menu.levelButtons[i].onClick.AddListener(() => select.OnClick(level));
		}

		//the options panel's toggles and the delete saves button
		menu.options = Obj("Options", canvas).AddComponent<MainMenu_Options>();
		// The options component drives the menu's music source.
		menu.options.musicPlayer = menu.music;
		menu.musicOnButton = MenuButton("MusicOn", menu.optionsPanel.transform, menu.options.HandleMusicOnClick);
		menu.musicOffButton = MenuButton("MusicOff", menu.optionsPanel.transform, menu.options.HandleMusicOffClick);
		menu.soundOnButton = MenuButton("SoundOn", menu.optionsPanel.transform, menu.options.HandleSoundOnClick);
		menu.soundOffButton = MenuButton("SoundOff", menu.optionsPanel.transform, menu.options.HandleSoundOffClick);
		// The options component gets the four buttons' objects, while each button's click calls
		// one of its handlers.
		menu.options.musicOnButton = menu.musicOnButton.gameObject;
		menu.options.musicOffButton = menu.musicOffButton.gameObject;
		menu.options.soundOnButton = menu.soundOnButton.gameObject;
		menu.options.soundOffButton = menu.soundOffButton.gameObject;
		//each toggle's button gives way to the other one, as the scene's OnClick lists do
		Swap(menu.musicOnButton, menu.musicOffButton);
		Swap(menu.soundOnButton, menu.soundOffButton);
		menu.deleteSavesButton = MenuButton("DeleteSaves", menu.optionsPanel.transform);
		// Delete saves is handled by a MainMenu_DeleteSaves on the button's own object.
		MainMenu_DeleteSaves deleteSaves = menu.deleteSavesButton.gameObject.AddComponent<MainMenu_DeleteSaves>();
		menu.deleteSavesButton.onClick.AddListener(deleteSaves.OnClick);
		return menu;
	}

	// The level the start plays: the player spawns before a room with a guard, the first objective waits past it.
	public static LevelScene StartLevel()
	{
		// The first objective waits at z = 40, past the room; the second waits at z = 80.
		Level_Objective[] objectives = {
			ObjectiveTrigger("Clear the room and go on", new Vector3(0f, 1f, 40f), new Vector3(8f, 2f, 2f)),
			ObjectiveTrigger("Find the exit", new Vector3(0f, 1f, 80f), new Vector3(8f, 2f, 2f))
		};
		// One room with one spawner, whose two positions are (0, 0, 34) and (0, 0, 28), both
		// between the first spawn at z = 2 and the first objective at z = 40.
		Level_Room room = Room("Room", new Vector3(0f, 1f, 22f), new Vector3(16f, 2f, 24f),
			EnemySpawner(new Vector3(0f, 0f, 34f), new Vector3(0f, 0f, 28f), GuardPrefab()));
		// The spawn points are z = 2 before the room and z = 42 just past the first objective.
		return Level(objectives, new Level_Room[] { room }, new Vector3(0f, 0f, 2f), new Vector3(0f, 0f, 42f));
	}
}
