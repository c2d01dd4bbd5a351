using UnityEngine;

public class Level_EnemySpawner_Bus : MonoBehaviour {

	//PUBLIC MEMBERS ----------------------
	public Enemy_Spawner enemySpawner;

	//MONODEVELOP METHODS ---------------------
	void Awake()
	{
		//the room leaves this spawner's enemies to the bus
		enemySpawner.spawnerType = Enemy_Spawner.SpawnerType.Bus;
	}
	void OnEnable()
	{
		enemySpawner.onSpawnComplete += HandleSpawnComplete;
	}
	void OnDisable()
	{
		enemySpawner.onSpawnComplete -= HandleSpawnComplete;
	}

//METHODS ---------------------------------
	public void Init()
	{
		//the first passenger gets off, the others follow one by one
		Level_Manager.Instance.CurrentRoom.SpawnEnemy(enemySpawner);
	}

	private void HandleSpawnComplete()
	{
		Level_Manager.Instance.CurrentRoom.SpawnEnemy(enemySpawner);
	}
}
