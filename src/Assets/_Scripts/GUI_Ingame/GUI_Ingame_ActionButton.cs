/*
 * Shows a UI button on request and passes its clicks to the callbacks given when it was shown;
 * hiding it drops all of them.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUI_Ingame_ActionButton : MonoBehaviour
{
	//DELEGATES/EVENTS --------------------
	public delegate void ClickHandler();

	//PUBLIC MEMBERS ----------------------
	public Button button;

	//MEMBER FIELDS -----------------------
	private ClickHandler m_onClick;

	//MONODEVELOP METHODS -----------------
	void Awake()
	{
		button.gameObject.SetActive(false);
	}

	//METHODS -----------------------------
	public void ShowButton(ClickHandler callback)
	{
		// Each call adds its callback, so two calls before a HideButton make one click run both.
		m_onClick += callback;
		button.gameObject.SetActive(true);
	}

	public void HideButton()
	{
		m_onClick = null;
		button.gameObject.SetActive(false);
	}

	public void OnClick()
	{
		ClickHandler callbacks = m_onClick;
		if(callbacks != null) callbacks();
	}
}
