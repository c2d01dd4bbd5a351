/*
 * A click handler that loads a scene by build index. If the save serializer singleton exists, it
 * first sets its debugOverride flag and adds a Test_AddAllWeapons component to that object unless
 * one is already there.
 */
using UnityEngine;

public class MainMenu_LoadLevelButton : MonoBehaviour
{
	void Awake ()
	{
	
	}
	
	void OnEnable ()
	{
		
	}
	
	void OnDisable ()
	{
		
	}
	
	void OnDestroy ()
	{
		
	}
	
	void Start ()
	{
	
	}

	public void OnClick(int levelToLoad)
	{
		if (SaveGame_Serializer.Instance != null)
		{
			SaveGame_Serializer.Instance.debugOverride = true;
			if (!SaveGame_Serializer.Instance.gameObject.GetComponent<Test_AddAllWeapons>())
			{
				SaveGame_Serializer.Instance.gameObject.AddComponent<Test_AddAllWeapons>();
			}
		}

		Application.LoadLevel(levelToLoad);
	}
}
