/*
 * Mutes every AudioSource on its GameObject until Start applies the pause menu's sound setting.
 * After that, onToggleSound mutes or unmutes them all together.
 */
using UnityEngine;

public class Audio_SoundSource : MonoBehaviour 
{
	private AudioSource[] 					m_audio;
	
	#region Default Unity Functions		
	// ------------- Default Unity Functions ------------- //
	
	private void Awake()
	{
		m_audio 	= GetComponents<AudioSource>();
		for(int i = 0; i < m_audio.Length; ++i)
		{
			m_audio[i].mute 	= true;
		}
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
	}

	private void OnDestroy()
	{
		GUI_Ingame_PauseMenu.onToggleSound		-= HandleSoundToggle;
	}

	// Use this for initialization
	private void Start () 
	{	
		if(GUI_Ingame_PauseMenu.Instance.SoundOn)
		{
			for(int i = 0; i < m_audio.Length; ++i)
			{
				m_audio[i].mute 	= false;
			}
		}
		
		// Subscribing here and unsubscribing only in OnDestroy keeps the object following the
		// setting even while it is disabled.
		GUI_Ingame_PauseMenu.onToggleSound		+= HandleSoundToggle;
	}
	
	#endregion
	
	public void HandleSoundToggle(bool state)
	{
		for(int i = 0; i < m_audio.Length; ++i)
		{
			m_audio[i].mute 	= !state;
		}
	}
}
