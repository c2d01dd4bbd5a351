/*
 * Fires a spread of pooled explosive projectiles on each trigger pull. FireWeapon starts a shot:
 * it spends one ammo and places the impact sound at the raycast point. Update then releases the
 * buckshot one at a time over the following frames. m_shotComplete gates both methods, so a new
 * shot waits until every buck of the previous shot has left and the fire-rate timer has run out.
 */
using UnityEngine;

/// <summary>
/// Inherits from Player_Weapon_Base, spawns projectiles that inheirit from Player_Projectile_Base
/// 8 shells
/// </summary>
public class Player_Weapon_ExplosiveShotgun : Player_Weapon_Base {

	public int bucksPerShot = 8;
	public Player_Projectile_Base[] projectiles;
	public GameObject projectilePrefab;
	public Vector2 spread;

	public AudioSource fireAudio;
	public AudioSource hitAudioSource;
	public AudioClip[] hitClips;
	private int m_currentProjectileID;
	private float m_fireRate;
	private float m_fireRateTimer;
	private int m_lastFrameShot;
	private int m_bucksLeft;
	private float m_nextBuckTimer;
	private bool m_shotComplete;


	protected override void Awake() {
		base.Awake();
		// A pool of bucksPerShot projectiles is built only when none were assigned; assigned
		// projectiles are reused as they are.
		if (projectiles == null || projectiles.Length == 0) {
			projectiles = new Player_Projectile_Base[bucksPerShot];
			for (int i = 0; i < bucksPerShot; i++) {
				GameObject newProj = Instantiate(projectilePrefab, transform.position, transform.rotation) as GameObject;
				newProj.name = "ExplosiveShotgun bullet " + i.ToString();
				projectiles[i] = newProj.GetComponent<Player_Projectile_ExplosiveShotgun>();
			}
		}
		foreach (Player_Projectile_Base proj in projectiles) {
			// Unparented and deactivated so the projectiles move in world space, independent of
			// the weapon.
			proj.transform.parent = null;
			proj.gameObject.SetActive(false);
		}
		m_currentProjectileID = 0;
		m_bucksLeft = bucksPerShot;
		m_shotComplete = true;
		m_nextBuckTimer = Random.Range(0f, 0.1f);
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
		// Detached so the world position set in FireWeapon stays put as the player moves.
		hitAudioSource.transform.parent = null;
	}
	
	protected override void OnDestroy() {
		base.OnDestroy();
	}
	
	protected override void Update() {
		base.Update();
		if (m_fireRateTimer > 0f || !m_shotComplete) {
			m_fireRateTimer -= Time.deltaTime;
			if (!m_shotComplete) {
				if (m_bucksLeft > 0) {
					// Bucks leave at random gaps of 0–0.1 s, so eight bucks take up to about 0.8
					// s. Horizontal spread is symmetric, but vertical spread only goes upward.
					if (m_nextBuckTimer <= 0f) {
						projectiles[m_currentProjectileID].FireProjectile(muzzle.position, muzzle.forward + muzzle.right * Random.Range(-spread.x, spread.x) + muzzle.up * Random.Range(0f, spread.y), muzzle.rotation);
						m_currentProjectileID++;
						// The pool index wraps, so projectiles are reused in order.
						if (m_currentProjectileID >= projectiles.Length) {
							m_currentProjectileID = 0;
						}
						m_nextBuckTimer = Random.Range(0f, 0.1f);
						m_bucksLeft--;
					}
					m_nextBuckTimer -= Time.deltaTime;
				}
				else {
					m_shotComplete = true;
				}
			}
			else {
				m_bucksLeft = bucksPerShot;
			}
		}
	}

	private void LateUpdate() {
	}

	public override void FireWeapon() {
		if (m_curAmmo <= 0) {
			StopFire();
			OnOutOfAmmo(this);
			return;
		}

		// One ammo is spent per shot, not per buck, and base.FireWeapon is reached only when a
		// shot actually starts.
		if (m_fireRateTimer <= 0f && m_shotComplete) {
			if (m_shotComplete) {
				m_playerAnimator.RewindFireAnimation();
				m_playerAnimator.FireWeapon(true);
				m_shotComplete = false;
				m_bucksLeft = bucksPerShot;
				RaycastHit hit;
				if (Physics.Raycast(muzzle.position, muzzle.forward, out hit, maxProjectileDistance, projectiles[0].collisionLayers)) {
					hitAudioSource.transform.position = hit.point;
				}
				else {
					hitAudioSource.transform.position = muzzle.transform.position + muzzle.forward * maxProjectileDistance;
				}
				hitAudioSource.clip = hitClips[Random.Range(0, hitClips.Length)];
				hitAudioSource.Play();
			}
			m_curAmmo--;
			fireAudio.Play();
			m_fireRateTimer = m_fireRate;
			m_lastFrameShot = Time.frameCount;
		}
		else {
			return;
		}

		base.FireWeapon();
	}

	public override void StopFire() {
		base.StopFire();

		m_playerAnimator.FireWeapon(false);
	}
}
