/*
 * Moves a pooled turret shot by rigidbody velocity and checks each frame's path for hits. A hit on
 * a collider tagged Player damages the player, and any hit, or flying past distance units, turns
 * the shot into its explosion.
 */
using UnityEngine;

public class Enemy_Boss_Turret_Projectile : Enemy_Projectile_Base {
	public float distance = 15f;
	public Enemy_Boss_Turret_ProjectileExplosion explosion;

	private RaycastHit m_hit;
	private Rigidbody m_rigidbody;
	private Transform m_transform;
	private Vector3 m_previousPosition;
	private Vector3 m_firedFromPosition;
	private bool m_fired;

	protected override void Awake() {
		base.Awake();
		m_rigidbody = GetComponent<Rigidbody>();
		m_transform = transform;
		m_previousPosition = m_transform.position;
		explosion.transform.parent = null;
		explosion.gameObject.SetActive(false);
	}

	protected override void OnEnable() {
		base.OnEnable();
	}

	protected override void OnDisable() {
		base.OnDisable();
	}

	protected override void Start() {
		base.Start();
	}

	protected override void OnDestroy() {
		base.OnDestroy();
	}

	protected override void Update() {
		if(m_fired) {
			base.Update();
			// Range is measured in a straight line from the muzzle, so with 15 a shot ends once it
			// is 15 units from where it was fired.
			if (Vector3.Distance(m_firedFromPosition, m_transform.position) > distance) {
				DestroyProjectile();
				return;
			}
			// Casting from last frame's position to this one catches anything passed between
			// frames at speed.
			if (Physics.Linecast(m_previousPosition, m_transform.position, out m_hit, collisionLayers)) {
				if (m_hit.collider.CompareTag("Player")) {
					Player_Health.Instance.hitPoint = m_hit.point;
					Player_Health.Instance.hitDirection = m_transform.forward;
					Player_Health.Instance.SetDamage(damage);
				}
				DestroyProjectile();
			}
			m_previousPosition = m_transform.position;
		}
	}

	public override void FireProjectile(Vector3 muzzlePosition, Vector3 muzzleDirection, Quaternion rotation) {
		// Both start points reset to the muzzle so the first cast and the range check don't use
		// the previous flight.
		m_previousPosition = muzzlePosition;
		m_firedFromPosition = muzzlePosition;
		m_transform.position = muzzlePosition;
		m_transform.rotation = rotation;
		explosion.gameObject.SetActive(false);
		base.FireProjectile(muzzlePosition, muzzleDirection, rotation);
		m_rigidbody.velocity = muzzleDirection.normalized * speed;
		m_fired = true;
	}

	public override void DestroyProjectile() {
		// The explosion appears at the projectile's current position, not at the exact hit point.
		explosion.transform.position = m_transform.position;
		explosion.gameObject.SetActive(true);
		explosion.StartExplosion();
		base.DestroyProjectile();
		m_fired = false;
	}
}
