/*
 * Tracks a tank's health and shows damaged particles, then burning particles, as health falls.
 * Once health drops below zero it swaps the intact model for the wreck. It adds itself to the
 * shared Level_Manager.destructibles list on Awake and removes itself on Kill. Once burning,
 * Update keeps calling SetDamage(1) every burningDamageTick seconds, so the tank burns itself out
 * without further hits.
 */
using UnityEngine;

// Petrol Tank Behaviour for player scripting.
public class Level_Observatory_PetrolTank : MonoBehaviour, IDestructible {
	
	public GameObject tankObject; // Normal Tank
	public GameObject destroyedObject; // Destroyed Version
	public Collider tankCollider; // Trigger Collider for Damage
	public ParticleSystem damagedParticles; // Particles when damaged.
	public ParticleSystem burningParticles; // Particles when burning.
	
	// Burning Health
	public int damagedParticlesHealth = 50;
	public int burningParticlesHealth = 25;
	
	public float burningDamageTick = 0.2f; // the interval in seconds to deal burning damage
	
	public int maxHealth = 100; // Tank Health
	
	private int m_curHealth;
	
	private bool m_isBurning = false;
	private float m_burningDamageTimer = 0;
	
	private Transform m_explosion;
	private Vector3 m_hitPos;
	
	void Awake() {
		// Initialize Destructible Objects
		if (Level_Manager.destructibles == null) Level_Manager.destructibles = new System.Collections.Generic.List<IDestructible>();
		if (!Level_Manager.destructibles.Contains(this)) Level_Manager.destructibles.Add(this);
	}
	
	void OnEnable() {
		// Each enable starts from the intact look; the wreck and both effects stay off until
		// SetDamage calls for them.
		destroyedObject.SetActive(false);
		damagedParticles.Stop();
		burningParticles.Stop();
	}
	
	void OnDisable() {
	
	}
	void OnDestroy() {

	}
	
	// Use this for initialization
	void Start() {
		m_curHealth = maxHealth;
	}
	
	// Update is called once per frame
	void Update() {
		
		if (m_isBurning) {
			// With the defaults the fire starts at 25 health and takes 1 every 0.2 s, so it needs
			// 26 ticks (about 5.2 s) to fall below zero.
			if (m_burningDamageTimer <= 0) {
				SetDamage(1);
				m_burningDamageTimer = burningDamageTick;
			}
			m_burningDamageTimer -= Time.deltaTime;
		}
	}
	
	// Distribute Damage
	public void SetDamage(int damage) {
		m_curHealth -= damage;
		
		// Negative damage heals, capped at maxHealth.
		if (m_curHealth > maxHealth) m_curHealth = maxHealth;
		
		if (m_curHealth <= damagedParticlesHealth) {
			if (m_curHealth <= burningParticlesHealth) {
				if (!m_isBurning) {
					damagedParticles.Stop();
					m_isBurning = true;
					burningParticles.Play();
					m_burningDamageTimer = burningDamageTick;
				}
			}
			else {
				if(!damagedParticles.isPlaying)
					damagedParticles.Play();
			}
		}
		
		// The test is strictly below zero, so a tank at exactly 0 keeps burning and dies on the
		// next tick.
		if (m_curHealth < 0) {
			Kill();
		}
			
	}
	
	public Collider GetCollider() {
		return tankCollider;
	}
	
	public void SetHitPosition(Vector3 pos) {
		m_hitPos = pos;
	}
	
	public int GetCurHealth() {
		return m_curHealth;	
	}
	
	public int GetMaxHealth() {
		return maxHealth;
	}
	
	private void Kill() {
		
		// Remove from destructibles
		if (Level_Manager.destructibles.Contains(this)) Level_Manager.destructibles.Remove(this);
		if (burningParticles.isPlaying)
			burningParticles.Stop();
		
		for (int i = 0; i < Level_Manager.explosions.Length; i++) {
			// Uses the first inactive explosion in the shared pool; if every one is active, no
			// explosion is shown.
			if (!Level_Manager.explosions[i].gameObject.activeInHierarchy) {
				m_explosion = Level_Manager.explosions[i].transform;
				m_explosion.position = transform.position;
				m_explosion.rotation = transform.rotation;
				Level_Manager.explosions[i].gameObject.SetActive(true);
				break;
			}
		}
		
		m_isBurning = false;
		
		tankObject.SetActive(false);
		destroyedObject.SetActive(true);
	}
	
}
