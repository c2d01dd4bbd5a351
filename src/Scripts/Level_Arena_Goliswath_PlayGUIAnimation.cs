/*
 * EnableGUI shows the GUI object held by the referenced radar cutscene and sets Time.timeScale to
 * 0, which freezes time-scaled updates until something sets it back.
 */
using UnityEngine;
using MarchingBytes;
using UnityEngine.UI;

public class Level_Arena_Goliswath_PlayGUIAnimation : MonoBehaviour
{
	#region Events
	#endregion

	#region Delegates
	#endregion
	
	#region Constants
	#endregion
	
	#region Variables
	
	public Level_Arena_DisableRadarCutscene disableRadarCutscene;

	#endregion
	
	#region Properties
	#endregion
	
	#region Methods
	
	#region Unity Methods
	
	void Awake()
	{
	}
	
	void OnEnable()
	{
	}
	
	void OnDisable()
	{
	}
	
	void OnDestroy()
	{
	}
	
	void Start()
	{
	}
	
	#endregion
	
	public void EnableGUI()
	{
		disableRadarCutscene.guiObject.SetActive(true);
		Time.timeScale = 0;
	}

	#region Helper Methods
	#endregion
	#endregion
}
