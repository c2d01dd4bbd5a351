/*
 * Base animator for enemies whose action hooks for reset, fire, aim and hit are empty virtual
 * methods for subclasses to fill. It also holds a movement-speed multiplier that its setter keeps
 * between 0 and 1.
 */
using UnityEngine;

public class Enemy_Animator_Base : MonoBehaviour
{
	#region enums
	public enum FireAnimationType
	{
		Droid,
		OneHand,
		TwoHand,
	}
	#endregion

    #region variables
    protected float m_moveAnimSpeedModifier = 1f;
    #endregion

    #region properties
    /// <summary>
    /// Setting 1.5 stores 1, and setting -0.2 stores 0.
    /// </summary>
    public float MoveAnimSpeedModifier { get { return m_moveAnimSpeedModifier; } set { m_moveAnimSpeedModifier = Mathf.Clamp(value, 0f, 1f); } }
    #endregion

    #region unity functions
    protected virtual void Awake() { }

	protected virtual void Update() { }

	protected virtual void LateUpdate() { }
	#endregion

	public virtual void ResetActionState() { }

	public virtual void FireWeapon(bool isFiring) { }

	public virtual void SetAimMode(bool isAiming) { }

	public virtual void SetHitAnimation(bool inHit) { }
}
