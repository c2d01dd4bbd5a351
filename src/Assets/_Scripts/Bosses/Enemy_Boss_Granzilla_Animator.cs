/*
 * Feeds the boss's NavMeshAgent movement into Animator parameters and offers start and stop calls
 * for its attack, cheer, pickup, jump and death states. During play, Update turns the agent's
 * desired velocity into speed and turn values. OnAnimatorMove then hands the root motion back to
 * the agent's velocity and the transform's rotation, so the agent picks the path while the
 * animation sets pace and facing. Footstep calls add dust and step sounds, and a player respawn
 * clears the action flags.
 */
using UnityEngine;

public class Enemy_Boss_Granzilla_Animator : MonoBehaviour
{
	public AudioSource footSource;
	public AudioClip[] walkClips;
	public ParticleSystem leftFootParticles;
	public ParticleSystem rightFootParticles;

	public float m_speedDampTime = 0.1f;
	public float m_anguarSpeedDampTime = 0.25f;
	public float m_directionResponseTime = 0.2f;
	/// <summary>
	/// Given in degrees; Awake multiplies it by Deg2Rad once.
	/// </summary>
	float m_rotationDeadZone = 5f;

	private NavMeshAgent m_agent;
	private Animator m_anim;
	private float m_angle;
	private Transform m_lookTarget;
	private int m_floorLayer;
	private float m_smoothPos;
	private float m_vel;
	private Vector3 m_worldDeltaPosition;
	private float m_speed;
	private float m_angularSpeed;

	private bool m_hasStone;
	public bool HasStone
	{
		get
		{
			return m_hasStone;
		}
	}

	void Awake ()
	{
		m_agent = GetComponent<NavMeshAgent> ();
		m_anim = GetComponent<Animator> ();
		m_floorLayer = LayerMask.NameToLayer ("Floor");
		m_rotationDeadZone *= Mathf.Deg2Rad;
	}

	void OnEnable()
	{
		// Removed again in OnDisable, so only an enabled boss resets on respawn.
		Player_Health.onPlayerRespawn += HandlePlayerRespawn;
	}

	void OnDisable()
	{
		Player_Health.onPlayerRespawn -= HandlePlayerRespawn;
	}

	void OnDestroy()
	{

	}

	void Start ()
	{
		// OnAnimatorMove sets the rotation from root motion, so the agent must not turn the
		// transform as well.
		m_agent.updateRotation = false;
	}

	void Update ()
	{
		if (Level_Manager.Instance.gameState != Level_Manager.GameState.Play)
			return;
		
		m_speed = m_agent.desiredVelocity.magnitude;
		// In local space Atan2(x, z) is the signed heading error in degrees: a target straight to
		// the right gives 90, straight ahead gives 0.
		Vector3 velocity = Quaternion.Inverse (transform.rotation) * m_agent.desiredVelocity;
		m_angle = Mathf.Atan2 (velocity.x, velocity.z) * Mathf.Rad2Deg;

		// Small errors snap the facing to the travel direction with no turn; larger ones turn at
		// error over response time, for example 90 / 0.2 = 450.
		if (Mathf.Abs (m_angle) < m_rotationDeadZone)
		{
			transform.LookAt (transform.position + m_agent.desiredVelocity);
			m_angularSpeed = 0f;
		}
		else
		{
			m_angularSpeed = m_angle / m_directionResponseTime;
		}

		m_anim.SetFloat ("velocity", m_speed, m_speedDampTime, Time.deltaTime);
		m_anim.SetFloat ("angularSpeed", m_angularSpeed, m_anguarSpeedDampTime, Time.deltaTime);
		m_anim.SetFloat ("direction", m_angularSpeed, m_directionResponseTime, Time.deltaTime);
	}

	void OnAnimatorMove ()
	{
		// Root motion sets the agent's speed; the check skips dividing by zero when no time has
		// passed, as with a zero time scale.
		if (Time.deltaTime != 0f)
		{
			m_agent.velocity = m_anim.deltaPosition / Time.deltaTime;
		}
		transform.rotation = m_anim.rootRotation;
	}

	void OnAnimatorIK ()
	{
		if (m_lookTarget != null)
		{
			m_anim.SetLookAtPosition (m_lookTarget.position);
			m_anim.SetLookAtWeight (1);
		}
		else
		{
			m_anim.SetLookAtWeight (0);
		}
	}

	/// <summary>
	/// Leaves dead untouched, so a killed boss stays in its death state.
	/// </summary>
	public void ResetAnimationState ()
	{
		m_anim.SetBool ("meleeTwoHand", false);
		m_anim.SetBool ("meleeOneHand", false);
		m_anim.SetBool ("meleeKick", false);
		m_anim.SetBool ("cheer", false);
		m_anim.SetBool ("pickUpArm", false);
		m_anim.SetBool ("pickUpStone", false);
		m_anim.SetBool ("throwStone", false);
		m_anim.SetBool ("laser", false);
		m_anim.SetBool ("jump", false);
		m_hasStone = false;
	}

	/// <summary>
	/// Shares the direction parameter that Update also writes each frame during play.
	/// </summary>
	public void RotateIdle (float amount)
	{
		m_anim.SetFloat ("direction", amount, m_anguarSpeedDampTime, Time.deltaTime);
	}

	public void PlayKilledAnimation ()
	{
		m_anim.SetBool ("dead", true);
	}

	public void StopKilledAnimation ()
	{
		m_anim.SetBool ("dead", false);
	}

	public void PlayRangedAnimation (RangedAnimationType type)
	{
		switch (type)
		{
		// No flag is set for Throw; that state is driven by PlayPickUpStoneAnimation and
		// PlayThrowAnimation.
		case RangedAnimationType.Throw:
			break;
		case RangedAnimationType.Laser:
			m_anim.SetBool ("laser", true);
			break;
		}
	}

	public void StopRangedAnimation (RangedAnimationType type)
	{
		switch (type)
		{
		case RangedAnimationType.Throw:
			m_anim.SetBool ("throwStone", false);
			break;
		case RangedAnimationType.Laser:
			m_anim.SetBool ("laser", false);
			break;
		}
	}

	public void PlayMeleeAnimation (MeleeAnimationType type)
	{
		switch (type)
		{
		case MeleeAnimationType.TwoHand:
			m_anim.SetBool ("meleeTwoHand", true);
			break;
		case MeleeAnimationType.OneHand:
			m_anim.SetBool ("meleeOneHand", true);
			break;
		case MeleeAnimationType.Kick:
			m_anim.SetBool ("meleeKick", true);
			break;
		}
	}

	public void StopMeleeAnimation (MeleeAnimationType type)
	{
		switch (type)
		{
		case MeleeAnimationType.TwoHand:
			m_anim.SetBool ("meleeTwoHand", false);
			break;
		case MeleeAnimationType.OneHand:
			m_anim.SetBool ("meleeOneHand", false);
			break;
		case MeleeAnimationType.Kick:
			m_anim.SetBool ("meleeKick", false);
			break;
		}
	}

	public void PlayCheerAnimation ()
	{
		m_anim.SetBool ("cheer", true);
	}

	public void StopCheerAnimation ()
	{
		m_anim.SetBool ("cheer", false);
	}

	public void PlayPickUpArmAnimation ()
	{
		m_anim.SetBool ("pickUpArm", true);
	}

	public void StopPickUpArmAnimation ()
	{
		m_anim.SetBool ("pickUpArm", false);
	}

	public void PlayPickUpStoneAnimation ()
	{
		m_anim.SetBool ("pickUpStone", true);
	}

	public void PlayJumpAnimation ()
	{
		m_anim.SetBool ("jump", true);
	}

	public void StopJumpAnimation ()
	{
		m_anim.SetBool ("jump", false);
	}

	/// <summary>
	/// Only OnThrowComplete and ResetAnimationState clear HasStone again.
	/// </summary>
	public void OnPickupComplete ()
	{
		m_hasStone = true;
	}

	public void OnThrowComplete ()
	{
		m_hasStone = false;
		m_anim.SetBool ("throwStone", false);
	}

	public void PlayThrowAnimation ()
	{
		m_anim.SetBool ("pickUpStone", false);
		m_anim.SetBool ("throwStone", true);
	}

	/// <summary>
	/// Checks every clip on layer 0 except idle, and only a clip weighted above 0.5 counts. Two
	/// clips blended at 0.5 each stay silent, while one at 0.8 starts the particles unless they are
	/// already playing and plays a randomly chosen walk clip.
	/// </summary>
	public void PlayLeftFootParticles ()
	{
		AnimationInfo[] animInfo = m_anim.GetCurrentAnimationClipState (0);
		for (int i = 0; i < animInfo.Length; i++)
		{
			if (animInfo [i].clip.name == "idle")
				continue;
			
			if (animInfo [i].weight > 0.5f && animInfo [i].weight <= 1f)
			{
				if (!leftFootParticles.isPlaying)
				{
					leftFootParticles.Play ();
				}
				footSource.clip = walkClips [Random.Range (0, walkClips.Length)];
				footSource.Play ();
			}
		}
	}

	/// <summary>
	/// Same weight rule as the left foot.
	/// </summary>
	public void PlayRightFootParticles ()
	{
		AnimationInfo[] animInfo = m_anim.GetCurrentAnimationClipState (0);
		for (int i = 0; i < animInfo.Length; i++)
		{
			if (animInfo [i].clip.name == "idle")
				continue;
			
			if (animInfo [i].weight > 0.5f && animInfo [i].weight <= 1f)
			{
				if (!rightFootParticles.isPlaying)
				{
					rightFootParticles.Play ();
				}
				footSource.clip = walkClips [Random.Range (0, walkClips.Length)];
				footSource.Play ();
			}
		}
	}

	public void SetLookTarget (Transform target)
	{
		m_lookTarget = target;
	}

	private void HandlePlayerRespawn ()
	{
		ResetAnimationState ();
	}
		
	public enum MeleeAnimationType { TwoHand, OneHand, Kick }
	public enum RangedAnimationType { Throw, Jump, Laser }
}
