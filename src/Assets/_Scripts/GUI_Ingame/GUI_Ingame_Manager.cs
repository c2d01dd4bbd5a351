/*
 * Shows or hides a set of in-game GUI objects together and remembers the last state asked for; the
 * last instance to wake becomes the static one.
 */
using UnityEngine;

public class GUI_Ingame_Manager : MonoBehaviour
{
	//PUBLIC MEMBERS ----------------------
	public GameObject[] guiElements;

	//MEMBER FIELDS -----------------------
	private bool m_guiEnabled;
	private static GUI_Ingame_Manager g_instance;

	//PROPERTIES --------------------------
	public static GUI_Ingame_Manager Instance
	{
		get{return g_instance;}
	}
	public bool GuiEnabled
	{
		get{return m_guiEnabled;}
	}

	//MONODEVELOP METHODS -----------------
	void Awake()
	{
		g_instance = this;
		// Assumes the elements start shown; nothing is read from them.
		m_guiEnabled = true;
	}

	//METHODS -----------------------------
	public void ToggleGUI(bool state)
	{
		m_guiEnabled = state;
		for(int i = 0; i < guiElements.Length; i++)
		{
			guiElements[i].SetActive(state);
		}
	}
}
