/*
 * Leaps the boss at where the player stood when the attack began, along a timed arc, and on
 * landing plays dust, shakes the camera and deals damage that falls off with distance. The nav
 * agent is off during the flight so the transform can be moved directly, and comes back on when
 * the jump ends by landing or by Stop.
 */
using UnityEngine;

public class Enemy_Boss_Granzilla_RangedJump : Enemy_Boss_Granzilla_RangedBase
{
	//PUBLIC MEMBERS ----------------------
	public Enemy_Boss_Granzilla_Animator animationScript;
	public float jumpTime = 1.5f;
	public float jumpHeight = 6.0f;
	public int minDamage = 10;
	public int maxDamage = 60;
	public float damageRadius = 8.0f;
	public ParticleSystem[] landParticles;
	public float shakeDuration = 1.0f;
	public float shakeAmount = 0.6f;

	//MEMBER FIELDS -----------------------
	private Transform m_transform;
	private NavMeshAgent m_agent;
	private int m_playerLayer;
	private bool m_inJump;
	private float m_jumpTimer;
	private Vector3 m_jumpStartPos;
	private Vector3 m_jumpTargetPos;

	//PROPERTIES --------------------------
	public bool InJump
	{
		get{return m_inJump;}
	}

	//MONODEVELOP METHODS -----------------
	void Awake()
	{
		m_transform = transform;
		m_agent = GetComponent<NavMeshAgent>();
		m_playerLayer = LayerMask.NameToLayer("Player");
	}

	void Update()
	{
		if(!m_inJump)
		{
			return;
		}

		m_jumpTimer += Time.deltaTime;
		// Clamped so the last frame puts the boss exactly on the target, and Land runs once
		// because EndJump clears m_inJump.
		float t = Mathf.Clamp01(m_jumpTimer / jumpTime);
		// 4t(1-t) is 0 at both ends and 1 at t=0.5, so with jumpHeight 6 the boss peaks 6 units up
		// halfway through.
		m_transform.position = Vector3.Lerp(m_jumpStartPos, m_jumpTargetPos, t) + Vector3.up * (jumpHeight * 4 * t * (1 - t));

		if(t >= 1)
		{
			Land();
		}
	}

	//METHODS -----------------------------
	public override void Attack()
	{
		if(m_attacking)
		{
			return;
		}

		m_attacking = true;
		m_attackComplete = false;

		m_jumpStartPos = m_transform.position;
		m_jumpTargetPos = Player_Health.Instance.transform.position;
		m_jumpTimer = 0;

		Vector3 dir = m_jumpTargetPos - m_jumpStartPos;
		dir.y = 0;
		// A target straight above or below leaves no direction to face, so the rotation is kept.
		if(dir != Vector3.zero)
		{
			m_transform.rotation = Quaternion.LookRotation(dir);
		}

		m_agent.enabled = false;
		animationScript.PlayJumpAnimation();
		m_inJump = true;
	}

	public override void Stop()
	{
		//cut short in the air: come down on the jump's ground line
		if(m_inJump)
		{
			m_transform.position = Vector3.Lerp(m_jumpStartPos, m_jumpTargetPos, Mathf.Clamp01(m_jumpTimer / jumpTime));
			EndJump();
		}

		m_attacking = false;
		m_attackComplete = false;
	}

	private void Land()
	{
		EndJump();

		for(int i = 0; i < landParticles.Length; i++)
		{
			landParticles[i].transform.position = m_transform.position;
			landParticles[i].Play();
		}
		TP_Camera.Instance.StartShake(shakeDuration, shakeAmount);

		if(Physics.CheckSphere(m_transform.position, damageRadius, 1 << m_playerLayer))
		{
			Vector3 playerPos = Player_Health.Instance.transform.position;
			Player_Health.Instance.attackerPos = m_transform.position;
			Player_Health.Instance.hitPoint = m_transform.position;
			Player_Health.Instance.hitDirection = playerPos - m_transform.position;
			// Damage goes from maxDamage at the centre to minDamage at the rim: at 4 of 8 units,
			// Lerp(10,60,0.5) gives 35; Mathf.Lerp clamps, so a player whose collider overlaps the
			// sphere but whose position lies beyond it still takes 10.
			Player_Health.Instance.SetDamage((int)Mathf.Lerp(minDamage, maxDamage, 1.0f - Vector3.Distance(m_transform.position, playerPos) / damageRadius));
		}

		m_attackComplete = true;
	}

	private void EndJump()
	{
		m_inJump = false;
		m_agent.enabled = true;
		animationScript.StopJumpAnimation();
	}
}
