/*
 * Sends the NavMeshAgent towards the TP_Controller found at Start whenever it is farther away than
 * followDistance, and stops the agent once it is within that distance.
 */
using UnityEngine;

[RequireComponent(typeof(NavMeshAgent))]
public class Player_Follower_Controller : MonoBehaviour
{
	//PUBLIC MEMBERS ----------------------
	public float followDistance = 3.0f;

	//MEMBER FIELDS -----------------------
	private NavMeshAgent m_agent;
	private Transform m_transform;
	private Transform m_player;

	//MONODEVELOP METHODS ---------------------
	void Awake()
	{
		m_agent = GetComponent<NavMeshAgent>();
		m_transform = transform;
	}

	void Start()
	{
		m_player = FindObjectOfType<TP_Controller>().transform;
	}

	//walks after the player and waits near him
	void Update()
	{
		if(Vector3.Distance(m_transform.position, m_player.position) > followDistance)
		{
			// The destination is set again every frame while out of range, so the path keeps up
			// with a moving player.
			m_agent.SetDestination(m_player.position);
		}
		else
		{
			m_agent.Stop();
		}
	}
}
