/*
 * A health pickup that heals the player only while below max health, plays its effects and hides
 * itself. It comes back when the death camera reports it has been disabled, so the pickup is
 * available again after each respawn.
 */
using UnityEngine;

public class Level_HealthPickup : MonoBehaviour 
{

	//PUBLIC MEMBERS ----------------------
	public int amount = 20;
	public float addHealthTime = 2.0f;
	public AudioSource pickupAudio;
	public ParticleSystem pickupParticles;

	void Awake()
	{
		// Unparenting lets the particles keep playing after this object is deactivated on pickup.
		pickupParticles.transform.parent = null;
	}

	void OnEnable()
	{ 
		
	}
	void OnDisable()
	{ 
		
	}
	void OnDestroy ()
	{ 
		if(Player_Health.Instance.deathCamera)
		{
			Player_Health.Instance.deathCamera.onDisableCamera -= HandlePlayerRespawn;
		}
	}
	void Start () 
	{ 
		Player_Health.Instance.deathCamera.onDisableCamera += HandlePlayerRespawn;
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player") && Player_Health.Instance.CurHealth < Player_Health.Instance.maxHealth)
		{
			Player_Health.Instance.OnHealthPickup(amount, addHealthTime);
			// Audio and particles start only if the audio isn't already playing, but healing and
			// hiding happen either way.
			if(!pickupAudio.isPlaying)
			{
				pickupAudio.Play();
				pickupParticles.Play();
			}
			Audio_PlayerTauntController.Instance.PlayHealthPickup();
			gameObject.SetActive(false);
		}
	}

	private void HandlePlayerRespawn()
	{
		gameObject.SetActive(true);
	}
}
