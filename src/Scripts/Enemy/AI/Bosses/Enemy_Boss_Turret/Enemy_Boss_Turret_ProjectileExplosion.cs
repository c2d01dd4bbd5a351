/*
 * Runs the damage zone a turret shot leaves behind. StartExplosion plays the effects and sets the
 * timers, then Update damages a player within radius every tickTime. When duration runs out the
 * object disables itself, which stops the particles.
 */
using UnityEngine;

public class Enemy_Boss_Turret_ProjectileExplosion : MonoBehaviour {
	public ParticleSystem explosionParticles;
	public ParticleSystem particles;
	public AudioSource particleAudio;

	public float tickTime = 0.2f;
	public int damagePerTick = 1;
	public float radius = 3f;
	public float duration = 5f;

	private int m_playerLayer;
	private float m_tick;
	private float m_lifetime;

	private Transform m_transform;

	private void Awake()
	{
		m_playerLayer = LayerMask.NameToLayer("Player");
		m_transform = transform;
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
		particles.Stop();
	}

	private void OnDestroy()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
		if (m_tick <= 0f) {
			if (Physics.CheckSphere(m_transform.position, radius, 1 << m_playerLayer)) {
				Player_Health.Instance.SetDamage(damagePerTick);
			}
			m_tick = tickTime;
		}
		m_tick -= Time.deltaTime;
		if (m_lifetime <= 0f) {
			gameObject.SetActive(false);
		}
		m_lifetime -= Time.deltaTime;
	}

	public void StartExplosion()
	{
		// Zero makes the first tick land at once; with the defaults a player who stays inside
		// takes about 5 / 0.2 = 25 ticks of 1 damage.
		m_tick = 0f;
		m_lifetime = duration;
		particles.Play();
		explosionParticles.Play();
		particleAudio.Play();
	}
}
