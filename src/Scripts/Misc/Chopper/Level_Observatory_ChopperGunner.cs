/*
 * An enemy gunner that shoots at the player's chopper. Each Update, unless the game is paused, it
 * checks whether the player is within attackDistance and within fireAngle degrees of its forward
 * direction. If so, Fire aims the minigun, damages playerHealth at attackRatePerMinute and runs
 * the tracer and shell particles. LateUpdate compares m_lastFrameShot with the frame count to
 * switch the muzzle flashes and firing audio on or off. Damage taken through SetDamage or the
 * enemy chopper's onHitByPlayer pauses firing for damageFireDelay seconds.
 */
using UnityEngine;

public class Level_Observatory_ChopperGunner : Enemy_Health_Base {

	public Transform minigun;
	public Transform muzzle;
	public ParticleSystem tracerParticles;
	public ParticleSystem shellParticles;
	public Transform rotateMuzzleFlash;
	public Transform scaleMuzzleFlash;
	public float damageFireDelay = 2f;
	public float fireAngle = 60f;
	public float attackDistance = 50f;
	public int attackRatePerMinute = 400;
	public Transform playerTransform;
	public Level_Observatory_EnemyChopper_Health healthScript;
	public Level_Observatory_ChopperHealth playerHealth;
	public AudioSource fireAudio;

	/// <summary>
	/// Holds two renderers, filled in Awake: index 0 is the rotating flash and index 1 is the
	/// scaled flash.
	/// </summary>
	private MeshRenderer[] m_muzzleFlashes;
	private float m_attackRate;
	private float m_attackTimer;
	private bool m_canShoot;
	private float m_damageFireTimer;
	private int m_lastFrameShot;
	private float m_muzzleFlashScale;
	private Vector3 m_muzzleFlashEuler;
	private bool m_hit;

	protected override void Awake(){
		base.Awake();

		m_muzzleFlashes = new MeshRenderer[2];
		m_muzzleFlashes[0] = rotateMuzzleFlash.GetComponent<MeshRenderer>();
		m_muzzleFlashes[1] = scaleMuzzleFlash.GetComponent<MeshRenderer>();
	}

	protected override void OnEnable(){
		base.OnEnable();
		healthScript.onHitByPlayer += HandleChopperHit;
		Level_Observatory_ChopperHealth.onPlayerRespawn += HandlePlayerRespawn;
	}
	
	protected override void OnDisable(){
		base.OnDisable();
		healthScript.onHitByPlayer -= HandleChopperHit;
		Level_Observatory_ChopperHealth.onPlayerRespawn -= HandlePlayerRespawn;
	}
	
	protected override void Start () {
		base.Start();

		StopFire();
		m_canShoot = true;
		// Seconds per shot. For example, 400 per minute gives 60 / 400 = 0.15 s.
		m_attackRate = 60f / attackRatePerMinute;
		// Base values are stored once, so LateUpdate jitters around them instead of compounding
		// its changes.
		m_muzzleFlashScale = scaleMuzzleFlash.localScale.x;
		m_muzzleFlashEuler = rotateMuzzleFlash.localEulerAngles;
	}

	protected override void OnDestroy(){
		base.OnDestroy();
	}
	
	protected override void Update () {
		if(Level_Manager.Instance.gameState == Level_Manager.GameState.Pause){
			StopFire();
			return;
		}

		// While hit, this timer counts down and m_canShoot stays false as the hit handlers set it.
		// The range check resumes on the frame after the timer is used up.
		if(m_hit){
			if(m_damageFireTimer > 0){
				m_damageFireTimer -= Time.deltaTime;
			}else{
				m_hit = false;
			}
		}else{
			// Vector3.Angle is unsigned, so a fireAngle of 60 gives a cone 120 degrees wide around
			// forward.
			if(Vector3.Distance(playerTransform.position, m_transform.position) < attackDistance && Vector3.Angle(m_transform.forward, playerTransform.position - m_transform.position) < fireAngle){
				m_canShoot = true;
			}else{
				m_canShoot = false;
			}
		}

		if(m_canShoot){
			Fire();
		}else{
			StopFire();
		}
	}

	void LateUpdate(){
		// LateUpdate runs after every Update of the same frame. So the flash and audio are active
		// only on frames where Fire stamped m_lastFrameShot.
		if(m_lastFrameShot == Time.frameCount){
			// Scales the flash to between 0.7 and 1.3 times its base size, so a base of 2 gives
			// 1.4 to 2.6. The integer Random.Range used for the rotation returns 0 to 358.
			scaleMuzzleFlash.localScale = Vector3.one * (m_muzzleFlashScale * Random.Range(0.7f, 1.3f));	
			rotateMuzzleFlash.localEulerAngles = m_muzzleFlashEuler + Vector3.forward * Random.Range(0, 359);
			if(!fireAudio.isPlaying){
				fireAudio.Play();
			}

			for (int i = 0; i < m_muzzleFlashes.Length; i++) {
				m_muzzleFlashes[i].enabled = true;
			}
		}else{
			if(fireAudio.isPlaying){
				fireAudio.Stop();
			}

			for (int i = 0; i < m_muzzleFlashes.Length; i++) {
				m_muzzleFlashes[i].enabled = false;
			}
		}
	}

	private void Fire(){
		minigun.LookAt(playerTransform);

		// Deals damage when the timer is used up, reloads it, then subtracts this frame's time. At
		// 0.15 s and 60 fps, the timer goes 0.15 to 0.133 and reaches zero after nine frames. The
		// timer keeps its value while the gunner is not firing.
		if(m_attackTimer <= 0){
			playerHealth.SetDamage(1);
			m_attackTimer = m_attackRate;
		}

		m_lastFrameShot = Time.frameCount;
		m_attackTimer -= Time.deltaTime;

		if(!tracerParticles.isPlaying){
			tracerParticles.Play();
		}

		if(!shellParticles.isPlaying){
			shellParticles.Play();
		}
	}

	private void StopFire(){
		if(shellParticles.isPlaying){
			shellParticles.Stop();
		}

		if(tracerParticles.isPlaying){
			tracerParticles.Stop();
		}
	}

	/// <summary>
	/// Every call forwards the damage. Only the first hit in a pause starts the delay, and later
	/// hits do not extend it. HandleChopperHit, by contrast, restarts the delay every time.
	/// </summary>
	public override void SetDamage(int amount, bool damagedByPlayer){
		healthScript.SetDamage(amount, damagedByPlayer);

		if(!m_hit){
			m_damageFireTimer = damageFireDelay;
			m_hit = true;
			m_canShoot = false;
			StopFire();
		}
	}

	public override void Kill(bool spawnRagdoll){
	
	}

	private void HandleChopperHit(Vector3 dir){
		m_damageFireTimer = damageFireDelay;
		m_hit = true;
		m_canShoot = false;
		StopFire();

		if(healthScript.CurHealth <= 0){
			StopFire();
		}
	}

	protected override void OnHitByPlayer(Vector3 hitDirection){
		base.OnHitByPlayer(hitDirection);

	}

	public override Collider GetCollider(){
		return base.GetCollider();
	}

	public override bool GetIsTargetable(){
		return base.GetIsTargetable();
	}

	public override void SetIsTargetable(bool isTargetable){
		base.SetIsTargetable(isTargetable);
	}

	public override void Spawn(){}

	private void HandlePlayerRespawn(){
	
	}
}
