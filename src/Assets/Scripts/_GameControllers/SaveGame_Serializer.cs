/*
 * Keeps one instance that persists across scene loads and writes a SaveData as XML to fileName
 * under Application.persistentDataPath. Save collects the level index, objective index, spawner
 * ID, per-room cleared flags and the unlocked weapon count minus one from Level_Manager. Load
 * returns null when the file is missing or when debugOverride is set, and it clears the flag, so
 * only that one load is skipped.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class SaveGame_Serializer : MonoBehaviour
{
	//PUBLIC MEMBERS ----------------------
	public string fileName = "savegame.xml";
	[HideInInspector]
	public bool debugOverride;

	//MEMBER FIELDS -----------------------
	private static SaveGame_Serializer g_instance;

	//PROPERTIES --------------------------
	public static SaveGame_Serializer Instance
	{
		get{return g_instance;}
	}
	public string FilePath
	{
		get{return Path.Combine(Application.persistentDataPath, fileName);}
	}

	//MONODEVELOP METHODS -----------------
	void Awake()
	{
		if(g_instance != null && g_instance != this)
		{
			// A later serializer, such as one arriving with a new scene, destroys its own
			// GameObject, so the first instance survives.
			Destroy(gameObject);
			return;
		}
		g_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	//METHODS -----------------------------
	public SaveData Load()
	{
		//a level chosen in the level select starts fresh once; saves made in it are loaded again later (e.g. on a reload)
		if(debugOverride)
		{
			debugOverride = false;
			return null;
		}
		if(!File.Exists(FilePath))
		{
			return null;
		}

		XmlSerializer serializer = new XmlSerializer(typeof(SaveData));
		using(FileStream stream = new FileStream(FilePath, FileMode.Open))
		{
			return (SaveData)serializer.Deserialize(stream);
		}
	}

	public void Save()
	{
		Level_Manager manager = Level_Manager.Instance;
		SaveData data = new SaveData();
		data.levelID = Application.loadedLevel;
		if(manager.objectiveList != null)
		{
			// IndexOf gives -1 when CurObjective is not in the list, and Max turns that into 0.
			// When objectiveList is null, the field stays 0 as well.
			data.objectiveID = Mathf.Max(0, System.Array.IndexOf(manager.objectiveList, manager.CurObjective));
		}
		data.currentPlayerSpawnerID = manager.CurrentPlayerSpawnerID;
		data.clearedSectorIDs = new bool[manager.roomList.Length];
		for(int i = 0; i < manager.roomList.Length; i++)
		{
			data.clearedSectorIDs[i] = manager.roomList[i].cleared;
		}
		// For example, three unlocked weapons store 2.
		data.lastUnlockedWeaponID = manager.weaponController.weapons.Count - 1;

		XmlSerializer serializer = new XmlSerializer(typeof(SaveData));
		// FileMode.Create overwrites any earlier save.
		using(FileStream stream = new FileStream(FilePath, FileMode.Create))
		{
			serializer.Serialize(stream, data);
		}
	}

	public void DeleteSaveFile()
	{
		if(File.Exists(FilePath))
		{
			File.Delete(FilePath);
		}
	}
}
