/*
 * Fires the boss's minigun by sweeping the aim point along a line through the player. A caller
 * invokes FireWeapon repeatedly while attacking. When the sweep timer runs out, a new sweep starts
 * from attackDistance short of the player to the same distance beyond, along the direction from
 * the muzzle, and AttackCycles goes up. Each call moves the point along the sweep, drops it to the
 * floor, jitters the aim, plays hit particles, damages the player and records the frame.
 * LateUpdate drives the audio and muzzle flash from that state, and StopFire resets it.
 */
using UnityEngine;

public class Enemy_Boss_BigBoss_WeaponMinigun : MonoBehaviour
{
    public Transform muzzle;
    public int damage = 10;
    public AudioSource fireAudio;
    public AudioClip mainClip;
    public AudioClip endClip;

    public Transform rotateMuzzleFlash;
    public Transform scaleMuzzleFlash;

    public float attackTime = 2.0f;
    public float attackDistance = 5.0f;
    public float attackRadius = 3.0f;

    public HitParticles[] hitParticles;

    public ParticleSystem tracerParticles;
    public ParticleSystem casingParticles;

    public LayerMask layersChecked;

    RaycastHit m_fireHit;

    float m_attackTimer;
    Vector3 m_fromAttackPos;
    Vector3 m_toAttackPos;
    Vector3 m_curAttackPos;

    /// <summary>
    /// Frame number of the last FireWeapon call; LateUpdate shows the flash only on that frame.
    /// </summary>
    int m_lastFrameShot = 0;

    float m_muzzleFlashScale;
    Vector3 m_muzzleFlashEuler;

    /// <summary>
    /// Round-robin index into hitParticles.
    /// </summary>
    int m_lastHitParticleID = 0;

    Collider[] m_hitColliders;
    Player_Health m_playerHealth;
    int m_playerLayer;
    int m_floorLayer;

    MeshRenderer[] m_muzzleFlashes;

    /// <summary>
    /// Set to -1 by StopFire, so the first sweep afterward makes it 0.
    /// </summary>
    int m_attackCycles = 0;

    bool m_isFiring = false;

    public int AttackCycles
    {
        get
        {
            return m_attackCycles;
        }
    }

    public Vector3 AttackPosition
    {
        get
        {
            return m_curAttackPos;
        }
    }

    void Awake()
    {
        m_muzzleFlashes = new MeshRenderer[2];
        m_muzzleFlashes[0] = rotateMuzzleFlash.GetComponent<MeshRenderer>();
        m_muzzleFlashes[1] = scaleMuzzleFlash.GetComponent<MeshRenderer>();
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
        m_muzzleFlashScale = scaleMuzzleFlash.localScale.x;
        m_muzzleFlashEuler = rotateMuzzleFlash.localEulerAngles;

        for (int i = 0; i < hitParticles.Length; ++i)
        {
            for (int j = 0; j < hitParticles[i].particles.Length; ++j)
            {
                // Detached so that hit effects stay in world space instead of following the boss.
                hitParticles[i].particles[j].transform.parent = null;
                hitParticles[i].particles[j].Stop();
            }
        }

        m_playerHealth = Player_Health.Instance;
        // Layer indices, turned into masks below with 1 << layer.
        m_playerLayer = LayerMask.NameToLayer("Player");
        m_floorLayer = LayerMask.NameToLayer("Floor");

        // Calling StopFire here puts the weapon into its idle state, with AttackCycles at -1.
        StopFire();
    }

    void Update()
    {

    }

    void LateUpdate()
    {
        if (m_isFiring)
        {
            // Loops the main clip while firing, and switches back to it if the end clip was
            // playing.
            if (!fireAudio.isPlaying || fireAudio.clip != mainClip)
            {
                fireAudio.clip = mainClip;
                fireAudio.loop = true;
                fireAudio.Play();
            }

            // LateUpdate runs after Update, so a FireWeapon call made during Update shows its
            // flash in the same frame.
            if (m_lastFrameShot == Time.frameCount)
            {
                scaleMuzzleFlash.localScale = Vector3.one * m_muzzleFlashScale * Random.Range(0.7f, 1.3f);
                // The integer overload of Random.Range gives 0 to 358 degrees.
                rotateMuzzleFlash.localEulerAngles = m_muzzleFlashEuler + Vector3.forward * Random.Range(0, 359);

                for (int i = 0; i < m_muzzleFlashes.Length; ++i)
                {
                    m_muzzleFlashes[i].enabled = true;
                }
            }
        }
        else
        {
            // The loop flag marks the main clip, so the end clip plays once and is not restarted
            // on later frames.
            if (fireAudio.isPlaying && fireAudio.loop)
            {
                fireAudio.clip = endClip;
                fireAudio.loop = false;
                fireAudio.Play();
            }

            for (int i = 0; i < m_muzzleFlashes.Length; ++i)
            {
                m_muzzleFlashes[i].enabled = false;
            }
        }
    }

    public void FireWeapon()
    {
        // A timer at or below zero starts a new sweep.
        if (m_attackTimer <= 0)
        {
            m_attackCycles++;

            m_attackTimer = attackTime;

            Vector3 toPlayer = m_playerHealth.transform.position - muzzle.position;
            toPlayer.Normalize();

            // For example, with the player at the origin, the muzzle at (0,0,-10) and
            // attackDistance 5, the sweep runs from (0,0,-5) to (0,0,5).
            m_fromAttackPos = m_playerHealth.transform.position - (toPlayer * attackDistance);
            m_toAttackPos = m_playerHealth.transform.position + (toPlayer * attackDistance);

            m_curAttackPos = m_fromAttackPos;
        }

        // The factor is 1 - timer/attackTime. With attackTime 2, the first call of a sweep uses 0,
        // and after 1 second the aim point is at the player.
        m_curAttackPos = Vector3.Lerp(m_fromAttackPos, m_toAttackPos, 1 - (m_attackTimer / attackTime));
        m_attackTimer -= Time.deltaTime;

        // set the attack position y to the floor
        if (Physics.Raycast(m_curAttackPos, -Vector3.up, out m_fireHit, 5.0f, 1 << m_floorLayer))
        {
            // If no floor lies within 5 units below the point, its height is left as it is.
            m_curAttackPos.y = m_fireHit.point.y;
        }

        // Two separate insideUnitCircle samples give independent X and Z offsets, each within plus
        // or minus attackRadius.
        Vector3 angledAttackPos = m_curAttackPos + (Vector3.right * Random.insideUnitCircle.x * attackRadius) + (Vector3.forward * Random.insideUnitCircle.y * attackRadius);
        muzzle.LookAt(angledAttackPos);

        if (!tracerParticles.isPlaying)
        {
            tracerParticles.Play();
        }

        for (int i = 0; i < hitParticles[m_lastHitParticleID].particles.Length; ++i)
        {
            hitParticles[m_lastHitParticleID].particles[i].transform.position = angledAttackPos;
            hitParticles[m_lastHitParticleID].particles[i].Play();
        }

        if (m_lastHitParticleID < hitParticles.Length -1)
        {
            m_lastHitParticleID++;
        }
        else
        {
            m_lastHitParticleID = 0;
        }

        // Checks the unjittered sweep point. The linecast below is a separate check, so one call
        // can deal damage twice.
        m_hitColliders = Physics.OverlapSphere(m_curAttackPos, attackRadius, 1 << m_playerLayer);
        for (int i = 0; i < m_hitColliders.Length; ++i)
        {
            if (m_hitColliders[i] == m_playerHealth.collider)
            {
                m_playerHealth.SetDamage(damage);
            }
        }

        if (Physics.Linecast(muzzle.position, angledAttackPos, out m_fireHit, 1 << m_playerLayer))
        {
            m_playerHealth.SetDamage(damage);
        }

        m_lastFrameShot = Time.frameCount;

        if (!m_isFiring)
        {
            m_isFiring = true;
            casingParticles.Play();
        }
    }

    public void StopFire()
    {
        // A timer of 0 makes the next FireWeapon call start a fresh sweep.
        m_attackCycles = -1;
        m_attackTimer = 0;

        for (int i = 0; i < hitParticles.Length; ++i)
        {
            for (int j = 0; j < hitParticles[i].particles.Length; ++j)
            {
                hitParticles[i].particles[j].Stop();
            }
        }

        tracerParticles.Stop();
        casingParticles.Stop();

        // With this false, LateUpdate switches to the end clip and hides the flashes.
        m_isFiring = false;
    }

    /// <summary>
    /// One set of hit particle systems; FireWeapon uses the sets in array order.
    /// </summary>
    [System.Serializable]
    public class HitParticles
    {
        public PhysicMaterial material;
        public ParticleSystem[] particles;
    }
}
