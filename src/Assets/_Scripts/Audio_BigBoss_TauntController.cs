/*
 * Shows a boss portrait while a random taunt clip plays, and hides it once the audio ends.
 * PlayTaunt picks a random clip from the array for the requested kind, plays it and shows the
 * image. The None kind stops the audio and hides the image. Update watches the AudioSource each
 * frame and returns to None when playback finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class Audio_BigBoss_TauntController : MonoBehaviour 
{
	public enum BossTauntState
	{
		None,
		NoNo,
		YouCannot,
		Story,
	}



	public Image 							bossGUI;
	public AudioSource 						tauntAudio;
	
	public AudioClip[] 						noClips;	
	public AudioClip[] 						youCannotClips;
	public AudioClip[] 						storyClips;

	


	private BossTauntState 					m_state;



	#region Default Unity Functions		
	// ------------- Default Unity Functions ------------- //
	
	private void Awake()
	{
		// Starts hidden and silent, however the image was left in the scene.
		PlayTaunt(BossTauntState.None);
	}

	private void OnEnable()
	{

	}

	private void OnDisable()
	{

	}

	private void OnDestroy()
	{

	}

	// Use this for initialization
	private void Start () 
	{	
	}
	
	// Update is called once per frame
	private void Update () 
	{
		// Checking m_state keeps this from hiding the image again every frame while nothing is
		// playing.
		if(!tauntAudio.isPlaying && m_state != BossTauntState.None)
		{
			m_state 			= BossTauntState.None;
			bossGUI.enabled 	= false;
			bossGUI.gameObject.SetActive(false);
		}
	}
	
	#endregion

	public void PlayTaunt(BossTauntState state)
	{
		switch(state)
		{
			case BossTauntState.None		:
				if(tauntAudio.isPlaying)
				{
					tauntAudio.Stop();
				}

				m_state 				= BossTauntState.None;
				bossGUI.enabled 		= false;
				bossGUI.gameObject.SetActive(false);
				break;
			case BossTauntState.NoNo		:
				// The int overload of Random.Range excludes its upper bound, so any clip in the
				// array can be picked. An empty array yields index 0 and throws.
				tauntAudio.clip 		= noClips[Random.Range(0, noClips.Length)];
				tauntAudio.Play();
				m_state 				= BossTauntState.NoNo;
				bossGUI.enabled 		= true;
				bossGUI.gameObject.SetActive(true);
				break;
			case BossTauntState.YouCannot	:
				tauntAudio.clip 		= youCannotClips[Random.Range(0, youCannotClips.Length)];
				tauntAudio.Play();
				m_state 				= BossTauntState.YouCannot;
				bossGUI.enabled 		= true;
				bossGUI.gameObject.SetActive(true);
				break;
			case BossTauntState.Story		:
				tauntAudio.clip 		= storyClips[Random.Range(0, storyClips.Length)];
				tauntAudio.Play();
				m_state 				= BossTauntState.Story;
				bossGUI.enabled 		= true;
				bossGUI.gameObject.SetActive(true);
				break;
		}
	}
}
