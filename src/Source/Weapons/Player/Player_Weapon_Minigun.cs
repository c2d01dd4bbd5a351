/*
 * Hitscan rapid-fire weapon that heats up the longer it fires. FireWeapon is expected to be called
 * every frame the trigger is held: it casts one spread ray per fire interval, queues the enemies
 * and destructibles it hits, damages them, and spends one round. Update turns held-fire time into
 * a heat value (m_overheatTimer) after an initial delay. That value sets the shot interval, barrel
 * tint, smoke emission and audio pitch. LateUpdate drives sound and muzzle-flash visuals from
 * m_isFiring and the frame of the last shot. Reaching full heat forces StopFire and blocks firing
 * until the barrel has fully cooled.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Player_Weapon_Minigun : Player_Weapon_Base {
	#region Variables
	#region Declarations
	#region Public
	#region Serializable
	/// <summary>
	/// Pairs a physic material with the particle systems played where the ray hits a collider using
	/// that shared material.
	/// </summary>
	[Serializable]
	public class HitParticles {
		public PhysicMaterial material;
		public ParticleSystem[] particles;
	}
	#endregion
	public int damage = 10;
	public float distance = 20f;
	/// <summary>
	/// Shots per minute when the barrel is cold, before heat pushes the rate toward the base
	/// class's fireRatePerMinute.
	/// </summary>
	public int minFireRate = 550;
	public ParticleSystem overheatParticles;
	public MeshRenderer barrelRenderer;
	public Color overheatColor;
	public float overheatDelay = 2f;
	public float overheatTime = 3f;
	public float overheatedParticleRate = 25f;
	public AudioSource fireAudio;
	public AudioClip mainClip;
	public AudioClip endClip;
	public AudioClip overheatClip;
	public float overheatedPitch = 0.85f;
	public Transform rotateMuzzleFlash;
	public Transform scaleMuzzleFlash;
	public Vector2 spread;
	public HitParticles[] hitParticles;
	public ParticleSystem casingParticles;
	public LayerMask layersChecked;
	#endregion
	#region Private
	private Ray m_fireRay;
	private RaycastHit m_fireHit;
	/// <summary>
	/// Seconds between shots at the cold rate, e.g. minFireRate 550 gives 60/550 ≈ 0.109 s.
	/// </summary>
	private float m_minFireRate;
	/// <summary>
	/// Seconds between shots at full heat, taken from the base rate.
	/// </summary>
	private float m_maxFireRate;
	/// <summary>
	/// Interval currently in use, lerped between the two above by heat ratio.
	/// </summary>
	private float m_curFireRate;
	private float m_fireRateTimer;
	/// <summary>
	/// Counts continuous firing time; heat only starts building once it passes overheatDelay.
	/// </summary>
	private float m_overheatDelayTimer;
	/// <summary>
	/// Heat level in seconds: 0 is cold and overheatTime is full heat, so m_overheatTimer /
	/// overheatTime is the 0–1 ratio used by every effect.
	/// </summary>
	private float m_overheatTimer;
	protected Color m_defaultBarrelColor;
	protected float m_defaultAudioPitch;
	/// <summary>
	/// Time.frameCount of the last shot, letting LateUpdate show the flash only on frames a round
	/// was fired.
	/// </summary>
	private int m_lastFrameShot;
	private float m_muzzleFlashScale;
	private Vector3 m_muzzleFlashEuler;
	private MeshRenderer[] m_muzzleFlashes;
	private bool m_isFiring;
	private bool m_isOverheated;
	private Queue<Enemy_Health_Base> m_hitEnemies;
	private Queue<IDestructible> m_hitDestructibles;
	private IDestructible m_curHitDestructible;
	#endregion
	#endregion
	#endregion

	#region Initialization
	protected override void Awake() {
		base.Awake();

		m_muzzleFlashes = new MeshRenderer[2] {
			rotateMuzzleFlash.GetComponent<MeshRenderer>(), scaleMuzzleFlash.GetComponent<MeshRenderer>()
		};

		m_hitEnemies = new Queue<Enemy_Health_Base>();
		m_minFireRate = 60f / minFireRate;
		m_maxFireRate = 60f / fireRatePerMinute;
		m_curFireRate = m_minFireRate;
		m_fireRateTimer = 0f;
		// Origin and direction are overwritten on every shot; this only preallocates the ray.
		m_fireRay = new Ray(muzzle.position, muzzle.forward);

		m_hitDestructibles = new Queue<IDestructible>();
	}

	protected override void OnEnable() {
		base.OnEnable();

		// If the object was disabled mid-burst, m_isFiring is still true; StopFire resets it, the
		// animator and the casings so firing does not resume on its own.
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

		m_muzzleFlashScale = scaleMuzzleFlash.localScale.x;
		m_muzzleFlashEuler = rotateMuzzleFlash.localEulerAngles;
		m_defaultAudioPitch = fireAudio.pitch;
		m_defaultBarrelColor = barrelRenderer.material.GetColor("_Color");

		// Hit particles are unparented so they stay where they were placed at impact points
		// instead of following the gun.
		for (int i = 0; i < hitParticles.Length; i++) {
			for (int j = 0; j < hitParticles[i].particles.Length; j++) {
				hitParticles[i].particles[j].transform.parent = null;
				hitParticles[i].particles[j].Stop();
			}
		}
	}
	#endregion

	#region Update cycle
	protected override void Update() {
		// Update fire rate
		if (m_isFiring) {
			// Heat only builds after overheatDelay seconds of continuous fire, e.g. 2 s; firing
			// for less leaves the gun at its cold rate.
			if (m_overheatDelayTimer >= overheatDelay) {
				m_overheatTimer += Time.deltaTime;
				// With overheatTime 3, one second of heat gives ratio 1/3, so the interval sits a
				// third of the way from the cold to the hot value.
				m_curFireRate = Mathf.Lerp(m_minFireRate, m_maxFireRate, m_overheatTimer / overheatTime);
				// Update color
				barrelRenderer.material.SetColor("_Color", Color.Lerp(m_defaultBarrelColor, overheatColor, m_overheatTimer / overheatTime));

				overheatParticles.emissionRate = Mathf.Lerp(0f, overheatedParticleRate, m_overheatTimer / overheatTime);

				// At full heat the gun locks out: m_isOverheated makes FireWeapon return early
				// until the cooling branch below clears it.
				if (m_overheatTimer >= overheatTime) {
					m_isOverheated = true;
					StopFire();
				}
			}
			m_overheatDelayTimer += Time.deltaTime;
		} else {
			// While locked out, the barrel must cool all the way to zero before anything resets;
			// the tint and particles keep their last heated values until then.
			if (m_isOverheated) {
				m_overheatTimer -= Time.deltaTime;
				if (m_overheatTimer <= 0f) {
					barrelRenderer.material.SetColor("_Color", m_defaultBarrelColor);
					overheatParticles.emissionRate = 0f;
					m_curFireRate = m_minFireRate;
					m_overheatDelayTimer = 0f;
					m_isOverheated = false;
				}
			} else {
				// Releasing the trigger before overheating cools the barrel gradually, with every
				// effect following the falling heat ratio. Once it reaches zero, the else branch
				// restores the cold state and restarts the delay.
				if (m_overheatTimer > 0f) {
					m_curFireRate = Mathf.Lerp(m_minFireRate, m_maxFireRate, m_overheatTimer / overheatTime);
					// Update color
					barrelRenderer.material.SetColor("_Color", Color.Lerp(m_defaultBarrelColor, overheatColor, m_overheatTimer / overheatTime));

					overheatParticles.emissionRate = Mathf.Lerp(0f, overheatedParticleRate, m_overheatTimer / overheatTime);

					m_overheatTimer -= Time.deltaTime;
				} else {
					barrelRenderer.material.SetColor("_Color", m_defaultBarrelColor);
					overheatParticles.emissionRate = 0f;
					m_curFireRate = m_minFireRate;
					m_overheatDelayTimer = 0f;
				}
			}
		}
	}

	private void LateUpdate() {
		// Update effects
		if (m_isFiring) {
			// Starts the looping main clip only when it is not already playing. This also switches
			// back to it if the end or overheat clip is still sounding when firing resumes.
			if (!fireAudio.isPlaying || fireAudio.clip != mainClip) {
				fireAudio.clip = mainClip;
				fireAudio.loop = true;
				fireAudio.Play();
			}
			if (m_lastFrameShot == Time.frameCount) {
				// Random scale of 0.7–1.3 times the original and a random whole-degree roll give
				// each shot frame a different flash.
				scaleMuzzleFlash.localScale = Vector3.one * (m_muzzleFlashScale * UnityEngine.Random.Range(0.7f, 1.3f));
				rotateMuzzleFlash.localEulerAngles = m_muzzleFlashEuler + (Vector3.forward * UnityEngine.Random.Range(0, 359));

				fireAudio.pitch = Mathf.Lerp(m_defaultAudioPitch, overheatedPitch, m_overheatTimer / overheatTime);

				for (int i = 0; i < m_muzzleFlashes.Length; i++) {
					m_muzzleFlashes[i].enabled = true;
				}
			}
		} else {
			// Play the post-fire sound
			if (fireAudio.isPlaying && fireAudio.loop) {
				if (!m_isOverheated) {
					fireAudio.clip = endClip;
					fireAudio.loop = false;
					fireAudio.Play();
				} else {
					fireAudio.clip = overheatClip;
					fireAudio.loop = false;
					fireAudio.Play();
				}
			}
			fireAudio.pitch = Mathf.Lerp(m_defaultAudioPitch, overheatedPitch, m_overheatTimer / overheatTime);

			for (int i = 0; i < m_muzzleFlashes.Length; i++) {
				m_muzzleFlashes[i].enabled = false;
			}
		}
	}
	#endregion

	public override void FireWeapon() {
		// With an empty magazine, the gun stops and notifies through OnOutOfAmmo instead of
		// firing.
		if (m_curAmmo <= 0) {
			StopFire();
			OnOutOfAmmo(this);
			return;
		}

		if (m_isOverheated) {
			return;
		}

		base.FireWeapon();

		// The fire-rate timer is decremented at the end of this method, so it only counts down
		// while FireWeapon keeps being called. At most one shot is fired per call.
		if (m_fireRateTimer <= 0f) {
			m_fireRay.origin = muzzle.position;
			// Spread adds random sideways and vertical offsets to the forward vector, e.g.
			// spread.x 0.1 tilts the ray up to about 5.7° left or right.
			m_fireRay.direction = muzzle.forward + (muzzle.right * UnityEngine.Random.Range(-spread.x, spread.x)) + (muzzle.up * UnityEngine.Random.Range(-spread.y, spread.y));

			if (Physics.Raycast(m_fireRay, out m_fireHit, distance, layersChecked)) {
				for (int i = 0; i < hitParticles.Length; i++) {
					// Every entry whose material matches the hit collider's shared material plays
					// its particles at the hit point, facing along the surface normal.
					if (hitParticles[i].material == m_fireHit.collider.sharedMaterial) {
						for (int j = 0; j < hitParticles[i].particles.Length; j++) {
							hitParticles[i].particles[j].transform.position = m_fireHit.point;
							hitParticles[i].particles[j].transform.rotation = Quaternion.LookRotation(m_fireHit.normal);

							hitParticles[i].particles[j].Play();
						}
					}
				}

				// Check for enemy hit
				if (m_fireHit.collider.CompareTag("Enemy")) {
					// Enemies are found by comparing the hit collider with each hitBox in the
					// current room's health list. Destructibles are searched only when the
					// collider is not tagged Enemy.
					for (int i = 0; i < Level_Manager.Instance.CurrentRoom.HealthList.Count; i++) {
						if (m_fireHit.collider == Level_Manager.Instance.CurrentRoom.HealthList[i].hitBox) {
							m_hitEnemies.Enqueue(Level_Manager.Instance.CurrentRoom.HealthList[i]);
						}
					}
				} else {
					for (int i = 0; i < Level_Manager.destructibles.Count; i++) {
						if (m_fireHit.collider == Level_Manager.destructibles[i].GetCollider()) {
							m_hitDestructibles.Enqueue(Level_Manager.destructibles[i]);
						}
					}
				}
			}

			// Check all hit enemies
			while (m_hitEnemies.Count > 0) {
				m_hitEnemies.Dequeue().SetDamage(damage, true);
			}

			// Check all hit destructibles
			while (m_hitDestructibles.Count > 0) {
				m_curHitDestructible = m_hitDestructibles.Dequeue();
				// Destructibles get their hit position as the closest point on the collider's
				// bounds to the muzzle, not the exact ray hit point.
				m_curHitDestructible.SetHitPosition(m_curHitDestructible.GetCollider().ClosestPointOnBounds(muzzle.position));
				m_curHitDestructible.SetDamage(damage);
			}

			m_curAmmo--;
			m_lastFrameShot = Time.frameCount;

			// Reloading the timer with the current interval means a hotter barrel fires sooner.
			m_fireRateTimer = m_curFireRate;
		}

		// Casings and the firing animation start on the first call of a burst; StopFire ends them.
		if (!m_isFiring) {
			m_isFiring = true;
			m_playerAnimator.FireWeapon(true);
			casingParticles.Play();
		}
		
		m_fireRateTimer -= Time.deltaTime;
	}

	public override void StopFire() {
		base.StopFire();

		if (m_isFiring) {
			casingParticles.Stop();
			m_isFiring = false;
			m_playerAnimator.FireWeapon(false);
		}
	}
}
