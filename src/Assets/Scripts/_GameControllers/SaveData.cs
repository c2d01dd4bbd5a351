/// <summary>
/// XML-serializable save record filled by SaveGame_Serializer.Save and read back by Load.
/// </summary>
[System.Serializable]
public class SaveData
{
	//PUBLIC MEMBERS ----------------------
	public int levelID;
	public int objectiveID;
	public int currentPlayerSpawnerID;
	public int lastUnlockedWeaponID;
	public bool[] clearedSectorIDs;
}
