/*
 * Acid projectile that moves by rigidbody velocity and checks for hits each frame with a linecast
 * between its last and current positions. On impact it plays material-matched particles and
 * collects the directly hit enemy plus any enemies within radius. It then applies corrosion to
 * enemies that carry a corroded status effect, or plain damage to the rest. It damages a directly
 * hit destructible and destroys itself. Destroying, on impact or when out of range, plays burst
 * particles and fires pooled child projectiles, more of them the farther it travelled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Player_Projectile_Acidgun : Player_Projectile_Base {
	#region Variables
	#region Declarations
	#region Public
	/// <summary>
	/// Added to an enemy's existing corroded status effect instead of dealing direct damage.
	/// </summary>
	public int corrosionDamage = 5;
	/// <summary>
	/// Splash radius around the impact point; 0 disables the splash check.
	/// </summary>
	public float radius;
	public float distance = 15f;
	public HitParticles[] hitParticles;
	public ParticleSystem destroyParticles;
	/// <summary>
	/// Pooled fragments fired on destruction; they are detached and deactivated in Start, and may
	/// be left null.
	/// </summary>
	public Player_Projectile_Acidgun[] childProjectiles;
	#endregion
	#region Private
	private Rigidbody m_rigidbody;
	private Transform m_transform;
	/// <summary>
	/// Position at the end of the previous frame, the start of this frame's linecast.
	/// </summary>
	private Vector3 m_previousPosition;
	/// <summary>
	/// Start point for the range check and for scaling the child count.
	/// </summary>
	private Vector3 m_firedFromPosition;

	private Queue<Enemy_Health_Base> m_hitEnemies;
	private Queue<IDestructible> m_hitDestructibles;
	private Enemy_Health_Base m_curHitEnemy;
	private IDestructible m_curHitDestructible;
	private RaycastHit m_hit;
	private Collider[] m_radiusHitColliders;

	private bool m_fired = false;
	#endregion
	#endregion
	#endregion

	#region Initialization
	protected override void Awake() {
		base.Awake();

		m_rigidbody = GetComponent<Rigidbody>();
		m_transform = transform;
		m_previousPosition = m_transform.position;

		m_hitEnemies = new Queue<Enemy_Health_Base>();
		m_hitDestructibles = new Queue<IDestructible>();

		// Detached so the burst plays where the projectile died, not at the deactivated
		// projectile's location.
		destroyParticles.transform.parent = null;
	}

	protected override void OnEnable() {
		base.OnEnable();
	}

	protected override void OnDisable() {
		base.OnDisable();
	}

	protected override void Start() {
		base.Start();

		if (childProjectiles != null) {
			for (int i = 0; i < childProjectiles.Length; i++) {
				childProjectiles[i].transform.parent = null;
				childProjectiles[i].gameObject.SetActive(false);
			}
		}

		for (int i = 0; i < hitParticles.Length; i++) {
			for (int j = 0; j < hitParticles[i].particles.Length; j++) {
				hitParticles[i].particles[j].transform.parent = null;
				hitParticles[i].particles[j].Stop();
			}
		}

		destroyParticles.Stop();
	}

	protected override void OnDestroy() {
		base.OnDestroy();
	}
	#endregion

	#region Update cycle
	protected override void Update() {
		// Pooled projectiles do nothing until FireProjectile sets m_fired.
		if (m_fired) {
			base.Update();

			// Update rotation
			m_transform.rotation = Quaternion.LookRotation(m_rigidbody.velocity);

			// Travel beyond distance from the firing point destroys the projectile without an
			// impact.
			if (Vector3.Distance(m_firedFromPosition, m_transform.position) > distance) {
				DestroyProjectile();
				return;
			}

			// Check for impact
			if (Physics.Linecast(m_previousPosition, m_transform.position, out m_hit, collisionLayers)) {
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
				if (m_hit.collider.CompareTag("Enemy")) {
					for (int i = 0; i < Level_Manager.Instance.CurrentRoom.HealthList.Count; i++) {
						if (m_hit.collider == Level_Manager.Instance.CurrentRoom.HealthList[i].hitBox) {
							Level_Manager.Instance.CurrentRoom.HealthList[i].hitPoint = m_hit.point;
							Level_Manager.Instance.CurrentRoom.HealthList[i].hitDirection = (m_transform.position - m_previousPosition).normalized;
							m_hitEnemies.Enqueue(Level_Manager.Instance.CurrentRoom.HealthList[i]);
						}
					}
				}

				// Check for explosion hit
				if (radius > 0f) {
					// Splash only finds colliders on the Enemy layer, and skips the directly hit
					// collider so that enemy is not queued twice.
					m_radiusHitColliders = Physics.OverlapSphere(m_hit.point, radius, (1 << LayerMask.NameToLayer("Enemy")));
					for (int i = 0; i < m_radiusHitColliders.Length; i++) {
						for (int j = 0; j < Level_Manager.Instance.CurrentRoom.HealthList.Count; j++) {
							if (m_radiusHitColliders[i] == Level_Manager.Instance.CurrentRoom.HealthList[j].hitBox && m_radiusHitColliders[i] != m_hit.collider) {
								Level_Manager.Instance.CurrentRoom.HealthList[j].hitPoint = m_hit.point;
								Level_Manager.Instance.CurrentRoom.HealthList[j].hitDirection = (m_transform.position - m_previousPosition).normalized;
								m_hitEnemies.Enqueue(Level_Manager.Instance.CurrentRoom.HealthList[j]);
							}
						}
					}
				}

				while (m_hitEnemies.Count > 0) {
					m_curHitEnemy = m_hitEnemies.Dequeue();
					// An enemy with a corroded status effect only gets corrosion added and takes
					// no direct damage from this hit.
					if (m_curHitEnemy.corrodedStatusEffect != null) {
						m_curHitEnemy.corrodedStatusEffect.AddEffectAmount(corrosionDamage);
					} else {
						m_curHitEnemy.SetDamage(damage, true);
					}
					m_curHitEnemy.hitPoint = m_hit.point;
					m_curHitEnemy.hitDirection = m_transform.position - m_previousPosition;
				}

				// Destructibles take damage only from a direct hit; the splash radius never
				// reaches them.
				for (int i = 0; i < Level_Manager.destructibles.Count; i++) {
					if (m_hit.collider == Level_Manager.destructibles[i].GetCollider()) {
						m_hitDestructibles.Enqueue(Level_Manager.destructibles[i]);
					}
				}

				while (m_hitDestructibles.Count > 0) {
					m_curHitDestructible = m_hitDestructibles.Dequeue();
					m_curHitDestructible.SetHitPosition(m_hit.point);
					m_curHitDestructible.SetDamage(damage);
				}

				DestroyProjectile();
			}

			// Updated after the impact check so the next frame's linecast starts where this one
			// ended.
			m_previousPosition = m_transform.position;
		}
	}
	#endregion

	public override void FireProjectile(Vector3 muzzlePosition, Vector3 muzzleDirection, Quaternion rotation) {
		// The previous and firing positions are reset to the muzzle so the first linecast and
		// range check start from the new shot, not the last flight.
		m_previousPosition = muzzlePosition;
		m_firedFromPosition = muzzlePosition;
		m_transform.position = muzzlePosition;
		m_transform.rotation = rotation;

		base.FireProjectile(muzzlePosition, muzzleDirection, rotation);

		// Fragments are deactivated so any still active from an earlier burst are cleared before
		// this shot.
		if (childProjectiles != null) {
			for (int i = 0; i < childProjectiles.Length; i++) {
				childProjectiles[i].gameObject.SetActive(false);
			}
		}

		// Speed does not depend on the length of the direction passed in, since it is normalized.
		m_rigidbody.velocity = muzzleDirection.normalized * speed;
		m_fired = true;
	}

	public override void DestroyProjectile() {
		base.DestroyProjectile();

		destroyParticles.transform.position = m_transform.position;
		destroyParticles.Play();

		if (childProjectiles != null) {
			// Mathf.Lerp clamps, and the cast truncates. With 4 children and 7.5 of 15 units
			// travelled, the result is Lerp(1, 4, 0.5) = 2.5, so 2 fragments. Beyond full range,
			// all 4 fire.
			int amount = (int)Mathf.Lerp(1, childProjectiles.Length, (Vector3.Distance(m_firedFromPosition, m_transform.position) / distance));
			for (int i = 0; i < amount; i++) {
				// Fragments scatter along the last hit normal stored in m_hit, plus random
				// sideways, upward and forward components. They are launched from the position
				// before the final move.
				Vector3 dir = (m_hit.normal * UnityEngine.Random.Range(10, 50)) + (Vector3.right * UnityEngine.Random.Range(-50, 50)) + (Vector3.up * UnityEngine.Random.Range(0, 50)) + (Vector3.forward * UnityEngine.Random.Range(-50, 50));
				childProjectiles[i].FireProjectile(m_previousPosition, dir, Quaternion.LookRotation(dir));
			}
		}
		m_fired = false;
	}
}
