/*
 * Barrel version of a destructible that takes damage only while the level is in the Play state. It
 * starts burning at burningParticlesHealth and then loses 1 health per burningDamageTick until it
 * explodes. On Kill it plays its explosion particles and raises onDestroyed so listeners such as a
 * platform controller can react. It then deactivates its whole GameObject.
 */
using UnityEngine;

// Platform Barrel Behaviour for player scripting.
public class Level_Observatory_PlatformBarrel : MonoBehaviour, IDestructible {

	public delegate void EventHandler();
	public event EventHandler onDestroyed;
	
	public Collider barrelCollider;
	public GameObject barrelObject;
	public ParticleSystem[] explosionParticles;
	public ParticleSystem burningParticles; // Particles when burning.
	
	// Burning Health
	public int burningParticlesHealth = 25;
	
	public float burningDamageTick = 0.2f; // the interval in seconds to deal burning damage
	
	public int maxHealth = 100; // Barrel Health
	
	private int m_curHealth;
	
	private bool m_isBurning = false;
	private float m_burningDamageTimer = 0;
	
	private Vector3 m_hitPos;
	
	void Awake() {
		// Initialize Destructible Objects
		if(Level_Manager.destructibles == null) Level_Manager.destructibles = new System.Collections.Generic.List<IDestructible>();
		if (!Level_Manager.destructibles.Contains(this)) Level_Manager.destructibles.Add(this);
	}
	void OnEnable() {
		burningParticles.Stop();
	}
	void OnDisable() {
	}
	void OnDestroy() {

	}
	
	// Use this for initialization
	void Start() {
		m_curHealth = maxHealth;
		// The explosion particles are detached so they stay in the scene and can still play after
		// Kill deactivates the barrel's GameObject.
		for (int i = 0; i < explosionParticles.Length; i++)
			explosionParticles[i].transform.parent = null;
	}
	
	// Update is called once per frame
	void Update() {
		
		if (m_isBurning) {
			// The timer is not reset when burning starts, so from its initial 0 the first burn
			// tick lands on the next frame.
			if (m_burningDamageTimer <= 0) {
				SetDamage(1);
				m_burningDamageTimer = burningDamageTick;
			}
			m_burningDamageTimer -= Time.deltaTime;
		}
	}
	
	// Distribute Damage
	public void SetDamage(int damage) {
		if (Level_Manager.Instance.gameState != Level_Manager.GameState.Play)
			return;
		m_curHealth -= damage;
		
		if (m_curHealth > maxHealth) m_curHealth = maxHealth;
		
		if (m_curHealth <= burningParticlesHealth) {
			if (!burningParticles.isPlaying)
				burningParticles.Play();
			// This is set on every hit at or below the threshold, and the flag stays true until
			// Kill.
			m_isBurning = true;
		}
		
		if (m_curHealth < 0) {
			Kill();
		}
			
	}
	
	public Collider GetCollider() {
		return barrelCollider;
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
		for (int i = 0; i < explosionParticles.Length; i++)
			explosionParticles[i].Play();
		// Listeners run before the barrel is hidden.
		OnDestroyed();
		m_isBurning = false;
		
		barrelObject.SetActive(false);
		
		gameObject.SetActive(false);
	}
	
	private void OnDestroyed() {
		if (onDestroyed != null)
			onDestroyed();
	}
}
