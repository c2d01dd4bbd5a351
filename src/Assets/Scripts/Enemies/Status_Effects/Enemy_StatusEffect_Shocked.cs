/*
 * Applies an electric shock to an enemy. While the effect amount is above zero, it tints the
 * mesh's rim, plays particles, deals periodic damage and sends the navmesh agent to random nearby
 * spots so the enemy twitches in place. AddEffectAmount starts this on a fresh application and
 * deals 1 damage per call. Update drains the amount in steps, and SubEffectAmount restores the
 * recorded rim values, animator and particles once it reaches zero.
 */
using UnityEngine;

public class Enemy_StatusEffect_Shocked : Enemy_StatusEffect_Base
{
	public Enemy_Animator_Base enemyAnimator;

	public Enemy_Health_Base healthScript;

	public SkinnedMeshRenderer meshRenderer;

	public Color effectRimColor = Color.blue;

	public float effectColorLerpTime = 0.4f;

	public AudioSource hitAudio;

	public AudioClip[] hitClips;

	public GameObject[] particlePrefabs;

	private NavMeshAgent m_agent;

	private ParticleSystem[] m_particles;

	private Color m_defaultRimColor;

	private float m_defaultRimAmount;

	private float m_lastHitTimer;

	private float m_setDestinationTimer;

	private float m_effectColorLerpTimer;



	protected override void Awake()
	{
		base.Awake();

		m_agent = GetComponent<NavMeshAgent>();

		if(meshRenderer)
		{
			m_defaultRimColor = meshRenderer.material.GetColor("_RimColor");
			m_defaultRimAmount = meshRenderer.material.GetFloat("_RimAmount");
		}

		// One particle instance per prefab, parented to the enemy. Start delays step by 0.25
		// seconds per index so the bursts are staggered, and all begin stopped.
		m_particles = new ParticleSystem[particlePrefabs.Length];

		for(int i = 0; i < particlePrefabs.Length; i++)
		{
			GameObject particle = Instantiate(particlePrefabs[i], transform.position, Quaternion.identity) as GameObject;

			particle.transform.parent = transform;

			m_particles[i] = particle.GetComponent<ParticleSystem>();
			m_particles[i].startDelay = i * 0.25f;

			m_particles[i].Stop();
		}
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();

		if(m_curEffectAmount > 0)
		{
			if(meshRenderer)
			{
				m_effectColorLerpTimer -= Time.deltaTime;

				meshRenderer.material.SetColor("_RimColor", effectRimColor);

				if(m_effectColorLerpTimer < 0)
				{
					m_effectColorLerpTimer = effectColorLerpTime;
				}
			}
			// After the 1-second lead-in set by AddEffectAmount, every 0.2 seconds the effect
			// deals 1 damage and drains 2 from the amount. An amount of 10 ends on the fifth tick,
			// about 1.8 seconds in, having dealt 5 damage here.
			if(m_lastHitTimer < 0)
			{
				healthScript.SetDamage(1 , false);
				SubEffectAmount(2);

				m_lastHitTimer = 0.2f;
			}

			m_lastHitTimer -= Time.deltaTime;

			// At random intervals of up to one second, the agent, if enabled, is sent to a point
			// offset by at most one unit on each horizontal axis.
			if(m_setDestinationTimer < 0)
			{
				if(m_agent.enabled)
					m_agent.SetDestination(transform.position + Vector3.forward * Random.insideUnitCircle.y + Vector3.right * Random.insideUnitCircle.x);

				m_setDestinationTimer = Random.value;
			}

			m_setDestinationTimer -= Time.deltaTime;
		}
	}



	public override void AddEffectAmount (int amount)
	{
		// Only a fresh shock, with no amount left, starts the hit animation, timers and particles.
		// Stacking onto an active shock just adds damage, sound and amount.
		if(m_curEffectAmount <= 0)
		{
			enemyAnimator.SetHitAnimation(true);

			m_setDestinationTimer = 0.5f;
			m_lastHitTimer = 1;

			for(int i = 0; i < particlePrefabs.Length; i++)
			{
				m_particles[i].Play();
			}
		}

		if(!hitAudio.isPlaying)
		{
			hitAudio.clip = hitClips[Random.Range(0, hitClips.Length)];

			hitAudio.Play();
		}

		healthScript.SetDamage(1 , false);

		m_statusEffectActive = true;
		m_effectColorLerpTimer = effectColorLerpTime;

		if(meshRenderer)
		{
			meshRenderer.material.SetFloat("_RimAmount", 1.2f);
		}

		base.AddEffectAmount(amount);
	}

	public override void SubEffectAmount (int amount)
	{
		m_curEffectAmount -= amount;

		// The amount is clamped at zero, and reaching zero undoes the rim, animation and particle
		// changes the shock made.
		if(m_curEffectAmount < 0)
		{
			m_curEffectAmount = 0;
		}

		if(m_curEffectAmount <= 0)
		{
			if(meshRenderer)
			{
				meshRenderer.material.SetFloat("_RimAmount", m_defaultRimAmount);
				meshRenderer.material.SetColor("_RimColor", m_defaultRimColor);
			}

			m_statusEffectActive = false;
			enemyAnimator.ResetActionState();

			for(int i = 0; i < particlePrefabs.Length; i++)
			{
				m_particles[i].Stop();
			}
		}
	}

	protected override void SetStatusEffect()
	{
		base.SetStatusEffect();

		// Killing through healthScript is this effect's addition to the base status effect.
		healthScript.Kill(true);
	}

	public override void ResetStatusEffect ()
	{
		base.ResetStatusEffect ();

		enemyAnimator.SetHitAnimation(false);

		if(meshRenderer)
		{
			meshRenderer.material.SetColor("_RimColor", m_defaultRimColor);
		}

		for(int i = 0; i < particlePrefabs.Length; i++)
		{
			m_particles[i].Stop();
		}
	}
}
