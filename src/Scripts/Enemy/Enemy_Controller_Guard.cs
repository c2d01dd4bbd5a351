/*
 * Drives a guard enemy as a finite state machine whose current step is stored in the inherited
 * m_stateHandler delegate. Each Enter method sets up the NavMesh agent, animation and speech, then
 * installs its State method. Each State method checks conditions and calls an Exit method, which
 * undoes that state's setup and stores the next Enter method as the handler. SetIdle and Spawn are
 * the public ways in. The weapon's player-hit event raises m_playerHit, which moves the Guard and
 * Flee states into Cheer.
 */
using UnityEngine;

public class Enemy_Controller_Guard : Enemy_Controller_Base {
	
	public AudioClip[] cheerVoiceClips;
	public AudioClip[] panicVoiceClips;
	public AudioClip[] hitVoiceClips;
	public AudioClip[] playerSpottedClips;
	public bool alwaysSeePlayer = false;
	
	/// <summary>
	/// Left null when animationScript is not an Enemy_Animator_Human; every state calls it
	/// directly.
	/// </summary>
	private Enemy_Animator_Human m_animationScript;
	private int m_defaultNavMeshLayer;
	
	public float minAttackDistance = 5.0f;
	public float maxAttackDistance = 15.0f;
	public float minPanicHealthModifier = 0.6f;
	public float attackStateTime = 2.0f;
	public float attackRotationSpeed = 6.0f;
	public float playerHitCheerTime = 1.5f;
	public float panicMoveSpeed = 6.0f;
	public float playerSpottedAudioChance = 0.1f;
	/// <summary>
	/// Static, so these two flags are shared by all guards and keep several guards from starting
	/// the same kind of line back to back.
	/// </summary>
	private static bool m_panicAudioPlaying = false;
	private static bool m_playerSpottedAudioPlaying = false;
	private float m_attackStateTimer;
	private float m_normalMoveSpeed;
	private float m_normalAngularSpeed;
	private float m_panicAngularSpeed;
	private float m_playerHitCheerTimer;
	/// <summary>
	/// Set to 10 seconds on entering Panic and counted down in Update; Panic can only be entered
	/// again once it reaches zero.
	/// </summary>
	private float m_panicCooldownTimer;
	private float m_panicAudioTimer;
	private float m_panicPlayerTauntTimer;
	private bool m_playerHit;
	
	protected override void Awake() {
		base.Awake();
		if (animationScript is Enemy_Animator_Human) {
			m_animationScript = animationScript as Enemy_Animator_Human;
		}
		// Turns the layer index into a one-bit area mask for the NavMesh.SamplePosition calls
		// below.
		m_defaultNavMeshLayer = 1 << NavMesh.GetNavMeshLayerFromName("Default");
		
		// These captured values are restored whenever Spawn, Panic or Flee leaves its faster
		// movement settings.
		m_normalMoveSpeed = m_agent.speed;
		m_normalAngularSpeed = m_agent.angularSpeed;
		
		m_panicAngularSpeed = m_agent.angularSpeed * 2.0f;
	}
	
	protected override void OnEnable() {
		base.OnEnable();
		// The handler is added here and removed in OnDisable, so weapon must already be assigned
		// when the component is enabled.
		weapon.onPlayerHitEvent += HandlePlayerHit;
	}
	
	protected override void OnDisable() {
		base.OnDisable();
		weapon.onPlayerHitEvent -= HandlePlayerHit;
	}
	
	protected override void OnDestroy() {
		base.OnDestroy();
	}
	
	protected override void Start() {
		base.Start();
	}
	
	protected override void Update() {
		base.Update();
		if (m_panicCooldownTimer > 0.0f) {
			m_panicCooldownTimer -= Time.deltaTime;
		}
	}
	
	#region FSM Idle
	private void EnterState_Idle() {
		m_agent.enabled = true;
		m_agent.Stop();
		m_agent.updatePosition = true;
		m_agent.updateRotation = true;
		rigidbody.isKinematic = true;
		if (m_hit) {
			m_animationScript.SetHitAnimation(false);
			m_hitDirection = Vector3.zero;
			m_hit = false;
		}
		m_stateHandler = State_Idle;
	}
	
	private void State_Idle() {
		// Idle turns to face the player at the same rate as the Guard state, even before it has
		// seen the player.
		Quaternion desiredRotation = Quaternion.LookRotation(m_playerTransform.position - m_transform.position);
		m_transform.rotation = Quaternion.Slerp(m_transform.rotation, desiredRotation, attackRotationSpeed * Time.deltaTime);
		
		if (alwaysSeePlayer) {
			ExitState_Idle(EnterState_Guard);
		}
		
		if (CanSeePlayer()) {
			ExitState_Idle(EnterState_Guard);
		}
	}
	
	private void ExitState_Idle(HandleState targetState) {
		m_stateHandler = targetState;
	}
	#endregion

	#region FSM Spawn
	
	private void EnterState_Spawn() {
		m_agent.updatePosition = true;
		m_agent.updateRotation = true;
		m_agent.speed = m_normalMoveSpeed;
		m_agent.angularSpeed = m_normalAngularSpeed;
		
		healthScript.SetIsTargetable(false);
		
		// While spawning, the agent is switched off and the guard is pushed by the rigidbody under
		// gravity from the spawner's position toward moveTaget. With no spawner, the guard just
		// stops, and State_Spawn leaves on its first run.
		if (m_currentSpawner != null) {
			m_agent.enabled = false;
			rigidbody.isKinematic = false;
			rigidbody.useGravity = true;
			m_transform.position = m_currentSpawner.spawnPosition.position;
			Vector3 direction = m_currentSpawner.moveTaget.position - m_transform.position;
			direction.y = 0.0f;
			m_transform.rotation = Quaternion.LookRotation(direction);
			// m_agent.speed has just been reset to the normal move speed, so the rigidbody launch
			// uses walking speed.
			rigidbody.velocity = m_transform.forward * m_agent.speed;
			m_currentSpawner.OnSpawnStarted();
		} else {
			m_agent.Stop();
		}
		
		if (m_hit) {
			m_animationScript.SetHitAnimation(false);
			m_hitDirection = Vector3.zero;
			m_hit = false;
		}
		
		if (m_playerHit) {
			m_playerHit = false;
			m_animationScript.SetCheerAnimation(false);
		}
		
		m_stateHandler = State_Spawn;
	}
	
	private void State_Spawn() {
		if (m_currentSpawner == null) {
			ExitState_Spawn(EnterState_FollowPlayer);
			return;
		}
		
		Vector3 direction = m_currentSpawner.moveTaget.position - m_transform.position;
		direction.y = 0.0f;
		m_transform.rotation = Quaternion.LookRotation(direction);
		
		// Pushes again if the body has nearly stopped, for example after landing or bumping into
		// something.
		if (rigidbody.velocity.magnitude <= 0.5f) {
			rigidbody.velocity = m_transform.forward * m_agent.speed;
		}
		
		// Arrival uses only the horizontal distance: a squared length under 0.5 means less than
		// about 0.71 units from the target.
		if (direction.sqrMagnitude < 0.5f) {
			ExitState_Spawn(EnterState_FollowPlayer);
		}
	}
	
	private void ExitState_Spawn(HandleState targetState) {
		if (m_currentSpawner != null)
			m_currentSpawner.OnSpawnComplete();
		// Gives control back to the agent and makes the guard targetable again once it has
		// arrived.
		healthScript.SetIsTargetable(true);
		rigidbody.isKinematic = true;
		rigidbody.useGravity = false;
		m_agent.enabled = true;
		m_stateHandler = targetState;
	}
	
	#endregion

	#region FSM Guard
	private void EnterState_Guard() {
		m_agent.Stop();
		m_animationScript.SetAimMode(true);
		m_attackStateTimer = attackStateTime;
		// When another guard has just played a spotted line, this guard stays silent and clears
		// the shared flag, so the next guard to enter Guard may roll the chance again.
		if (!m_playerSpottedAudioPlaying) {
			if (Random.value <= playerSpottedAudioChance) {
				speechAudio.clip = playerSpottedClips[Random.Range(0, playerSpottedClips.Length)];
				speechAudio.Play();
				m_playerSpottedAudioPlaying = true;
			}
		} else {
			m_playerSpottedAudioPlaying = false;
		}
		m_stateHandler = State_Guard;
	}
	
	/// <summary>
	/// Each Exit call only overwrites m_stateHandler, so when several checks pass in one run the
	/// last one wins. For example, if the attack timer runs out while the player is within
	/// minAttackDistance and the panic cooldown is over, Panic replaces Flee.
	/// </summary>
	private void State_Guard() {
		Quaternion desiredRotation = Quaternion.LookRotation(m_playerTransform.position - m_transform.position);
		m_transform.rotation = Quaternion.Slerp(m_transform.rotation, desiredRotation, attackRotationSpeed * Time.deltaTime);
		
		// The guard fires only when it faces within 5 degrees of the player, and the attack timer
		// only runs down while it is firing.
		if (Vector3.Angle(m_transform.forward, m_playerTransform.position - m_transform.position) < 5.0f) {
			weapon.SetTarget(m_playerTransform.position);
			m_animationScript.FireWeapon(true);
			weapon.FireWeapon();
			m_attackStateTimer -= Time.deltaTime;
			if (m_attackStateTimer <= 0.0f) {
				ExitState_Guard(EnterState_Flee);
			}
		}
		
		if (m_hit && healthScript.CurImpactThreshold <= 0) {
			ExitState_Guard(EnterState_Hit);
		}
		
		if (m_playerHit) {
			ExitState_Guard(EnterState_Cheer);
		}
		
		if (!CanSeePlayer() || PlayerDistance > maxAttackDistance) {
			ExitState_Guard(EnterState_FollowPlayer);
		}
		
		if (PlayerDistance <= minAttackDistance && m_panicCooldownTimer <= 0.0f) {
			ExitState_Guard(EnterState_Panic);
		}
	}
	
	private void ExitState_Guard(HandleState targetState) {
		m_animationScript.SetAimMode(false);
		m_stateHandler = targetState;
	}
	#endregion
	
	#region FSM Wander
	private void EnterState_Wander() {
		m_agent.Stop();
		// Each axis offset comes from a separate insideUnitCircle sample, so the point lies up to
		// 10 units away on x and on z. It is then snapped to the Default NavMesh area within 10
		// units.
		Vector3 randomPoint = m_transform.position + new Vector3(Random.insideUnitCircle.x * 10.0f, 0.0f, Random.insideUnitCircle.y * 10.0f);
		NavMeshHit hit;
		
		if (NavMesh.SamplePosition(randomPoint, out hit, 10.0f, m_defaultNavMeshLayer)) {
			m_agent.SetDestination(hit.position);
		}
		
		m_stateHandler = State_Wander;
	}
	
	private void State_Wander() {
		// Picks a new random point whenever the current one is reached. If sampling fails, the old
		// destination is kept and another try is made on the next run.
		if (m_agent.remainingDistance <= m_agent.stoppingDistance) {
			Vector3 randomPoint = m_transform.position + new Vector3(Random.insideUnitCircle.x * 10.0f, 0.0f, Random.insideUnitCircle.y * 10.0f);
			NavMeshHit hit;
			
			if (NavMesh.SamplePosition(randomPoint, out hit, 10.0f, m_defaultNavMeshLayer)) {
				m_agent.SetDestination(hit.position);
			}
		}
		
		if (CanSeePlayer() && PlayerDistance <= maxAttackDistance) {
			if (PlayerDistance <= minAttackDistance && m_panicCooldownTimer <= 0.0f) {
				ExitState_Wander(EnterState_Panic);
			} else {
				ExitState_Wander(EnterState_Guard);
			}
			
		}
	}
	
	private void ExitState_Wander(HandleState targetState) {
		m_stateHandler = targetState;
	}
	#endregion
	
	#region FSM FollowPlayer
	private void EnterState_FollowPlayer() {
		m_agent.Stop();
		// Heads for the last position where the player was seen. With alwaysSeePlayer set, the
		// destination is refreshed to the player's current position on each arrival, so the guard
		// keeps chasing instead of wandering.
		m_agent.SetDestination(LastKnownPlayerPosition);
		m_stateHandler = State_FollowPlayer;
	}
	
	private void State_FollowPlayer() {
		if (CanSeePlayer() && PlayerDistance <= maxAttackDistance) {
			if (PlayerDistance <= minAttackDistance && m_panicCooldownTimer <= 0.0f) {
				ExitState_FollowPlayer(EnterState_Panic);
			} else {
				ExitState_FollowPlayer(EnterState_Guard);
			}
		}
		
		if (m_agent.remainingDistance <= m_agent.stoppingDistance) {
			if (alwaysSeePlayer) {
				m_agent.SetDestination(m_playerTransform.position);
			} else {
				ExitState_FollowPlayer(EnterState_Wander);
			}
		}
	}
	
	private void ExitState_FollowPlayer(HandleState targetState) {
		m_stateHandler = targetState;
	}
	#endregion
	
	#region FSM Panic
	private void EnterState_Panic() {
		m_agent.Stop();
		
		m_panicCooldownTimer = 10.0f;
		// Aims for a point on the line from the player through the guard, maxAttackDistance from
		// the player. For example, with a maximum of 15 and the player 4 units away, panicDistance
		// is 11. The point lies 11 units from the player on the guard's side, which is 7 units
		// beyond the guard.
		float panicDistance = maxAttackDistance - Vector3.Distance(m_transform.position, m_playerTransform.position);
		Vector3 panicPosition = m_playerTransform.position - ((m_playerTransform.position - m_transform.position).normalized * panicDistance);
		// Starts a panic line only if this guard is silent and the shared panic flag is clear. If
		// the guard is still speaking, the flag is cleared instead.
		if (!speechAudio.isPlaying) {
			if (!m_panicAudioPlaying) {
				speechAudio.clip = panicVoiceClips[Random.Range(0, panicVoiceClips.Length)];
				speechAudio.Play();
				m_panicAudioTimer = Random.Range(1.0f, 3.0f);
				m_panicAudioPlaying = true;
			}
		} else {
			m_panicAudioPlaying = false;
		}
		m_panicPlayerTauntTimer = 1.5f;
		NavMeshHit hit;
		// If no NavMesh point lies within panicDistance, the guard goes back to Guard at once. The
		// cooldown has already been set, so the guard cannot retry Panic right away.
		if (NavMesh.SamplePosition(panicPosition, out hit, panicDistance, m_defaultNavMeshLayer)) {
			m_agent.speed = panicMoveSpeed;
			m_agent.angularSpeed = m_panicAngularSpeed;
			m_agent.SetDestination(hit.position);
			m_animationScript.SetPanicAnimation(true);
		} else {
			ExitState_Panic(EnterState_Guard);
			return;
		}
		
		m_stateHandler = State_Panic;
	}
	
	private void State_Panic() {
		// Plays another panic line every 1 to 3 seconds, waiting for the current clip to finish
		// first.
		if (m_panicAudioTimer <= 0.0f && !speechAudio.isPlaying) {
			speechAudio.clip = panicVoiceClips[Random.Range(0, panicVoiceClips.Length)];
			speechAudio.Play();
			m_panicAudioTimer = Random.Range(1.0f, 3.0f);
		}
		
		m_panicAudioTimer -= Time.deltaTime;
		m_panicPlayerTauntTimer -= Time.deltaTime;
		
		// Asks the shared taunt controller for a player taunt every 1.5 seconds while the guard
		// panics.
		if (m_panicPlayerTauntTimer <= 0.0f) {
			Audio_PlayerTauntController.Instance.PlayEnemyPanic();
			m_panicPlayerTauntTimer = 1.5f;
		}
		
		// The agent radius is added to the stopping distance, so arrival still counts when the
		// sampled point lies slightly off the path's end.
		if (m_agent.remainingDistance <= m_agent.stoppingDistance + m_agent.radius) {
			if (CanSeePlayer()) {
				ExitState_Panic(EnterState_Guard);
			} else {
				ExitState_Panic(EnterState_Wander);
			}
		}
	}
	
	private void ExitState_Panic(HandleState targetState) {
		m_agent.Stop();
		m_agent.speed = m_normalMoveSpeed;
		m_agent.angularSpeed = m_normalAngularSpeed;
		m_animationScript.SetPanicAnimation(false);
		m_stateHandler = targetState;
	}
	#endregion
	
	#region FSM Flee
	private void EnterState_Flee() {
		m_agent.Stop();
		float fleeDistance = 3.0f;
		// Backs 3 units away from the player. A random sideways amount along the player's right
		// axis is added before normalising, so the retreat angles left or right.
		Vector3 fleePosition = m_transform.position - (((m_playerTransform.position - m_transform.position).normalized + (m_playerTransform.right * Random.Range(-1.0f, 1.0f))).normalized * fleeDistance);
		
		NavMeshHit hit;
		if (NavMesh.SamplePosition(fleePosition, out hit, fleeDistance, m_defaultNavMeshLayer)) {
			m_agent.speed = panicMoveSpeed;
			m_agent.angularSpeed = m_panicAngularSpeed;
			m_agent.SetDestination(hit.position);
		} else {
			ExitState_Flee(EnterState_Guard);
			return;
		}
		
		m_stateHandler = State_Flee;
	}
	
	private void State_Flee() {
		if (m_agent.remainingDistance <= m_agent.stoppingDistance + m_agent.radius) {
			if (CanSeePlayer()) {
				ExitState_Flee(EnterState_Guard);
			} else {
				ExitState_Flee(EnterState_Wander);
			}
		}
		if (m_playerHit) {
			ExitState_Flee(EnterState_Cheer);
		}
	}
	
	private void ExitState_Flee(HandleState targetState) {
		m_agent.Stop();
		m_agent.speed = m_normalMoveSpeed;
		m_agent.angularSpeed = m_normalAngularSpeed;
		m_stateHandler = targetState;
	}
	#endregion
	
	#region FSM Hit
	/// <summary>
	/// The hit window lasts 0.2 seconds. m_hit is cleared here so that a new hit arriving during
	/// the window can be detected in State_Hit.
	/// </summary>
	private void EnterState_Hit() {
		m_agent.Stop();
		m_hitTimer = 0.2f;
		m_animationScript.SetHitAnimation(true);
		m_agent.updateRotation = false;
		
		if (!speechAudio.isPlaying) {
			speechAudio.clip = hitVoiceClips[Random.Range(0, hitVoiceClips.Length)];
			speechAudio.Play();
		}
		
		m_hit = false;
		m_stateHandler = State_Hit;
	}
	
	private void State_Hit() {
		if (m_hitTimer <= 0.0f) {
			// A new hit during the window restarts it and replays the hit animation, so repeated
			// hits keep the guard staggered. Only a window with no new hit ends the state.
			if (!m_hit) {
				if (CanSeePlayer()) {
					ExitState_Hit(EnterState_Guard);
				} else {
					ExitState_Hit(EnterState_Wander);
				}
			} else {
				m_hitTimer = 0.2f;
				m_hit = false;
				m_animationScript.SetHitAnimation(true);
			}
		}
		
		Quaternion desiredRotation = Quaternion.LookRotation(m_playerTransform.position - m_transform.position);
		// Turns toward the player at a fixed rate of 5 while staggered, since agent rotation is
		// switched off for this state.
		m_transform.rotation = Quaternion.Slerp(m_transform.rotation, desiredRotation, 5.0f * Time.deltaTime);
		
		m_hitTimer -= Time.deltaTime;
	}
		
	private void ExitState_Hit(HandleState targetState) {
		m_agent.Stop();
		m_animationScript.SetHitAnimation(false);
		m_animationScript.ResetActionState();
		m_hitDirection = Vector3.zero;
		m_hit = false;
		
		m_agent.updateRotation = true;
		
		m_stateHandler = targetState;
	}
	#endregion
	
	#region FSM Cheer
	private void EnterState_Cheer() {
		m_agent.Stop();
		m_playerHitCheerTimer = playerHitCheerTime;
		m_animationScript.SetCheerAnimation(true);
		
		if (!speechAudio.isPlaying) {
			speechAudio.clip = cheerVoiceClips[Random.Range(0, cheerVoiceClips.Length)];
			speechAudio.Play();
		}
		
		m_stateHandler = State_Cheer;
	}
	
	private void State_Cheer() {
		// The timer is checked before it is decreased, so Cheer lasts playerHitCheerTime plus one
		// run. A hit that breaks the impact threshold on that same run replaces FollowPlayer with
		// Hit.
		if (m_playerHitCheerTimer <= 0.0f) {
			ExitState_Cheer(EnterState_FollowPlayer);
		}
		m_playerHitCheerTimer -= Time.deltaTime;
		
		if (m_hit && healthScript.CurImpactThreshold <= 0) {
			ExitState_Cheer(EnterState_Hit);
		}
	}
	
	private void ExitState_Cheer(HandleState targetState) {
		// Clearing m_playerHit here stops Guard or Flee from jumping straight back into Cheer.
		m_playerHit = false;
		m_animationScript.SetCheerAnimation(false);
		m_stateHandler = targetState;
	}
	#endregion
	
	public override void SetIdle() {
		base.SetIdle();
		m_animationScript.ResetActionState();
		// Installs the Enter method rather than the State method, so the Idle setup runs on the
		// next call of the handler.
		m_stateHandler = EnterState_Idle;
	}
	
	public override void Spawn(Enemy_Spawner currentSpawner) {
		base.Spawn (currentSpawner);
		m_animationScript.ResetActionState();
		// Installs EnterState_Spawn the same way, after the base class has handled the spawner.
		m_stateHandler = EnterState_Spawn;
	}
	
	protected override bool CanSeePlayer() {
		return base.CanSeePlayer();
	}
	
	protected override void SetHit(Vector3 hitDirection) {
		base.SetHit(hitDirection);
	}
	
	private void HandlePlayerHit() {
		// Only records the hit; Guard and Flee check the flag and switch to Cheer.
		m_playerHit = true;
	}
}
