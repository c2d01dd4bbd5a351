/*
 * Keeps one turret power source with health, a bar that scales and blends colour, and matching
 * audio and particles for the live and dead states. Init brings it live at full health and arms
 * its death trigger. Kill runs at zero health or when called directly, turns it off and raises
 * onKilled. While it is down, Repair fills a fraction and calls Init when that reaches 1.
 */
using UnityEngine;

public class Enemy_Boss_Turret_Generator : MonoBehaviour, IDestructible {

	public delegate void EventHandler(Enemy_Boss_Turret_Generator generator);

	public int maxHealth = 500;
	public Collider hitBox;
	public Transform healthBar;
	public MeshRenderer healthBarRenderer;
	public Color minHealthColor;
	public Color maxHealthColor;
	public Level_PlayerDeathTrigger deathTrigger;
	public AudioSource generatorAudio;
	public AudioClip enabledClip;
	public AudioClip disableClip;
	public ParticleSystem damagedSmokeParticles;
	public ParticleSystem destroyedExplosionParticles;
	public ParticleSystem[] electricityParticles;

	private int m_curHealth;
	private Vector3 m_healthBarStartScale;
	private float m_repairAmount;
	private bool m_enabled;
	public int CurHealth {
		get {
			return m_curHealth;
		}
	}
	public float RepairAmount {
		get {
			return m_repairAmount;
		}
	}
	public bool GeneratorEnabled {
		get {
			return m_enabled;
		}
	}

	public event EventHandler onKilled;

	private void Awake() {
		// The shared list is created on first use, and each generator is added once.
		if (Level_Manager.destructibles == null) {
			Level_Manager.destructibles = new System.Collections.Generic.List<IDestructible>();
		}
		if (!Level_Manager.destructibles.Contains(this)) {
			Level_Manager.destructibles.Add(this);
		}
	}

	private void OnEnable() {
		Player_Health.onPlayerRespawn += HandlePlayerRespawn;
	}

	private void OnDisable() {
		Player_Health.onPlayerRespawn -= HandlePlayerRespawn;
	}

	private void OnDestroy() {
	}

	private void Start() {
		m_healthBarStartScale = healthBar.localScale;
		m_enabled = false;
		destroyedExplosionParticles.Stop();
		deathTrigger.enabled = false;
		generatorAudio.Stop();
		if (damagedSmokeParticles.isPlaying) {
			damagedSmokeParticles.Stop();
		}
		for (int i = 0; i < electricityParticles.Length; i++) {
			electricityParticles[i].Stop();
		}
	}

	private void Update() {
	}

	public void Init() {
		for (int i = 0; i < electricityParticles.Length; i++) {
			electricityParticles[i].Play();
		}
		damagedSmokeParticles.Stop();
		destroyedExplosionParticles.Stop();
		deathTrigger.enabled = true;
		generatorAudio.clip = enabledClip;
		generatorAudio.loop = true;
		generatorAudio.Play();
		m_curHealth = maxHealth;
		m_enabled = true;
		ScaleHealthBar((float)m_curHealth / (float)maxHealth);
		m_repairAmount = 0f;
	}

	/// <summary>
	/// Damage counts only while the generator is live; a negative value heals, capped at maxHealth.
	/// </summary>
	public void SetDamage(int damage) {
		if (m_enabled) {
			m_curHealth -= damage;
			if (m_curHealth > maxHealth) {
				m_curHealth = maxHealth;
			}
			ScaleHealthBar((float)m_curHealth / (float)maxHealth);
			if (m_curHealth <= 0) {
				Kill();
			}
		}
	}

	public void Kill() {
		m_enabled = false;
		destroyedExplosionParticles.Play();
		deathTrigger.enabled = false;
		generatorAudio.clip = disableClip;
		generatorAudio.loop = false;
		generatorAudio.Play();
		if (!damagedSmokeParticles.isPlaying) {
			damagedSmokeParticles.Play();
		}
		for (int i = 0; i < electricityParticles.Length; i++) {
			electricityParticles[i].Stop();
		}
		OnKilled(this);
	}

	public Collider GetCollider() {
		return hitBox;
	}

	public void SetHitPosition(Vector3 pos) {
	}

	public int GetCurHealth() {
		return m_curHealth;
	}

	public int GetMaxHealth() {
		return maxHealth;
	}

	public void ScaleHealthBar(float amount) {
		// Width runs from 0.01 to 1 and replaces the bar's z scale, so amount 0.5 gives 0.505 and
		// the bar never reaches zero. Reading material gives this renderer its own material
		// instance.
		float width = Mathf.Lerp(0f + 0.01f, 1f, amount);
		Vector3 targetScale = m_healthBarStartScale;
		targetScale.z = width;
		healthBar.localScale = targetScale;

		healthBarRenderer.material.SetColor("_Color", Color.Lerp(minHealthColor, maxHealthColor, amount));
	}

	/// <summary>
	/// Repair builds up only while the generator is down, and the bar then shows repair progress
	/// instead of health. At 0.25 per call the fourth call reaches 1, and Init restores full health
	/// and clears the progress.
	/// </summary>
	public void Repair(float amount) {
		if (!m_enabled) {
			m_repairAmount += amount;
			ScaleHealthBar(m_repairAmount);
			if (m_repairAmount >= 1f) {
				Init();
			}
		}
	}

	private void OnKilled(Enemy_Boss_Turret_Generator generator) {
		if (onKilled != null) {
			onKilled.Invoke(generator);
		}
	}

	private void HandlePlayerRespawn() {
		// only while the fight is on: the turret and its objective listen for a generator's kill from its start to its end
		if (onKilled != null) {
			Init();
		}
	}
}
