/*
 * A projectile that, once fired, is moved by its rigidbody and each frame linecasts from its last
 * position to its current one against collisionLayers. A hit plays the particle sets whose physic
 * material matches the struck collider, damages the matching enemy of the current room and every
 * registered destructible using that collider, then ends the projectile through DestroyProjectile;
 * going farther than distance from the muzzle ends it too. Update does nothing until
 * FireProjectile sets m_fired.
 */
using UnityEngine;
using System.Collections.Generic;

public class Player_Projectile_Pistol : Player_Projectile_Base {
	#region Variables
	#region Declarations
	#region Public
	public float distance = 15f;
	public HitParticles[] hitParticles = new HitParticles[0];
	#endregion
	#region Private
	protected Rigidbody m_rigidbody;
	protected Transform m_transform;
	protected Vector3 m_previousPosition;
	protected Vector3 m_firedFromPosition;
	protected RaycastHit m_hit;
	protected bool m_fired = false;

	private Queue<IDestructible> m_hitDestructibles;
	private Enemy_Health_Base m_curHitEnemy;
	private IDestructible m_curHitDestructible;
	#endregion
	#endregion
	#endregion

	#region Initialization
	protected override void Awake() {
		base.Awake();

		m_rigidbody = GetComponent<Rigidbody>();
		m_transform = transform;
		m_previousPosition = m_transform.position;

		m_hitDestructibles = new Queue<IDestructible>();
	}

	protected override void Start() {
		base.Start();

		for (int i = 0; i < hitParticles.Length; i++) {
			for (int j = 0; j < hitParticles[i].particles.Length; j++) {
				// Unparented so the hit effects stay where they were played after the projectile
				// moves on or is disabled.
				hitParticles[i].particles[j].transform.parent = null;
				hitParticles[i].particles[j].Stop();
			}
		}
	}
	#endregion

	#region Update cycle
	protected override void Update() {
		if (m_fired) {
			base.Update();

			// Update rotation
			m_transform.rotation = Quaternion.LookRotation(m_rigidbody.velocity);

			// Check for impact, then for the end of the range
			if (Physics.Linecast(m_previousPosition, m_transform.position, out m_hit, collisionLayers)) {
				OnImpact();
				DestroyProjectile();
			} else if (Vector3.Distance(m_firedFromPosition, m_transform.position) > distance) {
				DestroyProjectile();
			}

			// Stored after the checks so the next linecast covers the whole path flown since this
			// frame, which keeps fast shots from passing through thin colliders.
			m_previousPosition = m_transform.position;
		}
	}
	#endregion

	protected virtual void OnImpact() {
		for (int i = 0; i < hitParticles.Length; i++) {
			if (hitParticles[i].material == m_hit.collider.sharedMaterial) {
				for (int j = 0; j < hitParticles[i].particles.Length; j++) {
					hitParticles[i].particles[j].transform.position = m_hit.point;
					hitParticles[i].particles[j].transform.rotation = Quaternion.LookRotation(m_hit.normal);
					hitParticles[i].particles[j].Play();
				}
			}
		}

		// Check for enemy hit
		if (m_hit.collider.CompareTag("Enemy") && Level_Manager.Instance.CurrentRoom != null) {
			for (int i = 0; i < Level_Manager.Instance.CurrentRoom.HealthList.Count; i++) {
				if (m_hit.collider == Level_Manager.Instance.CurrentRoom.HealthList[i].hitBox) {
					m_curHitEnemy = Level_Manager.Instance.CurrentRoom.HealthList[i];
					m_curHitEnemy.hitPoint = m_hit.point;
					// The direction is the last frame's travel, read before m_previousPosition is
					// updated in Update.
					m_curHitEnemy.hitDirection = (m_transform.position - m_previousPosition).normalized;
					m_curHitEnemy.SetDamage(damage, true);
					break;
				}
			}
		}

		// Check for destructible hit
		for (int i = 0; i < Level_Manager.destructibles.Count; i++) {
			if (m_hit.collider == Level_Manager.destructibles[i].GetCollider()) {
				// Matches are gathered first and damaged afterwards; each destructible sharing the
				// struck collider is hit once.
				m_hitDestructibles.Enqueue(Level_Manager.destructibles[i]);
			}
		}

		while (m_hitDestructibles.Count > 0) {
			m_curHitDestructible = m_hitDestructibles.Dequeue();
			m_curHitDestructible.SetHitPosition(m_hit.point);
			m_curHitDestructible.SetDamage(damage);
		}
	}

	public override void FireProjectile(Vector3 muzzlePosition, Vector3 muzzleDirection, Quaternion rotation) {
		// Both stored positions start at the muzzle so the first linecast and the range check
		// don't start from wherever the projectile sat before.
		m_previousPosition = muzzlePosition;
		m_firedFromPosition = muzzlePosition;
		m_transform.position = muzzlePosition;
		m_transform.rotation = rotation;

		base.FireProjectile(muzzlePosition, muzzleDirection, rotation);

		m_rigidbody.velocity = muzzleDirection.normalized * speed;
		m_fired = true;
	}

	public override void DestroyProjectile() {
		base.DestroyProjectile();

		m_fired = false;
	}
}
