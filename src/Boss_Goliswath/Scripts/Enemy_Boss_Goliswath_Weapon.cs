/*
 * Fires rockets from a fixed pool in round-robin order at a capped rate, and relays rocket hits on
 * the player to onPlayerHitEvent subscribers.
 */
using UnityEngine;

public class Enemy_Boss_Goliswath_Weapon : MonoBehaviour
{
	public Transform muzzle;
	public Enemy_Animator_Base.FireAnimationType animationType;
	public Enemy_Boss_Goliswath_Projectile[] projectiles;
	public GameObject projectilePrefab;

	public int minFireRatePerMinute = 60;
	public int maxFireRatePerMinute = 240;
	public float aimAngle = 90;

	private int m_currentProjectileID;
	private float m_fireRate;
	private float m_fireRateTimer;
	private AudioSource m_fireAudio;

	public event PlayerHitDlelegate onPlayerHitEvent;

	public delegate void PlayerHitDlelegate ();

	void Awake ()
	{
		m_fireAudio = GetComponent<AudioSource> ();

		// Without an assigned pool, ten rockets are built from the prefab and owned by this
		// weapon; every pooled rocket is then detached and hidden until fired.
		if (projectiles == null || projectiles.Length == 0)
		{
			int poolSize = 10;
			projectiles = new Enemy_Boss_Goliswath_Projectile[poolSize];
			for (int i = 0; i < poolSize; i++)
			{
				GameObject proj = Instantiate (projectilePrefab, transform.position, transform.rotation) as GameObject;
				proj.name = "Boss Goliswath rocket " + i;
				projectiles [i] = proj.GetComponent<Enemy_Boss_Goliswath_Projectile> ();
				projectiles [i].owner = this;
			}
		}
		foreach (Enemy_Boss_Goliswath_Projectile proj in projectiles)
		{
			proj.transform.parent = null;
			proj.gameObject.SetActive (false);
		}
		m_currentProjectileID = 0;
		SetFireRate (minFireRatePerMinute);
		m_fireRateTimer = 0;
	}

	void OnEnable()
	{

	}

	void OnDisable()
	{

	}

	void Start ()
	{

	}

	void OnDestroy()
	{

	}

	void Update ()
	{

	}

	public void FireWeapon (Transform target)
	{
		// The timer only counts down while this is being called. At zero the next slot fires and
		// the index wraps, so the eleventh shot from ten rockets reuses the first one, even
		// mid-flight.
		if (m_fireRateTimer <= 0)
		{
			projectiles [m_currentProjectileID].FireProjectile (muzzle.position, muzzle.forward, muzzle.rotation, target);
			m_currentProjectileID++;
			if (m_currentProjectileID >= projectiles.Length)
			{
				m_currentProjectileID = 0;
			}
			m_fireRateTimer = m_fireRate;
		}
		m_fireRateTimer -= Time.deltaTime;
	}

	void StopFire ()
	{
		// Zeroing the timer lets the next FireWeapon call shoot at once.
		m_fireRateTimer = 0;
	}

	public void SetTarget (Vector3 target)
	{
		muzzle.LookAt (target);
	}

	public void OnPlayerHit ()
	{
		if (onPlayerHitEvent != null)
		{
			onPlayerHitEvent ();
		}
	}

	public void SetFireRate (int fireRatePerMinute)
	{
		// Turns shots per minute into seconds between shots: 60 gives 1 s, 240 gives 0.25 s.
		m_fireRate = 60f / fireRatePerMinute;
	}
}
