/*
 * Puts the given string into the objective label, replacing what it showed.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUI_Ingame_ObjectiveText : MonoBehaviour
{
	//PUBLIC MEMBERS ----------------------
	public Text objectiveText;

	//METHODS -----------------------------
	public void SetText(string text)
	{
		objectiveText.text = text;
	}
}
