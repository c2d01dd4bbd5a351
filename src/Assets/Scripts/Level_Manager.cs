/*
 * Scene-wide singleton that sets up shared static registries and a pool of 12 explosions, then
 * restores or starts progress. If a save exists for this scene index, it restores cleared rooms,
 * objectives, the spawn point and unlocked weapons. Otherwise it starts at objective 0 and spawner
 * 0 and saves. Other scripts read CurrentRoom, report cleared rooms, and advance objectives and
 * spawn points through its methods. OnDestroy empties the static lists and drops the pool, so the
 * next level's Awake rebuilds it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Level_Manager : MonoBehaviour 
{
	//DELEGATES/EVENTS --------------------
	public delegate void RoomClearedEvent(Level_Room room);
	public event RoomClearedEvent onRoomCleared;

	//ENUMERATIONS ------------------------
	public enum GameState
	{
		Play,
		Pause,
		SwitchWeapon,
		GameOver,
		Cutscene,
		Chopper
	}

	//PUBLIC MEMBERS ----------------------
	public int nexLevelID = 3;
	[HideInInspector]
	public GameState gameState;
	public static List<IDestructible> destructibles;
	public static List<ITargetable<Collider>> targetables;
	public static List<ILevelObjectStatusEffect> objectStatusEffects;
	public static Level_Explosion[] explosions;
	public Player_WeaponController weaponController;
	public Player_Spawner[] playerSpawnPoints;
	public Level_Room[] roomList;
	public Level_Objective[] objectiveList;
	public GUI_Ingame_ObjectiveText objectiveGUI;
	public GUI_Ingame_ObjectiveIcon objectiveIcon;
	public GameObject explosionPrefab;

	//MEMBER FIELDS -----------------------
	private Level_Room m_currentRoom;
	private Level_Objective m_curObjective;
	private int m_curObjectiveID;
	private int m_curPlayerSpawnerID;
	private int m_lastWeaponUnlockID;
	private static Level_Manager g_instance;

	//PROPERTIES --------------------------------
	public static Level_Manager Instance
	{
		get{return g_instance;}
	}
	public Level_Room CurrentRoom
	{
		get{return m_currentRoom;}
	}
	public Level_Objective CurObjective
	{
		get{return m_curObjective;}
	}
	public int CurrentPlayerSpawnerID
	{
		get{return m_curPlayerSpawnerID;}
	}

	//MONODEVELOP METHODS ---------------------
	void Awake()
	{ 
		//cache component references
		if(g_instance == null)
		{
			// Only the first instance becomes Instance. A later one still runs the rest of Awake.
			g_instance = this;
		}
		gameState = GameState.Play;

		//initialize lists
		if(destructibles == null)
		{
			destructibles = new List<IDestructible>();
		}
		if(targetables == null)
		{
			targetables = new List<ITargetable<Collider>>();
		}
		if(explosions == null)
		{
			// The pool is built once while explosions is null. OnDestroy nulls it so the next
			// scene's manager creates a new pool from its own prefab.
			explosions = new Level_Explosion[12];
			for(int i = 0; i < explosions.Length; i++)
			{
				GameObject obj = (GameObject)Instantiate(explosionPrefab);
				obj.SetActive(false);
				explosions[i] = obj.GetComponent<Level_Explosion>();
			}
		}

		m_curPlayerSpawnerID = 0;
		m_lastWeaponUnlockID = 0;
		m_curObjectiveID = 0;

		for(int i = 0; i < roomList.Length; i++)
		{
			roomList[i].cleared = false;
		}

		SaveData save = null;
		if(SaveGame_Serializer.Instance != null)
			save = SaveGame_Serializer.Instance.Load();
		if(save != null)
		{
			m_lastWeaponUnlockID = save.lastUnlockedWeaponID;
			// If weaponPrefabs is empty, the clamp range is 0 to -1 and any saved value of 0 or
			// more becomes -1, so the check below skips spawning weapons.
			m_lastWeaponUnlockID = Mathf.Clamp(m_lastWeaponUnlockID, 0, weaponController.weaponPrefabs.Length-1);
			if(m_lastWeaponUnlockID >= 0)
				weaponController.SpawnUnlockedWeapons(m_lastWeaponUnlockID);

			// The save belongs to this scene only when its levelID equals the loaded scene index.
			// Otherwise only the weapon unlocks carry over.
			if(save.levelID == Application.loadedLevel)
			{
				//mark completed sectors
				for(int i = 0; i < save.clearedSectorIDs.Length; i++)
				{
					// Cleared flags map to rooms by index, so roomList must keep the saved order
					// and be at least as long as clearedSectorIDs.
					roomList[i].cleared = save.clearedSectorIDs[i];
				}

				if(objectiveList != null && objectiveList.Length > 0)
				{
					//set objective
					m_curObjectiveID = save.objectiveID;

					//mark completed objectives
					m_curObjective = objectiveList[m_curObjectiveID];
					// Every objective before the saved one is marked complete. The saved one
					// becomes active.
					for(int i = 0; i < objectiveList.Length; i++)
					{
						if(i < m_curObjectiveID)
						{
							objectiveList[i].SetComplete();
						}
					}

					objectiveGUI.SetText(m_curObjective.objectiveText);
					objectiveList[m_curObjectiveID].SetActive();
				}

				//set player spawner
				m_curPlayerSpawnerID = save.currentPlayerSpawnerID;
				if(playerSpawnPoints != null && playerSpawnPoints.Length > 0)
				{
					// m_curPlayerSpawnerID already holds the saved index, so this call leaves it
					// unchanged because SetPlayerSpawner only moves forward.
					SetPlayerSpawner(playerSpawnPoints[m_curPlayerSpawnerID]);
					playerSpawnPoints[m_curPlayerSpawnerID].SpawnPlayer();
				}
			}
			else
			{
				if(objectiveList != null && objectiveList.Length > 0)
				{
					m_curObjective = objectiveList[m_curObjectiveID];
					objectiveGUI.SetText(m_curObjective.objectiveText);
					objectiveList[m_curObjectiveID].SetActive();
				}
				if(playerSpawnPoints != null && playerSpawnPoints.Length > 0)
					playerSpawnPoints[m_curPlayerSpawnerID].SpawnPlayer();
				
				// A save from another level is overwritten at once, so this level's fresh state is
				// what gets stored.
				SaveGame_Serializer.Instance.Save();
			}
		}
		else
		{
			//set current objective
			m_curObjectiveID = 0;
			if(objectiveList != null && objectiveList.Length > 0)
			{
				m_curObjective = objectiveList[m_curObjectiveID];
				objectiveGUI.SetText(m_curObjective.objectiveText);
				objectiveList[m_curObjectiveID].SetActive();
			}

			//set up the current player spawn point
			m_curPlayerSpawnerID = 0;
			if(playerSpawnPoints != null && playerSpawnPoints.Length > 0)
			{
				SetPlayerSpawner(playerSpawnPoints[m_curPlayerSpawnerID]);
				playerSpawnPoints[m_curPlayerSpawnerID].SpawnPlayer();
			}

			//spawn the player's first weapon
			weaponController.SpawnUnlockedWeapons(0);

			if(SaveGame_Serializer.Instance != null)
				SaveGame_Serializer.Instance.Save();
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
		// The static lists outlive the scene, so they are emptied here so the next level doesn't
		// see this level's objects.
		if(destructibles != null)
		{
			destructibles.Clear();
		}
		if(targetables != null)
		{
			targetables.Clear();
		}
		if(objectStatusEffects != null)
		{
			objectStatusEffects.Clear();
		}
		explosions = null;
	}
	void Start () 
	{
	}
	void Update () 
	{
		
	}

//METHODS ---------------------------------
	public void SetCurrentRoom(Level_Room room)
	{
		m_currentRoom = room;
	}

	public void SetRoomCleared(Level_Room room)
	{
		// Opening a cleared room sets each door animator's "close" flag to false, then
		// onRoomCleared is raised.
		room.cleared = true;
		GUI_Ingame_SectorClearMessage.Instance.ShowText();

		for(int i = 0; i < room.doors.Length; i++)
		{
			room.doors[i].doorAnimator.SetBool("close", false);
		}

		OnRoomCleared(room);

	}

	private void OnRoomCleared(Level_Room room) 
	{
		if (onRoomCleared != null) onRoomCleared(room);
	}

	public void SetNextObjective()
	{
		// Past the last objective, no new one is activated, but the finished objective's spawner
		// and save flag are still applied. With 3 objectives, going from 2 to 3 uses
		// objectiveList[2] below.
		m_curObjectiveID++;
		if(m_curObjectiveID < objectiveList.Length)
		{
			m_curObjective = objectiveList[m_curObjectiveID];
			objectiveGUI.SetText(m_curObjective.objectiveText);
			m_curObjective.SetActive();
			objectiveIcon.ShowIcon();
		}

		if(objectiveList[m_curObjectiveID-1].playerSpawner != null)
		{
			SetPlayerSpawner(objectiveList[m_curObjectiveID-1].playerSpawner);
		}

		if(objectiveList[m_curObjectiveID-1].saveOnCompleted && SaveGame_Serializer.Instance != null)
		{
			SaveGame_Serializer.Instance.Save();
		}
	}

	public void SetPlayerSpawner(Player_Spawner spawner)
	{
		// The spawn point only moves forward. With the current index at 2, a spawner at index 1
		// changes nothing, while one at index 4 sets it to 4. A spawner not in playerSpawnPoints
		// also changes nothing.
		for(int i = 0; i < playerSpawnPoints.Length; i++)
		{
			if(playerSpawnPoints[i] == spawner)
			{
				if(i > m_curPlayerSpawnerID)
				{
					m_curPlayerSpawnerID = i;
					break;
				}
			}
		}
	}
}
