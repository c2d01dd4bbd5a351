/*
 * Fires pooled rockets from the muzzle at a fixed interval and plays the fire sound directly on
 * each launch. Awake fills or adopts a pool of 10 rockets, links each back to this weapon, and
 * turns fireRatePerMinute into seconds per shot. SetTarget aims the muzzle. FireWeapon, called
 * every frame of firing, counts down and launches the next rocket in round-robin order.
 */
using UnityEngine;

public class Enemy_Weapon_RPG : Enemy_Weapon_Base
{
	public Enemy_Projectile_Base[] projectiles;
	public GameObject 	projectilePrefab;

	private int			m_currentProjectileID;
	private float 		m_fireRate,
						m_fireRateTimer;
	private AudioSource m_fireAudio;

	protected override void Awake ()
	{
		base.Awake();

		m_fireAudio = GetComponent<AudioSource>();

		if (projectiles == null || projectiles.Length == 0)
		{
			int _count = 10;
			projectiles = new Enemy_Projectile_Base[_count];

			for (int i = 0; i < _count; i++) 
			{
				GameObject _go = GameObject.Instantiate (projectilePrefab, transform.position, transform.rotation) as GameObject;
				_go.name = "Enemy RPG rocket " + i;
				projectiles[i] = _go.GetComponent<Enemy_Projectile_RPG>();
				// Rockets call owner.OnPlayerHit on a player hit, so each must know this weapon.
				projectiles[i].owner = this;
			}
		}

		// Pooled rockets are detached and hidden until fired.
		foreach (Enemy_Projectile_Base _p in projectiles) 
		{
			_p.transform.parent = null;
			_p.gameObject.SetActive (false);
		}
		m_currentProjectileID = 0;

		m_fireRate = 60f / fireRatePerMinute;
		m_fireRateTimer = 0f;
	}

	protected override void OnEnable ()
	{
		base.OnEnable();
	}
	
	protected override void OnDisable ()
	{
		base.OnDisable();
	}

	protected override void Start ()
	{
		base.Start();
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy();
	}

	protected override void Update ()
	{
		base.Update();
		
	}

	public override void FireWeapon()
	{
		base.FireWeapon ();

		if (m_fireRateTimer <= 0f)
		{
			projectiles[m_currentProjectileID].FireProjectile(muzzle.position, muzzle.forward, muzzle.rotation);

			m_currentProjectileID++;
			if(m_currentProjectileID >= projectiles.Length)
			{
				m_currentProjectileID = 0;
			}
			// Sound plays here, in the firing call itself, because this weapon has no muzzle flash
			// or LateUpdate.
			m_fireAudio.Play();
			m_fireRateTimer = m_fireRate;

		}
		// Decremented on every call, including the one that fired, so the interval counts from the
		// shot.
		m_fireRateTimer -= Time.deltaTime;
	}

	public override void StopFire()
	{
		base.StopFire ();

		// Clearing the timer makes the next FireWeapon fire immediately.
		m_fireRateTimer = 0f;
	}

	public override void SetTarget (Vector3 target)
	{
		muzzle.LookAt(target);
	}
}
