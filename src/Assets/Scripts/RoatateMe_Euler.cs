using UnityEngine;

public class RoatateMe_Euler : MonoBehaviour
{
	//PUBLIC MEMBERS ----------------------
	public Vector3 axis = Vector3.up;
	public float speed = 360.0f;		//degrees a second

	//MONODEVELOP METHODS ---------------------
	void Update()
	{
		transform.localEulerAngles += axis * speed * Time.deltaTime;
	}
}
