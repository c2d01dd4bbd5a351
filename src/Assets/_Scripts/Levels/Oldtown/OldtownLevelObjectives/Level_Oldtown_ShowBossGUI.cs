using UnityEngine;

public class Level_Oldtown_ShowBossGUI : MonoBehaviour
{
	public Enemy_Boss_Chopper_FlyInCutscene flyInCutscene;

	// Use this for initialization
	void Awake ()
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

	// Use this for initialization
	void Start ()
	{
	
	}

	public void EnableGUI()
	{
		flyInCutscene.guiObject.SetActive(true);
		Time.timeScale = 0f;
	}
}
