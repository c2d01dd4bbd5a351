/*
 * A menu button that tells the assigned MainMenu_Controller to switch to the state chosen in the
 * Inspector when clicked.
 */
using UnityEngine;

public class MainMenu_ChangeStateButton : MonoBehaviour
{
	public MainMenu_Controller menuController;
	public MainMenu_Controller.State targetState;

	void Awake ()
	{
	
	}
	
	void OnEnable ()
	{
		
	}
	
	void OnDisable ()
	{
		
	}
	
	void OnDestroy ()
	{
		
	}
	
	void Start ()
	{
	
	}

	public void HandleClick()
	{
		menuController.ChangeState(targetState);
	}
}
