/*
 * Logs the device's graphics memory size and pixel fill rate from SystemInfo at Start. It also
 * writes both values to textField when one is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeviceStatsPrinter : MonoBehaviour 
{
	public Text				textField;

	#region Default Unity Functions		
	// ------------- Default Unity Functions ------------- //
	
	private void Awake()
	{

	}

	private void OnEnable()
	{

	}

	private void OnDisable()
	{

	}

	private void OnDestroy()
	{

	}

	// Use this for initialization
	private void Start () 
	{
		Debug.Log("Graphics Memery: " + SystemInfo.graphicsMemorySize);
		Debug.Log("Pixel Fillrate: " + SystemInfo.graphicsPixelFillrate);

		// Unity's object truth test treats an unassigned or destroyed Text as false.
		if(textField)
		{
			textField.text 		= "Graphics Memery: " + SystemInfo.graphicsMemorySize + "\n" +
									"Pixel Fillrate: " + SystemInfo.graphicsPixelFillrate;
		}
	}
	#endregion

}
