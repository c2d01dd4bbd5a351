/*
 * Tracks an enemy's health and an impact threshold, registers the enemy in the level's shared
 * targetables list, and turns lethal damage into a kill. SetDamage subtracts from both counters,
 * raises onHitByPlayer for non-lethal player hits, and calls Kill when health reaches zero. Kill
 * can hand the hit point, direction and velocity to the ragdoll, then raises onKilled, deactivates
 * the object and reports to the current room, which may request a respawn. Spawn refills both
 * counters and resets the status effects. SetIsTargetable(true) must be called before any damage
 * lands.
 */
using UnityEngine;

public class Enemy_Health_Base : MonoBehaviour, ITargetable<Collider> {
	public Enemy_Ragdoll ragdoll;
	public Collider hitBox;
	public Enemy_StatusEffect_Frozen frozenStatusEffect;
	public Enemy_StatusEffect_Shocked shockedStatusEffect;
	public Enemy_StatusEffect_Corroded corrodedStatusEffect;
	
	/// <summary>
	/// SetDamage and Kill read these, so callers set them before dealing damage.
	/// </summary>
	[HideInInspector] public Vector3 hitDirection;
	[HideInInspector] public Vector3 hitPoint;
	
	public int maxHealth = 100;		// maximum health of this enemy
	public int maxImpactThreshold = 50;	// the amount it takes an enemy to move or roll backwards
	public float impactResetTime = 2f; // after this time, reset curImpactThreshold to maxImpactThreshold
	
	protected int m_curHealth;
	public int CurHealth {
		get { return m_curHealth; }
	}
	
	protected int m_curImpactThreshold;
	public int CurImpactThreshold {
		get { return m_curImpactThreshold; }
	}
	
	protected float m_impactResetTimer;
	protected NavMeshAgent m_agent;	// used to read the velocity when dying
	protected Transform m_transform;
	/// <summary>
	/// Starts false, so SetDamage ignores all damage until SetIsTargetable(true) is called.
	/// </summary>
	protected bool m_isTargetable;
	
	public delegate void EventHandler(Enemy_Health_Base healthScript);
	public event EventHandler onKilled;
	
	public delegate void HitEventHandler(Vector3 hitDirection);
	public event HitEventHandler onHitByPlayer;
	
	/************** MonoBehaviour Functions **************/
	protected virtual void Awake() {
		m_agent = GetComponent<NavMeshAgent>();
		m_transform = this.transform;
	}

	protected virtual void OnEnable() {
	
	}
	
	protected virtual void OnDisable() {
		
	}
	
	protected virtual void OnDestroy() {
	
	}
	
	// Use this for initialization
	protected virtual void Start () {
		if(Level_Manager.targetables == null) {
			Level_Manager.targetables = new System.Collections.Generic.List<ITargetable<Collider>>();
		}
		if(!Level_Manager.targetables.Contains(this)) {
			Level_Manager.targetables.Add(this);
		}
		
		m_curImpactThreshold = maxImpactThreshold;
	}
	
	// Update is called once per frame
	protected virtual void Update () {
	
		// The timer only runs while the threshold is used up, and SetDamage zeroes it on every
		// hit, so the threshold refills impactResetTime seconds after the last hit. Example: with
		// a max of 50, hits of 30 and 30 leave it at -10 until 2 s pass without another hit.
		if(m_curImpactThreshold <= 0) {
			m_impactResetTimer += Time.deltaTime;
			
			if(m_impactResetTimer >= impactResetTime) {
				m_curImpactThreshold = maxImpactThreshold;
			}
		}
	}
	
	public virtual void SetDamage(int amount, bool damagedByPlayer) {
		if(!m_isTargetable) {
			return;
		}
		
		m_curHealth -= amount;
		
		if(m_curImpactThreshold > 0) {
			m_curImpactThreshold -= amount;
		}
		
		m_impactResetTimer = 0f;
		
		// A negative amount heals, and this clamp keeps health at or below maxHealth.
		if(m_curHealth > maxHealth) {
			m_curHealth = maxHealth;
		}

		if(m_curHealth <= 0) {
			Audio_PlayerTauntController.Instance.PlayEnemyKilled();
			m_curHealth = 0;

			Kill(true);
		} else if(damagedByPlayer) {
			OnHitByPlayer(hitDirection);
		}
	}
	
	public virtual void Kill(bool spawnRagdoll) {
		if(spawnRagdoll) {
			ragdoll.SetForceAtPos(hitPoint, hitDirection);
			Vector3 vel = m_agent != null ? m_agent.velocity : Vector3.zero;
			
			// With no agent, or with a disabled one, the velocity comes from this object's
			// Rigidbody instead.
			if(m_agent == null || !m_agent.enabled) {
				vel = rigidbody.velocity;
			}
			
			ragdoll.EnableRagdoll(vel);
		}

		// onKilled listeners run while the object is still active and targetable.
		OnKilled(this);
		
		m_isTargetable = false;
		
		gameObject.SetActive(false);
		
		// The room is counted after deactivation, and it is asked to spawn again with this enemy
		// only while it is not cleared.
		if(Level_Manager.Instance.CurrentRoom != null) {
			Level_Manager.Instance.CurrentRoom.enemiesKilled++;

			if(!Level_Manager.Instance.CurrentRoom.CheckRoomCleared()) {
				Level_Manager.Instance.CurrentRoom.RequestEnemySpawn(this);
			}
		}
	}
	
	/// <summary>
	/// Targetability is not changed here; it is switched only through SetIsTargetable.
	/// </summary>
	public virtual void Spawn() {
		m_curHealth = maxHealth;
		m_curImpactThreshold = maxImpactThreshold;
		
		m_impactResetTimer = 0f;
		
		if(frozenStatusEffect != null) {
			frozenStatusEffect.ResetStatusEffect();
		}

		if(shockedStatusEffect != null) {
			shockedStatusEffect.ResetStatusEffect();
		}
		
		if(corrodedStatusEffect != null) {
			corrodedStatusEffect.ResetStatusEffect();
		}
	}
	
	/************ Event Triggers ************/
	protected virtual void OnHitByPlayer(Vector3 hitDirection) {
		if(onHitByPlayer != null) {
			onHitByPlayer(hitDirection);
		}
	}
	
	protected virtual void OnKilled(Enemy_Health_Base healthScript) {
		if(onKilled != null) { 
			onKilled(healthScript);
		}
	}

	
	/********* ITargetable Overrides *********/
	public virtual void SetIsTargetable(bool isTargetable) {
		m_isTargetable = isTargetable;
	}
	
	public virtual bool GetIsTargetable() {
		return m_isTargetable;
	}
	
	public virtual Collider GetCollider() {
		return hitBox;
	}
}
