/*
 * Gravity-driven lobbed projectile that explodes where it stops. FireProjectile places it at the
 * muzzle and arms a 4 s self-destruct. While it is fired, Update turns the mesh toward its flight
 * direction and linecasts for hits, damaging the player on contact. DestroyProjectile places and
 * shows the detached explosion, then disables the projectile 3 s later.
 */
using UnityEngine;

public class Enemy_Projectile_Droid : Enemy_Projectile_Base
{
	public Level_GasExplosion explosion;
	public Transform meshTransform;
	private Rigidbody m_rigidbody;
	private Transform m_transform;
	private Vector3 m_nextPosition, m_firedFromPosition;
	private RaycastHit m_hit;
	private bool m_fired;

	protected override void Awake ()
	{
		base.Awake();

		m_rigidbody = GetComponent<Rigidbody>();
		// Non-kinematic with gravity, so physics moves it once it is fired.
		m_rigidbody.isKinematic = false;
		m_rigidbody.useGravity = true;

		m_transform = transform;
		m_nextPosition = m_transform.position;

		// The explosion is detached so it stays where it is placed, not following this object.
		explosion.transform.parent = null;
		explosion.gameObject.SetActive(false);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	protected override void OnDisable() 
	{
		base.OnDisable();
	}

	protected override void Start() 
	{
		base.Start();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	protected override void Update()
	{
		if(m_fired)
		{
			base.Update();

			if(m_rigidbody.velocity.sqrMagnitude > 0f)
			{
				// RotateTowards turns at most deltaTime times 8 degrees per frame, which is 8
				// degrees per second.
				meshTransform.rotation = Quaternion.RotateTowards(meshTransform.rotation, Quaternion.LookRotation(m_rigidbody.velocity, Vector3.up), Time.deltaTime * 8f);
			}

			// The segment runs from the point saved last frame, one unit ahead along the velocity,
			// to the current position. On the first frame it starts at the muzzle.
			if (Physics.Linecast(m_nextPosition, m_transform.position, out m_hit, collisionLayers))
			{
				if (m_hit.collider.CompareTag("Player"))
				{
					Player_Health.Instance.attackerPos = m_firedFromPosition;
					Player_Health.Instance.SetDamage(damage);
				}
					
				DestroyProjectile();
			}
			// With zero velocity the normalized vector is zero, so this point becomes the current
			// position.
			m_nextPosition = (m_transform.position + m_rigidbody.velocity.normalized);
		}
	}

	private void OnCollisionEnter(Collision hit)
	{
		// Checking m_fired stops contacts during the 3 s wait before disabling from triggering a
		// second explosion.
		if(m_fired)
			DestroyProjectile();
	}
	
	public override void FireProjectile(Vector3 muzzlePosition, Vector3 muzzleDirection, Quaternion rotation)
	{
		m_nextPosition = muzzlePosition;
		m_firedFromPosition = muzzlePosition;
		m_transform.position = muzzlePosition;
		m_transform.rotation = rotation;

		base.FireProjectile (muzzlePosition, muzzleDirection, rotation);

		// The check keeps a reused projectile from stacking a second 4 s timeout.
		if(!IsInvoking("DestroyProjectile"))
		{
			Invoke("DestroyProjectile", 4f);
		}
		m_fired = true;
	}
	
	public override void DestroyProjectile()
	{
		explosion.transform.position = m_transform.position;
		explosion.gameObject.SetActive(true);


		// Cancelling stops the 4 s timeout from firing again after an earlier hit.
		if(IsInvoking("DestroyProjectile"))
		{
			CancelInvoke("DestroyProjectile");
		}

		// The object stays active but inert for 3 s, since m_fired is false, before it is hidden.
		Invoke("DisableProjectile", 3f);
		m_fired = false;
	}

	private void DisableProjectile()
	{
		gameObject.SetActive(false);
	}
}
