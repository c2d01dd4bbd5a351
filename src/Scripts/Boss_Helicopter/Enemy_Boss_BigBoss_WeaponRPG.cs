/*
 * Fires the boss's rockets from a fixed pool in round-robin order, at a rate held as seconds per
 * shot. If no projectiles are assigned, Awake builds a pool of 10 from the prefab, then detaches
 * and deactivates each rocket. A caller invokes FireWeapon every frame, which fires when the timer
 * runs out. Projectiles report player hits through OnPlayerHit, which raises onPlayerHitEvent.
 */
using UnityEngine;

public class Enemy_Boss_BigBoss_WeaponRPG : MonoBehaviour 
{
    public delegate void PlayerHitDlelegate();

    public Transform muzzle;
    public Enemy_Boss_BigBoss_RPGProjectile[] projectiles;
    public int minFireRatePerMinute = 60;
    public int maxFireRatePerMinute = 240;
    public float aimAngle = 90.0f;
    public GameObject projectilePrefab;

    int m_currentProjectileID;

    float m_fireRate;
    float m_fireRateTimer;

    AudioSource m_fireAudio;

    public event PlayerHitDlelegate onPlayerHitEvent;

    void Awake()
    {
        m_fireAudio = GetComponent<AudioSource>();

        if (projectiles == null || projectiles.Length == 0)
        {
            // With 10 rockets, an 11th shot reuses the oldest one, and FireProjectile resets it
            // even if it is still in flight.
            int numProjectiles = 10;
            projectiles = new Enemy_Boss_BigBoss_RPGProjectile[numProjectiles];

            for (int i = 0; i < numProjectiles; ++i)
            {
                GameObject projectileGO = Instantiate(projectilePrefab, transform.position, transform.rotation) as GameObject;
                projectileGO.name = "Big Boss rocket " + i;
                projectiles[i] = projectileGO.GetComponent<Enemy_Boss_BigBoss_RPGProjectile>();
                projectiles[i].owner = this;
            }
        }

        foreach (Enemy_Boss_BigBoss_RPGProjectile projectile in projectiles)
        {
            // Detached so that rockets fly independently of the boss's transform.
            projectile.transform.parent = null;
            projectile.gameObject.SetActive(false);
        }

        m_currentProjectileID = 0;
        SetFireRate(minFireRatePerMinute);
        // The timer starts full, so the first shot comes one interval after the weapon is created:
        // 1 second at 60 shots per minute.
        m_fireRateTimer = m_fireRate;
    }

    void OnEnable()
    {

    }

    void OnDisable()
    {

    }

    void Start()
    {

    }

    void OnDestroy()
    {

    }
    
    void Update()
    {

    }

    public void FireWeapon(Transform target)
    {
        // The timer is decremented on every call, including the call that fires.
        if (m_fireRateTimer <= 0)
        {
            projectiles[m_currentProjectileID].FireProjectile(muzzle.position, muzzle.forward, muzzle.rotation, target);
            m_currentProjectileID++;

            if (m_currentProjectileID >= projectiles.Length)
            {
                m_currentProjectileID = 0;
            }

            // The launch sound is not restarted while it is still playing.
            if (!m_fireAudio.isPlaying)
            {
                m_fireAudio.Play();
            }

            m_fireRateTimer = m_fireRate;
        }

        m_fireRateTimer -= Time.deltaTime;
    }

    void StopFire()
    {
        // Setting the timer to 0 lets the next FireWeapon call fire at once.
        m_fireRateTimer = 0;
    }
    public void SetTarget(Vector3 target)
    {
     
    }

    public void OnPlayerHit()
    {
        // The event is null when there are no subscribers.
        if (onPlayerHitEvent != null)
        {
            onPlayerHitEvent();
        }
    }

    public void SetFireRate(int fireRatePerMinute)
    {
        // Converts shots per minute to seconds per shot: 60 gives 1 second and 240 gives 0.25.
        // Float division by 0 gives infinity, so the timer would never expire.
        m_fireRate = 60f /fireRatePerMinute;
    }
}
