/*
 * While enabled, sets the global Physics.gravity to zero for the whole scene, and on disable
 * restores the value captured in Awake.
 */
using UnityEngine;

public class Level_Trip_SetGravity : MonoBehaviour
{
	private Vector3 m_defaultGravity;

	private void Awake ()
	{
		m_defaultGravity = Physics.gravity;
	}

	private void OnEnable ()
	{
		Physics.gravity = Vector3.zero;
	}
	
	private void OnDisable ()
	{
		Physics.gravity = m_defaultGravity;
	}
	
	private void OnDestroy ()
	{
	
	}
	
	private void Start ()
	{
	
	}
}
