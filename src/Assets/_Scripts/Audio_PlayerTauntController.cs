/*
 * A singleton that voices the player's reactions to game events. Each Play method runs only when
 * the taunt AudioSource is silent and a random roll passes its chance; it then loads a random clip
 * from its array and plays it. Respawn lines skip the roll, health lines start after 0.3 s, and
 * some hits trigger a fart effect with a delayed voice line instead.
 */
using UnityEngine;

public class Audio_PlayerTauntController : MonoBehaviour 
{
	private static Audio_PlayerTauntController 	m_instance;
	
	public AudioSource					tauntAudio;
	
	public AudioClip[]					betterRunClips;
	public ParticleSystem				fartParticles;
	public AudioSource					fartAudio;
	public AudioClip[]					fartClips;
	public AudioClip[]					fartVoiceClips;
	public AudioClip[]					hitClips;
	public AudioClip[]					enemySightedClips;
	public AudioClip[]					enemyKilledClips;
	public AudioClip[]					respawnClips;
	public AudioClip[]					healthPickupClips;
	
	public float						betterRunChance		= 0.2f;
	public float						fartOnHitChance 	= 0.2f;
	public float						fartVoiceDelay		= 1.5f;
	public float						hitAudioChance		= 0.1f;
	public float						enemySightedChance	= 0.1f;
	public float						enemyKilledChance	= 0.1f;
	public float						healthClipChance	= 0.5f;

	public static Audio_PlayerTauntController Instance
	{
		get { return m_instance; }
	}
	
	#region Default Unity Functions		
	// ------------- Default Unity Functions ------------- //
	
	private void Awake()
	{
		if(m_instance == null)
		{
			m_instance 			= this;
		}
		else
		{
			// A second instance destroys its whole GameObject, so Instance keeps pointing at the
			// first one.
			Destroy(gameObject);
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

	}

	// Use this for initialization
	private void Start () 
	{
	
	}
	
	// Update is called once per frame
	private void Update () 
	{
	
	}
	
	#endregion
	
	public void PlayEnemyPanic()
	{
		// Random.value lies in 0–1, so a betterRunChance of 0.2 lets about one call in five
		// through while nothing is playing.
		if(!tauntAudio.isPlaying && Random.value <= betterRunChance)
		{
			tauntAudio.clip		= betterRunClips[Random.Range(0, betterRunClips.Length)];
			tauntAudio.Play();
		}
	}
	
	public void PlayerHit()
	{
		if(!tauntAudio.isPlaying && Random.value <= hitAudioChance)
		{
			// This roll sits inside the hit roll. With the defaults of 0.1 and 0.2, a hit farts
			// about 2% of the time and plays a hit line about 8% of the time.
			if(Random.value <= fartOnHitChance)
			{
				fartParticles.Play();
				fartAudio.clip 		= fartClips[Random.Range(0, fartClips.Length)];
				fartAudio.Play();

				tauntAudio.clip 	= fartVoiceClips[Random.Range(0, fartVoiceClips.Length)];
				// The fart sound plays on its own source at once, and the voice line follows after
				// fartVoiceDelay seconds.
				tauntAudio.PlayDelayed(fartVoiceDelay);
			}
			else
			{
				tauntAudio.clip 	= hitClips[Random.Range(0, hitClips.Length)];
				tauntAudio.Play();
			}
		}
	}
	
	public void PlayHealthPickup()
	{
		if(!tauntAudio.isPlaying && Random.value <= healthClipChance)
		{
			tauntAudio.clip 		= healthPickupClips[Random.Range(0, healthPickupClips.Length)];
			tauntAudio.PlayDelayed(0.3f);
		}
	}
	
	public void PlayEnemySighted()
	{
		if(!tauntAudio.isPlaying && Random.value <= enemySightedChance)
		{
			tauntAudio.clip 		= enemySightedClips[Random.Range(0, enemySightedClips.Length)];
			tauntAudio.Play();
		}
	}

	public void PlayEnemyKilled()
	{
		if(!tauntAudio.isPlaying && Random.value <= enemyKilledChance)
		{
			tauntAudio.clip 		= enemyKilledClips[Random.Range(0, enemyKilledClips.Length)];
			tauntAudio.Play();
		}
	}

	public void PlayPlayerRespawn()
	{
		if(!tauntAudio.isPlaying)
		{
			tauntAudio.clip 		= respawnClips[Random.Range(0, respawnClips.Length)];
			tauntAudio.Play();
		}
	}
}
