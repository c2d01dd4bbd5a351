/*
 * Drives a helicopter gunner that alternates between an idle pause and strafing bursts aimed at
 * the player. It is a plain serializable class, not a component, so its owner must call Init once
 * and then Update and LateUpdate every frame. Each state has an EnterState method that does setup,
 * a State method that runs per frame, and an ExitState method that cleans up; the current one is
 * held in the m_handleState delegate. Idle waits timeBetweenPhases and for a clear line of sight,
 * then starts a horizontal or vertical sweep chosen by distance. Each sweep fires at the fixed
 * fire rate, and LateUpdate shows the muzzle flash only on frames where a shot was recorded.
 */
using UnityEngine;

[System.Serializable]
public class Enemy_Boss_Chopper_GunnerController
{
	/// <summary>
	/// Handler signature for m_handleState; an Enter method runs during one Update and swaps in its
	/// State method, which starts running on the next Update.
	/// </summary>
	public delegate void State();

	/// <summary>
	/// Set true only while idling, and only if rotateTowardsPlayer is set; ExitState_Idle clears it
	/// again.
	/// </summary>
	public bool CanRotate
	{
		get
		{
			return m_canRotate;
		}
	}

	/// <summary>
	/// One set of impact effects that is moved to a shot point and played together; sets are used
	/// in turn, one per shot.
	/// </summary>
	[System.Serializable]
	public class HitParticles
	{
		public ParticleSystem[] particles;
	}

	public Transform muzzle;

	public Player_Health playerHealth;

	public HitParticles[] hitParticles;

	public ParticleSystem tracerParticles;

	public Transform horizontalMuzzleFlash;

	public Transform verticalMuzzleFlash;

	public AudioSource fireAudio;

	public AudioClip fireMainClip;

	public AudioClip fireEndClip;

	public float timeBetweenPhases = 3f;

	public bool rotateTowardsPlayer = false;

	/// <summary>
	/// Used both to scatter the visual shot positions and as the radius of the damage sphere.
	/// </summary>
	public float horizontalAttackRadius = 1.5f;

	/// <summary>
	/// Seconds one sweep takes, not a velocity: the from-to distance divided by this gives the real
	/// speed.
	/// </summary>
	public float horizontalAttackSpeed = 5f;

	/// <summary>
	/// Half the sweep length, measured on each side of the player.
	/// </summary>
	public float horizontalAttackDistance = 5f;

	/// <summary>
	/// Number of sweeps per attack; the Enter method counts the first one at once.
	/// </summary>
	public int horizontalAttackCount = 1;

	public float verticalAttackRadius = 1.5f;

	public float verticalAttackSpeed = 5f;

	public float verticalAttackDistance = 5f;

	public int verticalAttackCount = 1;

	public int damage = 10;

	/// <summary>
	/// Init converts this to seconds per shot: 1200 gives 60 / 1200 = 0.05 s.
	/// </summary>
	public int fireRatePerMinute = 1200;

	/// <summary>
	/// Layers whose colliders block line of sight in CheckPlayerVisible.
	/// </summary>
	public LayerMask visibilityLayers;

	private State m_handleState;

	private Collider[] m_hitColliders;

	private Ray m_ray;

	private RaycastHit m_hit;

	private Vector3 m_fromAttackPos;

	private Vector3 m_toAttackPos;

	private int m_attacksLeft;

	private float m_attackTimer;

	private Vector3 m_curAttackPos;

	private float m_fireRate;

	private float m_fireRateTimer;

	/// <summary>
	/// Frame of the most recent shot; LateUpdate compares it with the current frame, and -1 from
	/// Init means no shot yet.
	/// </summary>
	private int m_lastFrameShot;

	/// <summary>
	/// Index of the HitParticles set used by the next shot; it wraps to 0 after the last set.
	/// </summary>
	private int m_lastHitParticleID;

	private bool m_canRotate;

	private MeshRenderer[] m_muzzleFlashRenderers;

	private float m_phaseTimer;

	private int m_playerLayer;

	private int m_floorLayer;

	/// <summary>
	/// Must run before the first Update, since m_handleState is null until this sets it.
	/// </summary>
	public void Init()
	{
		m_handleState = EnterState_Idle;
		m_playerLayer = playerHealth.gameObject.layer;
		// Used as the bitmask 1 << m_floorLayer so that the downward snapping raycasts only hit
		// floor colliders.
		m_floorLayer = LayerMask.NameToLayer("Floor");
		m_fireRate = 60f / fireRatePerMinute;
		m_lastFrameShot = -1;
		m_muzzleFlashRenderers = new MeshRenderer[2];
		m_muzzleFlashRenderers[0] = horizontalMuzzleFlash.GetComponent<MeshRenderer>();
		m_muzzleFlashRenderers[1] = verticalMuzzleFlash.GetComponent<MeshRenderer>();
		// Hit particles are unparented so that placing them at world shot points does not make
		// them move with the chopper afterwards.
		foreach (HitParticles hitParticle in hitParticles)
		{
			for (int j = 0; j < hitParticle.particles.Length; j++)
			{
				hitParticle.particles[j].Stop();
				hitParticle.particles[j].transform.parent = null;
			}
		}
		for (int k = 0; k < m_muzzleFlashRenderers.Length; k++)
		{
			m_muzzleFlashRenderers[k].enabled = false;
		}
		fireAudio.Stop();
		tracerParticles.Stop();
	}

	public void Update()
	{
		m_handleState();
	}

	/// <summary>
	/// Runs after Update, so a shot fired in this frame's Update already shows its flash in the
	/// same frame.
	/// </summary>
	public void LateUpdate()
	{
		if (m_lastFrameShot == Time.frameCount)
		{
			horizontalMuzzleFlash.localScale = Vector3.one * Random.Range(2f, 3f);
			verticalMuzzleFlash.localScale = Vector3.one * Random.Range(2f, 3f);
			// Integer Range excludes the max, so the flash roll is a whole degree from 0 to 358.
			verticalMuzzleFlash.localEulerAngles = Vector3.forward * Random.Range(0, 359);
			for (int i = 0; i < m_muzzleFlashRenderers.Length; i++)
			{
				m_muzzleFlashRenderers[i].enabled = true;
			}
		}
		else
		{
			for (int j = 0; j < m_muzzleFlashRenderers.Length; j++)
			{
				m_muzzleFlashRenderers[j].enabled = false;
			}
		}
	}

	private void EnterState_Idle()
	{
		// The timer is restored on every return to idle, so each pause between attacks lasts at
		// least this long.
		m_phaseTimer = timeBetweenPhases;
		if (rotateTowardsPlayer)
		{
			m_canRotate = true;
		}
		StopFiring();
		m_handleState = State_Idle;
	}

	private void State_Idle()
	{
		// The timer is checked before it is decremented; after it runs out, the attack starts on
		// the first frame the player is visible.
		if (m_phaseTimer <= 0f && CheckPlayerVisible())
		{
			// With verticalAttackDistance 5 the cutoff is 10: a player 8 units away gets the
			// horizontal sweep and one 12 units away gets the vertical sweep.
			if (Vector3.Distance(muzzle.transform.position, playerHealth.transform.position) < verticalAttackDistance * 2f)
			{
				ExitState_Idle(EnterState_AttackHorizontal);
			}
			else
			{
				ExitState_Idle(EnterState_AttackVertical);
			}
		}
		m_phaseTimer -= Time.deltaTime;
	}

	private void ExitState_Idle(State targetState)
	{
		if (rotateTowardsPlayer)
		{
			m_canRotate = false;
		}
		m_handleState = targetState;
	}

	private void EnterState_AttackVertical()
	{
		m_attackTimer = verticalAttackSpeed;
		// The sweep runs along muzzle.forward through the player's position at this moment; with
		// distance 5 it covers 10 units.
		m_fromAttackPos = playerHealth.transform.position - muzzle.forward * verticalAttackDistance;
		m_toAttackPos = playerHealth.transform.position + muzzle.forward * verticalAttackDistance;
		m_curAttackPos = m_fromAttackPos;
		RaycastHit hitInfo;
		// Snaps the aim point down onto a floor up to 5 units below it; if no floor is hit, the
		// height stays as computed.
		if (Physics.Raycast(m_curAttackPos, -Vector3.up, out hitInfo, 5f, 1 << m_floorLayer))
		{
			m_curAttackPos.y = hitInfo.point.y;
		}
		m_fireRateTimer = m_fireRate;
		m_lastHitParticleID = 0;
		m_attacksLeft = verticalAttackCount;
		// Counts the sweep that starts now, so a count of 1 leaves 0 and the attack ends after one
		// pass.
		m_attacksLeft--;
		// Switching back from fireEndClip restores the looping main clip; a clip that is already
		// playing is not restarted.
		if (fireAudio.clip != fireMainClip)
		{
			fireAudio.clip = fireMainClip;
			fireAudio.loop = true;
		}
		if (!fireAudio.isPlaying)
		{
			fireAudio.Play();
		}
		m_handleState = State_AttackVertical;
	}

	private void State_AttackVertical()
	{
		// Vector3.Lerp clamps t, so once the timer goes negative the point stays at m_toAttackPos;
		// e.g. speed 5 and timer 2.5 gives t = 0.5, the player's start position.
		m_curAttackPos = Vector3.Lerp(m_fromAttackPos, m_toAttackPos, 1f - m_attackTimer / verticalAttackSpeed);
		RaycastHit hitInfo;
		if (Physics.Raycast(m_curAttackPos, -Vector3.up, out hitInfo, 5f, 1 << m_floorLayer))
		{
			m_curAttackPos.y = hitInfo.point.y;
		}
		m_attackTimer -= Time.deltaTime;
		Vector3 remaining = m_toAttackPos - m_curAttackPos;
		// Height is ignored because the floor snap changes y, so only horizontal progress decides
		// whether the sweep is done.
		remaining.y = 0f;
		if (remaining.magnitude <= 0.1f)
		{
			m_attackTimer = verticalAttackSpeed;
			// Another pass only starts if the player is still visible; it is re-centred on the
			// player's current position.
			if (m_attacksLeft > 0)
			{
				if (CheckPlayerVisible())
				{
					m_fromAttackPos = playerHealth.transform.position - muzzle.forward * verticalAttackDistance;
					m_toAttackPos = playerHealth.transform.position + muzzle.forward * verticalAttackDistance;
					m_curAttackPos = m_fromAttackPos;
					m_attacksLeft--;
				}
				else
				{
					ExitState_AttackVertical(EnterState_Idle);
				}
			}
			else
			{
				ExitState_AttackVertical(EnterState_Idle);
			}
		}
		if (m_fireRateTimer <= 0f)
		{
			// The scatter keeps the attack point's z, so the tracer and impacts spread only on the
			// world x and y axes.
			Vector3 shotPos = m_curAttackPos + Random.insideUnitSphere * verticalAttackRadius;
			shotPos.z = m_curAttackPos.z;
			tracerParticles.transform.LookAt(shotPos);
			tracerParticles.Emit(1);
			for (int i = 0; i < hitParticles[m_lastHitParticleID].particles.Length; i++)
			{
				hitParticles[m_lastHitParticleID].particles[i].transform.position = shotPos;
				hitParticles[m_lastHitParticleID].particles[i].Play();
			}
			if (m_lastHitParticleID < hitParticles.Length - 1)
			{
				m_lastHitParticleID++;
			}
			else
			{
				m_lastHitParticleID = 0;
			}
			// Sphere damage and the muzzle linecast below are separate tests, and both can apply
			// damage for the same shot.
			m_hitColliders = Physics.OverlapSphere(m_curAttackPos, verticalAttackRadius, 1 << m_playerLayer);
			for (int j = 0; j < m_hitColliders.Length; j++)
			{
				if (m_hitColliders[j] == playerHealth.collider)
				{
					playerHealth.SetDamage(damage);
				}
			}
			if (Physics.Linecast(muzzle.position, m_curAttackPos, 1 << m_playerLayer))
			{
				// The muzzle position is stored on the player's health singleton before the damage
				// is applied.
				Player_Health.Instance.attackerPos = muzzle.position;
				playerHealth.SetDamage(damage);
			}
			// The timer is reset, not carried over, so at most one shot is fired per frame.
			m_fireRateTimer = m_fireRate;
			m_lastFrameShot = Time.frameCount;
		}
		m_fireRateTimer -= Time.deltaTime;
	}

	/// <summary>
	/// Stops the hit and tracer effects but not the audio; EnterState_Idle does that through
	/// StopFiring.
	/// </summary>
	private void ExitState_AttackVertical(State targetState)
	{
		for (int i = 0; i < hitParticles.Length; i++)
		{
			for (int j = 0; j < hitParticles[i].particles.Length; j++)
			{
				hitParticles[i].particles[j].Stop();
			}
		}
		tracerParticles.Stop();
		m_handleState = targetState;
	}

	private void EnterState_AttackHorizontal()
	{
		m_attackTimer = horizontalAttackSpeed;
		// The sweep runs along muzzle.right from the player's right to their left; unlike the
		// vertical sweep, the hit particle index is not reset here.
		m_fromAttackPos = playerHealth.transform.position + muzzle.right * horizontalAttackDistance;
		m_toAttackPos = playerHealth.transform.position - muzzle.right * horizontalAttackDistance;
		m_curAttackPos = m_fromAttackPos;
		RaycastHit hitInfo;
		if (Physics.Raycast(m_curAttackPos, -Vector3.up, out hitInfo, 5f, 1 << m_floorLayer))
		{
			m_curAttackPos.y = hitInfo.point.y;
		}
		m_fireRateTimer = m_fireRate;
		m_attacksLeft = horizontalAttackCount;
		m_attacksLeft--;
		if (fireAudio.clip != fireMainClip)
		{
			fireAudio.clip = fireMainClip;
			fireAudio.loop = true;
		}
		if (!fireAudio.isPlaying)
		{
			fireAudio.Play();
		}
		m_handleState = State_AttackHorizontal;
	}

	private void State_AttackHorizontal()
	{
		// Same stepping as the vertical sweep, using the horizontal timing, radius and count.
		m_curAttackPos = Vector3.Lerp(m_fromAttackPos, m_toAttackPos, 1f - m_attackTimer / horizontalAttackSpeed);
		RaycastHit hitInfo;
		if (Physics.Raycast(m_curAttackPos, -Vector3.up, out hitInfo, 5f, 1 << m_floorLayer))
		{
			m_curAttackPos.y = hitInfo.point.y;
		}
		m_attackTimer -= Time.deltaTime;
		Vector3 remaining = m_toAttackPos - m_curAttackPos;
		remaining.y = 0f;
		if (remaining.magnitude <= 0.1f)
		{
			m_attackTimer = horizontalAttackSpeed;
			if (m_attacksLeft > 0)
			{
				if (CheckPlayerVisible())
				{
					m_fromAttackPos = playerHealth.transform.position + muzzle.right * horizontalAttackDistance;
					m_toAttackPos = playerHealth.transform.position - muzzle.right * horizontalAttackDistance;
					m_curAttackPos = m_fromAttackPos;
					m_attacksLeft--;
				}
				else
				{
					ExitState_AttackVertical(EnterState_Idle);
				}
			}
			else
			{
				ExitState_AttackHorizontal(EnterState_Idle);
			}
		}
		if (m_fireRateTimer <= 0f)
		{
			Vector3 shotPos = m_curAttackPos + Random.insideUnitSphere * horizontalAttackRadius;
			shotPos.z = m_curAttackPos.z;
			tracerParticles.transform.LookAt(shotPos);
			tracerParticles.Emit(1);
			for (int i = 0; i < hitParticles[m_lastHitParticleID].particles.Length; i++)
			{
				hitParticles[m_lastHitParticleID].particles[i].transform.position = shotPos;
				hitParticles[m_lastHitParticleID].particles[i].Play();
			}
			if (m_lastHitParticleID < hitParticles.Length - 1)
			{
				m_lastHitParticleID++;
			}
			else
			{
				m_lastHitParticleID = 0;
			}
			m_hitColliders = Physics.OverlapSphere(m_curAttackPos, horizontalAttackRadius, 1 << m_playerLayer);
			for (int j = 0; j < m_hitColliders.Length; j++)
			{
				if (m_hitColliders[j] == playerHealth.collider)
				{
					playerHealth.SetDamage(damage);
				}
			}
			if (Physics.Linecast(muzzle.position, m_curAttackPos, 1 << m_playerLayer))
			{
				Player_Health.Instance.attackerPos = muzzle.position;
				playerHealth.SetDamage(damage);
			}
			m_fireRateTimer = m_fireRate;
			m_lastFrameShot = Time.frameCount;
		}
		m_fireRateTimer -= Time.deltaTime;
	}

	private void ExitState_AttackHorizontal(State targetState)
	{
		for (int i = 0; i < hitParticles.Length; i++)
		{
			for (int j = 0; j < hitParticles[i].particles.Length; j++)
			{
				hitParticles[i].particles[j].Stop();
			}
		}
		tracerParticles.Stop();
		m_handleState = targetState;
	}

	/// <summary>
	/// Swaps a playing looping clip for the non-looping end clip once; because the end clip does
	/// not loop, later calls do not restart it.
	/// </summary>
	public void StopFiring()
	{
		for (int i = 0; i < hitParticles.Length; i++)
		{
			for (int j = 0; j < hitParticles[i].particles.Length; j++)
			{
				hitParticles[i].particles[j].Stop();
			}
		}
		if (fireAudio.isPlaying && fireAudio.loop)
		{
			fireAudio.clip = fireEndClip;
			fireAudio.loop = false;
			fireAudio.Play();
		}
		tracerParticles.Stop();
	}

	/// <summary>
	/// Visible means no collider on visibilityLayers lies between the player and the muzzle lowered
	/// or raised to the player's height, and the player is less than 90° from muzzle.forward.
	/// </summary>
	private bool CheckPlayerVisible()
	{
		Vector3 position = muzzle.transform.position;
		position.y = playerHealth.transform.position.y;
		if (!Physics.Linecast(position, playerHealth.transform.position, visibilityLayers) && Vector3.Angle(muzzle.forward, playerHealth.transform.position - muzzle.position) < 90f)
		{
			return true;
		}
		return false;
	}
}
