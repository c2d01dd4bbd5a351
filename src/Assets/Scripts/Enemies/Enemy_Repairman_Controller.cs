/*
 * Runs a repair enemy as a state machine held in m_stateHandler: each EnterState_ method sets
 * things up and then points the handler at its per-frame State_ method, and each ExitState_ method
 * points it at the next EnterState_. Spawn starts a physics-driven walk from the spawner to its
 * moveTaget. The enemy then pathfinds to repairPos, heals repairTarget once per second, and walks
 * back to the spawner to Despawn. A hit that empties the impact threshold diverts it to a short
 * stagger, which then picks the next state. repairTarget and repairPos must be set before the
 * walk-in ends, because the states that follow read them.
 */
using UnityEngine;

public class Enemy_Repairman_Controller : Enemy_Controller_Base
{
	public delegate void SpawnEventHandler ();
	/// <summary>
	/// Raised from ExitState_Spawn when the walk-in reaches the spawner's move target, before the
	/// NavMesh agent takes over.
	/// </summary>
	public event SpawnEventHandler onSpawnComplete;

	/// <summary>
	/// Seconds for a full repair from zero at one tick per second; with maxHealth 200 and
	/// repairTime 20, each tick adds 10.
	/// </summary>
	public float repairTime = 20;

	public Level_Factory_ProductionLine repairTarget;

	public AudioSource meleeHitAudio;
	public AudioClip[] hitClips;

	[HideInInspector]
	public Vector3 repairPos;

	public AudioClip[] hitVoiceClips;

	/// <summary>
	/// Stays null when the base animator is not an Enemy_Animator_Human.
	/// </summary>
	private Enemy_Animator_Human m_animationScript;

	private int m_defaultNavMeshLayer;

	/// <summary>
	/// Seconds left until the next repair tick.
	/// </summary>
	private float m_repairTimer;
	private int m_repairAmount;

	/// <summary>
	/// Captured in Start so each randomised pitch is centred on the authored value instead of
	/// drifting from the previous one.
	/// </summary>
	private float m_defaultHitAudioPitch;

	/// <summary>
	/// True from Spawn until Despawn.
	/// </summary>
	private bool m_spawned;
	public bool Spawned
	{
		get{ return m_spawned; }
	}

	protected override void Awake ()
	{
		base.Awake ();

		if (animationScript is Enemy_Animator_Human)
		{
			m_animationScript = animationScript as Enemy_Animator_Human;
		}

		// Turns the layer index into a single-bit mask; index 0 gives 1 and index 3 gives 8.
		m_defaultNavMeshLayer = 1 << NavMesh.GetNavMeshLayerFromName ("Default");
	}
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
	}

	protected override void OnDisable ()
	{
		base.OnDisable ();
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}

	protected override void Start ()
	{
		base.Start ();

		m_defaultHitAudioPitch = meleeHitAudio.pitch;

		// Each repair tick plays one hit sound, so the clip must not loop.
		meleeHitAudio.loop = false;
	}

	protected override void Update ()
	{
		base.Update ();
	}

	/// <summary>
	/// Agent enabled but stopped, and the body kinematic so physics cannot move it; any leftover
	/// hit state is cleared.
	/// </summary>
	private void EnterState_Idle ()
	{
		m_agent.enabled = true;
		m_agent.Stop ();

		m_agent.updatePosition = true;
		m_agent.updateRotation = true;

		rigidbody.isKinematic = true;

		if (m_hit)
		{
			m_animationScript.SetHitAnimation (false);
			m_hitDirection = Vector3.zero;
			m_hit = false;
		}
		
		m_stateHandler = State_Idle;
	}
	
	/// <summary>
	/// Does nothing; the enemy stays idle until another call, such as Spawn, replaces the handler.
	/// </summary>
	private void State_Idle ()
	{
		
	}
	
	private void ExitState_Idle (HandleState targetState)
	{
		m_stateHandler = targetState;
	}

	/// <summary>
	/// The agent is disabled and the body made dynamic with gravity, then placed at the spawner and
	/// pushed toward moveTaget at the agent's speed, so physics rather than NavMesh drives the
	/// walk-in.
	/// </summary>
	private void EnterState_Spawn ()
	{
		m_agent.updatePosition = true;
		m_agent.updateRotation = true;

		m_transform.LookAt (m_currentSpawner.moveTaget);

		if (m_currentSpawner != null)
		{
			m_agent.enabled = false;
			
			rigidbody.isKinematic = false;
			rigidbody.useGravity = true;
			
			m_transform.position = m_currentSpawner.spawnPosition.position;
			
			Vector3 heading = m_currentSpawner.moveTaget.position - m_transform.position;
			// Dropping the vertical part keeps the enemy upright when the target sits higher or
			// lower.
			heading.y = 0;
			
			m_transform.rotation = Quaternion.LookRotation (heading);
			
			rigidbody.velocity = m_transform.forward * m_agent.speed;
		}
		else
		{
			m_agent.Stop ();
		}

		if (m_hit)
		{
			m_animationScript.SetHitAnimation (false);
			m_hitDirection = Vector3.zero;
			m_hit = false;
		}
		
		m_stateHandler = State_Spawn;

	}
	
	/// <summary>
	/// Each frame it re-aims flat at the target and pushes again if speed has fallen to 0.5 or
	/// below, for example after bumping into something; it leaves once within 1 unit.
	/// </summary>
	private void State_Spawn ()
	{
		Vector3 heading = m_currentSpawner.moveTaget.position - m_transform.position;
		heading.y = 0;
		
		m_transform.rotation = Quaternion.LookRotation (heading);
		
		if (rigidbody.velocity.magnitude <= 0.5f)
		{
			rigidbody.velocity = m_transform.forward * m_agent.speed;
		}

		if (Vector3.Distance (m_transform.position, m_currentSpawner.moveTaget.position) <= 1.0f)
		{
			ExitState_Spawn (EnterState_MoveToRepair);
		}
	}
	
	/// <summary>
	/// The agent must be enabled again before EnterState_MoveToRepair calls SetDestination, and the
	/// body made kinematic so physics and the agent do not both move it.
	/// </summary>
	private void ExitState_Spawn (HandleState targetState)
	{
		OnSpawnComplete ();

		rigidbody.isKinematic = true;
		rigidbody.useGravity = false;

		m_agent.enabled = true;

		m_stateHandler = targetState;
	}

	private void EnterState_MoveToRepair ()
	{
		m_agent.Stop ();
		m_agent.SetDestination (repairPos);

		m_stateHandler = State_MoveToRepair;
	}

	/// <summary>
	/// Checks run in priority order: stagger, then a destroyed target, then arrival. The hasPath
	/// guard stops a path that is not yet computed from counting as arrival.
	/// </summary>
	private void State_MoveToRepair ()
	{
		// A hit alone does not stagger; the impact threshold must also be used up.
		if (m_hit && healthScript.CurImpactThreshold <= 0)
		{
			ExitState_MoveToRepair (EnterState_Hit);
			return;
		}

		if (repairTarget.Destroyed)
		{
			m_agent.Stop ();
			ExitState_MoveToRepair (EnterState_MoveToSpawner);
			return;
		}

		if (m_agent.hasPath && m_agent.remainingDistance <= m_agent.stoppingDistance)
		{
			ExitState_MoveToRepair (EnterState_Repair);
		}
	}

	private void ExitState_MoveToRepair (HandleState targetState)
	{
		m_stateHandler = targetState;
	}

	private void EnterState_MoveToSpawner ()
	{
		m_agent.Stop ();
		m_agent.SetDestination (m_currentSpawner.spawnPosition.position);

		m_stateHandler = State_MoveToSpawner;
	}

	/// <summary>
	/// Turns back to repair if the target is alive and damaged again; otherwise it despawns on
	/// reaching the spawn point.
	/// </summary>
	private void State_MoveToSpawner ()
	{
		if (!repairTarget.Destroyed && repairTarget.CurHealth < repairTarget.maxHealth)
		{
			ExitState_MoveToSpawner (EnterState_MoveToRepair);
		}

		if (m_agent.hasPath && m_agent.remainingDistance <= m_agent.stoppingDistance)
		{
			Despawn ();
		}
	}
	
	private void ExitState_MoveToSpawner (HandleState targetState)
	{
		m_stateHandler = targetState;
	}

	/// <summary>
	/// The per-tick amount is maxHealth / repairTime, truncated; 100/20 gives 5 and 50/20 gives 2.
	/// The timer starts at 1, so the first repair lands one second after arrival.
	/// </summary>
	private void EnterState_Repair ()
	{
		m_agent.Stop ();

		m_animationScript.SetMeleeAnimation (true);
		m_stateHandler = State_Repair;

		m_repairAmount = (int)(repairTarget.maxHealth / repairTime);
		m_repairTimer = 1;

	}
	
	/// <summary>
	/// Turns smoothly toward the target each frame, and each time the timer reaches zero it applies
	/// one repair tick, plays the hit sound at the base pitch ±0.15, and restarts the timer at one
	/// second.
	/// </summary>
	private void State_Repair ()
	{
		Quaternion lookRot;
		lookRot = Quaternion.LookRotation (repairTarget.transform.position - m_transform.position);
		m_transform.rotation = Quaternion.Slerp (m_transform.rotation, lookRot, 6 * Time.deltaTime);

		if (m_repairTimer <= 0.0f)
		{
			repairTarget.Repair (m_repairAmount);

			meleeHitAudio.pitch = Random.Range (m_defaultHitAudioPitch - 0.15f, m_defaultHitAudioPitch + 0.15f);
			meleeHitAudio.Play ();

			m_repairTimer = 1.0f;
		}

		m_repairTimer -= Time.deltaTime;

		// Both exits can fire in the same frame; the Hit transition runs second, so it wins.
		if (repairTarget.Destroyed || repairTarget.CurHealth >= repairTarget.maxHealth)
		{
			ExitState_Repair (EnterState_MoveToSpawner);
		}

		if (m_hit && healthScript.CurImpactThreshold <= 0)
		{
			ExitState_Repair (EnterState_Hit);
		}
	}

	private void ExitState_Repair (HandleState targetState)
	{
		m_animationScript.SetMeleeAnimation (false);
		m_stateHandler = targetState;
	}

	/// <summary>
	/// Opens a 0.2-second stagger and turns off agent rotation so State_Hit can face the player by
	/// hand. A voice line plays only if none is playing already. m_hit is cleared so that a new hit
	/// during the stagger can be detected.
	/// </summary>
	private void EnterState_Hit ()
	{
		m_agent.Stop ();

		m_hitTimer = 0.2f;
		m_animationScript.SetHitAnimation (true);

		m_agent.updateRotation = false;

		if (!speechAudio.isPlaying)
		{
			speechAudio.clip = hitVoiceClips [Random.Range (0, hitVoiceClips.Length)];
			speechAudio.Play ();
		}
		
		m_hit = false;
		m_stateHandler = State_Hit;
	}
	
	/// <summary>
	/// When the timer runs out with no new hit, it resumes repairing if within stopping distance of
	/// repairPos, otherwise walks back if the target is alive and damaged, otherwise heads to the
	/// spawner. A fresh hit adds another 0.2 seconds instead.
	/// </summary>
	private void State_Hit ()
	{
		if (m_hitTimer <= 0.0f)
		{
			if (!m_hit)
			{
				if (Vector3.Distance (repairPos, m_transform.position) <= m_agent.stoppingDistance)
				{
					ExitState_Hit (EnterState_Repair);
				}
				else if (repairTarget.CurHealth < repairTarget.maxHealth && !repairTarget.Destroyed)
				{
					ExitState_Hit (EnterState_MoveToRepair);
				}
				else
				{
					ExitState_Hit (EnterState_MoveToSpawner);
				}
			}
			else
			{
				m_hitTimer = 0.2f;
				m_hit = false;
			}
		}

		Quaternion lookRot;
		lookRot = Quaternion.LookRotation (m_playerTransform.position - m_transform.position);
		m_transform.rotation = Quaternion.Slerp (m_transform.rotation, lookRot, 8 * Time.deltaTime);
		
		m_hitTimer -= Time.deltaTime;
	}
	
	/// <summary>
	/// Restores agent rotation and clears all hit data so the next state starts clean.
	/// </summary>
	private void ExitState_Hit (HandleState targetState)
	{
		m_agent.Stop ();

		m_animationScript.SetHitAnimation (false);
		m_animationScript.ResetActionState ();
		
		m_hitDirection = Vector3.zero;
		m_hit = false;

		m_agent.updateRotation = true;

		m_stateHandler = targetState;
	}
	
	/// <summary>
	/// Pointing the handler at EnterState_Idle makes the idle setup run on the next handler call.
	/// </summary>
	public override void SetIdle ()
	{
		base.SetIdle ();
		m_animationScript.ResetActionState ();
		m_stateHandler = EnterState_Idle;
	}

	/// <summary>
	/// Places the enemy at the spawner, makes it targetable and queues the walk-in entry state.
	/// </summary>
	public override void Spawn (Enemy_Spawner currentSpawner)
	{
		base.Spawn (currentSpawner);

		m_transform.position = m_currentSpawner.spawnPosition.position;

		m_animationScript.ResetActionState ();
		healthScript.SetIsTargetable (true);

		m_spawned = true;

		m_stateHandler = EnterState_Spawn;
	}

	/// <summary>
	/// Clears both references, so a later Spawn must supply a new spawner, and repairTarget must be
	/// assigned again before the repair states run.
	/// </summary>
	public void Despawn ()
	{
		repairTarget = null;
		m_currentSpawner = null;
		m_spawned = false;

		healthScript.SetIsTargetable (false);
		this.gameObject.SetActive (false);
	}

	protected override bool CanSeePlayer ()
	{
		return base.CanSeePlayer ();
	}

	protected override void SetHit (Vector3 hitDirection)
	{
		base.SetHit (hitDirection);
	}

	private void OnSpawnComplete ()
	{
		if (onSpawnComplete != null)
		{
			onSpawnComplete ();
		}
	}
}
