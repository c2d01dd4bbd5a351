/*
 * Marks a respawn location: SetRespawnPoint registers it with Level_Manager, and SpawnPlayer moves
 * the cached player and main camera to it.
 */
using UnityEngine;

public class Player_Spawner : MonoBehaviour
{
	Transform m_player;
	TP_Camera m_mainCam;

	void Awake()
	{
		m_player = FindObjectOfType<TP_Controller>().transform;
		m_mainCam = FindObjectOfType<TP_Camera>();
	}

	void OnEnable()
	{
		
	}
	
	void OnDisable()
	{
	}
	
	void OnDestroy()
	{
		
	}


	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}
	
	public void SetRespawnPoint()
	{
		Level_Manager.Instance.SetPlayerSpawner(this);
	}
	
	public void SpawnPlayer()
	{
		if(m_mainCam != null)
		{
			m_mainCam.transform.position = -transform.forward;
			m_mainCam.transform.rotation = transform.rotation;
		}
		
		else
		{
			// When a cached reference is missing, SpawnPlayer is retried after 0.1 s; the
			// IsInvoking check keeps at most one retry pending.
			if(!IsInvoking("RetrySpawn"))
			{
				Invoke("RetrySpawn", 0.1f);
			}		
		}
		
		if(m_player != null)
		{
			m_player.position = transform.position;
			m_player.rotation = transform.rotation;
		}
		
		else
		{
			if(!IsInvoking("RetrySpawn"))
			{
				Invoke("RetrySpawn", 0.1f);
			}
		}
	}
	
	void RetrySpawn()
	{
		SpawnPlayer();
	}
}
