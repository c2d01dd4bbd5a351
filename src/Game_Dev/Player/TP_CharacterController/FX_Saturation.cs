using UnityEngine;

public class FX_Saturation : MonoBehaviour
{
	//MEMBER FIELDS -----------------------
	private float m_grayscaleAmount;

	//PROPERTIES --------------------------------
	//how gray the camera's image is drawn: 0 full colour, 1 grayscale
	public float GrayscaleAmount
	{
		get{return m_grayscaleAmount;}
		set{m_grayscaleAmount = Mathf.Clamp(value, 0.0f, 1.0f);}
	}
}
