/*
 * Lands one melee blow per swing: Attack runs each frame of the swing, and once hitDelay has
 * passed it damages the player once if in reach and in front; ResetAttack must run before the next
 * swing.
 */
using UnityEngine;

public class Enemy_Boss_Granzilla_MeleeBase : MonoBehaviour
{
	//PUBLIC MEMBERS ----------------------
	public float distance = 3.0f;		//reach beyond the boss's agent radius
	public int damage = 40;
	public float hitDelay = 0.5f;		//time into the swing when the blow lands

	//MEMBER FIELDS -----------------------
	private Transform m_transform;
	private NavMeshAgent m_agent;
	private float m_attackTimer;
	private bool m_playerHit;

	//PROPERTIES --------------------------
	public bool PlayerHit
	{
		get{return m_playerHit;}
	}

	//MONODEVELOP METHODS -----------------
	void Awake()
	{
		m_transform = transform;
		m_agent = GetComponent<NavMeshAgent>();
	}

	//METHODS -----------------------------
	public void Attack()
	{
		m_attackTimer += Time.deltaTime;

		if(m_attackTimer < hitDelay || m_playerHit)
		{
			return;
		}

		Transform player = Player_Health.Instance.transform;
		Vector3 dir = player.position - m_transform.position;
		dir.y = 0;
		// Measured on the ground plane: with an agent radius of 1.5 and distance 3 the reach is
		// 4.5, compared squared as 20.25.
		float reach = m_agent.radius + distance;

		if(dir.sqrMagnitude <= reach * reach && Vector3.Angle(m_transform.forward, dir) < 90)
		{
			Player_Health.Instance.attackerPos = m_transform.position;
			Player_Health.Instance.hitPoint = m_transform.position;
			Player_Health.Instance.hitDirection = dir;
			Player_Health.Instance.SetDamage(damage);

			TP_Camera.Instance.StartShake(0.2f, 0.5f);

			// Stays set until ResetAttack, so later frames of the same swing do not strike again.
			m_playerHit = true;
		}
	}

	public void ResetAttack()
	{
		m_attackTimer = 0;
		m_playerHit = false;
	}
}
