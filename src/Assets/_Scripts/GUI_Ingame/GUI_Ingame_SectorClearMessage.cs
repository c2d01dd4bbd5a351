/*
 * Shows the sector clear text for showTime seconds; the last instance to wake is the static one.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUI_Ingame_SectorClearMessage : MonoBehaviour
{
	//PUBLIC MEMBERS ----------------------
	public Text messageText;
	public float showTime = 2.0f;

	//MEMBER FIELDS -----------------------
	private float m_showTimer;
	private static GUI_Ingame_SectorClearMessage g_instance;

	//PROPERTIES --------------------------
	public static GUI_Ingame_SectorClearMessage Instance
	{
		get{return g_instance;}
	}

	//MONODEVELOP METHODS -----------------
	void Awake()
	{
		g_instance = this;
		messageText.enabled = false;
	}
	void Update()
	{
		if(messageText.enabled)
		{
			m_showTimer -= Time.deltaTime;
			if(m_showTimer <= 0.0f)
			{
				messageText.enabled = false;
			}
		}
	}

	//METHODS -----------------------------
	public void ShowText()
	{
		// Each call restarts the timer, so a second call while shown keeps the text up for another
		// full showTime.
		messageText.enabled = true;
		m_showTimer = showTime;
	}
}
