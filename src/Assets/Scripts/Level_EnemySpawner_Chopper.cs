using UnityEngine;

public class Level_EnemySpawner_Chopper : MonoBehaviour {

	//PUBLIC MEMBERS ----------------------
	public Enemy_Spawner[] enemySpawners;
	public float flyInTime = 3.0f;

	//MEMBER FIELDS -----------------------
	private int m_waveEnemiesAlive;

	//MONODEVELOP METHODS ---------------------
	void Awake()
	{
		//the room asks this chopper for the next wave when one of its enemies is killed
		for(int i = 0; i < enemySpawners.Length; i++)
		{
			enemySpawners[i].spawnerType = Enemy_Spawner.SpawnerType.Chopper;
		}
	}
	void OnDisable()
	{
		CancelInvoke("ReleaseWave");
	}

//METHODS ---------------------------------
	public void Init()
	{
		m_waveEnemiesAlive = 0;
		CancelInvoke("ReleaseWave");
		Invoke("ReleaseWave", flyInTime);
	}

	public void RequestNextWave()
	{
		m_waveEnemiesAlive--;
		if(m_waveEnemiesAlive <= 0)
		{
			if(HasEnemiesLeft())
			{
				Invoke("ReleaseWave", flyInTime);
			}
			else
			{
				DisableObject();
			}
		}
	}

	public void DisableObject()
	{
		CancelInvoke("ReleaseWave");
		gameObject.SetActive(false);
	}

	private void ReleaseWave()
	{
		//one enemy from each of the chopper's spawners
		m_waveEnemiesAlive = 0;
		for(int i = 0; i < enemySpawners.Length; i++)
		{
			if(enemySpawners[i].SpawnQueue.Count > 0)
			{
				Level_Manager.Instance.CurrentRoom.SpawnEnemy(enemySpawners[i]);
				m_waveEnemiesAlive++;
			}
		}
	}

	private bool HasEnemiesLeft()
	{
		for(int i = 0; i < enemySpawners.Length; i++)
		{
			if(enemySpawners[i].SpawnQueue.Count > 0)
			{
				return true;
			}
		}
		return false;
	}
}
