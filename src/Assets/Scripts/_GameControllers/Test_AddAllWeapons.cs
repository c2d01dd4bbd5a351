using UnityEngine;

public class Test_AddAllWeapons : MonoBehaviour
{
	//MONODEVELOP METHODS -----------------
	//called after the loaded level's Awake and before its Start (the level's weapon triggers see the weapons as unlocked)
	void OnLevelWasLoaded(int level)
	{
		if(Level_Manager.Instance == null)
		{
			return;
		}

		Player_WeaponController weaponController = Level_Manager.Instance.weaponController;
		int lastWeaponID = weaponController.weaponPrefabs.Length - 1;
		if(weaponController.weapons.Count > lastWeaponID)
		{
			return;
		}

		for(int i = weaponController.weapons.Count; i <= lastWeaponID; i++)
		{
			weaponController.UnlockWeapon(i);
			weaponController.weapons[i].gameObject.SetActive(false);
		}
		//as the unlock screen does: the last unlocked weapon becomes the current one
		weaponController.SwitchWeapon(lastWeaponID);
	}
}
