/*
 * Keycard pickup. Spawn places the card and marks it as dropped, and the caller activates it. When
 * a Player touches it, the card raises onPickup, plays its sound and deactivates itself.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class Level_Lobby_Keycard : MonoBehaviour 
{
	public delegate void EventHandler();

	public event EventHandler onPickup;

	public AudioSource pickupAudio;

	private bool m_spawned = false;

	public bool Spawned
	{
		get { return m_spawned; }
	}

	private void Awake()
	{
		// The audio source is unparented so its sound keeps playing after the card deactivates on
		// pickup.
		pickupAudio.transform.parent = null;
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
	
	private void Start() 
	{
    }

	private void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player"))
		{
			OnPickup();
			pickupAudio.Play();
			gameObject.SetActive(false);
		}
    }

	public void Spawn(Vector3 pos)
	{
		transform.position = pos;
		// Spawn does not activate the object. The caller does that.
		m_spawned = true;
	}

	private void OnPickup()
	{
		if(onPickup != null)
		{
			onPickup();
		}
	}
}
