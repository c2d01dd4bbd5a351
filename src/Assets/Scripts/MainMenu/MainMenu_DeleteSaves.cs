/*
 * A click handler that asks the save serializer singleton to delete the save file, and does
 * nothing when no instance exists.
 */
using UnityEngine;

public class MainMenu_DeleteSaves : MonoBehaviour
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

	public void OnClick()
	{
		if (SaveGame_Serializer.Instance != null)
		{
			SaveGame_Serializer.Instance.DeleteSaveFile();
		}
	}
}
