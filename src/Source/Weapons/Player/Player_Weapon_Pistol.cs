/*
 * Semi-automatic projectile weapon that fires pooled bullet objects. Awake builds or adopts the
 * pool, detaches every bullet and deactivates it. FireWeapon hands the next pooled bullet the
 * muzzle pose whenever the fire-rate timer has run out, then advances a wrapping index. Update
 * counts the timer down independently of input, and LateUpdate plays the shot sound and flashes on
 * the frame of a shot.
 */
using UnityEngine;
using System;

public class Player_Weapon_Pistol : Player_Weapon_Base {
	#region Variables
	#region Declarations
	#region Public
	public Player_Projectile_Base[] projectiles;
	public GameObject projectilePrefab;
	public Transform rotateMuzzleFlash;
	public Transform scaleMuzzleFlash;
	public AudioSource fireAudio;
	#endregion
	#region Private
	private int m_currentProjectileID;
	private float m_fireRate;
	private float m_fireRateTimer;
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

		// When no pool is assigned, ten bullets are created from the prefab. Ten is also the most
		// that can be in flight before the oldest is reused.
		if (projectiles == null || projectiles.Length == 0) {
			int amount = 10;
			projectiles = new Player_Projectile_Base[amount];
			for (int i = 0; i < amount; i++) {
				GameObject projectileGO = Instantiate(projectilePrefab, transform.position, transform.rotation) as GameObject;
				projectileGO.name = "Pistol bullet " + i.ToString();
				projectiles[i] = projectileGO.GetComponent<Player_Projectile_Pistol>();
			}
		}

		m_muzzleFlashes = new MeshRenderer[2] {
			rotateMuzzleFlash.GetComponent<MeshRenderer>(), scaleMuzzleFlash.GetComponent<MeshRenderer>()
		};

		// Bullets are unparented so they fly in world space independently of the gun, and
		// deactivated until fired.
		foreach (Player_Projectile_Base pp in projectiles) {
			pp.transform.parent = null;
			pp.gameObject.SetActive(false);
		}

		m_currentProjectileID = 0;
		// Seconds per shot, e.g. 300 rounds per minute gives 0.2 s.
		m_fireRate = 60f / fireRatePerMinute;
		m_fireRateTimer = 0f;
	}

	protected override void OnEnable() {
		base.OnEnable();
	}

	protected override void OnDisable() {
		base.OnDisable();
	}

	protected override void Start() {
		base.Start();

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

		// Unlike the automatic weapons, the timer drains here every frame, so the cooldown elapses
		// even while the trigger is not held.
		if (m_fireRateTimer > 0f) {
			m_fireRateTimer -= Time.deltaTime;
		}
	}

	private void LateUpdate() {
		// Update effects
		if (m_lastFrameShot == Time.frameCount) {
			scaleMuzzleFlash.localScale = Vector3.one * (m_muzzleFlashScale * UnityEngine.Random.Range(0.7f, 1.3f));
			rotateMuzzleFlash.localEulerAngles = m_muzzleFlashEuler + (Vector3.forward * UnityEngine.Random.Range(0, 359));

			fireAudio.Play();

			for (int i = 0; i < m_muzzleFlashes.Length; i++) {
				m_muzzleFlashes[i].enabled = true;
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
			// Rewinding before setting the fire flag restarts the fire animation for every shot.
			m_playerAnimator.RewindFireAnimation();
			m_playerAnimator.FireWeapon(true);

			// Round-robin pool use: after the last bullet the index returns to 0. A bullet still
			// in flight at that point is fired again from the muzzle.
			projectiles[m_currentProjectileID].FireProjectile(muzzle.position, muzzle.forward, muzzle.rotation);
			m_currentProjectileID++;
			if (m_currentProjectileID >= projectiles.Length) {
				m_currentProjectileID = 0;
			}
			m_fireRateTimer = m_fireRate;
			m_lastFrameShot = Time.frameCount;
			m_curAmmo--;
		}
	}

	public override void StopFire() {
		base.StopFire();

		m_playerAnimator.FireWeapon(false);
	}
}
