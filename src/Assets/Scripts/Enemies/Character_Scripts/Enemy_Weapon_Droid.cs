using UnityEngine;

/// <summary>
/// Lobs projectiles in an arc toward the last target set, using a random launch angle between
/// minAngle and maxAngle.
/// </summary>
public class Enemy_Weapon_Droid : Enemy_Weapon_Base
{
	public Enemy_Projectile_Base[] projectiles;
	public GameObject 	projectilePrefab;
	public AudioSource	fireAudio;
	public float		minAngle = 35f, maxAngle = 60f;

	private int			m_currentProjectileID;
	private float 		m_fireRate,
						m_fireRateTimer;
	private Vector3		m_targetPos;

	protected override void Awake ()
	{
		base.Awake();

		if (projectiles == null || projectiles.Length == 0)
		{
			// Builds a pool of 10 only when no array was assigned.
			int _count = 10;
			projectiles = new Enemy_Projectile_Base[_count];

			for (int i = 0; i < _count; i++) 
			{
				GameObject _go = GameObject.Instantiate (projectilePrefab, transform.position, transform.rotation) as GameObject;
				_go.name = "Enemy Droid bullet " + i;
				projectiles[i] = _go.GetComponent<Enemy_Projectile_Droid>();
			}
		}

		foreach (Enemy_Projectile_Base _p in projectiles) 
		{
			_p.transform.parent = null;
			_p.gameObject.SetActive (false);
		}
		m_currentProjectileID = 0;

		// Seconds between shots, e.g. 120 per minute gives 0.5 s.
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

	protected override void Update ()
	{
		base.Update();
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy();
	}

	public override void SetTarget (Vector3 target)
	{
		base.SetTarget (target);

		// Stored for the trajectory calculation in FireWeapon.
		m_targetPos = target;
		muzzle.LookAt (target);
	}

	public override void FireWeapon()
	{
		base.FireWeapon ();

		if (m_fireRateTimer <= 0f)
		{
			projectiles[m_currentProjectileID].FireProjectile(muzzle.position, muzzle.forward, muzzle.rotation);
			// Impulse is divided by the rigidbody's mass, so the launch matches the computed
			// velocity only at mass 1.
			projectiles[m_currentProjectileID].rigidbody.AddForce(GetTrajectory(m_targetPos, Random.Range(minAngle, maxAngle)), ForceMode.Impulse);

			m_currentProjectileID++;
			if(m_currentProjectileID >= projectiles.Length)
			{
				m_currentProjectileID = 0;
			}
			m_fireRateTimer = m_fireRate;
			fireAudio.Play();
		}
		m_fireRateTimer -= Time.deltaTime;
	}

	public override void StopFire()
	{
		base.StopFire ();

		m_fireRateTimer = 0f;
	}

	/// <summary>
	/// Gets the velocity on each axis.
	/// </summary>
	/// <returns>The trajectory.</returns>
	/// <param name="targetPos">Target position.</param>
	/// <param name="angle">Angle.</param>
	private Vector3 GetTrajectory(Vector3 targetPos, float angle)
	{
		// Cache the displacement between from and to.
		Vector3 _displacement = targetPos - transform.position;
		
		// Cache the y difference so we can use it later.
		float _yDifference = _displacement.y;
		// Flattened so the magnitude below is the horizontal distance only. It is measured from
		// this weapon's transform, not the muzzle. Example: a target 10 m away on level ground at
		// 45° gives y = 10 and speed = sqrt(10 × 9.81 / 1) ≈ 9.9 m/s. If the target lies lower
		// than distance × tan(angle), Sqrt gets a negative input and returns NaN.
		_displacement.y = 0;
		
		// Get the horizontal distance.
		float _horizontalDistance = _displacement.magnitude;
		
		// Convert the angle to radians.
		float _angleInRadians = angle * Mathf.Deg2Rad;
		
		// Calculate the initial velocity on the y axis.
		_displacement.y = _horizontalDistance * Mathf.Tan(_angleInRadians);
		
		// Account for the vertical difference.
		_horizontalDistance += _yDifference / Mathf.Tan(_angleInRadians);
		
		// Calculate the speed using the combined x and z velocites.
		float _speed = Mathf.Sqrt(_horizontalDistance * Physics.gravity.magnitude / Mathf.Sin(2 * _angleInRadians));
		
		// Calculate and return the total velocity.
		return _speed * _displacement.normalized;
	}
}
