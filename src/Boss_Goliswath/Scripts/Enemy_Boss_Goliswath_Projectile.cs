/*
 * A pooled homing rocket: FireProjectile resets and launches it, Update steers it toward its
 * target with a sine wobble while the level is in play, and DestroyProjectile shows its detached
 * explosion and hides it for reuse. It explodes when it leaves its range, nears the target,
 * crosses something on its collision layers or drops below zero health. It adds itself once to
 * Level_Manager's shared destructible and targetable lists so other code can damage and aim at it.
 */
using UnityEngine;

[RequireComponent (typeof(Rigidbody))]
[RequireComponent (typeof(Collider))]
public class Enemy_Boss_Goliswath_Projectile : MonoBehaviour, ITargetable<Collider>, IDestructible
{
	public Collider hitBox;
	[HideInInspector]
	public Enemy_Boss_Goliswath_Weapon owner;
	public LayerMask collisionLayers;
	public int maxHealth;
	public Level_Explosion explosion;
	public ParticleSystem trailParticles;
	public ParticleSystem flameParticles;

	[HideInInspector]
	public Transform target;

	public float speed = 20;
	public int damage = 10;
	public float distance = 15f;
	public float explodeDistanceFromPlayer = 3;
	public float minSeekSpeed = 30f;
	public float maxSeekSpeed = 90f;

	public Vector2 sinSpeed = new Vector2(10f, 5f);
	public Vector2 sinAmount = new Vector2 (2f, 1f);

	private Rigidbody m_rigidbody;
	private Transform m_transform;
	private Vector3 m_previousPosition;
	private Vector3 m_firedFromPosition;
	private int m_curHealth;
	private System.Collections.Generic.Queue<IDestructible> m_hitDestructibles;
	private float m_curSeekSpeed;
	private RaycastHit m_hit;
	private Vector3 m_hitPos;
	private float m_sinTimingOffset;
	private bool m_fired;
	private bool m_isTargetable;

	void Awake()
	{
		m_rigidbody = GetComponent<Rigidbody> ();
		m_hitDestructibles = new System.Collections.Generic.Queue<IDestructible> ();

		m_transform = transform;
		m_previousPosition = m_transform.position;

		// Detached so the explosion stays active where it was placed after the rocket hides
		// itself.
		explosion.transform.parent = null;
		explosion.gameObject.SetActive (false);

		// Add to Level_Manager destructibles and targetables list
		if (Level_Manager.destructibles == null)
		{
			Level_Manager.destructibles = new System.Collections.Generic.List<IDestructible> ();
		}
		if (!Level_Manager.destructibles.Contains (this))
		{
			Level_Manager.destructibles.Add (this);
		}
		if (Level_Manager.targetables == null)
		{
			Level_Manager.targetables = new System.Collections.Generic.List<ITargetable<Collider>> ();
		}
		if (!Level_Manager.targetables.Contains (this))
		{
			Level_Manager.targetables.Add (this);
		}
	}

	void OnEnable()
	{

	}

	void OnDisable()
	{

	}

	void Start()
	{
		if (trailParticles.isPlaying)
		{
			trailParticles.Stop ();
		}
	}

	void OnDestroy()
	{

	}

	void Update()
	{
		if (Level_Manager.Instance.gameState != Level_Manager.GameState.Play)
			return;
		
		if (m_fired)
		{
			// Range and target proximity are checked before any steering; passing either limit
			// explodes the rocket.
			float curDist = Vector3.Distance (m_firedFromPosition, m_transform.position);
			if (curDist > distance)
			{
				DestroyProjectile ();
				return;
			}
			if (Vector3.Distance (target.position, m_transform.position) <= explodeDistanceFromPlayer)
			{
				DestroyProjectile ();
				return;
			}

			if (!trailParticles.isPlaying)
			{
				trailParticles.Play ();
			}

			// Turn rate grows with distance flown: with the defaults, at 7.5 of 15 units it is
			// Lerp(30, 90, 0.5) = 60 degrees per second.
			m_curSeekSpeed = Mathf.Lerp (minSeekSpeed, maxSeekSpeed, curDist / distance);

			// Wobble degrees are added each frame without deltaTime scaling. The random offset
			// shifts only the pitch phase, so rockets fired together do not pitch in step.
			float sinVal = Mathf.Sin ((Time.time + m_sinTimingOffset) * sinSpeed.x) * sinAmount.x;
			float cosVal = Mathf.Cos (Time.time * sinSpeed.y) * sinAmount.y;
			Vector3 pitchYaw = new Vector3 (sinVal, cosVal, 0);
			m_transform.Rotate (pitchYaw);

			// The target's local position picks the turn: negative x turns left, positive x turns
			// right, negative y pitches down and positive y pitches up.
			Vector3 targetInLocalSpace = m_transform.InverseTransformPoint (target.position);
			if (targetInLocalSpace.x < 0)
			{
				m_transform.Rotate (-Vector3.up * m_curSeekSpeed * Time.deltaTime);
			}
			else if (targetInLocalSpace.x > 0)
			{
				m_transform.Rotate (Vector3.up * m_curSeekSpeed * Time.deltaTime);
			}
			if (targetInLocalSpace.y < 0)
			{
				m_transform.Rotate (Vector3.right * m_curSeekSpeed * Time.deltaTime);
			}
			else if (targetInLocalSpace.y > 0)
			{
				m_transform.Rotate (-Vector3.right * m_curSeekSpeed * Time.deltaTime);
			}

			// Within 3 units of the muzzle an equal upward component is added, so a level rocket
			// at speed 20 climbs at 20 while moving forward at 20.
			if (curDist < 3)
			{
				m_rigidbody.velocity = (m_transform.forward + Vector3.up) * speed;
			}
			else
			{
				m_rigidbody.velocity = m_transform.forward * speed;
			}

			// Casting from last frame's position catches anything crossed between frames at this
			// speed.
			if (Physics.Linecast (m_previousPosition, m_transform.position, out m_hit, collisionLayers))
			{
				if (m_hit.collider.CompareTag ("Player"))
				{
					Player_Health.Instance.hitPoint = m_hit.point;
					Player_Health.Instance.hitDirection = m_transform.forward;
					Player_Health.Instance.SetDamage (damage);
					owner.OnPlayerHit ();
				}
				else
				{
					// Hit destructibles are queued and damaged after the scan, below, even though
					// the rocket has already been destroyed by then.
					for (int i = 0; i < Level_Manager.destructibles.Count; i++)
					{
						if (Level_Manager.destructibles [i].GetCollider () == m_hit.collider)
						{
							m_hitDestructibles.Enqueue (Level_Manager.destructibles [i]);
						}
					}
				}
					
				DestroyProjectile ();
			}

			while (m_hitDestructibles.Count > 0)
			{
				m_hitDestructibles.Dequeue ().SetDamage (damage);
			}

			m_previousPosition = m_transform.position;
		}
	}

	public void FireProjectile(Vector3 muzzlePosition, Vector3 muzzleDirection, Quaternion rotation, Transform target)
	{
		m_previousPosition = muzzlePosition;
		m_firedFromPosition = muzzlePosition;

		m_transform.position = muzzlePosition;
		m_transform.rotation = rotation;

		this.target = target;

		m_curHealth = maxHealth;
		m_curSeekSpeed = minSeekSpeed;

		// Random.value is 0 to 1, so the pitch phase offset lies between 0 and pi/2 radians.
		m_sinTimingOffset = Random.value * 90 * Mathf.Deg2Rad;

		gameObject.SetActive (true);

		m_rigidbody.velocity = m_transform.forward * speed;

		// Moving, attaching and clearing the trail keeps particles from the previous flight from
		// showing.
		trailParticles.transform.position = m_transform.position;
		trailParticles.transform.parent = m_transform;
		trailParticles.Clear ();

		m_isTargetable = true;

		if (!trailParticles.isPlaying)
		{
			trailParticles.Play ();
		}

		if (!flameParticles.isPlaying)
		{
			flameParticles.Play ();
		}

		// Set last so Update flies the rocket only once its state is reset.
		m_fired = true;
	}

	public void DestroyProjectile()
	{
		explosion.transform.position = m_transform.position;
		explosion.gameObject.SetActive (true);

		// Unparented first so hiding the rocket does not deactivate the trail with it.
		trailParticles.transform.parent = null;

		m_isTargetable = false;

		if (trailParticles.isPlaying)
		{
			trailParticles.Stop ();
		}

		if (flameParticles.isPlaying)
		{
			flameParticles.Stop ();
		}

		gameObject.SetActive (false);

		m_fired = false;
	}

	public void SetDamage(int damage)
	{
		// Negative damage heals up to maxHealth. Destruction needs health below zero, so with
		// maxHealth 10 a hit of 10 leaves 0 and the rocket flies on.
		m_curHealth -= damage;
		if (m_curHealth > maxHealth)
		{
			m_curHealth = maxHealth;
		}

		if (m_curHealth < 0)
		{
			DestroyProjectile ();
		}
	}

	public Collider GetCollider()
	{
		return hitBox;
	}

	public void SetHitPosition(Vector3 pos)
	{
		m_hitPos = pos;
	}

	public int GetCurHealth ()
	{
		return m_curHealth;
	}

	public int GetMaxHealth ()
	{
		return maxHealth;
	}

	public void SetIsTargetable (bool isTargetable)
	{
		m_isTargetable = isTargetable;
	}

	public bool GetIsTargetable ()
	{
		return m_isTargetable;
	}
}
