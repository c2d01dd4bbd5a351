/*
 * Health for an enemy chopper that can be shot down and respawned. SetDamage lowers health, kills
 * the chopper once when health reaches zero or below, reports the hit and starts each damage
 * particle set whose threshold is crossed. Kill drops the body under gravity, swaps the gunner for
 * a ragdoll, plays the explosion and schedules Destroy after destroyTime. Destroy plays the
 * destroyed explosion and deactivates the object. Spawn reverses this, cancelling a pending
 * Destroy and restoring the local position saved in Awake.
 */
using UnityEngine;
using System;

public class Level_Observatory_EnemyChopper_Health : Enemy_Health_Base {

	[Serializable]
	public class DamageParticles
	{
		/// <summary>
		/// A set starts once current health is at or below this value.
		/// </summary>
		public int health;
		public ParticleSystem particles;
		[HideInInspector]
		public bool isPlaying;
	}
	
	public DamageParticles[] damageParticles;
	public ParticleSystem killedExplosionParicles;

	public ParticleSystem[] destroyedExplosionParticles;
	public AudioSource destroyedExplosionAudio;
	public float destroyTime = 3.0f;
	
	public GameObject gunner;	
	
	private Vector3 m_relativePosToParent;
	private Rigidbody m_rigidbody;
	private bool m_killed;
	private bool m_hit;

	public bool Hit {
		get {return m_hit;}
		set {m_hit = value;}
	}

	protected override void Awake () {
        m_curHealth = maxHealth;
        m_rigidbody = GetComponent<Rigidbody>();

        m_transform = transform;
        // The local position is saved here so Spawn can put a respawned chopper back in the same
        // place relative to its parent.
        m_relativePosToParent = m_transform.localPosition;
	}
	
	protected override void OnEnable () {
		Level_Observatory_ChopperHealth.onPlayerRespawn += HandlePlayerRespawn;
	}
	
	protected override void OnDisable () {
		Level_Observatory_ChopperHealth.onPlayerRespawn -= HandlePlayerRespawn;
	}
	
	protected override void OnDestroy () {
	
	}
	
	protected override void Start () {
		for(int i = 0; i < destroyedExplosionParticles.Length; i++) {
			// Unparenting the destroyed-explosion systems lets them stay in the scene after the
			// chopper object is deactivated.
			destroyedExplosionParticles[i].transform.parent = null;
			destroyedExplosionParticles[i].Stop();
		}
		killedExplosionParicles.Stop();
		
		for(int i = 0; i < damageParticles.Length; i++) {
			damageParticles[i].particles.Stop();
		}
	}
	
	protected override void Update () {
	
	}

	public override void SetDamage(int amount, bool damagedByPlayer) {

		m_curHealth -= amount;
		// The clamp keeps a negative amount from raising health above maxHealth.
		if(m_curHealth > maxHealth) {
			m_curHealth = maxHealth;
		}

		// m_killed stops Kill from running again on later hits, and Spawn clears it.
		if(m_curHealth <= 0 && !m_killed) {
			m_killed = true;
			Kill(false);
		}

		m_hit = true;
		OnHitByPlayer(m_transform.position);
	
		for(int i = 0; i < damageParticles.Length; i++) {
			// For example, take maxHealth 100 with thresholds 75 and 25. A hit down to 70 starts
			// the first set, and a later hit to 20 starts the second. Each set plays only once
			// until Spawn.
			if(m_curHealth <= damageParticles[i].health && !damageParticles[i].isPlaying) {

				damageParticles[i].particles.Play();
				damageParticles[i].isPlaying = true;
			}
		}
	}
	
	public override void Kill(bool spawnRagdoll) {
		
		// Making the rigidbody non-kinematic with gravity lets the chopper fall.
		m_rigidbody.isKinematic = false;
		m_rigidbody.useGravity = true;
		
	    gunner.SetActive(false);
	    ragdoll.transform.position = gunner.transform.position;
	    ragdoll.transform.rotation = gunner.transform.rotation;
	    ragdoll.EnableRagdoll(gunner.transform.forward);
		
		killedExplosionParicles.transform.position = transform.position;
		killedExplosionParicles.Play();
		
		//play explosion
		destroyedExplosionAudio.Play();

		// Invoke by name calls the private Destroy after destroyTime seconds, and Spawn cancels it
		// if a respawn happens first.
		Invoke("Destroy", destroyTime);
	}

	public override bool GetIsTargetable() {
		return m_isTargetable;
	}

	public override void SetIsTargetable(bool isTargetable) {
		m_isTargetable = isTargetable;
	}

	public override Collider GetCollider() {
		return hitBox;
	}
	
	private void Destroy() {
		for(int i = 0; i < destroyedExplosionParticles.Length; i++) {
			destroyedExplosionParticles[i].transform.position = transform.position;
			destroyedExplosionParticles[i].Play();
		}
		
		// The audio source is unparented so it keeps playing after the chopper is deactivated.
		destroyedExplosionAudio.transform.parent = null;
		destroyedExplosionAudio.Play();
		gameObject.SetActive(false);
	}

	public override void Spawn() {	
    	base.Spawn();
    	// The pending call is cancelled first so a scheduled deactivation cannot hide the
    	// respawned chopper.
    	CancelInvoke("Destroy");
    	m_rigidbody.isKinematic = true;
    	m_rigidbody.useGravity = false;
		m_transform.localPosition = m_relativePosToParent;
		
    	gunner.SetActive(true);
		
		for(int i = 0; i < damageParticles.Length; i++) {
	    	damageParticles[i].particles.Stop();
	    	damageParticles[i].isPlaying = false;
		}
		killedExplosionParicles.Stop();

		m_killed = false;
	}
    
    protected override void OnHitByPlayer(Vector3 hitDirection) {
	    base.OnHitByPlayer(hitDirection);
    }

    private void HandlePlayerRespawn() {
    }
}
