/*
 * Automatic projectile weapon whose spread widens while the trigger is held and narrows after
 * release. FireWeapon fires pooled bullets rotated by a random offset within the current spread,
 * emits a casing and spends ammo. Update moves m_curSpread toward maxSpread while firing or toward
 * minSpread otherwise, driven by m_spreadTimer. FireWeapon and StopFire reset that timer.
 * LateUpdate shows flashes and plays sound on shot frames.
 */
using UnityEngine;
using System;

public class Player_Weapon_SMG : Player_Weapon_Base {
	#region Variables
	#region Declarations
	#region Public
	public Player_Projectile_Base[] projectiles;
	public GameObject projectilePrefab;
	/// <summary>
	/// Spread values are angles in degrees, used as the pitch and yaw offset range applied to the
	/// muzzle rotation.
	/// </summary>
	public float minSpread;
	public float maxSpread;
	public float spreadGrowTime;
	public ParticleSystem casingParticles;
	public Transform rotateMuzzleFlash;
	public Transform scaleMuzzleFlash;
	#endregion
	#region Private
	private int m_currentProjectileID;
	private float m_fireRate;
	private float m_curSpread;
	/// <summary>
	/// Counts down from spreadGrowTime; while positive, spread is eased toward its target, and at
	/// zero it stays where it is.
	/// </summary>
	private float m_spreadTimer;
	private float m_fireRateTimer;
	private bool m_isFiring;
	private int m_lastFrameShot;
	private float m_muzzleFlashScale;
	private Vector3 m_muzzleFlashEuler;
	private MeshRenderer[] m_muzzleFlashes;
	#endregion
	#endregion
	#endregion

	#region Initialization
	protected override void Awake() {
		base.Awake();

		if (projectiles == null || projectiles.Length == 0) {
			// Builds a pool of thirty bullets when none is assigned; that count caps how many can
			// be in flight before reuse.
			int amount = 30;
			projectiles = new Player_Projectile_Base[amount];
			for (int i = 0; i < amount; i++) {
				GameObject projectileGO = Instantiate(projectilePrefab, transform.position, transform.rotation) as GameObject;
				projectileGO.name = "SMG bullet " + i.ToString();
				projectiles[i] = projectileGO.GetComponent<Player_Projectile_SMG>();
			}
		}

		m_muzzleFlashes = new MeshRenderer[2] {
			rotateMuzzleFlash.GetComponent<MeshRenderer>(), scaleMuzzleFlash.GetComponent<MeshRenderer>()
		};

		foreach (Player_Projectile_Base pp in projectiles) {
			pp.transform.parent = null;
			pp.gameObject.SetActive(false);
		}

		m_currentProjectileID = 0;
		m_fireRate = 60f / fireRatePerMinute;
		m_fireRateTimer = 0f;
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

	protected override void Start() {
		base.Start();

		m_curSpread = minSpread;
		// Starting with a full timer lets Update ease spread toward minSpread right after spawn.
		m_spreadTimer = spreadGrowTime;

		m_muzzleFlashScale = scaleMuzzleFlash.localScale.x;
		m_muzzleFlashEuler = rotateMuzzleFlash.localEulerAngles;
	}

	protected override void OnDestroy() {
		base.OnDestroy();
	}
	#endregion

	#region Update cycle
	protected override void Update() {
		base.Update();

		// The lerp factor rises from 0 to 1 as the timer drains. Each frame moves the spread a
		// growing fraction of the remaining gap, so it reaches the target by the time the timer
		// ends.
		if (m_spreadTimer > 0f) {
			if (m_isFiring) {
				m_curSpread = Mathf.Lerp(m_curSpread, maxSpread, 1 - (m_spreadTimer / spreadGrowTime));
			} else {
				m_curSpread = Mathf.Lerp(m_curSpread, minSpread, 1 - (m_spreadTimer / spreadGrowTime));
			}
			m_spreadTimer -= Time.deltaTime;
		}
	}

	private void LateUpdate() {
		// Update effects
		if (m_lastFrameShot == Time.frameCount) {
			scaleMuzzleFlash.localScale = Vector3.one * (m_muzzleFlashScale * UnityEngine.Random.Range(0.7f, 1.3f));
			rotateMuzzleFlash.localEulerAngles = m_muzzleFlashEuler + (Vector3.forward * UnityEngine.Random.Range(0, 359));

			for (int i = 0; i < m_muzzleFlashes.Length; i++) {
				m_muzzleFlashes[i].enabled = true;
				audio.Play();
			}
		} else {
			for (int i = 0; i < m_muzzleFlashes.Length; i++) {
				m_muzzleFlashes[i].enabled = false;
			}
		}
	}
	#endregion

	public override void FireWeapon() {
		if (m_curAmmo <= 0) {
			StopFire();
			OnOutOfAmmo(this);
			return;
		}

		base.FireWeapon();

		if (m_fireRateTimer <= 0f) {
			// Random pitch and yaw within ±m_curSpread degrees are applied in the muzzle's local
			// frame. The bullet's direction and rotation both use that rotated frame.
			Quaternion spreadRotation = muzzle.rotation * Quaternion.Euler(UnityEngine.Random.Range(-m_curSpread, m_curSpread), UnityEngine.Random.Range(-m_curSpread, m_curSpread), 0f);
			projectiles[m_currentProjectileID].FireProjectile(muzzle.position, spreadRotation * Vector3.forward, spreadRotation);
			m_currentProjectileID++;
			casingParticles.Emit(1);
			if (m_currentProjectileID >= projectiles.Length) {
				m_currentProjectileID = 0;
			}
			m_fireRateTimer = m_fireRate;
			m_lastFrameShot = Time.frameCount;
			m_curAmmo--;
		}
		
		// The fire-rate timer only drains while FireWeapon is being called each frame.
		m_fireRateTimer -= Time.deltaTime;
		

		if (!m_isFiring) {
			m_playerAnimator.FireWeapon(true);
			// The first call of a burst restarts the spread timer, so spread grows toward
			// maxSpread over spreadGrowTime.
			m_spreadTimer = spreadGrowTime;
			m_isFiring = true;
		}
	}

	public override void StopFire() {
		base.StopFire();

		if (m_isFiring) {
			m_playerAnimator.FireWeapon(false);
			// Half the timer makes the release lerp start at factor 0.5, so spread narrows faster
			// than it grew. Zeroing the fire timer lets the next burst fire at once.
			m_spreadTimer = spreadGrowTime / 2f;
			m_isFiring = false;
			m_fireRateTimer = 0f;
		}
	}
}
