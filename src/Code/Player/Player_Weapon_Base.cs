/*
 * Shared base for player weapons. It holds ammo, fire settings and the player animator, and raises
 * onOutOfAmmo for listeners. Derived weapons override FireWeapon and StopFire. Ammo starts at
 * startAmmo and is reset to it whenever the death camera disables.
 */
using UnityEngine;

public class Player_Weapon_Base : MonoBehaviour {
	public delegate void EventHandler(Player_Weapon_Base weapon);
	public event EventHandler onOutOfAmmo;

	public TP_Animator.FireAnimationType animationType;
	public FireRateType fireRateType;
	public int fireRatePerMinute;
	public Sprite weaponIcon;
	public Transform muzzle;
	protected TP_Animator m_playerAnimator;

	public float aimAngle = 90;
	public float maxProjectileDistance = 15;
	public int maxAmmo = 100;
	public int startAmmo = 50;
	
	protected int m_curAmmo;
	
	public TP_Animator PlayerAnimator {
		get {
			return m_playerAnimator;
		}
		set {
			// Assignable only once; later sets are ignored while an animator is held.
			if(m_playerAnimator == null)
				m_playerAnimator = value;
		}
	}

	public int CurAmmo {
		get {
			return m_curAmmo;
		}
	}

	public enum FireRateType
	{
		Auto,
		Semi,
		Single
	}

	protected virtual void Awake () {
		m_curAmmo = startAmmo;
	}

	protected virtual void OnEnable () {
		
	}
	
	protected virtual void OnDisable () {
		// Disabling the weapon always ends any firing in progress.
		StopFire();
	}

	protected virtual void OnDestroy () {
		if(Player_Health.Instance.deathCamera)
			Player_Health.Instance.deathCamera.onDisableCamera -= HandlePlayerRespawn;
	}

	protected virtual void Start () {
		// Subscribed in Start and removed in OnDestroy. Respawning restores startAmmo even if the
		// player held more.
		Player_Health.Instance.deathCamera.onDisableCamera += HandlePlayerRespawn;
	}

	protected virtual void Update () {

	}

	#region public functions
	public virtual void FireWeapon () {
	}

	public virtual void StopFire () {

	}
	
	public void OnAmmoPickup (int amount) {
		m_curAmmo += amount;
		// Pickups never raise ammo above maxAmmo.
		if(m_curAmmo > maxAmmo)
		{
			m_curAmmo = maxAmmo;
		}
	}
	
	#endregion
	
	#region helper functions
	
	protected virtual void OnOutOfAmmo (Player_Weapon_Base weapon) {
		if(onOutOfAmmo != null)
			onOutOfAmmo(weapon);
	}

	void HandlePlayerRespawn () {
		m_curAmmo = startAmmo;
	}
	#endregion
}
