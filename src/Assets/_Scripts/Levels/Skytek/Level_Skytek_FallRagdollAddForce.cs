/*
 * Each time it is enabled, pushes the body down and right with a random impulse. The (1,-1,0)
 * direction has length about 1.41, so a range of 10–30 gives impulses of about 14–42.
 */
using UnityEngine;

public class Level_Skytek_FallRagdollAddForce : MonoBehaviour 
{
	public Rigidbody body;

	public float minForce = 10;
	public float maxForce = 30;

	Vector3 m_startPos;

	void Awake()
	{
		m_startPos = transform.position;
	}

	void OnEnable()
	{
		body.AddForce((-Vector3.up + Vector3.right) * Random.Range(minForce, maxForce), ForceMode.Impulse);
	}

	void OnDisable()
	{
	}

	void OnDestroy()
	{
	}

	void Start()
	{
	}

	public void Reset()
	{
		transform.position = m_startPos;
	}
}
