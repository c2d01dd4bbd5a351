/*
 * Corrosion: each add deals damage equal to the amount, fades the mesh's _Alpha toward minCutout
 * as the meter fills, and activates the effect. While active, every tickTime it drains
 * effectSubPerTick and deals damagePerTick until the meter reaches zero, which resets the effect.
 * Because the base class skips drains while the meter is full, a full meter keeps dealing tick
 * damage without draining.
 */
using UnityEngine;

public class Enemy_StatusEffect_Corroded : Enemy_StatusEffect_Base
{
	public SkinnedMeshRenderer meshRenderer;
	public Enemy_Health_Base healthScript;

	public float tickTime = 0.1f;
	public int effectSubPerTick = 1;
	public int damagePerTick = 3;

	public float minCutout = 0.3f;

	private float m_lastHitTimer;

	protected override void Awake ()
	{
		base.Awake ();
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

	protected override void Start ()
	{
		base.Start ();
	}

	// Called when the MonoBehaviour will be destroyed
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}

	protected override void Update ()
	{
		base.Update ();

		// m_lastHitTimer counts down to the next tick and is reset after each one.
		if (StatusEffectActive && m_curEffectAmount > 0)
		{
			if (m_lastHitTimer < 0)
			{
				SubEffectAmount (effectSubPerTick);
				
				healthScript.SetDamage (damagePerTick, false);

				m_lastHitTimer = tickTime;
			}

			m_lastHitTimer -= Time.deltaTime;
		}
	}

	public override void AddEffectAmount (int amount)
	{
		base.AddEffectAmount (amount);

		healthScript.SetDamage (amount, false);

		// 50 of 100 gives Lerp(1, 0.3, 0.5) = 0.65 with the default minCutout.
		meshRenderer.material.SetFloat ("_Alpha", Mathf.Lerp (1, minCutout, (float) m_curEffectAmount / (float) maxEffectAmount));

		// The targetable check avoids killing an enemy that is already down.
		if (healthScript.CurHealth <= 0 && healthScript.GetIsTargetable ())
		{
			healthScript.Kill (false);
		}

		// Activates on any add, not only when the meter fills.
		SetStatusEffect ();

		// The first tick comes one tickTime after the latest add.
		m_lastHitTimer = tickTime;
	}

	public override void SubEffectAmount (int amount)
	{
		base.SubEffectAmount (amount);

		meshRenderer.material.SetFloat ("_Alpha", Mathf.Lerp (1, minCutout, (float) m_curEffectAmount / (float) maxEffectAmount));

		if (m_curEffectAmount <= 0)
		{
			ResetStatusEffect ();
		}
	}

	public override void ResetStatusEffect ()
	{
		base.ResetStatusEffect ();

		meshRenderer.material.SetFloat ("_Alpha", 1);
	}

	protected override void SetStatusEffect ()
	{
		base.SetStatusEffect ();
	}
}
