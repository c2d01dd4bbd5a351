/*
 * A droid that takes damage from only one side, depending on whether it is shielded. It dies
 * without a ragdoll, places a pooled explosion where it stood and kills its shield.
 */
using UnityEngine;

public class Enemy_Health_Droid : Enemy_Health_Base {
	[HideInInspector] public bool shielded;
	public Enemy_Shield shield;
	
	private Transform m_explosion;
	
	protected override void Awake() {
		base.Awake();
	}
	
	protected override void OnEnable() {
		base.OnEnable();
	}
	
	protected override void OnDisable() {
		base.OnDisable();
	}
	
	// Use this for initialization
	protected override void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	protected override void Update () {
		base.Update();
	}
	
	protected override void OnDestroy() {
		base.OnDestroy();
	}
	
	public override void SetDamage(int amount, bool damagedByPlayer) {
		// The dot product of facing and hit direction picks the side. Shielded droids ignore hits
		// travelling against their facing (from the front), and unshielded ones ignore hits
		// travelling with it (from behind); a dot of exactly zero passes either way. Ignored
		// player hits still raise onHitByPlayer.
		if(shielded) {
			if(Vector3.Dot(m_transform.forward, hitDirection) < 0f) {
				if(damagedByPlayer) {
					OnHitByPlayer(hitDirection);
				}
				
				return;
			}
		} else {
			if(Vector3.Dot(m_transform.forward, hitDirection) > 0f) {
				if(damagedByPlayer) {
					OnHitByPlayer(hitDirection);
				}
				
				return;
			}
		}
		
		base.SetDamage(amount, damagedByPlayer);
	}
	
	public override void Kill(bool spawnRagdoll) {
		base.Kill(false); // no ragdolling
		
		// Takes the first inactive explosion in the pool; if all of them are active, none is
		// shown.
		for(int i = 0; i < Level_Manager.explosions.Length; i++) {
			if(!Level_Manager.explosions[i].gameObject.activeInHierarchy) {
				m_explosion = Level_Manager.explosions[i].transform;
				m_explosion.position = transform.position;
				m_explosion.rotation = transform.rotation;
				Level_Manager.explosions[i].gameObject.SetActive(true);
				break;
			}
		}
		
		if(shield != null && !shield.Destroyed) {
			shield.Kill();
		}
	}
	
	public override void Spawn() {
		base.Spawn();
		
		shielded = false;
	}
	
	protected override void OnHitByPlayer(Vector3 hitDirection) {
		base.OnHitByPlayer(hitDirection);
	}
	
	protected override void OnKilled(Enemy_Health_Base healthScript) {
		base.OnKilled(healthScript);
	}
}
