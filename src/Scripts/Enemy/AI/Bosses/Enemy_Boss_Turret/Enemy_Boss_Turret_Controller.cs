/*
 * Runs a turret boss that is powered by generators and has repairmen to restore them. Update calls
 * whichever state method the delegate holds. Idle waits until Spawn sets the enabled flag, then
 * Seek aims at the player and fires pooled projectiles in turn until the flag clears. Spawn
 * subscribes to the kill events and powers the generators. Each generator kill sends a free
 * repairman to it, and once every generator is down Despawn ends the fight. A killed repairman
 * whose generator is still down returns after three seconds.
 */
using System.Collections;
using UnityEngine;

public class Enemy_Boss_Turret_Controller : MonoBehaviour {
	private delegate void State();

	public Enemy_Boss_Turret_Generator[] generators;
	public Enemy_Boss_Turret_RepairmanController[] repairmen;
	public Enemy_Boss_Turret_Projectile[] projectiles;
	public Transform muzzle;
	public AudioSource fireAudio;
	public ParticleSystem turretPoweredParticles;
	public Transform horizontalRotationTransform;
	public Transform verticalRotationTransform;
	public int fireRatePerMinute = 60;
	public float seekSpeed = 8f;
	public float verticalSpeed = 8f;
	public Level_Room room;

	private Enemy_Boss_Turret_Controller.State m_handleState;
	private int m_currentProjectileID;
	private float m_fireRate;
	private float m_fireRateTimer;

	private Transform m_transform;
	private Transform m_playerTransform;

	private bool m_enabled;
	
	private void Awake() {
		m_transform = transform;
		m_currentProjectileID = 0;
		// Seconds between shots: 60 per minute gives 1, and 120 gives 0.5. The timer starts at 7
		// and counts down only in Seek, so the first shot comes after 7 seconds of seeking.
		m_fireRate = 60f / fireRatePerMinute;
		m_fireRateTimer = 7f;
		m_handleState = EnterState_Idle;
	}

	private void OnEnable() {
	}

	private void OnDisable() {
	}

	private void OnDestroy() {
	}

	private void Start() {
		m_playerTransform = Player_Health.Instance.transform;
		turretPoweredParticles.Stop();
		for (int i = 0; i < projectiles.Length; i++) {
			// Projectiles are unparented so they fly independently of the rotating turret.
			projectiles[i].transform.parent = null;
			projectiles[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < repairmen.Length; i++) {
			// Each repairman is added to the room's enemy and health lists once, then kept
			// despawned until a generator falls.
			if (!room.EnemyList.Contains(repairmen[i])) {
				room.EnemyList.Add(repairmen[i]);
			}
			if (!room.HealthList.Contains(repairmen[i].healthScript)) {
				room.HealthList.Add(repairmen[i].healthScript);
			}
			repairmen[i].Despawn();
		}
	}

	private void Update() {
		m_handleState();
	}

	private void LateUpdate() {
	}

	private void EnterState_Idle() {
		m_handleState = State_Idle;
	}

	private void State_Idle() {
		if (m_enabled) {
			ExitState_Idle(EnterState_Seek);
		}
	}

	private void ExitState_Idle(Enemy_Boss_Turret_Controller.State targetState) {
		m_handleState = targetState;
	}

	private void EnterState_Seek() {
		m_handleState = State_Seek;
	}

	private void State_Seek() {
		Vector3 target = m_playerTransform.position;
		RaycastHit hit;
		// If the line to the player first hits a generator, the aim point moves 2.5 units along
		// the player's right axis. The side depends on whether the struck face points along or
		// against the generator's forward. projectiles[0] supplies the layers, so the pool cannot
		// be empty.
		if (Physics.Linecast(muzzle.position, m_playerTransform.position, out hit, projectiles[0].collisionLayers)) {
			for (int i = 0; i < generators.Length; i++) {
				if (hit.collider == generators[i].hitBox) {
					target -= m_playerTransform.right * 2.5f * Mathf.Sign(Vector3.Dot(generators[i].transform.forward, hit.normal));
					break;
				}
			}
		}
		Vector3 targetDirection = (target - horizontalRotationTransform.position);
		// Y is flattened so this transform only yaws. Slerp by speed times deltaTime eases toward
		// the target rather than turning at a fixed rate.
		targetDirection.y = 0f;
		Quaternion targetHorizontalRotation = Quaternion.LookRotation(targetDirection);
		horizontalRotationTransform.rotation = Quaternion.Slerp(horizontalRotationTransform.rotation, targetHorizontalRotation, seekSpeed * Time.deltaTime);
		// Pitch aims at a point 10 units below the target, measured in the vertical transform's
		// local space. Zeroing x leaves only rotation about its local x axis.
		targetDirection = verticalRotationTransform.InverseTransformDirection(target - Vector3.up * 10f - verticalRotationTransform.position);
		targetDirection.x = 0f;
		Quaternion targetVerticalRotation = Quaternion.LookRotation(targetDirection);
		verticalRotationTransform.localRotation = Quaternion.Slerp(verticalRotationTransform.localRotation, targetVerticalRotation, verticalSpeed * Time.deltaTime);
		// Aim still updates in the frame the turret is switched off.
		if (!m_enabled) {
			ExitState_Seek(EnterState_Idle);
			return;
		}
		if (m_fireRateTimer <= 0f) {
			// The pool is used round robin: with three projectiles the IDs go 0, 1, 2, 0, and a
			// projectile still in flight is fired again from the muzzle.
			projectiles[m_currentProjectileID].FireProjectile(muzzle.position, muzzle.forward, muzzle.rotation);
			m_currentProjectileID++;
			if (m_currentProjectileID >= projectiles.Length) {
				m_currentProjectileID = 0;
			}
			fireAudio.Play();
			m_fireRateTimer = m_fireRate;
		}
		m_fireRateTimer -= Time.deltaTime;
	}

	private void ExitState_Seek(Enemy_Boss_Turret_Controller.State targetState) {
		m_handleState = targetState;
	}

	public void Spawn() {
		m_enabled = true;
		turretPoweredParticles.Play();
		for (int i = 0; i < generators.Length; i++) {
			generators[i].onKilled += HandleGeneratorKilled;
			generators[i].Init();
		}
		for (int i = 0; i < repairmen.Length; i++) {
			((Enemy_Boss_Turret_RepairmanHealth)repairmen[i].healthScript).onKilled += HandleRepairmanKilled;
		}
	}

	public void Despawn() {
		// The handlers come off before the remaining generators are killed, so those Kill calls
		// don't re-enter HandleGeneratorKilled and call Despawn again.
		if (m_enabled) {
			for (int i = 0; i < generators.Length; i++) {
				generators[i].onKilled -= HandleGeneratorKilled;
			}
			for (int i = 0; i < repairmen.Length; i++) {
				((Enemy_Boss_Turret_RepairmanHealth)repairmen[i].healthScript).onKilled -= HandleRepairmanKilled;
			}
		}
		for (int i = 0; i < generators.Length; i++) {
			if (generators[i].GeneratorEnabled) {
				generators[i].Kill();
			}
		}
		for (int i = 0; i < projectiles.Length; i++) {
			projectiles[i].gameObject.SetActive(false);
			projectiles[i].explosion.gameObject.SetActive(false);
		}
		turretPoweredParticles.Stop();
		m_enabled = false;
	}

	private void HandleGeneratorKilled(Enemy_Boss_Turret_Generator generator) {
		int disabledGeneratorCount = 0;
		for (int i = 0; i < generators.Length; i++) {
			if (!generators[i].GeneratorEnabled) {
				disabledGeneratorCount++;
			}
		}
		// With every generator down the fight ends. Otherwise the first unspawned repairman is
		// sent to the generator just lost, and if every repairman is already out, none is sent.
		if (disabledGeneratorCount >= generators.Length) {
			Despawn();
			for (int i = 0; i < repairmen.Length; i++) {
				repairmen[i].Despawn();
			}
		}
		else {
			for (int i = 0; i < repairmen.Length; i++) {
				if (!repairmen[i].Spawned) {
					repairmen[i].repairTarget = generator;
					repairmen[i].Spawn(repairmen[i].spawner);
					repairmen[i].gameObject.SetActive(true);
					break;
				}
			}
		}
	}

	private void HandleRepairmanKilled(Enemy_Health_Base healthScript) {
		for (int i = 0; i < repairmen.Length; i++) {
			if (repairmen[i].healthScript == healthScript) {
				// A repairman whose target is running again stays gone; otherwise it comes back
				// after the delay below.
				if (repairmen[i].repairTarget.GeneratorEnabled) {
					repairmen[i].Despawn();
				}
				else {
					StartCoroutine(SpawnRepairmanDelayed(repairmen[i]));
				}
				break;
			}
		}
	}

	private IEnumerator SpawnRepairmanDelayed(Enemy_Boss_Turret_RepairmanController repairman) {
		yield return new WaitForSeconds(3f);
		// Skipped if the turret was despawned during the wait.
		if (m_enabled) {
			repairman.Spawn(repairman.spawner);
			repairman.gameObject.SetActive(true);
		}
	}
}
