/*
 * An options menu that keeps the music and sound settings in PlayerPrefs as 0 or 1. It mutes or
 * unmutes the menu music player and, at start, hides whichever button does not match each saved
 * value. Sound changes are sent through the static onToggleSound event.
 */
using UnityEngine;

public class MainMenu_Options : MonoBehaviour
{
	public delegate void ButtonPressedEvent(bool onState);
	public static event ButtonPressedEvent onToggleMusic;
	public static event ButtonPressedEvent onToggleSound;

	public GameObject musicOnButton;
	public GameObject musicOffButton;

	public GameObject soundOnButton;
	public GameObject soundOffButton;

	public AudioSource musicPlayer;

	void Awake ()
	{
		// Music starts muted and plays only when the saved value is 1; on first launch 0 is
		// written, so music is off by default.
		musicPlayer.mute = true;

		// if we already have set prefs we need to use them
		if (PlayerPrefs.HasKey("settings_music_on"))
		{
			if (PlayerPrefs.GetInt("settings_music_on") == 1)
			{
				musicPlayer.mute = false;
			}
		}
		else
		{
			PlayerPrefs.SetInt("settings_music_on", 0);
			PlayerPrefs.Save();
		}
	}
	
	void OnEnable ()
	{
		
	}
	
	void OnDisable ()
	{
		
	}
	
	void OnDestroy ()
	{
		
	}
	
	void Start ()
	{
		if (PlayerPrefs.GetInt("settings_music_on") == 0)
		{
			musicOnButton.SetActive(false);
		}
		if (PlayerPrefs.GetInt("settings_music_on") == 1)
		{
			musicOffButton.SetActive(false);
		}

		// The sound key is never initialized here; GetInt returns 0 for a missing key, so the
		// sound-on button is hidden then.
		if (PlayerPrefs.GetInt("settings_sound_on") == 0)
		{
			soundOnButton.SetActive(false);
		}
		if (PlayerPrefs.GetInt("settings_sound_on") == 1)
		{
			soundOffButton.SetActive(false);
		}
	}
	
	void Update ()
	{

	}

	/// <summary>
	/// The on button turns music off by saving 0; the off button below turns it on by saving 1.
	/// </summary>
	public void HandleMusicOnClick()
	{
		PlayerPrefs.SetInt("settings_music_on", 0);
		PlayerPrefs.Save();

		musicPlayer.mute = true;
	}

	public void HandleMusicOffClick()
	{
		PlayerPrefs.SetInt("settings_music_on", 1);
		PlayerPrefs.Save();

		musicPlayer.mute = false;
	}

	/// <summary>
	/// Saves the new sound value and tells onToggleSound listeners whether sound is now on.
	/// </summary>
	public void HandleSoundOnClick()
	{
		PlayerPrefs.SetInt("settings_sound_on", 0);
		OnToggleSound(false);
		PlayerPrefs.Save();
	}
	
	public void HandleSoundOffClick()
	{
		PlayerPrefs.SetInt("settings_sound_on", 1);
		PlayerPrefs.Save();
		OnToggleSound(true);
	}

	private void OnToggleMusic(bool state)
	{
		if (onToggleMusic != null)
		{
			onToggleMusic(state);
		}
	}
	
	private void OnToggleSound(bool state)
	{
		if (onToggleSound != null)
		{
			onToggleSound(state);
		}
	}
}
