/*
 * Creates inactive enemy instances from prefabs and hands them out through a queue. A parallel
 * list keeps the original set, so ResetSpawner can refill the queue with the same instances in the
 * same order. Its spawn events are raised through the public OnSpawnStarted and OnSpawnComplete
 * methods. spawnPosition falls back to the spawner's own transform.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class Enemy_Spawner : MonoBehaviour
{
	public delegate void SpawnEventHandler ();
	public event SpawnEventHandler onSpawnStarted;
	public event SpawnEventHandler onSpawnComplete;

	public enum SpawnerType
	{
		Default,
		Bus,
		Chopper,
		Drone
	}

	public GameObject[] enemyPrefabs;

	public Transform spawnPosition;
	public Transform moveTaget;

	[HideInInspector]
	public SpawnerType spawnerType = SpawnerType.Default;

	/// <summary>
	/// Enemies not yet handed out; other code reads it through SpawnQueue.
	/// </summary>
	protected Queue<Enemy_Controller_Base> m_spawnQueue;
	public Queue<Enemy_Controller_Base> SpawnQueue
	{
		get{ return m_spawnQueue; }
	}

	protected List<Enemy_Controller_Base> m_backupSpawnQueue;
	
	private void Awake ()
	{
		m_spawnQueue = new Queue<Enemy_Controller_Base> ();
		m_backupSpawnQueue = new List<Enemy_Controller_Base>();

		if (spawnPosition == null)
		{
			spawnPosition = transform;
		}
	}
	
	private void OnEnable ()
	{
		
	}
	
	private void OnDisable ()
	{
		
	}

	private void OnDestroy ()
	{
		
	}

	private void Start ()
	{
	}

	private void Update ()
	{
		
	}

	public void OnSpawnStarted ()
	{
		if (onSpawnStarted != null)
		{
			onSpawnStarted ();
		}
	}

	public void OnSpawnComplete ()
	{
		if (onSpawnComplete != null)
		{
			onSpawnComplete ();
		}
	}

	/// <summary>
	/// Null prefabs are skipped, and every other prefab must carry an Enemy_Controller_Base. Each
	/// instance is linked back to this spawner, queued, recorded and deactivated; the method
	/// returns how many were queued.
	/// </summary>
	public int CreateEnemies ()
	{
		m_spawnQueue.Clear ();
		m_backupSpawnQueue.Clear ();

		foreach (GameObject prefab in enemyPrefabs)
		{
			if (prefab != null)
			{
				GameObject enemy = Instantiate (prefab, transform.position, transform.rotation) as GameObject;
				Enemy_Controller_Base enemyController = enemy.GetComponent<Enemy_Controller_Base> ();

				enemyController.spawner = this;
				m_spawnQueue.Enqueue (enemyController);
				m_backupSpawnQueue.Add (enemyController);

				enemy.SetActive (false);
			}
		}

		return m_spawnQueue.Count;
	}

	/// <summary>
	/// Three created, two dequeued, then reset gives a queue of three again, in creation order.
	/// </summary>
	public void ResetSpawner ()
	{
		m_spawnQueue.Clear ();

		for (int i = 0; i < m_backupSpawnQueue.Count; i++)
		{
			m_spawnQueue.Enqueue (m_backupSpawnQueue[i]);
		}
	}
}
