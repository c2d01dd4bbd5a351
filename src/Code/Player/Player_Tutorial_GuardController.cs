/*
 * Drives a tutorial NPC through a delegate-based state machine: Update calls whatever method
 * m_stateHandler currently holds, then measures the distance to grannyTransform. Each state has an
 * Enter method that sets up and points the handler at its per-frame method, and an Exit method
 * that cleans up and points the handler at the next Enter method, which then runs on the following
 * Update. The NPC trails playerTransform over the NavMesh, aims and fires its weapon at
 * grannyTransform when that target is visible and in range, plays a hit reaction when impacts
 * exhaust its threshold, and cheers when its weapon reports a player hit.
 */
using UnityEngine;
public class Player_Tutorial_GuardController : Enemy_Controller_Base {

	public enum States {
		Idle,
		Follow
	}

	public float minAttackDistance = 5;
	public float maxAttackDistance = 15;
	public float minPanicHealthModifier = 0.6f;
	public float attackStateTime = 2;
	public float attackRotationSpeed = 6;
	public float playerHitCheerTime = 1.5f;
	public float playerSpottedAudioChance = 0.1f;

	public AudioClip[] cheerVoiceClips;
	public AudioClip[] panicVoiceClips;
	public AudioClip[] hitVoiceClips;
	public AudioClip[] playerSpottedClips;

	public bool followPlayer = true;

	public Transform playerTransform;

	public Audio_BigBoss_TauntController bossSpeech;
		
	/// <summary>
	/// Static, so every instance shares these flags.
	/// </summary>
	static bool m_panicAudioPlaying; 
	static bool m_playerSpottedAudioPlaying;
	
	/// <summary>
	/// Starts at 999 because Update runs the state handler before measuring. The first frame
	/// therefore treats the target as beyond maxAttackDistance.
	/// </summary>
	float m_grannyDistance = 999;
	float m_attackStateTimer = 0f;

	float m_normalMoveSpeed;
	float m_normalAngularSpeed;
	float m_panicAngularSpeed;
	float m_playerHitCheerTimer;
	float m_panicCooldownTimer;
	float m_panicAudioTimer;
	float m_panicPlayerTauntTimer;

	bool m_playerHit;

	int m_defaultNavMeshLayer;
	public Transform grannyTransform;
	Enemy_Animator_Human m_animationScript;

	protected override void Awake () {
		m_agent = GetComponent<NavMeshAgent>();
		m_transform = transform;
		m_stateHandler = EnterState_Idle;
		if(animationScript is Enemy_Animator_Human)
			m_animationScript = animationScript as Enemy_Animator_Human;
		// Converts the "Default" NavMesh layer index into the bit mask that SamplePosition
		// expects.
		m_defaultNavMeshLayer = 1<<NavMesh.GetNavMeshLayerFromName("Default");
		m_normalMoveSpeed = m_agent.speed;
		m_normalAngularSpeed = m_agent.angularSpeed;
		m_panicAngularSpeed = m_agent.angularSpeed*2;
		healthScript.Spawn();
		healthScript.SetIsTargetable(true);
	}
	
	protected override void OnEnable () {
		weapon.onPlayerHitEvent += HandlePlayerHit;
	}
	
	protected override void OnDisable () {
		weapon.onPlayerHitEvent -= HandlePlayerHit;
	}

	protected override void OnDestroy () {
	}
	
	protected override void Start () {
		m_defaultNavMeshLayer = 1<<NavMesh.GetNavMeshLayerFromName("Default");
		Invoke("PlayBossAudio", 2);
	}
	
	protected override void Update () {
		// States read the distance measured on the previous frame, since it is refreshed only
		// after the handler runs.
		m_stateHandler();
		m_grannyDistance = Vector3.Distance(grannyTransform.position, m_transform.position);
	}

	#region state functions

	void EnterState_Idle () {
		m_stateHandler = State_Idle;
	}

	/// <summary>
	/// Idle does nothing while followPlayer is false. Otherwise it switches to Follow once the
	/// player is more than 6 units away.
	/// </summary>
	void State_Idle () {
		if(!followPlayer)
			return;
		if(Vector3.Distance(playerTransform.position, m_transform.position) > 6f)
			ExitState_Idle(EnterState_Follow);
	}

	/// <summary>
	/// Exit methods only swap the delegate, so the chosen Enter method runs on the next Update and
	/// not in this frame.
	/// </summary>
	void ExitState_Idle (HandleState targetState) {
		m_stateHandler = targetState;
	}

	/// <summary>
	/// Picks a point within ±3 units of the player on x and z, using a separate random sample for
	/// each axis. It then snaps that point to the Default NavMesh within 10 units. If no point is
	/// found, the agent keeps its old destination.
	/// </summary>
	void EnterState_Follow () {
		NavMeshHit hit;
		Vector3 targetPos = playerTransform.position;
		targetPos.x += Random.insideUnitCircle.x*3f;
		targetPos.z += Random.insideUnitCircle.y*3f;
		if (NavMesh.SamplePosition(targetPos, out hit, 10, m_defaultNavMeshLayer))
			m_agent.SetDestination(hit.position);
		m_stateHandler = State_Follow;
	}

	/// <summary>
	/// Seeing the target goes to FollowPlayer, and arriving goes back to Idle. Separately, if the
	/// player has moved more than 15 units away, a fresh destination near the player is sampled in
	/// the same frame.
	/// </summary>
	void State_Follow () {
		if(CanSeePlayer())
		{
			ExitState_Follow(EnterState_FollowPlayer);
		}
		else if(m_agent.remainingDistance <= m_agent.stoppingDistance)
		{
			ExitState_Follow(EnterState_Idle);
		}
		if(Vector3.Distance(playerTransform.position, m_transform.position) > 15f)
		{
			NavMeshHit hit;
			Vector3 targetPos = playerTransform.position;
			targetPos.x += Random.insideUnitCircle.x*3f;
			targetPos.z += Random.insideUnitCircle.y*3f;
			if (NavMesh.SamplePosition(targetPos, out hit, 10, m_defaultNavMeshLayer))
				m_agent.SetDestination(hit.position);
		}
	}

	void ExitState_Follow (HandleState targetState) {
		m_stateHandler = targetState;
	}

	/// <summary>
	/// Repeats the Follow sampling around its own position. It leaves for Follow as soon as
	/// followPlayer is true.
	/// </summary>
	void EnterState_Wander () {
		NavMeshHit hit;
		Vector3 targetPos = m_transform.position;
		targetPos.x += Random.insideUnitCircle.x*3f;
		targetPos.z += Random.insideUnitCircle.y*3f;
		if (NavMesh.SamplePosition(targetPos, out hit, 10, m_defaultNavMeshLayer))
			m_agent.SetDestination(hit.position);
		m_stateHandler = State_Wander;
	}

	void State_Wander () {
		if(m_agent.remainingDistance <= m_agent.stoppingDistance)
		{
			NavMeshHit hit;
			Vector3 targetPos = m_transform.position;
			targetPos.x += Random.insideUnitCircle.x*3f;
			targetPos.z += Random.insideUnitCircle.y*3f;
			if (NavMesh.SamplePosition(targetPos, out hit, 10, m_defaultNavMeshLayer))
				m_agent.SetDestination(hit.position);
		}
		if(followPlayer)
		{
			ExitState_Wander(EnterState_Follow);
		}
	}

	void ExitState_Wander (HandleState targetState) {
		m_stateHandler = targetState;
	}

	/// <summary>
	/// When the shared flag is set, entering Guard only clears it. This means a spotted line that
	/// played is never followed by another on the very next Guard entry by any guard.
	/// </summary>
	void EnterState_Guard () {
		m_agent.Stop();
		m_animationScript.SetAimMode(true);
		m_attackStateTimer = attackStateTime;
		if(!m_playerSpottedAudioPlaying)
		{
			if(Random.value <= playerSpottedAudioChance)
			{
				speechAudio.clip = playerSpottedClips[Random.Range(0, playerSpottedClips.Length)];
				speechAudio.Play();
				m_playerSpottedAudioPlaying = true;
			}
		}
		else
			m_playerSpottedAudioPlaying = false;
		m_stateHandler = State_Guard;
	}

	/// <summary>
	/// The attack timer only counts down while the NPC faces within 5 degrees of the target, so
	/// turning time does not use up the attack window. Later checks in this method overwrite
	/// earlier transitions in the same frame, so the sight or range check wins over all others.
	/// </summary>
	void State_Guard () {
		Quaternion lookRot = Quaternion.LookRotation(grannyTransform.position - m_transform.position);
        m_transform.rotation = Quaternion.Slerp(m_transform.rotation, lookRot, attackRotationSpeed*Time.deltaTime);
        if(Vector3.Angle(m_transform.forward, grannyTransform.position - m_transform.position) < 5)
        {
			weapon.SetTarget(grannyTransform.position);
			m_animationScript.FireWeapon(true);
			weapon.FireWeapon();
			m_attackStateTimer -= Time.deltaTime;
		}
        if(m_attackStateTimer <= 0f)
        {
        	if(Random.value < 0.5f)
        	{
        		m_attackStateTimer = attackStateTime;
				NavMeshHit hit;
				// The integer Random.Range returns -5 to 4, so the NPC steps up to 5 units back or
				// up to 4 units toward the target along the line between them.
				Vector3 targetPos = m_transform.position + ((grannyTransform.position - m_transform.position).normalized*Random.Range(-5, 5));
				if (NavMesh.SamplePosition(targetPos, out hit, 10, m_defaultNavMeshLayer))
				m_agent.SetDestination(hit.position);
        	}
        	else
        	{
        		ExitState_Guard(EnterState_FollowPlayer);
			}
        	m_attackStateTimer = attackStateTime;
        }
       if(m_hit && healthScript.CurImpactThreshold <= 0)
       {
	       ExitState_Guard(EnterState_Hit);
       }
       if(m_playerHit)
       {
			ExitState_Guard(EnterState_Cheer);
       }
       if (!CanSeePlayer() || m_grannyDistance > maxAttackDistance) {
			ExitState_Guard(EnterState_FollowPlayer);
		}

	}

	void ExitState_Guard (HandleState targetState) {
		m_animationScript.SetAimMode(false);
		m_stateHandler = targetState;
	}

	/// <summary>
	/// The destination is the target's position at entry and is not updated while in this state.
	/// </summary>
	void EnterState_FollowPlayer () {
		m_agent.Stop();
		m_agent.SetDestination(grannyTransform.position);
		m_stateHandler = State_FollowPlayer;
	}

	void State_FollowPlayer () {
		if(CanSeePlayer() && m_grannyDistance <= maxAttackDistance)
		{
			ExitState_FollowPlayer(EnterState_Guard);
		}
		if(m_agent.remainingDistance <= m_agent.stoppingDistance)
		{
			ExitState_FollowPlayer(EnterState_Follow);
		}
	}

	void ExitState_FollowPlayer (HandleState targetState) {
		m_stateHandler = targetState;
	}

	/// <summary>
	/// Clearing m_hit here lets State_Hit tell whether a new impact arrived during the 0.2 second
	/// reaction. The hit voice only plays if nothing else is speaking.
	/// </summary>
	void EnterState_Hit () {
		m_agent.Stop();
		m_hitTimer = 0.2f;
		m_animationScript.SetHitAnimation(true);
		m_agent.updateRotation = false;
		if(!speechAudio.isPlaying)
		{
			speechAudio.clip = hitVoiceClips[Random.Range(0, hitVoiceClips.Length)];
			speechAudio.Play();
		}
		m_hit = false;
		m_stateHandler = State_Hit;
	}

	void State_Hit () {
		// Example: a second hit arriving during the reaction restarts the 0.2 second window and
		// the animation. So steady fire keeps the NPC in Hit until 0.2 seconds pass with no new
		// impact.
		if(m_hitTimer <= 0f)
		{
			if(m_hit == false)
			{
				if(CanSeePlayer())	
				{
					ExitState_Hit(EnterState_Guard);
				}
				else
				{
					ExitState_Hit(EnterState_Follow);
				}
			}
			else
			{
				m_hitTimer = 0.2f;
				m_hit = false;
				m_animationScript.SetHitAnimation(true);
			}
		}
		Quaternion lookRot = Quaternion.LookRotation(m_playerTransform.position - m_transform.position);
        m_transform.rotation = Quaternion.Slerp(m_transform.rotation, lookRot, 5f*Time.deltaTime);
		m_hitTimer -= Time.deltaTime;
	}

	void ExitState_Hit (HandleState targetState) {
		m_agent.Stop();
		m_animationScript.SetHitAnimation(false);
		m_animationScript.ResetActionState();
		m_hitDirection = Vector3.zero;
		m_hit = false;
		m_agent.updateRotation = true;
		m_stateHandler = targetState;
	}

	void EnterState_Cheer () {
		m_agent.Stop();
		// The cheer lasts playerHitCheerTime seconds, after which it returns to FollowPlayer
		// unless an impact first sends it to Hit.
		m_playerHitCheerTimer = playerHitCheerTime;
		m_animationScript.SetCheerAnimation(true);
		if(!speechAudio.isPlaying)
		{
			speechAudio.clip = cheerVoiceClips[Random.Range(0, cheerVoiceClips.Length)];
			speechAudio.Play();
		}
		m_stateHandler = State_Cheer;
	}

	void State_Cheer () {
		if(m_playerHitCheerTimer <= 0f)
		{
			ExitState_Cheer(EnterState_FollowPlayer);
		}
		m_playerHitCheerTimer -= Time.deltaTime;
       if(m_hit && healthScript.CurImpactThreshold <= 0)
       {
	       ExitState_Cheer(EnterState_Hit);
       }
	}

	void ExitState_Cheer (HandleState targetState) {
		// Clears the flag so the next weapon hit can trigger another cheer.
		m_playerHit = false;
		m_animationScript.SetCheerAnimation(false);
		m_stateHandler = targetState;
	}

	#endregion

	#region events
	
	/// <summary>
	/// Subscribed to the weapon in OnEnable and removed in OnDisable.
	/// </summary>
	void HandlePlayerHit () {
		m_playerHit = true;
	}

	#endregion

	#region helper functions
    
	protected override bool CanSeePlayer () {
		// The target counts as visible when no visibilityLayers collider lies between the two
		// positions, it is within 120 degrees of forward, and it is active.
		if(!Physics.Linecast(m_transform.position, grannyTransform.position, visibilityLayers) && Vector3.Angle(m_transform.forward, grannyTransform.position - m_transform.position) < 120 && grannyTransform.gameObject.activeInHierarchy)
			return true;
		return false;
	}
    
	protected override void SetHit (Vector3 hitDirection) {
		base.SetHit(hitDirection);
	}

	public void MoveToPosition (Vector3 pos) {
		m_agent.SetDestination(pos);
	}

	 public override void SetIdle () {
	        base.SetIdle();
		m_animationScript.ResetActionState();
		// Resets the animator and restarts the machine from Idle.
		m_stateHandler = EnterState_Idle;
	}
	 public override void Spawn (Enemy_Spawner currentSpawner) {
	}

	void PlayBossAudio () {
		// Run through Invoke two seconds after Start.
		bossSpeech.PlayTaunt(Audio_BigBoss_TauntController.BossTauntState.Story);
	}

	#endregion
}
