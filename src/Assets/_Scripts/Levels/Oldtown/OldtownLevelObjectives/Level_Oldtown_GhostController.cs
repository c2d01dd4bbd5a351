/*
 * Moves a ghost around a loop of waypoints at a constant speed. Over each leg, its material tint
 * fades from transparentColor at the start of the leg to opaqueColor as it nears the next
 * waypoint.
 */
using UnityEngine;

public class Level_Oldtown_GhostController : MonoBehaviour
{
	public Transform[] waypoints;
	public MeshRenderer meshRenderer;
	public float speed = 5f;

	public Color opaqueColor = Color.white;
	public Color transparentColor = Color.clear;

	private Transform m_transform;

	private int m_curWaypointID;
	/// <summary>
	/// Distance to the current target, measured when the leg began; Update divides the remaining
	/// distance by it to get the fade fraction.
	/// </summary>
	private float m_nextWaypointDist;
	// Use this for initialization
	void Awake ()
	{
		m_transform = transform;
	}

	void OnEnable()
	{
	
	}

	void OnDisable()
	{
		
	}

	void OnDestroy()
	{
	
	}

	// Use this for initialization
	void Start ()
	{
		meshRenderer.material.SetColor("_TintColor", transparentColor);
		m_curWaypointID = 0;
		m_nextWaypointDist = Vector3.Distance(m_transform.position, waypoints[m_curWaypointID].position);
	}
	
	// Update is called once per frame
	void Update ()
	{
		float distLeft = Vector3.Distance(m_transform.position, waypoints[m_curWaypointID].position);
		// Within 0.3 units the target counts as reached; the index wraps to 0 after the last
		// waypoint, so the path loops forever.
		if (distLeft < 0.3f)
		{	
			m_curWaypointID += 1;
			if (m_curWaypointID >= waypoints.Length)
			{ m_curWaypointID = 0; }
			m_nextWaypointDist = Vector3.Distance(m_transform.position, waypoints[m_curWaypointID].position);
		}

		// Example: a leg that began 10 units away with 2.5 units left gives 0.25, a mostly opaque
		// tint; PingPong folds a ratio above 1 back, so 1.2 becomes 0.8.
		float lerpValue = Mathf.PingPong(distLeft / m_nextWaypointDist, 1f);
		meshRenderer.material.SetColor("_TintColor", Color.Lerp(opaqueColor, transparentColor, lerpValue));
		m_transform.position += (waypoints[m_curWaypointID].position - m_transform.position).normalized * speed * Time.deltaTime;
	}
}
