/*
 * Keeps two flags in step with one Enemy_Spawner's start and complete events, and on completion
 * asks the current room to spawn from that spawner. Subscriptions follow the enable state, so
 * enemySpawner must be assigned before the object is first enabled.
 */
using UnityEngine;

public class Level_EnemySpawner_Fence : MonoBehaviour {

	//MEMBER FIELDS -------------------------
	public Enemy_Spawner enemySpawner;
	private bool m_spawnStarted;
	private bool m_spawnComplete;
	private Transform m_transform;

	void Awake()
	{
		//cache component references
		m_transform = transform;

		m_spawnStarted = false;
		m_spawnComplete = false;
	}
	void OnEnable()
	{
		enemySpawner.onSpawnStarted += HandleSpawnStarted;
		enemySpawner.onSpawnComplete += HandleSpawnComplete;
	}

	void OnDisable()
	{
		enemySpawner.onSpawnStarted -= HandleSpawnStarted;
		enemySpawner.onSpawnComplete -= HandleSpawnComplete;
	}

	void OnDestroy () 
	{ 
		
	}
	void Start () 
	{ 
		
	}
	void Update()
	{

	}

	public void Init()
	{
		m_spawnStarted = false;
		m_spawnComplete = false;
	}
	
	private void HandleSpawnStarted()
	{
		m_spawnStarted = true;
		m_spawnComplete = false;
	}

	private void HandleSpawnComplete()
	{
		m_spawnComplete = true;
		// Needs Level_Manager to have a current room when the spawner finishes;
		// Level_Room.SpawnEnemy does nothing if this spawner's queue is already empty.
		Level_Manager.Instance.CurrentRoom.SpawnEnemy(enemySpawner);
	}
}
