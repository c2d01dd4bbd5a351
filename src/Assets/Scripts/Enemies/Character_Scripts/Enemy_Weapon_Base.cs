/*
 * Common base for enemy weapons, which the AI drives through SetTarget, FireWeapon and StopFire.
 * It lets projectiles report player hits back to their owner, and OnPlayerHit raises
 * onPlayerHitEvent for any listeners.
 */
using UnityEngine;

public abstract class Enemy_Weapon_Base : MonoBehaviour
{
	public delegate void PlayerHitDlelegate();
	public event PlayerHitDlelegate onPlayerHitEvent;
	public Transform 	muzzle;
	public Enemy_Animator_Base.FireAnimationType animationType;
	public int fireRatePerMinute;
	public float aimAngle = 90f;

	protected virtual void Awake()
	{
	}
	
	protected virtual void OnEnable()
	{
	}
	
	protected virtual void OnDisable()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}

	public virtual void FireWeapon()
	{
	}

	public virtual void StopFire()
	{
	}

	public virtual void SetTarget(Vector3 target)
	{
	}

	public void OnPlayerHit()
	{
		// With no subscribers the event is null, so it is raised only when something is listening.
		if(onPlayerHitEvent != null)
			onPlayerHitEvent();
	}
}
