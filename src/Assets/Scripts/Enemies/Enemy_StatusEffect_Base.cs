/*
 * A build-up meter from 0 to maxEffectAmount that switches its effect on once when it first fills.
 * Subclasses override the add, subtract, activate and reset steps to add visuals and damage. While
 * the meter is full, SubEffectAmount leaves it untouched, so only ResetStatusEffect empties a full
 * meter.
 */
using UnityEngine;

public class Enemy_StatusEffect_Base : MonoBehaviour
{
	public int maxEffectAmount;
	protected int m_curEffectAmount;
	public int CurEffectAmount
	{
		get{ return m_curEffectAmount; }
	}

	protected bool m_statusEffectActive;
	public bool StatusEffectActive
	{
		get{ return m_statusEffectActive; }
	}

	protected virtual void Awake ()
	{
	
	}
	
	protected virtual void OnEnable ()
	{
		
	}
	
	// Called when the behaviour becomes disabled or inactive
	protected virtual void OnDisable ()
	{
		
	}
	
	// Called when the MonoBehaviour will be destroyed
	protected virtual void OnDestroy ()
	{
		
	}

	protected virtual void Start ()
	{
		m_curEffectAmount = 0;
	}

	protected virtual void Update ()
	{
	
	}

	/// <summary>
	/// Clamps to the range: with max 100 and 90 stored, adding 20 gives 100 and activates the
	/// effect. A negative amount that goes below 0 is clamped to 0.
	/// </summary>
	public virtual void AddEffectAmount (int amount)
	{
		m_curEffectAmount += amount;

		if (m_curEffectAmount >= maxEffectAmount)
		{
			m_curEffectAmount = maxEffectAmount;

			if (!m_statusEffectActive)
			{
				SetStatusEffect ();
			}
		}

		if (m_curEffectAmount < 0)
		{
			m_curEffectAmount = 0;
		}
	}

	/// <summary>
	/// Returns early while full, so decay never lowers a full meter.
	/// </summary>
	public virtual void SubEffectAmount (int amount)
	{
		if (m_curEffectAmount >= maxEffectAmount)
		{
			m_curEffectAmount = maxEffectAmount;
			return;
		}

		m_curEffectAmount -= amount;

		if (m_curEffectAmount < 0)
		{
			m_curEffectAmount = 0;
		}
	}

	protected virtual void SetStatusEffect ()
	{
		m_statusEffectActive = true;
	}

	public virtual void ResetStatusEffect ()
	{
		m_statusEffectActive = false;
		m_curEffectAmount = 0;
	}
}
