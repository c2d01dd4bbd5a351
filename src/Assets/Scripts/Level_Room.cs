/*
 * Each room creates its enemies from its spawners when it starts, adding up how many must die to
 * clear it. When the player enters, it becomes the current room, closes its doors, spawns one
 * enemy per basic spawner and wakes fixed, chopper and bus enemies. RequestEnemySpawn refills a
 * basic spawner or asks a chopper for its next wave when an enemy leaves. CheckRoomCleared reports
 * clearance to Level_Manager, which opens the doors. ResetRoom takes the room back to its
 * pre-entry state.
 */
using System.Collections.Generic;
using UnityEngine;

public class Level_Room : MonoBehaviour 
{
	//NESTED CLASSES --------------------------
	[System.Serializable]
	public class Door
	{
		public GameObject gameObject;
		public Animator doorAnimator;
		public AudioSource doorAudio;
	}

	//PUBLIC MEMBERS ----------------------
	public bool cleared;
	public Enemy_Spawner[] enemySpawners;
	public Level_EnemySpawner_Chopper[] chopperSpawners;
	public Level_EnemySpawner_Bus[] busSpawners;
	public Enemy_Controller_Base[] nonSpawnableEnemies;
	public Level_Room.Door[] doors;
	public AudioClip[] doorOpenClips;
	public AudioClip[] doorCloseClips;
	public int enemiesKilled;

	
	//MEMBER FIELDS -----------------------
	private int m_closeAnimationHash;
	/// <summary>
	/// m_enemyList and m_healthList hold the live enemies and their health scripts side by side.
	/// Entries are added and removed together.
	/// </summary>
	private List<Enemy_Controller_Base> m_enemyList;
	private List<Enemy_Health_Base> m_healthList;
	private int m_totalEnemies;
	private int m_spawnedEnemies;
	private Vector3[] m_nonSpawnableEnemyPositions;

	//PROPERTIES ------------------------
	public List<Enemy_Controller_Base> EnemyList
	{
		get{return m_enemyList;}
	}
	public List<Enemy_Health_Base> HealthList
	{
		get{return m_healthList;}
		set{m_healthList = value;}
	}
	public int TotalEnemies
	{
		get{return m_totalEnemies;}
	}

	void Awake()
	{
		// Awake sets each door's "close" flag to false and plays a random open clip on each door
		// that has audio.
		m_closeAnimationHash = Animator.StringToHash("close");
		foreach(Door door in doors)
		{
			door.doorAnimator.SetBool(m_closeAnimationHash, false);
			if(door.doorAudio != null)
			{
				door.doorAudio.clip = doorOpenClips[Random.Range(0, doorOpenClips.Length)];
				door.doorAudio.Play();
			}
		}
	}
	void OnEnable()
	{ 
		
	}
	void OnDisable()
	{ 
		
	}
	void OnDestroy ()
	{ 
		
	}
	void Start () 
	{
		InitRoom();
	}
	void Update () 
	{
		
	}

//METHODS ---------------------------------
	public void SpawnEnemy(Enemy_Spawner spawner)
	{
		Enemy_Controller_Base newEnemy = null;
		// An empty spawner queue means that spawner is exhausted, so nothing is added or placed.
		if(spawner.SpawnQueue.Count > 0)
		{
			newEnemy = spawner.SpawnQueue.Dequeue();
			m_enemyList.Add(newEnemy);
			m_healthList.Add(newEnemy.healthScript);
		}
		else
		{
			return;
		}
		if(m_spawnedEnemies <= m_totalEnemies)
		{
			// The enemy is placed at the spawner's position facing its move target, then activated
			// and counted.
			newEnemy.transform.position = spawner.spawnPosition.position;
			newEnemy.transform.rotation = Quaternion.LookRotation(spawner.moveTaget.position - newEnemy.transform.position);
			newEnemy.gameObject.SetActive(true);
			newEnemy.Spawn(spawner);
			m_spawnedEnemies++;
		}
	}

	public bool CheckRoomCleared()
	{
		// The room is cleared once enemiesKilled reaches the total InitRoom counted. Chopper
		// spawners are shut off before Level_Manager handles the clear.
		if(enemiesKilled >= m_totalEnemies)
		{
			for(int i = 0; i < chopperSpawners.Length; i++)
			{
				chopperSpawners[i].DisableObject();
			}
			Level_Manager.Instance.SetRoomCleared(this);
			return true;
		}
		return false;
	}

	public void RequestEnemySpawn(Enemy_Health_Base healthScript)
	{
		//stop events if the room has been cleared on the last kill
		if(cleared)
		{
			for(int i = 0; i < chopperSpawners.Length; i++)
			{
				chopperSpawners[i].DisableObject();
			}
			return;
		}

		Enemy_Controller_Base enemy = null;
		// The search continues to the end, so if several entries share the health script, the last
		// one is used.
		for(int i = 0; i < m_enemyList.Count; i++)
		{
			if(m_enemyList[i].healthScript == healthScript)
			{
				enemy = m_enemyList[i];
			}
		}

		if(enemy != null && m_enemyList.Contains(enemy))
		{
			m_healthList.Remove(healthScript);
			m_enemyList.Remove(enemy);
			
			if(enemy.spawner != null)
			{
				//if enemy spawner is a basic spawner
				if(enemy.spawner.spawnerType == Enemy_Spawner.SpawnerType.Default)
				{
					SpawnEnemy(enemy.spawner);
				}
				else if(enemy.spawner.spawnerType == Enemy_Spawner.SpawnerType.Chopper)
				{
					for(int i = 0; i < chopperSpawners.Length; i++)
					{
						for(int j = 0; j < chopperSpawners[i].enemySpawners.Length; j++)
						{
							if(enemy.spawner == chopperSpawners[i].enemySpawners[j])
							{
								chopperSpawners[i].RequestNextWave();
							}
						}
					}
				}
			}
		}	
	}

	public void CloseDoor()
	{
		for(int i = 0; i < doors.Length; i++)
		{
			doors[i].doorAnimator.SetBool(m_closeAnimationHash, true);
			if(doors[i].doorAudio != null)
			{
				doors[i].doorAudio.clip = doorCloseClips[Random.Range(0, doorCloseClips.Length)];
				doors[i].doorAudio.Play();
			}
		}
	}

	public void OpenDoor()
	{
		for(int i = 0; i < doors.Length; i++)
		{
			doors[i].doorAnimator.SetBool(m_closeAnimationHash, false);
			if(doors[i].doorAudio != null)
			{
				doors[i].doorAudio.clip = doorOpenClips[Random.Range(0, doorOpenClips.Length)];
				doors[i].doorAudio.Play();
			}
		}
	}

	/// <summary>
	/// Called from Start. Example: spawners creating 3 and 2 enemies plus one fixed enemy give
	/// m_totalEnemies = 6. Chopper and bus spawners stay inactive until ActivateRoom.
	/// </summary>
	public void InitRoom()
	{
		//instantiate lists
		m_enemyList = new List<Enemy_Controller_Base>();
		m_healthList = new List<Enemy_Health_Base>();

		//reset enemy count
		m_totalEnemies = 0;
		m_spawnedEnemies = 0;

		//create enemies
		foreach(Enemy_Spawner spawner in enemySpawners)
		{
			m_totalEnemies += spawner.CreateEnemies();
		}

		//create chopper enemies
		if(chopperSpawners != null)
		{
			for(int i = 0; i < chopperSpawners.Length; i++)
			{
				for(int j = 0; j < chopperSpawners[i].enemySpawners.Length; j++)
				{
					m_totalEnemies += chopperSpawners[i].enemySpawners[j].CreateEnemies();
				}
				chopperSpawners[i].gameObject.SetActive(false);
			}
		}

		//create bus enemies
		if(busSpawners != null)
		{
			for(int i = 0; i < busSpawners.Length; i++)
			{
				m_totalEnemies += busSpawners[i].enemySpawner.CreateEnemies();
				busSpawners[i].gameObject.SetActive(false);
			}
		}

		//instantiate non-spawnable enemies
		if(nonSpawnableEnemies != null)
		{
			// Starting positions are stored so ResetRoom can put fixed enemies back.
			m_nonSpawnableEnemyPositions = new Vector3[nonSpawnableEnemies.Length];
			for(int i = 0; i < nonSpawnableEnemies.Length; i++)
			{
				m_enemyList.Add(nonSpawnableEnemies[i]);
				m_healthList.Add(nonSpawnableEnemies[i].healthScript);
				m_totalEnemies++;
				m_nonSpawnableEnemyPositions[i] = nonSpawnableEnemies[i].transform.position;
				nonSpawnableEnemies[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Resets the room.
	/// </summary>
	public void ResetRoom()
	{
		m_spawnedEnemies = 0;
		// Live enemies are hidden only if the player was mid-fight in this room. m_totalEnemies
		// keeps the value InitRoom computed.
		if(Level_Manager.Instance.CurrentRoom == this && !cleared)
		{
			for(int i = 0; i < m_enemyList.Count; i++)
			{
				if(m_enemyList[i].healthScript.corrodedStatusEffect != null)
					m_enemyList[i].healthScript.corrodedStatusEffect.ResetStatusEffect();
				if(m_enemyList[i].healthScript.frozenStatusEffect != null)
					m_enemyList[i].healthScript.frozenStatusEffect.ResetStatusEffect();
				if(m_enemyList[i].healthScript.shockedStatusEffect != null)
					m_enemyList[i].healthScript.shockedStatusEffect.ResetStatusEffect();
				m_enemyList[i].healthScript.ragdoll.gameObject.SetActive(false);
				m_enemyList[i].healthScript.SetIsTargetable(false);
				m_enemyList[i].gameObject.SetActive(false);
			}
			Level_Manager.Instance.SetCurrentRoom(null);
		}
		m_enemyList.Clear();
		m_healthList.Clear();
		
		for(int i = 0; i < enemySpawners.Length; i++)
		{
			enemySpawners[i].ResetSpawner();
		}
		for(int i = 0; i < busSpawners.Length; i++)
		{
			busSpawners[i].enemySpawner.ResetSpawner();
		}
		for(int i = 0; i < chopperSpawners.Length; i++)
		{
			for(int j = 0; j < chopperSpawners[i].enemySpawners.Length; j++)
			{
				chopperSpawners[i].DisableObject();
				chopperSpawners[i].enemySpawners[j].ResetSpawner();
			}
		}
		
		// Fixed enemies are moved back, respawned and added to the lists again, ready for the next
		// ActivateRoom.
		for(int i = 0; i < nonSpawnableEnemies.Length; i++)
		{
			nonSpawnableEnemies[i].transform.position = m_nonSpawnableEnemyPositions[i];	
			nonSpawnableEnemies[i].healthScript.Spawn();

			m_enemyList.Add(nonSpawnableEnemies[i]);
			m_healthList.Add(nonSpawnableEnemies[i].healthScript);
		}

		OpenDoor();
	}

	public void ActivateRoom()
	{
		// Only the first enemy of each basic spawner is placed here. Later ones come through
		// RequestEnemySpawn or the fence spawner's completion event.
		enemiesKilled = 0;
		Level_Manager.Instance.SetCurrentRoom(this);
		CloseDoor();
		
		//spawn
		for(int i = 0; i < enemySpawners.Length; i++)
		{
			SpawnEnemy(enemySpawners[i]);
		}

		//activate non-spawnable enemies
		if(nonSpawnableEnemies != null)
		{
			for(int i = 0; i < nonSpawnableEnemies.Length; i++)
			{
				nonSpawnableEnemies[i].healthScript.SetIsTargetable(true);
				nonSpawnableEnemies[i].gameObject.SetActive(true);
				nonSpawnableEnemies[i].SetIdle();
			}
		}

		//activate chopper spawners
		if(chopperSpawners != null)
		{
			for(int i = 0; i < chopperSpawners.Length; i++)
			{
				chopperSpawners[i].gameObject.SetActive(true);
				chopperSpawners[i].Init();
			}
		}

		//activate bus spawners
		if(busSpawners != null)
		{
			for(int i = 0; i < busSpawners.Length; i++)
			{
				busSpawners[i].gameObject.SetActive(true);
				busSpawners[i].Init();
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player") && !cleared)
		{
			// Re-entering the current room, or entering a cleared one, does not activate it again.
			if(Level_Manager.Instance.CurrentRoom != this)
			{
				ActivateRoom();
			}
		}
	}
}
