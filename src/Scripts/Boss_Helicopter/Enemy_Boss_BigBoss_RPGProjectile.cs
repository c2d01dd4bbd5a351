/*
 * Implements a pooled homing rocket that also counts as a destructible. FireProjectile places it
 * at the muzzle, launches it and starts its particles. While in Play state, Update adds up the
 * distance travelled, wobbles the heading, turns toward the target at a rate that grows with
 * distance, sets the velocity and linecasts the frame's path for hits. DestroyProjectile places
 * the explosion and deactivates the rocket. It registers itself in the shared
 * Level_Manager.destructibles list, which both lets others damage it and lets it find the
 * destructible it struck.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(Rigidbody))]
public class Enemy_Boss_BigBoss_RPGProjectile : MonoBehaviour, IDestructible
{
    public Collider hitBox;
    [HideInInspector] public Enemy_Boss_BigBoss_WeaponRPG owner;
    public LayerMask collisionLayers;
    public int maxHealth = 50;

    public float speed = 20.0f;
    public int damage = 10;
    public float distance = 15.0f;
    public float explodeDistanceFromPlayer = 3.0f;
    public float minSeekSpeed = 30.0f;
    public float maxSeekSpeed = 90.0f;
    public Vector2 sinSpeed = new Vector2(10.0f, 5.0f);
    public Vector2 sinAmount = new Vector2(2.0f, 1.0f);

    public Level_Explosion explosion;

    public ParticleSystem trailParticles;
    public ParticleSystem flameParticles;
    [HideInInspector] public Transform target;

    Rigidbody m_rigidbody;
    Transform m_transform;

    Vector3 m_previousPosition;
    Vector3 m_firedFromPosition;

    int m_curHealth;

    /// <summary>
    /// Holds destructibles found during this frame's hit scan; damage is applied after the scan,
    /// and the queue is emptied in the same frame.
    /// </summary>
    Queue<IDestructible> m_hitDestructibles;

    float m_curSeekSpeed = 0;
    float m_curDist = 0;

    RaycastHit m_hit;
    Vector3 m_hitPos;

    /// <summary>
    /// A random phase between 0 and PI/2 for the X wobble, set on each fire.
    /// </summary>
    float m_sinTimingOffset = 0.0f;

    /// <summary>
    /// Update does nothing until FireProjectile sets this; DestroyProjectile clears it.
    /// </summary>
    bool m_fired = false;

    void Awake()
    {
        m_rigidbody = GetComponent<Rigidbody>();
        m_hitDestructibles = new Queue<IDestructible>();

        m_transform = transform;
        m_previousPosition = m_transform.position;

        // Detached so that the explosion stays active where it was placed when the rocket's own
        // GameObject is deactivated.
        explosion.transform.parent = null;
        explosion.gameObject.SetActive(false);

        // The shared list is created lazily, and the Contains check keeps a single entry per
        // projectile.
        if (Level_Manager.destructibles == null)
        {
            Level_Manager.destructibles = new List<IDestructible>();
        }
        if (!Level_Manager.destructibles.Contains(this))
        {
            Level_Manager.destructibles.Add(this);
        }
    }

    void OnEnable()
    {

    }

    void OnDisable()
    {

    }

    void Start()
    {
        if (trailParticles.isPlaying)
        {
            trailParticles.Stop();
        }
    }

    void OnDestroy()
    {

    }

    void Update()
    {
        if (Level_Manager.Instance.gameState != Level_Manager.GameState.Play)
        {
            return;
        }

        if (m_fired)
        {
            // Adds this frame's movement; m_previousPosition is updated at the end of this block.
            m_curDist += Vector3.Distance(m_previousPosition, m_transform.position);
            // Range limit: with distance 15 the rocket explodes after travelling 15 units.
            if (m_curDist > distance)
            {
                DestroyProjectile();
                return;
            }

            // Proximity fuse. DestroyProjectile deals no damage itself, so this path only places
            // and activates the explosion.
            if (Vector3.Distance(target.position, m_transform.position) <= explodeDistanceFromPlayer)
            {
                DestroyProjectile();
                return;
            }

            if (!trailParticles.isPlaying)
            {
                trailParticles.Play();
            }        

            // Turn rate in degrees per second, for example 30 to 90 over 15 units gives 60 after
            // 7.5 units.
            m_curSeekSpeed = Mathf.Lerp(minSeekSpeed, maxSeekSpeed, m_curDist / distance);

            float sx = Mathf.Sin((Time.time + m_sinTimingOffset) * sinSpeed.x) * sinAmount.x;
            // Only the X term uses the per-rocket phase, so the Y wobble is the same for all
            // rockets at a given time.
            float sy = Mathf.Cos(Time.time * sinSpeed.y) * sinAmount.y;
            Vector3 rot = new Vector3(sx, sy, 0);
            m_transform.Rotate(rot);

            // The target's position in the rocket's local space: the sign of x tells left or right
            // (yaw about up), and the sign of y tells below or above (pitch about right, where
            // positive tilts the nose down).
            Vector3 targetOffset = m_transform.InverseTransformPoint(target.position);
            if (targetOffset.x < 0)
            {
                m_transform.Rotate(-Vector3.up * m_curSeekSpeed * Time.deltaTime);
            }
            else if (targetOffset.x > 0)
            {
                m_transform.Rotate(Vector3.up * m_curSeekSpeed * Time.deltaTime);
            }
            if (targetOffset.y < 0)
            {
                m_transform.Rotate(Vector3.right * m_curSeekSpeed * Time.deltaTime);
            }
            else if (targetOffset.y > 0)
            {
                m_transform.Rotate(-Vector3.right * m_curSeekSpeed * Time.deltaTime);
            }

            // For the first 5 units the velocity also points upward, as at launch, so the rocket
            // climbs before it levels out.
            if (m_curDist < 5)
            {
                m_rigidbody.velocity = (m_transform.forward + Vector3.up) * speed;
            }
            else
            {
                m_rigidbody.velocity = m_transform.forward * speed;
            }

            // The linecast from last frame's position to the current one catches colliders the
            // rocket passed within a single frame.
            if (Physics.Linecast(m_previousPosition, m_transform.position, out m_hit, collisionLayers))
            {
                if (m_hit.collider.CompareTag("Player"))
                {
                    Player_Health.Instance.hitPoint = m_hit.point;
                    Player_Health.Instance.hitDirection = m_transform.forward;
                    Player_Health.Instance.SetDamage(damage);
                    // Lets the owning weapon raise its player-hit event.
                    owner.OnPlayerHit();
                }
                else
                {
                    // get the destructible that is been hit
                    for (int i = 0; i < Level_Manager.destructibles.Count; ++i)
                    {
                        // Looks for a match by collider across all registered destructibles, so
                        // more than one can match.
                        if (Level_Manager.destructibles[i].GetCollider() == m_hit.collider)
                        {
                            m_hitDestructibles.Enqueue(Level_Manager.destructibles[i]);
                        }
                    }
                }

                // Any hit on the collision layers ends the rocket, even if the collider belongs to
                // no registered destructible.
                DestroyProjectile();
            }

            while (m_hitDestructibles.Count > 0)
            {
                m_hitDestructibles.Dequeue().SetDamage(damage);
            }

            m_previousPosition = m_transform.position;
        }
    }

    /// <summary>
    /// Resets all flight state so that a pooled rocket can be reused.
    /// </summary>
    public void FireProjectile(Vector3 muzzlePosition, Vector3 muzzleDirection, Quaternion rotation, Transform target)
    {
        // reset for next fire
        m_previousPosition = muzzlePosition;
        m_firedFromPosition = muzzlePosition;
        m_transform.position = muzzlePosition;
        m_transform.rotation = rotation;
        this.target = target;

        m_curDist = 0.0f;
        m_curHealth = maxHealth;
        m_curSeekSpeed = minSeekSpeed;
        m_sinTimingOffset = Random.value * (Mathf.PI / 2);

        gameObject.SetActive(true);

        // Launches upward and forward, matching the climb phase in Update.
        m_rigidbody.velocity = (m_transform.forward + Vector3.up) * speed;

        trailParticles.transform.position = m_transform.position;
        // The trail rides with the rocket in flight, and DestroyProjectile detaches it. Clear
        // removes particles left from the previous flight.
        trailParticles.transform.parent = m_transform;
        trailParticles.Clear();
        if (!trailParticles.isPlaying)
        {
            trailParticles.Play();
        }

        if (!flameParticles.isPlaying)
        {
            flameParticles.Play();
        }

        m_fired = true;
    }

    public void DestroyProjectile()
    {
        explosion.transform.position = m_transform.position;
        explosion.gameObject.SetActive(true);

        trailParticles.transform.parent = null;
        if (trailParticles.isPlaying)
        {
            trailParticles.Stop();
        }

        if (flameParticles.isPlaying)
        {
            flameParticles.Stop();
        }

        // The rocket stays inactive until the weapon calls FireProjectile on it again.
        gameObject.SetActive(false);

        m_fired = false;
    }

    /// <summary>
    /// Negative damage heals up to maxHealth. The rocket is destroyed only below zero: with 50
    /// health, 50 damage leaves 0 and it survives, and 1 more destroys it.
    /// </summary>
    public void SetDamage(int damage)
    {
        m_curHealth -= damage;

        if (m_curHealth > maxHealth)
        {
            m_curHealth = maxHealth;
        }

        if (m_curHealth < 0)
        {
            DestroyProjectile();
        }
    }

    public Collider GetCollider()
    {
        return hitBox;
    }

    public void SetHitPosition(Vector3 pos)
    {
        m_hitPos = pos;
    }

    public int GetCurHealth()
    {
        return m_curHealth;
    }

    public int GetMaxHealth()
    {
        return maxHealth;
    }
}
