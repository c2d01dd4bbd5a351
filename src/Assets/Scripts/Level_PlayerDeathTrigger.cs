/*
 * A kill volume that instantly kills a still-living player who enters it while the component is
 * enabled.
 */
using UnityEngine;

public class Level_PlayerDeathTrigger : MonoBehaviour 
{

	//MEMBER FIELDS -----------------------
	private TP_Motor m_motorScript;

	void Awake()
	{ 
		m_motorScript = FindObjectOfType<TP_Motor>();
	}
	void OnEnable()
	{ 
		
	}
	void OnDisable()
	{ 
		
	}
	void OnDestroy ()
	{ 
		
	}
	void Start () 
	{ 
		
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player") && Player_Health.Instance.CurHealth > 0 && enabled)
		{
			// The hit direction and point are set before Kill so the death response can use them.
			// The direction is the player's velocity plus facing, normalised.
			Player_Health.Instance.hitDirection = (m_motorScript.controllerScript.controller.velocity + m_motorScript.transform.forward).normalized;
			Player_Health.Instance.hitPoint = collider.ClosestPointOnBounds(other.transform.position); 
			Player_Health.Instance.Kill();
		}
	}
}
