/*
 * Drives a tutorial enemy as a state machine. Each EnterState_ method sets up the NavMeshAgent,
 * rigidbody and animator, then points m_stateHandler at the matching per-frame State_ method. Each
 * ExitState_ method undoes what its state changed and stores the next Enter method, so a
 * transition takes effect on the next invocation of m_stateHandler. When several exits fire in one
 * frame, the last assignment wins. Targets come from GetCurrentTarget, which prefers the nearest
 * living entry in enemyList and falls back to the player, so visibility, aiming, movement and
 * melee all follow the same target.
 */
using UnityEngine;

public class Enemy_Tutorial_GrannyController : Enemy_Controller_Base
{
	public int meleeDamage = 20;

    public float meleeAttackDistance = 1;

    public float meleeAttackRotationSpeed = 8;

    public float meleeAttackTime = 1;

    public float minAttackDistance = 5;
    public float maxAttackDistance = 15;
    public float minPanicHealthModifier = 0.6f;

    public float attackStateTime = 2;

	public float attackRotationSpeed = 6;

	public float playerHitCheerTime = 1.5f;

	public AudioSource meleeHitAudio;

	public AudioClip[] meleeHitClips;

	public HeadLookController headLook;

	public AudioClip[] cheerVoiceClips;

	public AudioClip[] hitVoiceClips;

    /// <summary>
    /// Candidate targets that take priority over the player while alive. GetCurrentTarget scans it
    /// and MeleeAttackPlayer damages the matching entry, and both loops read its Length, so it must
    /// not be null.
    /// </summary>
    public Enemy_Health_Base[] enemyList;

    private Enemy_Animator_Human m_animationScript;

	private int m_defaultNavMeshLayer;

    private float m_attackStateTimer;

    private float m_meleeAttackTimer;

    /// <summary>
    /// True only on the MeleeAttackPlayer call that starts a new swing. State_Attack uses that
    /// frame to decide whether to keep attacking, then clears it.
    /// </summary>
    private bool m_meleeAttackDone;

    private float m_playerHitCheerTimer;

	private Transform m_curTarget;

	/// <summary>
	/// Set when a melee blow lands and when the weapon raises onPlayerHitEvent. MeleeAttackPlayer
	/// treats it as the guard that limits each swing to one hit.
	/// </summary>
	private bool m_playerHit;



	protected override void Awake()
    {
		base.Awake();

		// The animator must be an Enemy_Animator_Human, because every state below calls
		// m_animationScript without a null check.
		if(animationScript is Enemy_Animator_Human)
		{
			m_animationScript = animationScript as Enemy_Animator_Human;
		}

		// NavMesh.SamplePosition takes a bit mask of areas, so the layer index is shifted into a
		// single bit: index 0 gives mask 1, index 3 gives 8.
		m_defaultNavMeshLayer = 1 << NavMesh.GetNavMeshLayerFromName("Default");
	}



	protected override void OnEnable()
    {
        base.OnEnable();

	    // Subscribed in OnEnable and removed in OnDisable, so a disabled granny leaves no handler
	    // on the weapon's event.
	    weapon.onPlayerHitEvent += HandlePlayerHit;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

	    weapon.onPlayerHitEvent -= HandlePlayerHit;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
	}

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
	    // Outside the Play state the machine is parked on EnterState_Idle and base.Update is
	    // skipped. When play resumes, the first handler call re-runs the idle setup.
	    if(Level_Manager.Instance.gameState != Level_Manager.GameState.Play)
	    {
		    m_stateHandler = EnterState_Idle;

		    animationScript.ResetActionState();

	    	return;
	    }

        base.Update();
    }



    #region Idle State
    private void EnterState_Idle()
    {
	    // Idle re-enables the agent and clears any pending hit flag and hit animation, so a new
	    // round starts from a neutral pose.
	    m_agent.enabled = true;
	    m_agent.Stop();
	    m_agent.updatePosition =
	    m_agent.updateRotation = true;

        rigidbody.isKinematic = true;

        if (m_hit)
        {
			m_animationScript.SetHitAnimation(false);

	        m_hitDirection = Vector3.zero;
	        m_hit = false;
        }

        m_stateHandler = State_Idle;
    }

    private void State_Idle()
    {
	    // Idle turns toward the player itself rather than GetCurrentTarget, while CanSeePlayer
	    // below tests the current target.
	    Quaternion lookRotation = Quaternion.LookRotation(m_playerTransform.position - transform.position);

	    transform.rotation =
		    Quaternion.Slerp(transform.rotation, lookRotation, meleeAttackRotationSpeed * Time.deltaTime);


	    //If player is visible, guard them
        if (CanSeePlayer())
        {
            ExitState_Idle(EnterState_Guard);
        }
    }

    private void ExitState_Idle(HandleState targetState)
    {
        m_stateHandler = targetState;
    }
    #endregion



    #region Spawn State
    private void EnterState_Spawn()
    {
		// Spawn moves by physics: the agent is disabled and a non-kinematic rigidbody is pushed
		// toward the spawner's moveTaget at the agent's speed.
		m_agent.updatePosition =
	    m_agent.updateRotation = true;

		// Stays untargetable until ExitState_Spawn restores it.
		healthScript.SetIsTargetable(false);

		if(m_currentSpawner != null)
        {
		    transform.LookAt(m_currentSpawner.moveTaget);
		    m_agent.enabled = false;

	        rigidbody.isKinematic = false;
	        rigidbody.useGravity = true;

            transform.position = m_currentSpawner.spawnPosition.position;

	        Vector3 targetOffset = m_currentSpawner.moveTaget.position - transform.position;
	        // The y component is zeroed so the body only yaws toward the target and the push stays
	        // horizontal.
	        targetOffset.y = 0;
	        transform.rotation = Quaternion.LookRotation(targetOffset);

	        rigidbody.velocity = transform.forward * m_agent.speed;

            m_currentSpawner.OnSpawnStarted();
        }
        else
        {
	        m_agent.Stop();
        }


		if(m_hit)
		{
			m_animationScript.SetHitAnimation(false);

			m_hitDirection = Vector3.zero;
			m_hit = false;
		}

		if(m_playerHit)
		{
			m_playerHit = false;
			m_animationScript.SetCheerAnimation(false);
		}

        m_stateHandler = State_Spawn;
    }

    private void State_Spawn()
    {
        // With no spawner there is nothing to walk to, so it goes straight to following.
        if(m_currentSpawner == null)
        {
            ExitState_Spawn(EnterState_FollowPlayer);
            return;
        }

        Vector3 targetOffset = m_currentSpawner.moveTaget.position - transform.position;
		targetOffset.y = 0;

		transform.rotation = Quaternion.LookRotation(targetOffset);

		// The push is reapplied whenever speed drops to 0.5 or below, for example after landing or
		// bumping into geometry.
		if(rigidbody.velocity.magnitude <= 0.5f)
		{
			rigidbody.velocity = transform.forward * m_agent.speed;
		}

        // Arrival uses squared horizontal distance, so 0.5 means within about 0.71 units of
        // moveTaget.
        if(targetOffset.sqrMagnitude < 0.5f)
        {
            ExitState_Spawn(EnterState_FollowPlayer);
        }
    }

    private void ExitState_Spawn(HandleState targetState)
    {
		if(m_currentSpawner != null)
			m_currentSpawner.OnSpawnComplete();

		healthScript.SetIsTargetable(true);

		// Movement is handed back to the agent: kinematic on and gravity off before the agent is
		// re-enabled.
		rigidbody.isKinematic = true;
		rigidbody.useGravity = false;

	    m_agent.enabled = true;

        m_stateHandler = targetState;
    }
    #endregion



    #region Guard State
    private void EnterState_Guard()
	{
		m_agent.Stop();
		// Guard stands and aims. Rotation is taken away from the agent so the Slerp in State_Guard
		// controls facing, and headLook tracks the target.
		m_animationScript.SetAimMode(true);

		m_attackStateTimer = attackStateTime;

		m_agent.updateRotation = false;

		headLook.enabled = true;

		Transform target = GetCurrentTarget();

		// Strafes sideways relative to the target. The int overload of Random.Range gives -5 to 4
		// units along target.right, and the point is snapped to the navmesh within 10 units. If
		// sampling fails, no new destination is set.
		Vector3 agentOffset = transform.position + target.right * Random.Range(-5, 5);

		NavMeshHit navMeshPosition;

		if(NavMesh.SamplePosition(agentOffset, out navMeshPosition, 10f, m_defaultNavMeshLayer))
		{
			m_agent.SetDestination(navMeshPosition.position);
		}

		m_stateHandler = State_Guard;
	}

	private void State_Guard()
	{
		Transform target = GetCurrentTarget();

		headLook.target = target.position;

		Quaternion lookRotation = Quaternion.LookRotation(target.position - transform.position);

		transform.rotation =
			Quaternion.Slerp(transform.rotation, lookRotation, meleeAttackRotationSpeed * Time.deltaTime);

		// The weapon is aimed and fired every guard frame; the pistol's own fire-rate timer limits
		// how many shots actually leave.
		weapon.SetTarget(target.position);
		m_animationScript.FireWeapon(true);
		weapon.FireWeapon();

		// Every attackStateTime seconds a coin flip either picks a new strafe point and restarts
		// the timer, or leaves for FollowPlayer. The checks below run in the same frame and
		// overwrite that choice: losing sight or exceeding maxAttackDistance forces FollowPlayer,
		// and being within meleeAttackDistance forces Attack, which wins because it is assigned
		// last.
		if((m_attackStateTimer -= Time.deltaTime) <= 0)
		{
			if(Random.value < 0.5f)
			{
				m_attackStateTimer = attackStateTime;

				Vector3 agentOffset = transform.position + target.right * Random.Range(-5, 5);

				NavMeshHit navMeshPosition;

				if(NavMesh.SamplePosition(agentOffset, out navMeshPosition, 10f, m_defaultNavMeshLayer))
				{
					m_agent.SetDestination(navMeshPosition.position);
				}
			}
			else
			{
				ExitState_Guard(EnterState_FollowPlayer);
			}

			//If player is no longer visible, move towards player
			if(!CanSeePlayer() || PlayerDistance > maxAttackDistance)
			{
				ExitState_Guard(EnterState_FollowPlayer);
			}

			if(PlayerDistance <= meleeAttackDistance)
			{
				ExitState_Guard(EnterState_Attack);
			}
		}

		//switch to hit after guard so guard animation is played for a short while
		if(m_hit && healthScript.CurImpactThreshold <= 0)
		{
			ExitState_Guard(EnterState_Hit);
		}
	}

	private void ExitState_Guard(HandleState targetState)
	{
		headLook.enabled = false;

		m_agent.updateRotation = true;
		m_animationScript.SetAimMode(false);

		m_stateHandler = targetState;
	}
    #endregion



    #region Follow Player State
    private void EnterState_FollowPlayer()
    {
	    m_agent.Stop();
        // The path is set once here and refreshed in State_FollowPlayer only when the agent
        // reaches its destination, so a moving target is chased in steps.
        m_agent.SetDestination(GetCurrentTarget().position);

	    m_stateHandler = State_FollowPlayer;
    }

    private void State_FollowPlayer()
    {
	    Transform target = GetCurrentTarget();

	    if(CanSeePlayer())
        {
            //If player is visible and close, guard them
            if (Vector3.Distance(target.position, transform.position) <= minAttackDistance)
            {
                ExitState_FollowPlayer(EnterState_Guard);
            }
			else if(Vector3.Distance(target.position, transform.position) <= meleeAttackDistance)
			{
				ExitState_FollowPlayer(EnterState_Attack);
			}
        }

		//If destination is reached, update agent target to player
        if(m_agent.remainingDistance <= m_agent.stoppingDistance)
        {
            m_agent.SetDestination(target.position);
        }

		//othewise switch to hit when impact threshold is cleared
		if(m_hit && healthScript.CurImpactThreshold <= 0)
		{
			ExitState_FollowPlayer(EnterState_Hit);
		}
    }

    private void ExitState_FollowPlayer(HandleState targetState)
    {
        m_stateHandler = targetState;
    }
    #endregion



    #region Flee State
    private void EnterState_Flee()
    {
		Transform target = GetCurrentTarget();

	    m_agent.Stop();

        // The flee point lies on the line away from the target, far enough to bring the granny to
        // maxAttackDistance from the player. With maxAttackDistance 15 and the player 6 units
        // away, it aims 9 units back and samples the navmesh within 9 units. If no navmesh point
        // is found, it guards instead.
        float fleeDistance = maxAttackDistance - Vector3.Distance(transform.position, m_playerTransform.position);
            Vector3 fleeOffset = transform.position - ((target.position - transform.position).normalized * fleeDistance);

            NavMeshHit navHit;

            if (NavMesh.SamplePosition(fleeOffset, out navHit, fleeDistance, m_defaultNavMeshLayer))
            {
                m_agent.SetDestination(navHit.position);
            }
            else
            {
                m_stateHandler = EnterState_Guard;
                return;
            }

        m_stateHandler = State_Flee;
    }

    private void State_Flee()
    {
        //If reached flee state, then switch between guard or follow
        if (m_agent.remainingDistance <= m_agent.stoppingDistance)
        {
            if (CanSeePlayer())
            {
                ExitState_Flee(EnterState_Guard);
            }
            else
            {
                ExitState_Flee(EnterState_FollowPlayer);
            }
        }

		//If hit, block flee and switch to hit
		if(m_hit && healthScript.CurImpactThreshold <= 0)
		{
			ExitState_Flee(EnterState_Hit);
		}
    }

    private void ExitState_Flee(HandleState targetState)
    {
	    m_agent.Stop();

        m_stateHandler = targetState;
    }
    #endregion



    #region Hit State
    private void EnterState_Hit()
    {
	    m_agent.Stop();

        // A flinch lasts 0.2 seconds. m_hit is cleared here so that another hit during the flinch
        // sets it again and State_Hit can extend the flinch.
        m_hitTimer = 0.2f;

        m_animationScript.SetHitAnimation(true);

        m_agent.updateRotation = false;

	    // A hit voice line only starts if nothing is already being said, so rapid hits do not cut
	    // each other off; hitVoiceClips must not be empty.
	    if(!speechAudio.isPlaying)
	    {
		    speechAudio.clip = hitVoiceClips[Random.Range(0, hitVoiceClips.Length)];

		    speechAudio.Play();
	    }

		m_hit = false;

		m_stateHandler = State_Hit;
    }

	private void State_Hit()
    {
	    if(m_hitTimer <= 0)
        {
            //If not flinching, switch to guard or follow mode
            if(!m_hit)
            {
                if (CanSeePlayer())
                {
                    ExitState_Hit(EnterState_Guard);
                }
                else
                {
                    ExitState_Hit(EnterState_FollowPlayer);
                }
            }
            //if still hit conintue to stay in stateHandle
            //set new timer incase hits are applied quickly
            else
            {
                m_hitTimer = 0.2f;
                m_hit = false;

                m_animationScript.SetHitAnimation(true);
            }

        }

	    Transform target = GetCurrentTarget();

	    Quaternion lookRotation = Quaternion.LookRotation(target.position - transform.position);

	    transform.rotation =
		    Quaternion.Slerp(transform.rotation, lookRotation, 5 * Time.deltaTime);

	    // The timer runs down after the check, so the flinch ends on the first frame that begins
	    // with it at or below zero.
	    m_hitTimer -= Time.deltaTime;
    }

    private void ExitState_Hit(HandleState targetState)
    {
	    m_agent.Stop();

	    // Clears the animation, hit direction and flag so the next state does not see the old hit.
	    m_animationScript.SetHitAnimation(false);

	    m_animationScript.ResetActionState();

        m_hitDirection = Vector3.zero;
        m_hit = false;

		m_agent.updateRotation = true;

        m_stateHandler = targetState;
    }
    #endregion



    #region Attack State
    private void EnterState_Attack()
    {
	    m_agent.Stop();

	    m_stateHandler = State_Attack;
    }

    private void State_Attack()
    {
	    Transform target = GetCurrentTarget();

	    Quaternion lookRotation = Quaternion.LookRotation(target.position - transform.position);

	    transform.rotation =
		    Quaternion.Slerp(transform.rotation, lookRotation, meleeAttackRotationSpeed * Time.deltaTime);

        if(m_hit && healthScript.CurImpactThreshold <= 0)
        {
            ExitState_Attack(EnterState_Hit);
        }

        // m_meleeAttackDone is true only on the frame a new swing starts, so the range and
        // visibility check runs once per swing. On that frame, staying in range turns the melee
        // animation off for one frame and clears the flag so the swing continues.
        if(!m_meleeAttackDone)
        {
            m_animationScript.SetMeleeAnimation(true);

            MeleeAttackPlayer();
        }
        else if(!CanSeePlayer() || Vector3.Distance(target.position, transform.position) > meleeAttackDistance)
        {
            ExitState_Attack(EnterState_FollowPlayer);
        }
        else
        {
            m_animationScript.SetMeleeAnimation(false);

            m_meleeAttackDone = false;
        }
    }

    private void ExitState_Attack(HandleState targetState)
    {
        m_animationScript.SetMeleeAnimation(false);

        m_stateHandler = targetState;
    }
    #endregion



    public override void SetIdle()
    {
        base.SetIdle();

        // The action state is reset before the Enter step so no aim, melee or hit animation
        // carries over.
        m_animationScript.ResetActionState();

        m_stateHandler = EnterState_Idle;
    }



    public override void Spawn(Enemy_Spawner currentSpawner)
	{
		base.Spawn(currentSpawner);

		m_animationScript.ResetActionState();

		m_stateHandler = EnterState_Spawn;
	}



    protected override bool CanSeePlayer()
    {
	    Transform target = GetCurrentTarget();

	    //Calculate if can see player
		if (!Physics.Linecast(transform.position, target.position, visibilityLayers))
		{
			if (Vector3.Angle(transform.forward, target.transform.position - transform.position) < 120f && target.gameObject.activeInHierarchy)
			{
				return true;
			}
		}

		return false;
    }



    protected override void SetHit(Vector3 hitDirection)
    {
        base.SetHit(hitDirection);
    }

	private void HandlePlayerHit()
	{
		m_playerHit = true;
	}

    private void MeleeAttackPlayer()
    {
        // A swing starts once the timer has run out: the timer is reset to meleeAttackTime,
        // m_meleeAttackDone is raised and the hit guard is cleared.
        if(m_meleeAttackTimer <= 0)
        {
            m_meleeAttackTimer = meleeAttackTime;
            m_meleeAttackDone = true;
            m_playerHit = false;
        }

		Transform target = GetCurrentTarget();

        m_meleeAttackTimer -= Time.deltaTime;

        // Damage lands at most once per swing, from the first frame the timer reaches its halfway
        // point. With meleeAttackTime 1, a swing starts at 1, the blow can land once the timer
        // falls to 0.5, and the next swing starts after it passes 0. The target must then be
        // within meleeAttackDistance and 90 degrees of forward.
        if (m_meleeAttackTimer <= meleeAttackTime / 2 && !m_playerHit)
        {
			if(Vector3.Distance(target.position, transform.position) <= meleeAttackDistance && Vector3.Angle(transform.forward, target.position - transform.position) < 90f)
			{
				// The player is damaged through its Player_Tutorial_Health component, with
				// attacker position, hit point and direction set first, plus a camera shake. Any
				// other target takes the same meleeDamage through its enemyList entry.
				if(target == Player_Health.Instance.transform)
				{
					Player_Health.Instance.GetComponent<Player_Tutorial_Health>().attackerPos = transform.position;
					Player_Health.Instance.GetComponent<Player_Tutorial_Health>().hitPoint = transform.position;
					Player_Health.Instance.GetComponent<Player_Tutorial_Health>().hitDirection = target.position - transform.position;
					Player_Health.Instance.GetComponent<Player_Tutorial_Health>().SetDamage(meleeDamage);
					TP_Camera.Instance.StartShake(0.2f, 0.5f);
				}
				else
				{
					for(int i = 0; i < enemyList.Length; i++)
					{
						if(target == enemyList[i].transform)
						{
							enemyList[i].SetDamage(meleeDamage, true);
						}
					}
				}

				// The hit sound plays for either kind of target; meleeHitClips must not be empty.
				meleeHitAudio.clip = meleeHitClips[Random.Range(0, meleeHitClips.Length)];

				meleeHitAudio.Play();

				m_playerHit = true;
			}
		}

    }



	private Transform GetCurrentTarget()
    {
		// Picks the nearest enemyList entry whose CurHealth is above 0. The 999 start means
		// entries farther than 999 units are ignored, and the <= test lets a later entry win a
		// tie. With living entries at 4 and 7 units it returns the one at 4; if none is alive it
		// returns the player.
		Transform target = null;
		float distance = 999f;

		for(int i = 0; i < enemyList.Length; i++)
		{
			if(enemyList[i].CurHealth > 0 && Vector3.Distance(enemyList[i].transform.position, transform.position) <= distance)
			{
				target = enemyList[i].transform;

				distance = Vector3.Distance(target.position, transform.position);
			}
		}

		if(target == null)
		{
			target = m_playerTransform;
		}

        return target;
    }
}
