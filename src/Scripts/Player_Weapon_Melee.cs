/*
 * Deals one delayed melee hit. Attack arms a timer. Once half of attackTime has passed, Update
 * gathers every enemy in the current room that is within range and inside the forward cone. On the
 * next frame it plays a swing sound if anything was gathered and damages each gathered enemy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Component attached to the melee weapon GameObject
/// Strong melee damage to enemies in a cone in front, dealt halfway through the attack
/// </summary>
public class Player_Weapon_Melee : MonoBehaviour {

	public AudioSource attackAudio;
	public AudioClip[] attackClips;

	public int damage = 50;
	public float attackDistance = 2f;
	public float attackAngle = 30f;
	public float forceMultiplier = 3f;
	[HideInInspector]
	public float attackTime = 1f;

	private Queue<Enemy_Health_Base> m_hitEnemies;
	private float m_attackTimer;
	private bool m_attackDone;
	private bool m_isAttacking;
	private Transform m_transform;


	private void Awake() {
		m_transform = transform;
		m_hitEnemies = new Queue<Enemy_Health_Base>();
	}

	private void OnEnable() {
	}

	private void OnDisable() {
	}

	private void OnDestroy() {
	}

	private void Start() {
	}

	private void Update() {
		if (m_isAttacking) {
			if (!m_attackDone) {
				// The angle is measured from forward, so an attackAngle of 30 gives a 60° wide
				// cone; with attackTime 1, the check happens at about 0.5 s.
				if (m_attackTimer <= attackTime / 2f && Level_Manager.Instance.CurrentRoom != null) {
					foreach (Enemy_Health_Base enemy in Level_Manager.Instance.CurrentRoom.HealthList) {
						if (Vector3.Distance(m_transform.position, enemy.transform.position) <= attackDistance && Vector3.Angle(m_transform.forward, enemy.transform.position - m_transform.position) < attackAngle) {
							enemy.hitPoint = m_transform.position;
							// The push vector is not normalized, so farther enemies get a larger
							// one.
							enemy.hitDirection = (enemy.transform.position - m_transform.position) * forceMultiplier;
							m_hitEnemies.Enqueue(enemy);
						}
					}
				}
				// Set on the same frame enemies are gathered, so gathering happens once; if there
				// was no room, the attack ends having hit nothing.
				m_attackDone = m_attackTimer <= attackTime / 2f;
			}
			else {
				m_isAttacking = false;
				if (m_hitEnemies.Count > 0) {
					attackAudio.clip = attackClips[Random.Range(0, attackClips.Length)];
					attackAudio.Play();
				}

				while (m_hitEnemies.Count > 0) {
					m_hitEnemies.Dequeue().SetDamage(damage, true);
				}
			}
			m_attackTimer -= Time.deltaTime;
		}
	}

	public void Attack(Transform target) {
		// The target only has to be non-null; hits come from the cone test, not from this
		// transform.
		if (target != null) {
			m_attackTimer = attackTime;
			m_isAttacking = true;
			m_attackDone = false;
		}
	}
}
