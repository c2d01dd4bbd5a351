/*
 * Runs a boss fight as a state machine: a delegate field holds the current state, and Update calls
 * it each frame once the fly-in cutscene reports finished. Each hoverStates entry is one phase
 * with its own gunner. In hover, the chopper runs that gunner, and when the player comes within 5
 * units of the hover point it lunges at them and plays a melee attack. Killing the gunner moves to
 * the next phase through a move animation, or after the last phase to a killed state that spawns a
 * pooled explosion, opens the door and deactivates the boss. Player respawn resets all gunners and
 * restarts from the first phase.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Enemy_Boss_Chopper_Controller : MonoBehaviour {

    /// <summary>
    /// The current state is one of these delegates. Each Enter method sets up a phase and then
    /// swaps in its per-frame State method, so the setup runs once per entry.
    /// </summary>
    public delegate void State();

    /// <summary>
    /// Data for one phase: the clips the animator plays, the gunner whose health and controller
    /// drive the phase, and the longest time a melee lunge may take.
    /// </summary>
    [System.Serializable]
    public class HoverState
    {
        public AnimationClip hoverClip;
        public AnimationClip moveClip;
        public AnimationClip meleeClip;

        public Enemy_Boss_Chopper_GunnerHealth targetable;
        public Enemy_Boss_Chopper_GunnerController controller;

        public float moveToMeleeTime = 3;
    }

    #region Attributes

    public Enemy_Boss_Chopper_Animator chopperAnimator;
    public Transform chopperTransform;

    public float explosionDelay = 5.0f;
    public Transform explosionPosition;

    public Enemy_Boss_Chopper_FlyInCutscene flyInCutscene;
    public Level_Room room;

    public Transform playerTransform;

    public Image healthBar;
    public Image healthFrame;

    public HoverState[] hoverStates;
    public Transform hoverPosition;

    public ParticleSystem dustParticles;

    public float meleeHitRadius = 3.0f;

    private State m_handleState;
    /// <summary>
    /// Index into hoverStates. It equals hoverStates.Length once every gunner is dead, which is why
    /// LateUpdate and State_Hover check the bound.
    /// </summary>
    private int m_curHoverPosID;
    /// <summary>
    /// Lets the move state end even if the animator never reports MoveFinished.
    /// </summary>
    private float m_moveFailsafeTimer;
    private float m_explosionTimer;

    /// <summary>
    /// The player's position when the lunge began, with its height set to the chopper's so the
    /// lunge stays horizontal.
    /// </summary>
    private Vector3 m_meleeTargetPos;
    /// <summary>
    /// Countdown between melee damage checks: one third of the melee clip length, reset after each
    /// check.
    /// </summary>
    private float m_meleeTimer;
    private float m_moveToMeleeTimer;

    private bool m_inMelee;
    private bool m_meleePlayed;

    private int m_curHealth;
    private int m_maxHealth;

    private int m_floorLayer;

    private Transform m_explosion;

    #endregion

    // Use this for initialization
    void Awake ()
    {
        m_handleState = new State(EnterState_Hover);

        healthBar.enabled = false;
        healthFrame.enabled = false;

        // Used to build the raycast mask for the dust effect, so only floor colliders count.
        m_floorLayer = LayerMask.NameToLayer("Floor");
    }

    void OnEnable()
    {
        // The death camera turning off is taken as the player respawning. OnDisable removes the
        // handler, so an inactive boss does not reset.
        Player_Health.Instance.deathCamera.onDisableCamera += HandlePlayerRespawn;
    }

    void OnDisable()
    {
        Player_Health.Instance.deathCamera.onDisableCamera -= HandlePlayerRespawn;
    }

    void OnDestroy ()
    {

    }

    void Start()
    {
        // HandlePlayerRespawn also calls Start, so this must be safe to run again. The respawn
        // handler removes the gunners from room.HealthList first, so these Add calls do not create
        // duplicates.
        chopperTransform.position = hoverPosition.position;

        foreach (var item in hoverStates)
        {
            item.targetable.SetIsTargetable(false);
            room.HealthList.Add(item.targetable);
            Level_Manager.Instance.SetCurrentRoom(room);
            item.controller.Init();
        }

        room.CloseDoor();

        // Reset before summing so a repeat run through respawn does not add up twice. For example,
        // three gunners with 100 health each give 300.
        m_maxHealth = 0;

        foreach (var item in hoverStates)
        {
            m_maxHealth += item.targetable.maxHealth;
        }

        m_curHealth = m_maxHealth;
    }

    // Update is called once per frame
    void Update ()
    {
        PlayDustParticles();

        // Dust follows the chopper at all times, but the fight logic waits for the cutscene to
        // finish.
        if (flyInCutscene.CutsceneFinished)
        {
            m_handleState();
        }
    }

    void LateUpdate()
    {
        if (m_curHoverPosID < hoverStates.Length)
        {
            hoverStates[m_curHoverPosID].controller.LateUpdate();
        }
    }

    void EnterState_Hover ()
    {
        // Two cases: on the first entry the bar's GameObject is inactive, while after Awake or a
        // respawn only the Image components are disabled.
        if (!healthBar.gameObject.activeInHierarchy)
        {
            healthBar.fillAmount = m_curHealth;
            healthBar.gameObject.SetActive(true);
            healthFrame.gameObject.SetActive(true);
        }

        if (!healthBar.enabled)
        {
            healthBar.fillAmount = m_curHealth;
            healthBar.enabled = true;
            healthFrame.enabled = true;
        }

        chopperAnimator.PlayHoverAnimation(hoverStates[m_curHoverPosID].hoverClip);
        // Only the current phase's gunner can be hit. The hit handler is removed again when that
        // gunner dies.
        hoverStates[m_curHoverPosID].targetable.SetIsTargetable(true);

        hoverStates[m_curHoverPosID].targetable.onHitByPlayer += HandleGunnerHit;

        m_handleState = new State(State_Hover);
    }

    void State_Hover ()
    {
        if (m_curHoverPosID < hoverStates.Length)
        {
            // A melee starts only when the player is within 5 units of the hover point, the
            // chopper has settled within 0.1 of it, and no melee is running.
            if (Vector3.Distance(playerTransform.position, hoverPosition.position) < 5.0f)
            {
                if (Vector3.Distance(chopperTransform.position, hoverPosition.position) <= 0.1f)
                {
                    if (!m_inMelee)
                    {
                        hoverStates[m_curHoverPosID].controller.StopFiring();
                        m_meleeTargetPos = playerTransform.position;
                        m_meleeTargetPos.y = chopperTransform.position.y;
                        m_meleeTimer = hoverStates[m_curHoverPosID].meleeClip.length / 3;
                        // The lunge time grows with distance, and Mathf.Lerp clamps at 5 units or
                        // more. For example, with moveToMeleeTime 3 and a distance of 2.5 the time
                        // is Lerp(0.1, 3, 0.5) = 1.55 s.
                        m_moveToMeleeTimer = Mathf.Lerp(0.1f,
                                                        hoverStates[m_curHoverPosID].moveToMeleeTime,
                                                        (chopperTransform.position - m_meleeTargetPos).magnitude / 5.0f);

                        m_inMelee = true;
                        m_meleePlayed = false;
                    }
                }
            }

            if (m_inMelee)
            {
                float dist = Vector3.Distance(chopperTransform.position, m_meleeTargetPos);
                // The lunge stops once the chopper reaches the target point or the player is
                // inside meleeHitRadius.
                if (dist > 0.1f && Vector3.Distance(chopperTransform.position, playerTransform.position) > meleeHitRadius)
                {
                    // Position is measured from the hover point with progress 1 - remaining/max. A
                    // shorter lunge therefore starts partway along: 1.55 of 3 starts about 48%
                    // along. Vector3.Lerp clamps, so a negative timer keeps the chopper at the
                    // target.
                    chopperTransform.position = Vector3.Lerp(hoverPosition.position, m_meleeTargetPos, 1 - (m_moveToMeleeTimer / hoverStates[m_curHoverPosID].moveToMeleeTime));

                    m_moveToMeleeTimer -= Time.deltaTime;
                }
                else
                {
                    if (!m_meleePlayed)
                    {
                        chopperAnimator.PlayMeleeAnimation(hoverStates[m_curHoverPosID].meleeClip);
                        m_meleePlayed = true;
                    }

                    // Each interval, a living player inside meleeHitRadius takes damage equal to
                    // their max health.
                    if (m_meleeTimer < 0.0f)
                    {
                        if (Vector3.Distance(playerTransform.position, chopperTransform.position) <= meleeHitRadius
                            && hoverStates[m_curHoverPosID].controller.playerHealth.CurHealth > 0)
                        {
                            hoverStates[m_curHoverPosID].controller.playerHealth.SetDamage(hoverStates[m_curHoverPosID].controller.playerHealth.maxHealth);
                        }

                        m_meleeTimer = hoverStates[m_curHoverPosID].meleeClip.length / 3;
                    }

                    m_meleeTimer -= Time.deltaTime;
                }

                // The animator's flag ends the melee. The else branch below then eases the chopper
                // back to the hover point.
                if (chopperAnimator.MeleeFinished)
                {
                    chopperAnimator.PlayHoverAnimation(hoverStates[m_curHoverPosID].hoverClip);
                    m_inMelee = false;
                }
            }
            else
            {
                if (Vector3.Distance(chopperTransform.position, hoverPosition.position) > 0.1f)
                {
                    // Each frame the chopper moves a deltaTime fraction of the remaining distance,
                    // so it slows as it nears the point.
                    chopperTransform.position = Vector3.Lerp(chopperTransform.position, hoverPosition.position, Time.deltaTime);
                }
                else
                {
                    if (hoverStates[m_curHoverPosID].controller.CanRotate)
                    {
                        Vector3 direction = playerTransform.position - chopperTransform.position;
                        // The height difference is dropped so the chopper only turns left or right
                        // toward the player.
                        direction.y = 0;
                        Quaternion targRot = Quaternion.LookRotation(direction);
                        chopperTransform.rotation = Quaternion.Slerp(chopperTransform.rotation, targRot, 5 * Time.deltaTime);
                    }

                    if (chopperAnimator.MeleeFinished)
                    {
                        // Cleared so a finished melee is not read as finished again the next time.
                        chopperAnimator.MeleeFinished = false;
                    }

                    // The gunner runs only while the chopper sits at the hover point and is not in
                    // melee.
                    hoverStates[m_curHoverPosID].controller.Update();

                    if (hoverStates[m_curHoverPosID].targetable.Killed)
                    {
                        hoverStates[m_curHoverPosID].controller.StopFiring();
                        hoverStates[m_curHoverPosID].targetable.onHitByPlayer -= HandleGunnerHit;

                        m_curHoverPosID++;

                        if (m_curHoverPosID < hoverStates.Length)
                        {
                            ExitState_Hover(new State(EnterState_Move));
                        }
                        else
                        {
                            ExitState_Hover(new State(EnterState_Killed));
                        }
                    }
                }
            }
        }
    }

    void ExitState_Hover (State targetState)
    {
        m_handleState = targetState;
    }

    void EnterState_Move ()
    {
        // A 5 second cap on the move animation before returning to hover.
        m_moveFailsafeTimer = 5.0f;

        chopperAnimator.PlayMoveAnimation(hoverStates[m_curHoverPosID].moveClip);
        m_handleState = new State(State_Move);
    }

    void State_Move ()
    {
        if (chopperAnimator.MoveFinished)
        {
            ExitState_Move(new State(EnterState_Hover));
        }

        if (m_moveFailsafeTimer <= 0.0f)
        {
            ExitState_Move(new State(EnterState_Hover));
        }

        m_moveFailsafeTimer -= Time.deltaTime;
    }

    void ExitState_Move (State targetState)
    {
        m_handleState = targetState;
    }

    void EnterState_Killed()
    {
        healthBar.enabled = false;
        healthFrame.enabled = false;

        chopperAnimator.PlayKilledAnimation();
        // The same field delays both the explosion and the boss's removal.
        m_explosionTimer = explosionDelay;
        m_handleState = new State(State_Killed);
    }

    void State_Killed ()
    {
        if (m_explosionTimer <= 0.0f)
        {
            // The first inactive pooled explosion is reused. If all are active, none is shown, but
            // the door still opens and the boss is still removed.
            for (int i = 0; i < Level_Manager.explosions.Length; i++)
            {
                if (!Level_Manager.explosions[i].gameObject.activeInHierarchy)
                {
                    m_explosion = Level_Manager.explosions[i].transform;

                    m_explosion.position = explosionPosition.position;
                    m_explosion.rotation = explosionPosition.rotation;
                    Level_Manager.explosions[i].gameObject.SetActive(true);

                    break;
                }
            }

            m_explosionTimer = explosionDelay;
            room.OpenDoor();
            // Deactivating runs OnDisable, which removes the respawn handler.
            gameObject.SetActive(false);
        }

        m_explosionTimer -= Time.deltaTime;
    }

    void ExitState_Killed(State targetState)
    {
        
    }

    void PlayDustParticles ()
    {
        RaycastHit hit;
        // A downward ray of 5 units hits only the floor layer. Dust sits at the hit point and
        // stops when the chopper is higher than that.
        if (Physics.Raycast(chopperTransform.position, -Vector3.up, out hit, 5, 1 << m_floorLayer))
        {
            dustParticles.transform.position = hit.point;
        }
        else
        {
            StopDustParticles();
            return;
        }

        if (!dustParticles.isPlaying)
        {
            dustParticles.Play();
        }
    }

    void StopDustParticles ()
    {
        dustParticles.Stop();
    }

    private void HandleGunnerHit(Vector3 pos)
    {
        // Boss health is recomputed as the sum of every gunner's current health. For example, 150
        // of 300 gives a fill of 0.5.
        m_curHealth = 0;

        for (int i = 0; i < hoverStates.Length; i++)
        {
            m_curHealth += hoverStates[i].targetable.CurHealth;
        }

        healthBar.fillAmount = (float)m_curHealth / (float)m_maxHealth;
    }

    void HandlePlayerRespawn()
    {
        // Every phase restarts from the first gunner, and any melee in progress is dropped.
        m_curHoverPosID = 0;
        m_inMelee = false;

        for (int i = 0; i < hoverStates.Length; i++)
        {
            hoverStates[i].targetable.Spawn();
            hoverStates[i].targetable.SetIsTargetable(false);
            if (room.HealthList.Contains(hoverStates[i].targetable))
            {
                room.HealthList.Remove(hoverStates[i].targetable);
            }
        }

        healthBar.enabled = false;
        healthFrame.enabled = false;

        // Runs setup again: the chopper returns to the hover point, gunners are re-added to the
        // room, max health is summed again and the door closes.
        Start();

        // Going back through EnterState_Hover shows the health bar again and makes the first
        // gunner targetable.
        m_handleState = new State(EnterState_Hover);
    }

}
