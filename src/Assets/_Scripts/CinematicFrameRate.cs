using UnityEngine;

public class CinematicFrameRate : MonoBehaviour {

	// Use this for initialization
	private void Awake () 
	{
		// Applies to the whole application, not just this object.
		Application.targetFrameRate		= 60;
	}
}
