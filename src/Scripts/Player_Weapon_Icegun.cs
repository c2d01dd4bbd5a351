/*
 * Drives a hold-to-fire hitscan frost gun. Each time the fire-rate timer in FireWeapon reaches
 * zero, it raycasts from the muzzle. On an enemy it adds frost to the enemy's status effect or
 * deals impact damage. On anything else it adds frost to matching object status effects and
 * damages matching destructibles. Particles and the animator turn on at the start of a firing
 * streak and off in StopFire, and LateUpdate turns m_isFiring into a looping fire sound followed
 * by a one-shot end clip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Inherits from Player_Weapon_Base
/// Rapid-Fire auto weapon
/// Applies frost effect, or impact damage where no frost effect is present
/// </summary>
public class Player_Weapon_Icegun : Player_Weapon_Base {

	public int coldDamage = 2;
	public int physDamage = 1;
	public ParticleSystem tracerParticles;
	public ParticleSystem muzzleParticles;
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
	private bool m_shouldCheckObjectStatusEffects;


	protected override void Awake() {
		base.Awake();
		m_fireRate = 60f / fireRatePerMinute;
		m_fireRateTimer = 0f;
		m_transform = transform;
		m_fireRay = new Ray(muzzle.position, muzzle.forward);
		m_hitDestructibles = new Queue<IDestructible>();
	}


	protected override void OnEnable() {
		base.OnEnable();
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
		tracerParticles.Stop();
		muzzleParticles.Stop();
		// Whether level objects are checked is decided once here; a list created later is not
		// picked up.
		if (Level_Manager.objectStatusEffects != null) {
			m_shouldCheckObjectStatusEffects = true;
		}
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

		// The timer counts down only while FireWeapon keeps being called; StopFire zeroes it so a
		// new press fires at once.
		if (m_fireRateTimer <= 0f) {
			muzzleParticles.transform.rotation = muzzle.rotation;
			m_fireRay.origin = muzzle.position;
			m_fireRay.direction = muzzle.forward;
			if (Physics.Raycast(m_fireRay, out m_fireHit, fireDistance, layersChecked)) {
				if (m_fireHit.collider.CompareTag("Enemy")) {
					for (int i = 0; i < Level_Manager.Instance.CurrentRoom.HealthList.Count; i++) {
						// No targetable check is made here; the first enemy whose hitBox matches
						// is handled and the loop stops.
						if (m_fireHit.collider == Level_Manager.Instance.CurrentRoom.HealthList[i].hitBox) {
							// A frozen effect takes frost in place of impact damage; hit point and
							// direction are set only on the damage path.
							if (Level_Manager.Instance.CurrentRoom.HealthList[i].frozenStatusEffect != null) {
								Level_Manager.Instance.CurrentRoom.HealthList[i].frozenStatusEffect.AddEffectAmount(coldDamage);
							}
							else {
								Level_Manager.Instance.CurrentRoom.HealthList[i].hitPoint = m_fireHit.point;
								Level_Manager.Instance.CurrentRoom.HealthList[i].hitDirection = m_fireRay.direction;
								Level_Manager.Instance.CurrentRoom.HealthList[i].SetDamage(physDamage, true);
							}
							break;
						}
					}
				}
				else {
					if (m_shouldCheckObjectStatusEffects) {
						for (int i = 0; i < Level_Manager.objectStatusEffects.Count; i++) {
							// Every object status effect that shares the hit collider gets
							// coldDamage, not just the first.
							if (Level_Manager.objectStatusEffects[i].GetCollider() == m_fireHit.collider) {
								Level_Manager.objectStatusEffects[i].AddEffectAmount(coldDamage);
							}
						}
					}
					// Destructibles are queued first, then each takes physDamage at the hit point.
					for (int i = 0; i < Level_Manager.destructibles.Count; i++) {
						if (m_fireHit.collider == Level_Manager.destructibles[i].GetCollider()) {
							m_hitDestructibles.Enqueue(Level_Manager.destructibles[i]);
						}
					}
					while (m_hitDestructibles.Count > 0) {
						m_curHitDestructible = m_hitDestructibles.Dequeue();
						m_curHitDestructible.SetHitPosition(m_fireHit.point);
						m_curHitDestructible.SetDamage(physDamage);
					}
				}
			}
			m_fireRateTimer = m_fireRate;
			m_curAmmo--;
		}
		m_fireRateTimer -= Time.deltaTime;
		// Runs only on the first call of a streak, so particles and the animator are not restarted
		// every frame.
		if (!m_isFiring) {
			m_playerAnimator.FireWeapon(true);
			m_isFiring = true;
			tracerParticles.Play();
			muzzleParticles.Play();
		}
	}

	
	public override void StopFire() {
		base.StopFire();

		m_fireRateTimer = 0f;
		m_playerAnimator.FireWeapon(false);
		if (m_isFiring) {
			tracerParticles.Stop();
			muzzleParticles.Stop();
			m_isFiring = false;
			m_stoppedFiringTimer = 1f;
		}
	}
}
