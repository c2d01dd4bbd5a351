/*
 * Drives a hold-to-fire hitscan gun. While the trigger is held, FireWeapon keeps being called, and
 * each time its fire-rate timer reaches zero it raycasts from the muzzle and shocks or damages the
 * enemy hit. ApplyChainDamage then arcs from that enemy to nearby enemies with doubled amounts.
 * Awake builds a pool of lightning tracers: index 0 draws the main beam and the higher indexes
 * draw each chain link. StopFire resets the timer and hides the tracers, and LateUpdate reads
 * m_isFiring to switch the sound between a looping clip and a one-shot end clip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Inherits from Player_Weapon_Base
/// Rapid-Fire weapon with electromagnetic (shock) effect, weak impact damage
/// Chains to nearby enemies, adding empowered shock effect amounts and weak damage amounts to each
/// </summary>
public class Player_Weapon_Electrogun : Player_Weapon_Base {

	public int maxChainedEnemies = 4;
	public float chainRadius = 5f;
	public GameObject tracerPrefab;

	public int effectAmount = 1;
	public int damageAmount = 2;
	public float fireDistance;
	public LayerMask layersChecked;
	public AudioSource fireAudio;
	public AudioClip mainClip;
	public AudioClip endClip;

	private float m_fireRate;
	private float m_fireRateTimer;
	private bool m_isFiring;
	private Transform m_transform;
	private Ray m_fireRay;
	private RaycastHit m_fireHit;
	private float m_stoppedFiringTimer;
	private Queue<IDestructible> m_hitDestructibles;
	private IDestructible m_curHitDestructible;

	private FX_LightningBolt[] m_tracers;
	private Collider[] m_chainedEnemyColliders;
	private int m_enemyLayer;


	protected override void Awake() {
		base.Awake();
		// Seconds between rounds; for example, 600 rounds per minute gives 0.1 s.
		m_fireRate = 60f / fireRatePerMinute;
		m_fireRateTimer = 0f;
		m_transform = transform;
		m_fireRay = new Ray(muzzle.position, muzzle.forward);
		m_hitDestructibles = new Queue<IDestructible>();
		// Clamped to 1–5 because it sizes the tracer pool; with the default 4 there is one main
		// beam plus up to three chain links.
		maxChainedEnemies = Mathf.Clamp(maxChainedEnemies, 1, 5);
		m_tracers = new FX_LightningBolt[maxChainedEnemies];
		for (int i = 0; i < maxChainedEnemies; i++) {
			GameObject newTracer = Instantiate(tracerPrefab, muzzle.position, muzzle.rotation) as GameObject;
			// Only the main beam is parented to the muzzle; chain tracers stay unparented because
			// ApplyChainDamage moves them to world positions.
			if (i == 0) {
				newTracer.transform.parent = muzzle;
			}
			newTracer.transform.localScale = Vector3.one;
			m_tracers[i] = newTracer.GetComponent<FX_LightningBolt>();
			m_tracers[i].DisableParticles();
		}

		m_enemyLayer = LayerMask.NameToLayer("Enemy");
	}

	
	protected override void OnEnable() {
		base.OnEnable();
		// If the object is re-enabled while still flagged as firing, StopFire clears the timer,
		// animator state and tracers so the next press starts fresh.
		if (m_isFiring) {
			StopFire();
		}
	}

	
	protected override void OnDisable() {
		base.OnDisable();
	}

	
	protected override void OnDestroy() {
		base.OnDestroy();
	}

	
	protected override void Start() {
		base.Start();
	}

	
	protected override void Update() {
		base.Update();
	}

	
	private void LateUpdate() {
		if (m_isFiring) {
			if (!fireAudio.isPlaying || fireAudio.clip != mainClip) {
				fireAudio.clip = mainClip;
				fireAudio.loop = true;
				fireAudio.Play();
			}
		}
		else if (fireAudio.isPlaying && fireAudio.clip == mainClip) {
			fireAudio.loop = false;
			fireAudio.clip = endClip;
			fireAudio.Play();
		}
	}

	
	public override void FireWeapon() {
		if (m_curAmmo <= 0) {
			StopFire();
			OnOutOfAmmo(this);
			return;
		}

		base.FireWeapon();

		// The timer only counts down inside FireWeapon, so it advances only while the trigger is
		// held; StopFire zeroes it so a new press fires at once.
		if (m_fireRateTimer <= 0f) {
			m_playerAnimator.RewindFireAnimation();
			m_playerAnimator.FireWeapon(true);
			m_fireRay.origin = muzzle.position;
			m_fireRay.direction = muzzle.forward;
			if (Physics.Raycast(m_fireRay, out m_fireHit, fireDistance, layersChecked)) {
				if (m_fireHit.collider.CompareTag("Enemy")) {
					for (int i = 0; i < Level_Manager.Instance.CurrentRoom.HealthList.Count; i++) {
						// The enemy is found by matching the hit collider against each hitBox in
						// the room's list; untargetable enemies get neither effect nor chain.
						if (m_fireHit.collider == Level_Manager.Instance.CurrentRoom.HealthList[i].hitBox && Level_Manager.Instance.CurrentRoom.HealthList[i].GetIsTargetable()) {
							// An enemy with a shock effect gets effect added instead of impact
							// damage; only enemies without one take damageAmount.
							if (Level_Manager.Instance.CurrentRoom.HealthList[i].shockedStatusEffect != null) {
								Level_Manager.Instance.CurrentRoom.HealthList[i].shockedStatusEffect.AddEffectAmount(effectAmount);
							}
							else {
								Level_Manager.Instance.CurrentRoom.HealthList[i].hitPoint = m_fireHit.point;
								Level_Manager.Instance.CurrentRoom.HealthList[i].hitDirection = m_fireRay.direction;
								Level_Manager.Instance.CurrentRoom.HealthList[i].SetDamage(damageAmount, false);
							}
							// The chain starts from the struck enemy's position and excludes that
							// enemy, so it is not hit twice.
							ApplyChainDamage(m_fireHit.transform.position, Level_Manager.Instance.CurrentRoom.HealthList[i]);
							break;
						}
					}
				}
				else {
					// Matching destructibles are queued first and then each take a fixed 1 point
					// at the hit point.
					for (int i = 0; i < Level_Manager.destructibles.Count; i++) {
						if (m_fireHit.collider == Level_Manager.destructibles[i].GetCollider()) {
							m_hitDestructibles.Enqueue(Level_Manager.destructibles[i]);
						}
					}
					while (m_hitDestructibles.Count > 0) {
						m_curHitDestructible = m_hitDestructibles.Dequeue();
						m_curHitDestructible.SetHitPosition(m_fireHit.point);
						m_curHitDestructible.SetDamage(1);
					}
				}
				m_tracers[0].SetTarget(m_fireHit.point);
			}
			else {
				// On a miss the beam is drawn to full fireDistance along the weapon's own forward,
				// not the muzzle's.
				m_tracers[0].SetTarget(m_transform.position + m_transform.forward * fireDistance);
			}
			m_curAmmo--;
			m_fireRateTimer = m_fireRate;
		}
		m_fireRateTimer -= Time.deltaTime;
		// Main-beam particles are switched on only on the first call of a firing streak.
		if (!m_isFiring) {
			m_tracers[0].EnableParticles();
			m_isFiring = true;
		}
	}

	
	public override void StopFire() {
		base.StopFire();

		m_fireRateTimer = 0f;
		m_playerAnimator.FireWeapon(false);
		if (m_isFiring) {
			m_tracers[0].DisableParticles();
			for (int i = 0; i < m_tracers.Length; i++) {
				m_tracers[i].DisableParticles();
			}
			m_isFiring = false;
			m_stoppedFiringTimer = 1f;
		}
	}

	private void ApplyChainDamage(Vector3 firstPos, Enemy_Health_Base excludedEnemy) {
		// Only colliders on the Enemy layer within chainRadius of the first target are gathered,
		// in the order the physics query returns them.
		m_chainedEnemyColliders = Physics.OverlapSphere(firstPos, chainRadius, 1 << m_enemyLayer);
		Vector3 nextFrom = firstPos;
		// Chain tracers from the previous round are hidden first; only links made below are turned
		// back on.
		for (int i = 1; i < m_tracers.Length; i++) {
			m_tracers[i].DisableParticles();
		}
		for (int i = 0; i < m_chainedEnemyColliders.Length; i++) {
			// The index i counts colliders, not successful links, so blocked, excluded or
			// unmatched colliders still use up a slot. With maxChainedEnemies at 4, only the first
			// three colliders are tried, and i + 1 stays inside the tracer array.
			if (i < maxChainedEnemies - 1) {
				// Line of sight is tested against the checked layers minus Enemy, so only
				// non-enemy geometry between links breaks the chain.
				if (Physics.Linecast(nextFrom, m_chainedEnemyColliders[i].transform.position, layersChecked & ~(1 << m_enemyLayer))) {
					continue;
				}
				for (int j = 0; j < Level_Manager.Instance.CurrentRoom.HealthList.Count; j++) {
					if (Level_Manager.Instance.CurrentRoom.HealthList[j].hitBox == m_chainedEnemyColliders[i]) {
						if (Level_Manager.Instance.CurrentRoom.HealthList[j] == excludedEnemy) {
							continue;
						}
						if (Level_Manager.Instance.CurrentRoom.HealthList[j].GetIsTargetable()) {
							if (Level_Manager.Instance.CurrentRoom.HealthList[j].shockedStatusEffect != null) {
								// Chained targets get double amounts; with the defaults that is 2
								// shock effect or 4 damage.
								Level_Manager.Instance.CurrentRoom.HealthList[j].shockedStatusEffect.AddEffectAmount(effectAmount * 2);
								m_tracers[i + 1].transform.position = nextFrom;
								m_tracers[i + 1].SetTarget(m_chainedEnemyColliders[i].transform.position);
								// Each link starts where the previous one ended, so the tracers
								// form a path from enemy to enemy.
								nextFrom = m_chainedEnemyColliders[i].transform.position;
								m_tracers[i+1].EnableParticles();
							}
							else {
								Level_Manager.Instance.CurrentRoom.HealthList[j].SetDamage(damageAmount * 2, false);
								m_tracers[i + 1].transform.position = nextFrom;
								m_tracers[i + 1].SetTarget(m_chainedEnemyColliders[i].transform.position);
								nextFrom = m_chainedEnemyColliders[i].transform.position;
								m_tracers[i+1].EnableParticles();
							}
						}
					}
				}
			}
			else {
				break;
			}
		}
	}
}
