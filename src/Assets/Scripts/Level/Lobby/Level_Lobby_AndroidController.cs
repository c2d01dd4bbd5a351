/*
 * Drives one lobby android. MoveToTarget sends it across the NavMesh, FacePlayer turns it once it
 * has arrived, and Fire plays the aim animation and launches a gas grenade along a ballistic arc.
 * A caller invokes each of these once per frame, while Update latches arrival and turns the
 * falling grenade along its flight.
 */
using UnityEngine;

public class Level_Lobby_AndroidController : MonoBehaviour 
{
    public Transform moveTarget; // Target where Android is to move
	public Transform player; // Where to look
	public Animation droidAnimator;
	public AnimationClip aimClip;
	public Transform muzzle;
	public Transform gasGrenade;
	public Transform grenadeTarget;
	public ParticleSystem grenadeParticles;
	
	private NavMeshAgent m_agent;
	private bool m_inTargetPos = false;
	private bool m_fired = false;

	public bool InTargetPos
	{
		get { return m_inTargetPos; }
	}

	private void Awake()
	{
		m_agent = GetComponent<NavMeshAgent>();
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

	private void Start() 
	{
		gasGrenade.gameObject.SetActive(false);
	}

	private void Update()
	{
		// Arrival is latched. Once the remaining path is within stopping distance, InTargetPos
		// stays true.
		if(m_agent.hasPath && m_agent.remainingDistance <= m_agent.stoppingDistance)
        {
            m_inTargetPos = true;
        }

		if(m_fired)
		{
			// Once the grenade falls at least as fast as one unit of gravity per second, it is
			// rotated to point along its velocity.
			if(gasGrenade.rigidbody.velocity.y <= Physics.gravity.y)
			{
				gasGrenade.rotation = Quaternion.LookRotation(gasGrenade.rigidbody.velocity);
			}
		}
	}

	public void MoveToTarget()
    {
        // A destination is set only once, when the agent has no path and has not arrived.
        if(!m_agent.hasPath && !m_inTargetPos)
        {
            m_agent.SetDestination(moveTarget.position);
        }
    }

    public void FacePlayer()
    {
        if(m_inTargetPos)
        {
            Quaternion rot = Quaternion.LookRotation(player.position - transform.position);
            // The slerp factor of 5 * deltaTime gives a smooth turn that depends on frame rate.
            transform.rotation = Quaternion.Slerp(transform.rotation, rot, 5f * Time.deltaTime);
        }
    }

	public void Fire()
	{
		// After launch, later calls only start the impact particles once the grenade is within 1
		// unit of the target, and stop the animation once the aim clip passes 75%.
		if(m_fired)
        {
			if(Vector3.Distance(gasGrenade.position, grenadeTarget.position) < 1f && !grenadeParticles.isPlaying)
			{
				grenadeParticles.Play();
			}
			if(droidAnimator[aimClip.name].normalizedTime > 0.75f)
			{
				droidAnimator.Stop();
			}
			return;
		}

		if(!droidAnimator.IsPlaying(aimClip.name))
		{
			droidAnimator.CrossFade(aimClip.name);
		}

		// The grenade is released at 75% of the aim clip and unparented so it flies freely.
		if(droidAnimator[aimClip.name].normalizedTime > 0.75f)
		{
			gasGrenade.gameObject.SetActive(true);
			gasGrenade.parent = null;
			gasGrenade.position = muzzle.position;
			gasGrenade.rotation = muzzle.rotation;
			gasGrenade.rigidbody.AddForce(GetTrajectory(grenadeTarget.position, 35), ForceMode.Impulse);
			m_fired = true;
		}
    }

    /// <summary>
    /// Returns a launch vector at the given angle. Its size comes from the range formula v = sqrt(d
    /// * g / sin 2θ). For example, d = 10, no height difference and 35° give sqrt(10 * 9.81 /
    /// 0.94), about 10.2.
    /// </summary>
    private Vector3 GetTrajectory(Vector3 targetPos, float angle)
    {
        Vector3 dirToTarget = targetPos - transform.position;
        float yOffset = dirToTarget.y;
        dirToTarget.y = 0;
        float distToTarget = dirToTarget.magnitude;
        float angleRad = angle * Mathf.Deg2Rad;
        // The vertical part is set to the horizontal distance times tan(angle), so the normalized
        // direction points at the launch angle above horizontal.
        dirToTarget.y = distToTarget * Mathf.Tan(angleRad);
        // The height difference is turned into extra horizontal range at the launch angle,
        // measured from the android's own position.
        distToTarget += yOffset / Mathf.Tan(angleRad);
        
        float velocity = Mathf.Sqrt(distToTarget * Physics.gravity.magnitude/ Mathf.Sin(2 * angleRad));
        return velocity * dirToTarget.normalized;
    }
}
