using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Explosion script used for the "Skytek" level, inherits from level explosion and damages the chopper scene's enemies upon explode.
/// </summary>

public class Level_Skytek_ChopperScene_Explosion : Level_Explosion {
	// Functions //
	protected override void Awake () {
		base.Awake();
	}

	protected override void OnEnable () {
		base.OnEnable();
	}

	protected override void OnDisable () {
		base.OnDisable();
	}

	private void OnDestroy () {
		
	}
	
	private void Start () {
	
	}
	
	private void Update () {
	
	}


	/// <summary>
	/// The player and enemies are damaged at once. Destructibles are damaged one per frame, after
	/// the physics push.
	/// </summary>
	protected override IEnumerator Explode () {
		// Reset colliders
		m_hitColliders = Physics.OverlapSphere(transform.position, radius, damageLayers);

		// Play particles
		for (int i = 0; i < particles.Length; i++)
			particles[i].Play();

		// Play audio effect
		explosionAudio.Play();

		// Determine if damage occurs
		foreach (Collider hit in m_hitColliders) {
			// Only colliders with a clear line past obstacleLayers from the centre to their
			// transform position are affected.
			if (!Physics.Linecast(transform.position, hit.transform.position, out m_currentHit, obstacleLayers)) {
				// Hit player
				if (hit.collider.CompareTag("Player")) {
					Player_Health.Instance.SetDamage(damage);
				}


				// Hit enemies
				if (hit.collider.CompareTag("Enemy")) {
					// Add enemies to hit queue
					foreach (Enemy_Health_Base enemy in Level_Skytek_ChopperSceneController.Instance.enemyHealthList) {
						if (hit.collider == enemy.GetCollider()) {
							m_hitEnemies.Enqueue(enemy);

							// Pass along information about the hit point and direction
							enemy.hitPoint = hit.transform.position;
							// Not normalized: its length is the distance from the centre.
							enemy.hitDirection = (hit.transform.position - transform.position);
						}
					}

					// Damage enemies in queue
					while (m_hitEnemies.Count > 0) {
						m_curHitEnemy = m_hitEnemies.Dequeue();
						m_curHitEnemy.SetDamage(damage, true);
					}

					// Hit destructibles
				} else {
					foreach (IDestructible destructible in Level_Manager.destructibles) {
						if (hit.collider == destructible.GetCollider()) {
							// Only queued here and damaged later, so a destructible that removes
							// itself from the list, as a barrel's Kill does, does not change the
							// list mid-loop.
							m_hitDestructibles.Enqueue( destructible );
						}
					}
				}
			}
		}

		// Wait a frame so we can populate queues
		yield return null;

		// Apply physics forces
		foreach (Collider hit in m_hitColliders) {
			// Line of sight is tested again after the frame wait.
			if (!Physics.Linecast(transform.position, hit.transform.position, out m_currentHit, obstacleLayers)) {
				if (hit.rigidbody != null)
					hit.rigidbody.AddExplosionForce(100, transform.position, radius);
			}
		}

		// Damage hit destructibles
		while (m_hitDestructibles.Count > 0) {
			// Wait for frame so we can have multiple destructibles with correct hit points
			yield return null;

			// Apply damage to destructibles
			m_curHitDestructible = m_hitDestructibles.Dequeue();
			m_curHitDestructible.SetHitPosition(m_currentHit.point);
			m_curHitDestructible.SetDamage(damage);
		}
	}

	private void Kill () {
		// Stop particle emission
		for (int i = 0; i < particles.Length; i++) {
			particles[i].Stop();
		}

		// Disable game object
		gameObject.SetActive(false);
	}
}
