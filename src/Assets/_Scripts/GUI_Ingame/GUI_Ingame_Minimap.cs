/*
 * Turns the minimap's camera and its display objects on or off together.
 */
using UnityEngine;

public class GUI_Ingame_Minimap : MonoBehaviour
{
	//PUBLIC MEMBERS ----------------------
	public Camera minimapCamera;
	public GameObject minimapParent;

	//METHODS -----------------------------
	public void ToggleMinimap(bool state)
	{
		minimapCamera.enabled = state;
		minimapParent.SetActive(state);
	}
}
