/*
 * Fires pooled bullets in bursts: a set number of shots at the fire rate, then a pause before the
 * next burst. Each shot also gets a muzzle flash and sound on the frame it fires. FireWeapon,
 * called every frame of firing, switches between a shot countdown and a pause countdown based on
 * how many shots the current burst has used. StopFire clears both countdowns and the shot count.
 */
using UnityEngine;

public class Enemy_Weapon_SMG : Enemy_Weapon_Base
{
	public Enemy_Projectile_Base[] projectiles;
	public GameObject projectilePrefab;
	public Transform rotateMuzzleFlash, scaleMuzzleFlash;
	public int burstBulletCount = 5;
	public float burstDelay = 1.5f;

	private int			m_currentProjectileID,
		m_curBurstCount;
	private float		m_fireRate,
		m_fireRateTimer,
		m_muzzleFlashScale,
		m_burstTimer;
	private int			m_lastFrameShot;
	private Vector3		m_muzzleFlashEuler;
	private AudioSource m_fireAudio;
	private MeshRenderer[] m_muzzleFlashes;
	
	protected override void Awake ()
	{
		base.Awake();
		
		m_fireAudio = GetComponent<AudioSource>();
		
		if (projectiles == null || projectiles.Length == 0)
		{
			// The 15 fallback instances must carry Enemy_Projectile_Pistol and are linked to this
			// weapon for hit reports.
			int _count = 15;
			projectiles = new Enemy_Projectile_Base[_count];
			
			for (int i = 0; i < _count; i++) 
			{
				GameObject _go = GameObject.Instantiate (projectilePrefab, transform.position, transform.rotation) as GameObject;
				_go.name = "Enemy Pistol bullet " + i;
				projectiles[i] = _go.GetComponent<Enemy_Projectile_Pistol>();
				projectiles[i].owner = this;
			}
		}
		
		m_muzzleFlashes = new MeshRenderer[2];
		m_muzzleFlashes[0] = rotateMuzzleFlash.GetComponent<MeshRenderer>();
		m_muzzleFlashes[1] = scaleMuzzleFlash.GetComponent<MeshRenderer>();
		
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
		
		m_muzzleFlashScale = scaleMuzzleFlash.localScale.x;
		m_muzzleFlashEuler = rotateMuzzleFlash.localEulerAngles;
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy();
	}
	
	protected override void Update ()
	{
		base.Update();
		
	}
	
	private void LateUpdate()
	{
		// Matches only on the frame a shot fired, so the flash is lit for that one frame.
		if(m_lastFrameShot == Time.frameCount)
		{
			scaleMuzzleFlash.localScale = Vector3.one * (m_muzzleFlashScale * Random.Range(0.7f, 1.3f));
			rotateMuzzleFlash.localEulerAngles = m_muzzleFlashEuler + (Vector3.forward * Random.Range(0, 359));
			m_fireAudio.Play();
			
			for (int i = 0; i < m_muzzleFlashes.Length; i++)
			{
				m_muzzleFlashes[i].enabled = true;
			}
		}
		else
		{
			for (int i = 0; i < m_muzzleFlashes.Length; i++)
			{
				m_muzzleFlashes[i].enabled = false;
			}
		}
	}
	
	public override void FireWeapon()
	{
		base.FireWeapon ();

		// Trace with 600 per minute, 5 shots and a 1.5 s delay: five shots about 0.1 s apart, then
		// a 1.5 s pause, then the next burst.
		if (m_curBurstCount < burstBulletCount)
		{
			if (m_fireRateTimer <= 0f)
			{
				projectiles[m_currentProjectileID].FireProjectile(muzzle.position, muzzle.forward, muzzle.rotation);

				
				m_currentProjectileID++;
				if(m_currentProjectileID >= projectiles.Length)
				{
					m_currentProjectileID = 0;
				}
				m_lastFrameShot = Time.frameCount;
				m_fireRateTimer = m_fireRate;

				m_curBurstCount ++;

				// The burst's last shot starts the pause countdown.
				if(m_curBurstCount >= burstBulletCount)
				{
					m_burstTimer = burstDelay;
				}
			}
			m_fireRateTimer -= Time.deltaTime;
		}
		else
		{
			// Once the pause runs out, resetting the count sends the next call back to shooting.
			// That shot still waits for whatever remains of the fire-rate timer, which does not
			// count down during the pause.
			if(m_burstTimer <= 0)
			{
				m_curBurstCount = 0;
			}
			m_burstTimer -= Time.deltaTime;	
		}
	}
	
	public override void StopFire()
	{
		base.StopFire ();
		
		m_fireRateTimer = 0f;
		m_burstTimer = 0f;
		// Resetting all three means a new engagement starts a full burst with no wait.
		m_curBurstCount = 0;
	}

	public override void SetTarget (Vector3 target)
	{
		// The muzzle's forward direction after LookAt is the direction given to each projectile.
		muzzle.LookAt(target);
	}
}
