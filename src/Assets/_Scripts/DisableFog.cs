/*
 * Awake has an empty body, so this component changes nothing at run time.
 */
using UnityEngine;

public class DisableFog : MonoBehaviour 
{
	private void Awake()
	{
	}
}
