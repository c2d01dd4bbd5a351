/*
 * Runs the in-game pause menu. The Escape key or the on-screen buttons switch between two layouts.
 * When hidden, only the pause button shows. When shown, the minimap, background camera and all
 * menu controls appear, time is frozen with timeScale 0, and Level_Manager is set to Pause after
 * the earlier game state is saved. Awake loads the sound, music and sensitivity settings from
 * PlayerPrefs, and each button press writes its setting back at once. Music and sound changes are
 * also announced through static events. The weapons preview menu calls HideMenu and ShowMenu
 * around its own display, so both methods must stay safe to call in that order.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUI_Ingame_PauseMenu : MonoBehaviour {
    /// <summary>
    /// Subscribers get the new on/off value after the toggle has been applied.
    /// </summary>
    public delegate void ButtonPressedEvent(bool onState);
    public static event ButtonPressedEvent onToggleMusic;
    public static event ButtonPressedEvent onToggleSound;

    /// <summary>
    /// Set by the first instance that runs Awake; later instances leave it as it is.
    /// </summary>
    private static GUI_Ingame_PauseMenu m_instance;

    public GUI_Ingame_Minimap minimap;
    public GUI_Ingame_ShowWeaponsMenu showWeaponsMenu;
    public GUI_Ingame_WeaponSelectionButton weaponSelection;
    public TP_Camera mainCamera;

    public Camera backgroundCamera;

    public Button pauseMenuButton;
    public Button mainMenuButton;
    public Button resumeButton;
    public Button toggleSoundButton;
    public Image soundOnImage;
    public Image soundOffImage;
    public Button toggleMusicButton;
    public Image musicOnImage;
    public Image musicOffImage;
    public Button showWeaponsButton;
    public Image background;

    public Button sensitivityPlusButton;
    public Button sensitivityMinusButton;
    public Text sensitivityLabel;
    public Text sensitivityText;

    /// <summary>
    /// Ends of the sensitivity range. Steps 1 to 10 map to a lerp t of 0.1 to 1.0, so with these
    /// defaults step 1 gives 0.6, step 10 gives 1.5, and minSensitivity itself is never produced.
    /// </summary>
    public float minSensitivity = 0.5f;
    public float maxSensitivity = 1.5f;

    public int mainMenuLevelID;

    /// <summary>
    /// The state that HideMenu restores. It is never set to Pause, so calling ShowMenu again while
    /// already paused keeps the first saved state.
    /// </summary>
    private Level_Manager.GameState m_previousGameState;
    private bool m_enabled;
    private bool m_soundOn;
    private bool m_musicOn;

    /// <summary>
    /// Sensitivity step in the range 1 to 10; it only holds -1 before Awake runs.
    /// </summary>
    private int m_curSensVal = -1;

    public static GUI_Ingame_PauseMenu Instance {
        get {
            return m_instance;
        }
    }

    public bool MusicOn {
        get {
            return m_musicOn;
        }
    }

    public bool SoundOn {
        get {
            return m_soundOn;
        }
    }

    private void Awake () {
        if (m_instance == null) {
            m_instance = this;
        }

        m_musicOn = false;
        m_soundOn = true;

        // PlayerPrefs.GetInt returns 0 for a missing key, so on a first run both music and sound
        // read as off, whatever was set just above.
        if (PlayerPrefs.GetInt("settings_music_on") == 0) {
            m_musicOn = false;
        } else {
            m_musicOn = true;
        }

        if (PlayerPrefs.GetInt("settings_sound_on") == 0) {
            m_soundOn = false;
        } else {
            m_soundOn = true;
        }

        // A missing sensitivity key is seeded with step 5 and saved. Any stored value is then
        // clamped, so a stored 14 becomes 10 and the plus and minus buttons stay within their
        // limits.
        if (!PlayerPrefs.HasKey("settings_sensitivity")) {
            m_curSensVal = 5;
            PlayerPrefs.SetInt("settings_sensitivity", m_curSensVal);
            PlayerPrefs.Save();
        } else {
            m_curSensVal = PlayerPrefs.GetInt("settings_sensitivity");
        }
        m_curSensVal = Mathf.Clamp(m_curSensVal, 1, 10);
    }

    private void OnEnable () {
    }

    private void OnDisable () {
    }

    private void OnDestroy () {
    }

    /// <summary>
    /// Sets up the hidden layout to match m_enabled being false. The sound and music icons are set
    /// from the loaded settings.
    /// </summary>
    private void Start () {
        minimap.ToggleMinimap(false);

        pauseMenuButton.gameObject.SetActive(true);
        pauseMenuButton.enabled = true;
        mainMenuButton.gameObject.SetActive(false);
        resumeButton.gameObject.SetActive(false);
        toggleSoundButton.gameObject.SetActive(false);
        toggleMusicButton.gameObject.SetActive(false);
        showWeaponsButton.gameObject.SetActive(false);
        sensitivityLabel.gameObject.SetActive(false);
        sensitivityMinusButton.gameObject.SetActive(false);
        sensitivityPlusButton.gameObject.SetActive(false);
        sensitivityText.gameObject.SetActive(false);
        sensitivityText.text = m_curSensVal.ToString();

        backgroundCamera.enabled = false;
        background.enabled = false;

        if (m_soundOn) {
            soundOnImage.enabled = true;
            soundOffImage.enabled = false;
        } else {
            soundOnImage.enabled = false;
            soundOffImage.enabled = true;
        }

        if (m_musicOn) {
            musicOnImage.enabled = true;
            musicOffImage.enabled = false;
        } else {
            musicOnImage.enabled = false;
            musicOffImage.enabled = true;
        }

        m_enabled = false;
    }

    /// <summary>
    /// Escape toggles the menu in either direction, unlike the on-screen buttons, which each work
    /// in only one direction.
    /// </summary>
    private void Update () {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (m_enabled) {
                HideMenu();
            } else {
                ShowMenu();
            }
        }
    }

    /// <summary>
    /// Freezes scaled time and shows every menu control, refreshing the sensitivity text and both
    /// icon pairs from the current settings.
    /// </summary>
    public void ShowMenu () {
        Time.timeScale = 0.0f;
        minimap.ToggleMinimap(true);

        pauseMenuButton.gameObject.SetActive(false);
        pauseMenuButton.enabled = false;
        mainMenuButton.gameObject.SetActive(true);
        resumeButton.gameObject.SetActive(true);
        toggleSoundButton.gameObject.SetActive(true);
        toggleMusicButton.gameObject.SetActive(true);
        showWeaponsButton.gameObject.SetActive(true);
        sensitivityLabel.gameObject.SetActive(true);
        sensitivityMinusButton.gameObject.SetActive(true);
        sensitivityPlusButton.gameObject.SetActive(true);
        sensitivityText.gameObject.SetActive(true);
        sensitivityText.text = m_curSensVal.ToString();

        backgroundCamera.enabled = true;
        background.enabled = true;

        if (m_musicOn) {
            musicOnImage.enabled = true;
            musicOffImage.enabled = false;
        } else {
            musicOnImage.enabled = false;
            musicOffImage.enabled = true;
        }

        if (m_soundOn) {
            soundOnImage.enabled = true;
            soundOffImage.enabled = false;
        } else {
            soundOnImage.enabled = false;
            soundOffImage.enabled = true;
        }

        // The open weapon panel is closed before the game state is read. Its DisableGUI turns
        // SwitchWeapon back into Play, so Play is what gets saved.
        if (weaponSelection.MenuEnabled) {
            weaponSelection.DisableGUI();
        }

        GUI_Ingame_Manager.Instance.ToggleGUI(false);

        // This skips saving when already paused. When the weapons menu returns here, the state is
        // still Pause, and saving it would leave HideMenu restoring Pause instead of the real
        // earlier state.
        if (Level_Manager.Instance.gameState != Level_Manager.GameState.Pause) m_previousGameState = Level_Manager.Instance.gameState;

        Level_Manager.Instance.gameState = Level_Manager.GameState.Pause;
        m_enabled = true;
    }

    /// <summary>
    /// Unfreezes time, returns to the hidden layout and turns off all four setting icons, then
    /// restores the saved game state.
    /// </summary>
    public void HideMenu () {
        Time.timeScale = 1.0f;
        minimap.ToggleMinimap(false);

        pauseMenuButton.gameObject.SetActive(true);
        pauseMenuButton.enabled = true;
        mainMenuButton.gameObject.SetActive(false);
        resumeButton.gameObject.SetActive(false);
        toggleSoundButton.gameObject.SetActive(false);
        toggleMusicButton.gameObject.SetActive(false);
        showWeaponsButton.gameObject.SetActive(false);
        sensitivityLabel.gameObject.SetActive(false);
        sensitivityMinusButton.gameObject.SetActive(false);
        sensitivityPlusButton.gameObject.SetActive(false);
        sensitivityText.gameObject.SetActive(false);

        backgroundCamera.enabled = false;
        background.enabled = false;
        soundOnImage.enabled = false;
        soundOffImage.enabled = false;
        musicOnImage.enabled = false;
        musicOffImage.enabled = false;

        Level_Manager.Instance.gameState = m_previousGameState;

        // Only a return to Play brings back the main in-game GUI; any other restored state leaves
        // it hidden.
        if (m_previousGameState == Level_Manager.GameState.Play) {
            GUI_Ingame_Manager.Instance.ToggleGUI(true);
        }

        m_enabled = false;
    }

    public void OnPauseMenuButton () {
        if (!m_enabled) {
            ShowMenu();
        }
    }

    /// <summary>
    /// Loads the scene by its build index.
    /// </summary>
    public void OnMainMenuButton () {
        Application.LoadLevel(mainMenuLevelID);
    }

    public void OnResumeButton () {
        if (m_enabled) {
            HideMenu();
        }
    }

    /// <summary>
    /// Flips the sound flag, swaps the icon, saves 1 or 0 at once, and only then tells subscribers
    /// the new state.
    /// </summary>
    public void OnToggleSoundButton () {
        m_soundOn = !m_soundOn;
        if (m_soundOn) {
            soundOnImage.enabled = true;
            soundOffImage.enabled = false;
            PlayerPrefs.SetInt("settings_sound_on", 1);
        } else {
            soundOnImage.enabled = false;
            soundOffImage.enabled = true;
            PlayerPrefs.SetInt("settings_sound_on", 0);
        }
        PlayerPrefs.Save();
        OnToggleSound(m_soundOn);
    }

    /// <summary>
    /// Same order as the sound toggle, using the music key, icons and event.
    /// </summary>
    public void OnToggleMusicButton () {
        m_musicOn = !m_musicOn;
        if (m_musicOn) {
            musicOnImage.enabled = true;
            musicOffImage.enabled = false;
            PlayerPrefs.SetInt("settings_music_on", 1);
        } else {
            musicOnImage.enabled = false;
            musicOffImage.enabled = true;
            PlayerPrefs.SetInt("settings_music_on", 0);
        }
        PlayerPrefs.Save();
        OnToggleMusic(m_musicOn);
    }

    public void OnShowWeaponsButton () {
        showWeaponsMenu.ShowMenu();
    }

    /// <summary>
    /// Stops at step 10. With the default range, going up to step 6 sets camera sensitivity to
    /// Mathf.Lerp(0.5, 1.5, 0.6) = 1.1.
    /// </summary>
    public void OnSensitivityPlus () {
        if (m_curSensVal < 10) {
            m_curSensVal++;
            PlayerPrefs.SetInt("settings_sensitivity", m_curSensVal);
            PlayerPrefs.Save();
            sensitivityText.text = m_curSensVal.ToString();

            mainCamera.touchSensitivity = Mathf.Lerp(minSensitivity, maxSensitivity, m_curSensVal / 10.0f);
        }
    }

    /// <summary>
    /// Stops at step 1. Each step down lowers camera sensitivity by 0.1 with the default range, and
    /// the new step is saved.
    /// </summary>
    public void OnSensitivityMinus () {
        if (m_curSensVal > 1) {
            m_curSensVal--;
            PlayerPrefs.SetInt("settings_sensitivity", m_curSensVal);
            PlayerPrefs.Save();
            sensitivityText.text = m_curSensVal.ToString();

            mainCamera.touchSensitivity = Mathf.Lerp(minSensitivity, maxSensitivity, m_curSensVal / 10.0f);
        }
    }

    /// <summary>
    /// An event with no subscribers is null, so it is checked before it is invoked.
    /// </summary>
    private void OnToggleMusic (bool state) {
        if (onToggleMusic != null) {
            onToggleMusic(state);
        }
    }

    private void OnToggleSound (bool state) {
        if (onToggleSound != null) {
            onToggleSound(state);
        }
    }
}
