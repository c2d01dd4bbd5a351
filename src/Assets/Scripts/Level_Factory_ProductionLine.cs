/*
 * A destructible production line that takes damage and raises events on damage, destruction and
 * full repair. Awake adds it once to the level manager's shared destructible list, creating the
 * list if needed. Init sets full health and restarts the animation, audio and working particles.
 * Kill switches everything to the wrecked state with an explosion and an event, while Disable does
 * the same without either. After Kill, Update winds the animation down to a stop over
 * animSlowDownTime.
 */
using UnityEngine;

public class Level_Factory_ProductionLine : MonoBehaviour, IDestructible 
{
    public Collider hitBox;

    public AudioSource enabledAudio;
    public MeshRenderer normalMesh;
    public MeshRenderer destroyedMesh;
    public ParticleSystem[] enabledParticles;
    public ParticleSystem[] disabledParticles;
    public Transform[] repairPositions;
    public Transform explosionPosition;
    public Animation animator;

    public int maxHealth = 100;
    public float animSlowDownTime = 2.0f;

    private int m_curHealth;
    private Vector3 m_hitPos;
    private Transform m_explosion;
    private bool m_destroyed;

    private float m_animSlowDownTimer;

    public event DestroyedEventHandler onDestroyed;
    public event DestroyedEventHandler onDamaged;
    public event RepairedEventHandler onRepaired;

    public int CurHealth
    {
        get { return m_curHealth; }
    }

    public bool Destroyed
    {
        get { return m_destroyed; }
    }

    // Unity callbacks
    void Awake()
    {
        if (Level_Manager.destructibles == null)
        {
            Level_Manager.destructibles = new System.Collections.Generic.List<IDestructible>();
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

    void OnDestroy()
    {

    }

    void Start()
    {

    }

    void Update()
    {
        // slow the animation down until it stops
        if (m_destroyed && animator.isPlaying)
        {
            if (m_animSlowDownTimer <= 0.0f)
            {
                animator.Stop();
            }

            // Mathf.Lerp clamps t to 0–1. With animSlowDownTime 2, speed is 1 at the kill, 0.5
            // after one second and 0 at two seconds, when Stop is called on the next frame.
            animator[animator.clip.name].speed = Mathf.Lerp(0.0f, 1.0f, m_animSlowDownTimer / animSlowDownTime);

            m_animSlowDownTimer -= Time.deltaTime;
        }
    }

    // defines a delegate that will be called when destroyed or damaged
    public delegate void DestroyedEventHandler(Level_Factory_ProductionLine productionLine);
    public delegate void RepairedEventHandler();

    // IDestructible functions
    public void SetDamage(int damage)
    {
        // Hits are ignored while the component is disabled, as the objective keeps it until the
        // player starts the lines, and once destroyed.
        if (!enabled || m_destroyed)
            return;

        m_curHealth -= damage;

        // clamp the damage amount
        if (m_curHealth > maxHealth)
        {
            m_curHealth = maxHealth;
        }

        // check for kill
        if (m_curHealth < 0)
        {
            Kill();
        }
        else
        {
            OnDamaged(this);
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

    // delegate functions
    void OnDamaged(Level_Factory_ProductionLine productionLine)
    {
        if (onDamaged != null)
        {
            onDamaged(productionLine);
        }
    }

    void OnDestroyed(Level_Factory_ProductionLine productionLine)
    {
        if (onDestroyed != null)
        {
            onDestroyed(productionLine);
        }
    }

    void OnRepaired()
    {
        if (onRepaired != null)
        {
            onRepaired();
        }
    }

    // reset the production line
    public void Init()
    {                        
        m_curHealth = maxHealth;
        normalMesh.enabled = true;
        destroyedMesh.enabled = false;

        enabledAudio.Play();

        for (int i = 0; i < enabledParticles.Length; ++i)
        {
            enabledParticles[i].Play();
        }

        for (int i = 0; i < disabledParticles.Length; ++i)
        {
            disabledParticles[i].Stop();
        }

        // Speed is reset because a previous Kill may have slowed it to zero.
        animator[animator.clip.name].speed = 1.0f;
        animator.Play();

        m_destroyed = false;
    }

    // disable the production line and hide the main mesh
    public void Disable()
    {
        normalMesh.enabled = false;
        destroyedMesh.enabled = true;

        // turn off sounds and particles
        enabledAudio.Stop();

        for (int i = 0; i < enabledParticles.Length; ++i)
        {
            enabledParticles[i].Stop();
        }

        for (int i = 0; i < disabledParticles.Length; ++i)
        {
            disabledParticles[i].Play();
        }

        // Stops the animation at once, without the gradual slowdown Kill starts, and raises no
        // event.
        animator[animator.clip.name].speed = 1.0f;
        animator.Stop();
        m_destroyed = true;
    }

    public void Repair(int amount)
    {        
        // Repairs are ignored once destroyed. Every call that brings health to maxHealth or above
        // clamps it and raises onRepaired, even if the line was already full.
        if (!m_destroyed)
        {
            m_curHealth += amount;

            if (m_curHealth >= maxHealth)
            {
                m_curHealth = maxHealth;
                OnRepaired();
            }
        }
    }

    // helper functions
    void Kill()
    {
        // search for available explosion
        for (int i = 0; i < Level_Manager.explosions.Length; ++i)
        {
            // Takes the first inactive explosion from the level manager's pool and places it at
            // explosionPosition; if all are active, no explosion appears.
            if (!Level_Manager.explosions[i].gameObject.activeInHierarchy)
            {
                m_explosion = Level_Manager.explosions[i].transform;
                m_explosion.position = explosionPosition.position;
                m_explosion.rotation = explosionPosition.rotation;
                Level_Manager.explosions[i].gameObject.SetActive(true);
                break;
            }
        }
        
        m_animSlowDownTimer = animSlowDownTime;
        m_destroyed = true;
        // onDestroyed fires after m_destroyed is set but before the particles, audio and meshes
        // change.
        OnDestroyed(this);

        for (int i = 0; i < enabledParticles.Length; ++i)
        {
            enabledParticles[i].Stop();
        }

        for (int i = 0; i < disabledParticles.Length; ++i)
        {
            disabledParticles[i].Play();
        }

        enabledAudio.Stop();

        normalMesh.enabled = false;
        destroyedMesh.enabled = true;
    }
}
