/*
 * Runs the boss fight as a state machine held in the m_handleState delegate, which Update calls
 * once per frame. Each EnterState_ method sets up a phase and points the delegate at its per-frame
 * State_ method. Each ExitState_ method tears the phase down and points the delegate at the next
 * EnterState_, so the new phase starts on the following frame. In the minigun phase the boss
 * guards while the player destroys lasers, with a repair walk to the generator between lasers.
 * After the last laser it jumps along a ballistic arc to jumpPosition and switches to the RPG with
 * a health bar, and a player respawn resets everything back to idle.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (NavMeshAgent))]
public class Enemy_Boss_BigBoss_Controller : MonoBehaviour
{
    public Enemy_Boss_BigBoss_Animator bossAnimator;
    public int attackCyclesToRepair = 10;
    /// <summary>
    /// Seconds spent repairing, counted only after the boss has reached the generator.
    /// </summary>
    public float repairTime = 2f;
    /// <summary>
    /// Delay in seconds passed to PlayDelayed each time the repair sound is restarted.
    /// </summary>
    public float repairAudioDelay = 0.15f;
    public Enemy_Boss_BigBoss_Health healthScript;
    public Enemy_Boss_BigBoss_WeaponRPG rpg;
    public Enemy_Boss_BigBoss_WeaponMinigun minigun;

    public Image healthBar;
    public Image healthFrame;
    
    public AudioSource repairAudio;
    
    public Transform guardPosition;
    public Transform jumpPosition;
    public Transform jumpFromPos;

    public HeadLookController headlook;

    public Transform generator;
    public ParticleSystem[] generatorExplosionParticles;

    /// <summary>
    /// Start and HandlePlayerRespawn index element 0, so this array must not be empty.
    /// </summary>
    public Level_Skytek_DeathRay[] lasers;

    public ParticleSystem[] jetpackParticles;
    public AudioSource jetpackAudio;


    public Audio_BigBoss_TauntController tauntController;

    /// <summary>
    /// Layers whose colliders block line of sight in CanSeePlayer.
    /// </summary>
    public LayerMask visibilityLayers;

    /// <summary>
    /// Method run each frame by Update; the enter and exit methods swap it to move between phases.
    /// </summary>
    private State m_handleState;
    private NavMeshAgent m_agent;
    /// <summary>
    /// Index into lasers of the laser the player is meant to destroy; that laser's health decides
    /// when the minigun phase ends.
    /// </summary>
    private int m_curLaserID;
    /// <summary>
    /// Seconds of repair left; it only counts down while the agent has arrived at the generator.
    /// </summary>
    private float m_repairTimer;
    private Transform m_transform;
    private Transform m_player;
    private Rigidbody m_rigidbody;
    private bool m_deathRaySet;

    /// <summary>
    /// Layer index, shifted into a mask for the landing raycast in State_Jump.
    /// </summary>
    private int m_floorLayer;

    /// <summary>
    /// States
    /// </summary>
    public delegate void State();
    
    void Awake()
    {
        // Starting on the enter method rather than State_Idle makes the first Update run the idle
        // setup.
        m_handleState = EnterState_Idle;

        m_agent = GetComponent<NavMeshAgent>();
        m_transform = transform;
        m_rigidbody = rigidbody;

        // The bar stays hidden until the RPG phase shows it.
        healthBar.enabled = false;
        healthFrame.enabled = false;

        headlook.enabled = false;

        m_floorLayer = LayerMask.NameToLayer("Floor");
    }

    void OnEnable()
    {
        // Subscribed only while enabled and removed in OnDisable, so a disabled boss is not reset
        // by the static event.
        Player_Health.onPlayerRespawn += HandlePlayerRespawn;
    }
    
    void OnDisable()
    {
        Player_Health.onPlayerRespawn -= HandlePlayerRespawn;
    }

    void OnDestroy () {
    }

	// Use this for initialization
	void Start ()
	{
	    // Player_Health.Instance must exist by Start; every turn and line-of-sight check reads
	    // m_player.
	    m_player = Player_Health.Instance.transform;

	    m_transform.position = guardPosition.position;
	    m_transform.rotation = guardPosition.rotation;

        // The boss is immune while lasers remain; only the landing in State_Jump makes it
        // targetable.
        healthScript.SetIsTargetable(false);

	    m_curLaserID = 0;
        // At first only the first laser can be damaged; after each repair, SetCurrentLaser picks
        // the next one.
        lasers[m_curLaserID].SetIsTargetable(true);

	    rpg.gameObject.SetActive(false);
	    minigun.gameObject.SetActive(true);

	    // Kinematic with no gravity, so the NavMeshAgent moves the body; FlyInTrajectory flips
	    // both settings for the jump.
	    m_rigidbody.useGravity = false;
	    m_rigidbody.isKinematic = true;

	    for (int i = 0; i < lasers.Length; i++)
	    {
	        lasers[i].EnableRay();
	    }
	}
	
    // Update is called once per frame
	void Update ()
	{
	    if (m_handleState != null)
	    {
	        m_handleState();
	    }
	}

    void EnterState_Idle()
    {
        m_handleState = State_Idle;
    }

    void State_Idle()
    {
        // A null room means the fight is not registered yet (first run, or after
        // HandlePlayerRespawn cleared it). Spawn sets the room and adds the health to it, and the
        // boss is made immune again.
        if (Level_Manager.Instance.CurrentRoom == null)
        {
            healthScript.Spawn();
            healthScript.SetIsTargetable(false);
        }

        // Leaves idle in the same frame whenever the laser index is in range.
        if (m_curLaserID < lasers.Length)
        {
            ExitState_Idle(EnterState_MinigunAttack);
        }
    }

    void ExitState_Idle(State targetState)
    {
        m_handleState = targetState;
    }

    void EnterState_MinigunAttack()
    {
        // The firing animation and head look stay on for the whole phase; the minigun fires only
        // while the player is seen.
        bossAnimator.FireWeapon(true);

        minigun.StopFire();
        headlook.enabled = true;

	    // Walks back to the guard spot; the arrival check below holds fire until it gets there.
	    m_agent.SetDestination(guardPosition.position);

	    m_handleState = State_MinigunAttack;
    }

    void State_MinigunAttack()
    {
        // Arrival test: no path left and within stopping distance. While walking, the boss neither
        // turns, fires nor checks the laser.
        if (!m_agent.hasPath && m_agent.remainingDistance <= m_agent.stoppingDistance)
        {
            Vector3 dir = m_player.position - m_transform.position;
            dir.y = 0f;

            Quaternion targetRotation = Quaternion.LookRotation(dir);
            // Slerp with t = 8 * deltaTime turns a fraction of the remaining angle each frame,
            // about 13% at 60 fps, so the turn eases out instead of snapping.
            m_transform.rotation = Quaternion.Slerp(m_transform.rotation, targetRotation, 8f * Time.deltaTime);

            if (CanSeePlayer())
            {
                headlook.target = minigun.AttackPosition;
                minigun.FireWeapon();
            }
            else
            {
                minigun.StopFire();
            }

            // The current laser is destroyed: its ray is shut and it is made immune before the
            // next phase is chosen.
            if (lasers[m_curLaserID].CurHealth <= 0)
            {
                lasers[m_curLaserID].DisableRay();
                lasers[m_curLaserID].SetIsTargetable(false);

                // With 3 lasers, index 0 or 1 leads to a repair while the generator explodes, and
                // index 2 ends the laser stage and starts the jump.
                if (m_curLaserID < lasers.Length - 1)
                {
                    for (int i = 0; i < generatorExplosionParticles.Length; i++)
                    {
                        if (!generatorExplosionParticles[i].isPlaying)
                        {
                            generatorExplosionParticles[i].Play();
                        }
                    }
                    ExitState_MinigunAttack(EnterState_Repair);
                }
                else
                {
                    // Before the jump, every ray is shut and every laser is made immune.
                    for (int i = 0; i < lasers.Length; i++)
                    {
                        lasers[i].DisableRay();
                        lasers[i].SetIsTargetable(false);
                    }
                    ExitState_MinigunAttack(EnterState_Jump);
                }
            }
        }
    }

    void ExitState_MinigunAttack(State targetState)
    {
        // Every exit from the minigun phase stops firing and releases the head look.
        bossAnimator.FireWeapon(false);

        minigun.StopFire();
        headlook.enabled = false;

        m_handleState = targetState;
    }

    void EnterState_RPGAttack()
    {
        // The bar is shown whether its object was inactive or only its Image was disabled, the way
        // Awake and HandlePlayerRespawn leave it. The fill is set before showing it.
        if (!healthBar.gameObject.activeInHierarchy)
        {
            // Float casts avoid integer division: CurHealth 30 of maxHealth 100 gives 0.3 instead
            // of 0.
            healthBar.fillAmount = (float)healthScript.CurHealth / (float)healthScript.maxHealth;
            healthBar.gameObject.SetActive(true);
            healthFrame.gameObject.SetActive(true);
        }
        if (!healthBar.enabled)
        {
            healthBar.fillAmount = (float)healthScript.CurHealth / (float)healthScript.maxHealth;
            healthBar.enabled = true;
            healthFrame.enabled = true;
        }

        m_handleState = State_RPGAttack;
    }

    void State_RPGAttack()
    {
        // Turns toward the player every frame with the same eased turn, without waiting for the
        // agent to arrive.
        Vector3 dir = m_player.position - m_transform.position;
        dir.y = 0f;

        Quaternion targetRotation = Quaternion.LookRotation(dir);
        m_transform.rotation = Quaternion.Slerp(m_transform.rotation, targetRotation, 8f * Time.deltaTime);

        // The fill is refreshed every frame because damage can arrive at any time.
        healthBar.fillAmount = (float)healthScript.CurHealth / (float)healthScript.maxHealth;

        if (CanSeePlayer())
        {
            rpg.FireWeapon(m_player);
        }
    }

    void ExitState_RPGAttack(State targetState)
    {
        m_handleState = targetState;
    }

    void EnterState_Repair()
    {
        m_agent.Stop();
        // The timer is reset on entry but counts down only after arrival.
        m_repairTimer = repairTime;

        m_agent.SetDestination(generator.position);

        m_handleState = State_Repair;

        //"Noooo!"
        tauntController.PlayTaunt(Audio_BigBoss_TauntController.BossTauntState.NoNo);
    }

    void State_Repair()
    {
        // Repair starts only on arrival at the generator, so repairTime does not include the walk.
        if (!m_agent.hasPath && m_agent.remainingDistance <= m_agent.stoppingDistance)
        {
            bossAnimator.SetRepairAnimation(true);

            // Restarted whenever it finishes, so the sound repeats for the whole repair.
            if (!repairAudio.isPlaying)
            {
                repairAudio.PlayDelayed(repairAudioDelay);
            }

            // Checked before the decrement: with repairTime 2, the boss leaves on the first frame
            // after about 2 seconds of repairing.
            if (m_repairTimer <= 0f)
            {
                bossAnimator.SetRepairAnimation(false);

                // Picks the next laser from where the player stands and switches every ray back
                // on.
                SetCurrentLaser();
                for (int i = 0; i < generatorExplosionParticles.Length; i++)
                {
                    if (generatorExplosionParticles[i].isPlaying)
                    {
                        generatorExplosionParticles[i].Stop();
                    }
                }
                ExitState_Repair(EnterState_MinigunAttack);
            }

            m_repairTimer -= Time.deltaTime;
        }
    }

    void ExitState_Repair(State targetState)
    {
        //"You can't!"
        tauntController.PlayTaunt(Audio_BigBoss_TauntController.BossTauntState.YouCannot);

        m_handleState = targetState;
    }

    void EnterState_Jump()
    {
        // Walks to the take-off point first; the jump itself starts on arrival.
        m_agent.SetDestination(jumpFromPos.position);

        m_handleState = State_Jump;
    }

    void State_Jump()
    {
        // An enabled agent means the boss is still walking to take-off. FlyInTrajectory disables
        // the agent, so later frames run the in-air branch.
        if (m_agent.enabled)
        {
            if (!m_agent.hasPath && m_agent.remainingDistance <= m_agent.stoppingDistance)
            {
                FlyInTrajectory(jumpPosition.position);

                for (int i = 0; i < jetpackParticles.Length; i++)
                {
                    if (!jetpackParticles[i].isPlaying)
                    {
                        jetpackParticles[i].Play();
                    }
                }
                if (!jetpackAudio.isPlaying)
                {
                    jetpackAudio.Play();
                }
                
                bossAnimator.DisableMoveAnim();
                bossAnimator.PlayFlyAnimation();
            }
        }
        else
        {
            // In the air the boss keeps turning horizontally toward the landing point.
            Vector3 dir = jumpPosition.position - m_transform.position;
            dir.y = 0f;

            Quaternion targetRotation = Quaternion.LookRotation(dir);
            m_transform.rotation = Quaternion.Slerp(m_transform.rotation, targetRotation, 8f*Time.deltaTime);

            RaycastHit hit;
            // Landing needs falling motion, which rules out the take-off frames, plus Floor within
            // 1 unit below the pivot.
            if (m_rigidbody.velocity.y < 0f &&
                Physics.Raycast(m_transform.position, -Vector3.up, out hit, 1f, 1 << m_floorLayer))
            {
                bossAnimator.PlayLandAnimation();
                bossAnimator.EnableMoveAnim();
                // From here the boss itself can be damaged, and the RPG replaces the minigun.
                healthScript.SetIsTargetable(true);
                minigun.gameObject.SetActive(false);
                rpg.gameObject.SetActive(true);
                ExitState_Jump(EnterState_RPGAttack);
            }
        }
    }

    void ExitState_Jump(State targetState)
    {
        for (int i = 0; i < jetpackParticles.Length; i++)
        {
            jetpackParticles[i].Stop();
        }
        if (jetpackAudio.isPlaying)
        {
            jetpackAudio.Stop();
        }

        // Hands the body back to the agent: kinematic and without gravity, as in the walking
        // phases.
        m_agent.enabled = true;
        m_rigidbody.isKinematic = true;
        m_rigidbody.useGravity = false;
        m_handleState = targetState;
    }

    bool CanSeePlayer()
    {
        // The player is visible when nothing on visibilityLayers lies between the two pivots, the
        // player is within 120 degrees of facing (a 240-degree cone), and the player object is
        // active.
        if (!Physics.Linecast(m_transform.position, m_player.position, visibilityLayers) &&
            Vector3.Angle(m_transform.forward, m_player.transform.position - m_transform.position) < 120f
            && m_player.gameObject.activeInHierarchy)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns a launch velocity. The direction is the horizontal offset tilted up by angle. The
    /// speed comes from R = v² sin(2θ) / g solved for v, with the range R lengthened by height /
    /// tan(angle).
    /// </summary>
    Vector3 GetTrajectory(Vector3 targetPos, float angle)
    {
        Vector3 dir = targetPos - m_transform.position;
        float height = dir.y;
        dir.y = 0f;

        float dist = dir.magnitude;

        float angleInRadians = angle*Mathf.Deg2Rad;

        // At 45 degrees tan is 1, so dir.y equals the horizontal distance. A level target 10 units
        // away gives speed sqrt(10 * 9.81 / 1) ≈ 9.9; a target 2 units higher makes the range 12,
        // giving about 10.85.
        dir.y = dist*Mathf.Tan(angleInRadians);
        dist += height/Mathf.Tan(angleInRadians);

        float velocity = Mathf.Sqrt(dist*Physics.gravity.magnitude/Mathf.Sin(2f*angleInRadians));

        return velocity*dir.normalized;
    }

    /// <summary>
    /// Restores the start of the fight: weapons, hidden bar, lasers with only the first targetable,
    /// stopped effects, the guard pose and walking physics.
    /// </summary>
    void HandlePlayerRespawn()
    {
        rpg.gameObject.SetActive(false);
        minigun.gameObject.SetActive(true);
        healthBar.enabled = false;
        healthFrame.enabled = false;

        // Clearing the room makes State_Idle respawn the boss health and register it again.
        Level_Manager.Instance.SetCurrentRoom(null);

        m_rigidbody.useGravity = false;
        m_rigidbody.isKinematic = true;

        for (int i = 0; i < lasers.Length; i++)
        {
            lasers[i].SetIsTargetable(false);
            lasers[i].EnableRay();
        }

        m_curLaserID = 0;
        lasers[m_curLaserID].SetIsTargetable(true);

        for (int i = 0; i < generatorExplosionParticles.Length; i++)
        {
            if (generatorExplosionParticles[i].isPlaying)
            {
                generatorExplosionParticles[i].Stop();
            }
        }

        m_transform.position = guardPosition.position;
        m_transform.rotation = guardPosition.rotation;

        for (int i = 0; i < jetpackParticles.Length; i++)
        {
            jetpackParticles[i].Stop();
        }
        m_agent.enabled = true;
        m_rigidbody.isKinematic = true;
        m_rigidbody.useGravity = false;
        // The next Update runs the idle setup.
        m_handleState = EnterState_Idle;
    }

    /// <summary>
    /// Hands the body to physics: agent off, gravity on, and a velocity change that ignores mass
    /// along a 45-degree arc toward targetPos.
    /// </summary>
    public void FlyInTrajectory(Vector3 targetPos)
    {
        m_agent.enabled = false;
        m_rigidbody.isKinematic = false;
        m_rigidbody.useGravity = true;

        m_rigidbody.AddForce(GetTrajectory(targetPos, 45f), ForceMode.VelocityChange);
    }

    /// <summary>
    /// Makes the given laser current by matching the reference; if it is not in lasers,
    /// m_curLaserID is left unchanged.
    /// </summary>
    public void HandleDeathRaySet(Level_Skytek_DeathRay deathRay)
    {
        for (int i = 0; i < lasers.Length; i++)
        {
            if (lasers[i] == deathRay)
            {
                m_curLaserID = i;
                break;
            }
        }
        m_deathRaySet = true;
    }

    /// <summary>
    /// Makes the laser whose trigger bounds contain the player targetable and every other laser
    /// immune. If several contain the player the last one wins; if none does, m_curLaserID keeps
    /// its old value.
    /// </summary>
    private void SetCurrentLaser()
    {
        for (int i = 0; i < lasers.Length; i++)
        {
            if (lasers[i].activationTrigger.bounds.Contains(m_player.position))
            {
                m_curLaserID = i;
                lasers[i].SetIsTargetable(true);
            }
            else
            {
                lasers[i].SetIsTargetable(false);
            }

            // Every ray is switched back on, including rays destroyed earlier.
            lasers[i].EnableRay();
        }
    }
}
