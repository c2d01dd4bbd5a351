using UnityEngine;

public abstract class Enemy_Boss_Granzilla_RangedBase : MonoBehaviour
{
	//MEMBER FIELDS -----------------------
	protected bool m_attacking;
	protected bool m_attackComplete;

	//PROPERTIES --------------------------
	public bool AttackComplete
	{
		get{return m_attackComplete;}
	}

	//MONODEVELOP METHODS -----------------
	protected virtual void OnEnable()
	{
		// A respawning player stops any running attack, so none carries over into the new life.
		Player_Health.onPlayerRespawn += HandlePlayerRespawn;
	}

	/// <summary>
	/// Unsubscribing here keeps a disabled or destroyed attack from being stopped through the
	/// static event.
	/// </summary>
	protected virtual void OnDisable()
	{
		Player_Health.onPlayerRespawn -= HandlePlayerRespawn;
	}

	//METHODS -----------------------------
	//called every frame of the ranged state: starts the attack once, then keeps it going
	public abstract void Attack();

	//ends the attack; the next Attack starts a new one
	public abstract void Stop();

	private void HandlePlayerRespawn()
	{
		Stop();
	}
}
