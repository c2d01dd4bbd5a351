using UnityEngine;

/// <summary>
/// Enable boss GUI on boss cutscene.
/// </summary>
public class Level_Oldtown_EnableBossGUI : MonoBehaviour
{
	public Enemy_Boss_Chopper_FlyInCutscene flyInCutscene;

	// Use this for initialization
	void Awake ()
	{
		flyInCutscene.guiObject.SetActive(false);
	}

	public void EnableGUI()
	{
		flyInCutscene.guiObject.SetActive(true);
		// A timeScale of 0 halts scaled time, so the cutscene pauses until it is set again.
		Time.timeScale = 0;
	}
}
