/*
 * A fall death trigger on a movable piece. When the player touches it, the parent body drops under
 * gravity and the fall controller kills the player. Reset returns the body to its recorded start
 * pose with all motion cleared.
 */
using UnityEngine;

public class Level_Skytek_FallDeathTrigger : Level_Fall_DeathTrigger
{
	public Rigidbody parentBody;

	void Awake()
	{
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

	void Start()
	{
		if (parentBody)
		{
			m_startPos = parentBody.transform.position;
			m_startRot = parentBody.transform.rotation;
		}
	}

	void Update()
	{
		if (rotationSpeed != 0)
		{
			// RotateAround takes degrees, so rotationSpeed is in degrees per second about world up
			// through the controller's pivot.
			rotationTransform.RotateAround(fallController.pivotPoint.position, Vector3.up, rotationSpeed * Time.deltaTime);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			if (parentBody)
			{
				parentBody.useGravity = true;
			}

			fallController.KillPlayer(other.ClosestPointOnBounds(collider.transform.position), other.transform.position - transform.position);
		}
	}

	public override void Reset()
	{
		if (parentBody)
		{
			parentBody.useGravity = false;
			parentBody.velocity = Vector3.zero;
			parentBody.angularVelocity = Vector3.zero;

			parentBody.transform.position = m_startPos;
			parentBody.transform.rotation = m_startRot;
		}

		if (hitParticles)
		{
			hitParticles.Stop();
			hitParticles.Clear();
		}
	}
}
