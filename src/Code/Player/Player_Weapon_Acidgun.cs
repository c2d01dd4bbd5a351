/*
 * Fires pooled acid projectiles at a fixed rate while FireWeapon is called each frame. Update
 * counts down the rate timer, FireWeapon launches the next pooled projectile and records the frame
 * number, and LateUpdate shows the muzzle flash meshes with random scale and roll only on that
 * frame.
 */
using UnityEngine;

public class Player_Weapon_Acidgun : Player_Weapon_Base {
	public Player_Projectile_Base[] projectiles;
	public GameObject projectilePrefab;

	public Transform rotateMuzzleFlash;
	public Transform scaleMuzzleFlash;

	public AudioSource fireAudio;

	int m_currentProjectileID;
	float m_fireRate;
	float m_fireRateTimer;
	int m_lastFrameShot;
	float m_muzzleFlashScale;
	Vector3 m_muzzleFlashEuler;
	MeshRenderer[] m_muzzleFlashes;

	protected override void Awake () {
		base.Awake();
		// With no projectiles assigned, it builds a pool of 10 from the prefab. The pool is then
		// unparented so bullets do not move with the gun.
		if(projectiles == null || projectiles.Length == 0)
		{
			int projectileSize = 10;
			projectiles = new Player_Projectile_Base[projectileSize];
			for (int i = 0; i < projectileSize; i++) {
				GameObject newObj = Instantiate(projectilePrefab, transform.position, transform.rotation) as GameObject;
				newObj.name = "Acidgun bullet " + i;
				projectiles[i] = newObj.GetComponent<Player_Projectile_Acidgun>();
			}
		}
		m_muzzleFlashes = new MeshRenderer[2];
		m_muzzleFlashes[0] = rotateMuzzleFlash.GetComponent<MeshRenderer>();
		m_muzzleFlashes[1] = scaleMuzzleFlash.GetComponent<MeshRenderer>();
		foreach (Player_Projectile_Base item in projectiles) {
			item.transform.parent = null;
			item.gameObject.SetActive(false);
		}
		m_currentProjectileID = 0;
		// Seconds between shots. For example, 600 rounds per minute gives 0.1 seconds.
		m_fireRate = 60f / fireRatePerMinute;
		m_fireRateTimer = 0f;
	}

	protected override void OnEnable () {
		base.OnEnable();
	}
	
	protected override void OnDisable () {
		base.OnDisable();
	}

	protected override void Start () {
		base.Start();
		m_muzzleFlashScale = scaleMuzzleFlash.localScale.x;
		m_muzzleFlashEuler = rotateMuzzleFlash.localEulerAngles;
	}

	protected override void OnDestroy () {
		base.OnDestroy();
	}

	protected override void Update () {
		base.Update();
		if(m_fireRateTimer > 0f)
			m_fireRateTimer -= Time.deltaTime;

	}
	void LateUpdate () {
		// The flash is visible only on the frame a shot was fired, and is hidden every other
		// frame.
		if(m_lastFrameShot == Time.frameCount)
		{
			scaleMuzzleFlash.localScale = Vector3.one * (m_muzzleFlashScale*Random.Range(0.7f, 1.3f));
			rotateMuzzleFlash.localEulerAngles = m_muzzleFlashEuler + Vector3.forward*Random.Range(0, 359);
			for (int i = 0; i < m_muzzleFlashes.Length; i++) {
				m_muzzleFlashes[i].enabled = true;

			}
		}
		else
		{
			for (int i = 0; i < m_muzzleFlashes.Length; i++) {
				m_muzzleFlashes[i].enabled = false;

			}
		}
	}

	#region helper functions

	public override void FireWeapon () {
		// At zero ammo it stops firing and raises onOutOfAmmo on every call instead of firing.
		if(m_curAmmo <= 0)
		{
			StopFire();
			OnOutOfAmmo(this);
			return;
		}
		base.FireWeapon();
		//weapon fire logic here.(fire Projectiles)
		if(m_fireRateTimer <= 0)
		{
			m_playerAnimator.RewindFireAnimation();
			m_playerAnimator.FireWeapon(true);
			projectiles[m_currentProjectileID].FireProjectile(muzzle.position, muzzle.forward, muzzle.rotation);
			m_currentProjectileID++;
			m_curAmmo--;
			if(m_currentProjectileID >= projectiles.Length)
			{
				m_currentProjectileID = 0;
			}
			fireAudio.Play();
			m_fireRateTimer = m_fireRate;
			m_lastFrameShot = Time.frameCount;
		}
	}

	public override void StopFire () {
		base.StopFire();
		m_playerAnimator.FireWeapon(false);
	}
	#endregion
}
