/*
 * Plays background music according to the pause menu's music setting. The source starts muted,
 * Start unmutes and plays it if music is on, and the onToggleMusic event mutes or resumes it while
 * the component is enabled.
 */
using UnityEngine;

public class Audio_MusicPlayer : MonoBehaviour 
{
	private AudioSource 					m_audio;
	
	#region Default Unity Functions		
	// ------------- Default Unity Functions ------------- //
	
	private void Awake()
	{
		m_audio 		= GetComponent<AudioSource>();
		m_audio.mute 	= true;
	}

	private void OnEnable()
	{
		GUI_Ingame_PauseMenu.onToggleMusic += HandleMusicToggle;
	}

	private void OnDisable()
	{
		GUI_Ingame_PauseMenu.onToggleMusic -= HandleMusicToggle;
	}

	private void OnDestroy()
	{
	}

	// Use this for initialization
	private void Start () 
	{	
		if(GUI_Ingame_PauseMenu.Instance.MusicOn)
		{
			m_audio.mute = false;
			m_audio.Play();
		}
	}
	
	#endregion
	
	public void HandleMusicToggle(bool state)
	{
		m_audio.mute 		= !state;
		if(state && !m_audio.isPlaying)
			m_audio.Play();
	}
}
