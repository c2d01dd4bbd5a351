/*
 * Freezing: the meter slows the NavMesh agent and the movement animation and tints the emissive
 * colour. If a freezing hit drops health to zero, or the meter fills, the enemy is locked in place
 * as an ice doll. After killDelay it is killed and the doll shattered with particles. While not
 * frozen, once two seconds pass without an add, the meter loses one point every frame until it is
 * empty.
 */
using UnityEngine;

public class Enemy_StatusEffect_Frozen : Enemy_StatusEffect_Base
{
	public Enemy_Animator_Base enemyAnimator;
	public SkinnedMeshRenderer meshRenderer;
	public Color frozenColor;
	public Material frozenMaterial;
	public Enemy_Health_Base healthScript;
	public Enemy_Icedoll iceDoll;

	public GameObject[] particlePrefabs;
	private ParticleSystem[] m_particles;

	private NavMeshAgent m_agent;
	private float m_defaultAgentSpeed;
	private Material m_defaultMaterial;
	private Color m_defaultColor;

	public float killDelay = 3;
	private float m_killTimer;

	private float m_lastHitTimer;

	protected override void Awake ()
	{
		base.Awake ();

		m_agent = GetComponent<NavMeshAgent> ();
		m_defaultAgentSpeed = m_agent.speed;

		// The default material and colour are kept so ResetStatusEffect can undo the material swap
		// and tint.
		m_defaultColor = meshRenderer.material.GetColor ("_EmissiveColor");
		m_defaultMaterial = meshRenderer.material;

		// Particle instances are created once, stopped, and reused for each shatter.
		m_particles = new ParticleSystem[particlePrefabs.Length];
		for (int i = 0; i < particlePrefabs.Length; i++)
		{
			GameObject particle = Instantiate (particlePrefabs[i], transform.position, Quaternion.identity) as GameObject;
			m_particles[i] = particle.GetComponent<ParticleSystem> ();

			m_particles[i].Stop ();
		}
	}
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
	}
	
	// Called when the behaviour becomes disabled or inactive
	protected override void OnDisable ()
	{
		base.OnDisable ();
	}
	
	// Called when the MonoBehaviour will be destroyed
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}

	protected override void Start ()
	{
		base.Start ();
	}

	protected override void Update ()
	{
		base.Update ();

		if (StatusEffectActive)
		{
			// The doll is detached before Kill so it no longer follows this transform; particles
			// play only if it has not already been destroyed.
			if (m_killTimer < 0)
			{
				iceDoll.transform.parent = null;
				healthScript.Kill (false);

				if (!iceDoll.Destroyed)
				{
					for (int i = 0; i < m_particles.Length; i++)
					{
						m_particles[i].transform.position = iceDoll.transform.position;
						m_particles[i].Play ();
					}
					iceDoll.DestroyIcedoll ();
				}
			}

			m_killTimer -= Time.deltaTime;
		}

		else if (m_curEffectAmount > 0)
		{
			// The timer is not refilled here, so after the two-second wait each frame drains one
			// point.
			if (m_lastHitTimer < 0)
			{
				SubEffectAmount (1);
			}

			m_lastHitTimer -= Time.deltaTime;
		}
	}

	public override void AddEffectAmount (int amount)
	{
		base.AddEffectAmount (amount);

		// With a default speed of 4 and 50 of 100, the speed becomes Lerp(4, 0.1, 0.5) = 2.05 and
		// the animation modifier 0.5.
		m_agent.speed = Mathf.Lerp (m_defaultAgentSpeed, 0.1f, (float) m_curEffectAmount / (float) maxEffectAmount);
		enemyAnimator.MoveAnimSpeedModifier = Mathf.Lerp (1, 0, (float) m_curEffectAmount / (float) maxEffectAmount);

		meshRenderer.material.SetColor ("_EmissiveColor", Color.Lerp (m_defaultColor, frozenColor, (float) m_curEffectAmount / (float) maxEffectAmount));

		healthScript.SetDamage (amount, false);

		if (healthScript.CurHealth <= 0)
		{
			SetStatusEffect ();
		}

		// Decay starts two seconds after the latest add.
		m_lastHitTimer = 2;
	}

	public override void SubEffectAmount (int amount)
	{
		base.SubEffectAmount (amount);

		m_agent.speed = Mathf.Lerp (m_defaultAgentSpeed, 0.1f, (float) m_curEffectAmount / (float) maxEffectAmount);
		enemyAnimator.MoveAnimSpeedModifier = Mathf.Lerp (1, 0, (float) m_curEffectAmount / (float) maxEffectAmount);

		meshRenderer.material.SetColor ("_EmissiveColor", Color.Lerp (m_defaultColor, frozenColor, (float) m_curEffectAmount / (float) maxEffectAmount));
	}

	/// <summary>
	/// The agent stops driving the transform, the frozen material and ice doll take over, the enemy
	/// becomes untargetable, and the kill countdown begins.
	/// </summary>
	protected override void SetStatusEffect ()
	{
		base.SetStatusEffect ();

		m_agent.updatePosition = false;
		m_agent.updateRotation = false;
		
		meshRenderer.material = frozenMaterial;
		iceDoll.EnableIcedoll ();
		healthScript.SetIsTargetable (false);

		m_killTimer = killDelay;
	}

	/// <summary>
	/// Undoes every change made by the add and freeze steps, and reattaches the ice doll under this
	/// transform.
	/// </summary>
	public override void ResetStatusEffect ()
	{
		base.ResetStatusEffect ();

		m_agent.speed = m_defaultAgentSpeed;

		m_agent.updatePosition = true;
		m_agent.updateRotation = true;
		
		enemyAnimator.MoveAnimSpeedModifier = 1;
		
		meshRenderer.material = m_defaultMaterial;
		meshRenderer.material.SetColor ("_EmissiveColor", m_defaultColor);
		iceDoll.Init ();
		iceDoll.transform.parent = transform;
	}
}
