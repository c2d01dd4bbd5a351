/*
 * Fires pooled projectiles from the muzzle in bursts and drives a flickering muzzle flash and
 * casing particles to match. Its timers subtract Time.deltaTime on each FireWeapon call, so they
 * track real time only when it is called once per frame. FireWeapon spends one pooled projectile
 * whenever the fire-rate timer runs out, counts calls toward the burst limit, then drops into a
 * pause branch. StopFire resets the burst state. LateUpdate reads the frame stamp and firing flag
 * that FireWeapon leaves behind to show or hide the flash meshes.
 */
using UnityEngine;

public class Enemy_Boss_FlyingBigBoss_Weapon : Enemy_Weapon_Base {
    public int burstCount = 15;
    public Enemy_Projectile_Base[] projectiles;
    public GameObject projectilePrefab;
    public float burstDelay;
    public AudioSource fireAudio;
    public Transform rotateMuzzleFlash;
    public Transform scaleMuzzleFlash;
    public ParticleSystem casingParticles;

    private int m_currentProjectileID;
    private int m_lastFrameShot;
    private float m_muzzleFlashScale;
    private Vector3 m_muzzleFlashEuler;

    private float m_fireRate;
    private float m_fireRateTimer;

    private int m_burstCounter;
    private float m_burstTimer;
    private Collider[] m_hitColliders;

    private Player_Health m_playerHealth;

    private MeshRenderer[] m_muzzleFlashes;

    private bool m_isFiring;

    protected override void Awake() {
        m_muzzleFlashes = new MeshRenderer[2];
        m_muzzleFlashes[0] = rotateMuzzleFlash.GetComponent<MeshRenderer>();
        m_muzzleFlashes[1] = scaleMuzzleFlash.GetComponent<MeshRenderer>();

        // A pool is built only when none was assigned: 15 instances at the weapon's pose, each
        // told this weapon is its owner; the pool size does not depend on burstCount.
        if (projectiles == null || projectiles.Length == 0) {
            int projectileCount = 15;
            projectiles = new Enemy_Projectile_Base[projectileCount];

            for (int i = 0; i < projectileCount; i++) {
                GameObject bullet = Instantiate(projectilePrefab, transform.position, transform.rotation) as GameObject;
                bullet.name = "Enemy Pistol bullet " + i.ToString();
                projectiles[i] = bullet.GetComponent<Enemy_Projectile_Pistol>();
                projectiles[i].owner = this;
            }
        }

        // Seconds between shots; for example, 600 rounds per minute gives 60 / 600 = 0.1 s.
        m_fireRate = 60f / fireRatePerMinute;
        m_fireRateTimer = 0;
    }

    protected override void OnEnable() {}

    protected override void OnDisable() {}

    protected override void OnDestroy() {}

    protected override void Start() {
        // The authored scale and angles are kept so each frame's random jitter is applied to them
        // rather than compounding on the previous frame's values.
        m_muzzleFlashScale = scaleMuzzleFlash.localScale.x;
        m_muzzleFlashEuler = rotateMuzzleFlash.localEulerAngles;

        m_playerHealth = Player_Health.Instance;

        StopFire();
    }

    protected override void Update() {}

    void LateUpdate() {
        if (m_isFiring) {
            // The flash is re-randomised only on frames where FireWeapon ran; once enabled, the
            // meshes stay on until m_isFiring clears.
            if (m_lastFrameShot == Time.frameCount) {
                scaleMuzzleFlash.localScale = Vector3.one * (m_muzzleFlashScale * Random.Range(0.7f, 1.3f));
                // The integer overload of Random.Range excludes its upper bound, so the spin is a
                // whole number of degrees from 0 to 358.
                rotateMuzzleFlash.localEulerAngles = m_muzzleFlashEuler + Vector3.forward * Random.Range(0, 359);
                for (int i = 0; i < m_muzzleFlashes.Length; i++) {
                    m_muzzleFlashes[i].enabled = true;
                }
            }
        } else {
            // Don't show the muzzle flash and make
            // it appear to fire from a different position
            // if we aren't shooting anything in particular
            for (int i = 0; i < m_muzzleFlashes.Length; i++) {
                m_muzzleFlashes[i].enabled = false;
            }
        }
    }

    public override void FireWeapon() {
        // The counter rises on every call in this branch, not on every projectile, so with
        // burstCount 15 a burst lasts 16 calls however many shots the fire rate allows.
        if (m_burstCounter <= burstCount) {
            if (m_fireRateTimer <= 0) {
                projectiles[m_currentProjectileID].FireProjectile(muzzle.position, muzzle.forward, muzzle.rotation);
                m_currentProjectileID++;

                // Projectiles are reused round-robin, so a bullet still in flight is refired once
                // the index wraps past the end of the pool.
                if (m_currentProjectileID >= projectiles.Length) {
                    m_currentProjectileID = 0;
                }

                fireAudio.Play();

                // Set the fire rate.
                m_fireRateTimer = m_fireRate;
            }

            // The fire-rate timer only counts down while calls land in the burst branch, so it is
            // frozen during the pause.
            m_fireRateTimer -= Time.deltaTime;

            // Show our muzzle flash tricks
            m_lastFrameShot = Time.frameCount;

            if (!m_isFiring) {
                m_isFiring = true;
                casingParticles.Play();
            }

            m_burstCounter++;
        }
        else {
            // The counter is reset only when the pause timer has run out; the timer itself counts
            // down only on calls that land in this branch.
            if(m_burstTimer <= 0) {
                m_burstCounter = 0;
                m_burstTimer = burstDelay;
            }

            m_isFiring = false;
            casingParticles.Stop();

            m_burstTimer -= Time.deltaTime;
        }
    }

    public override void StopFire() {
        casingParticles.Stop();
        // Zeroing both counters means the next FireWeapon starts a fresh burst; Start calls this
        // so the weapon begins in the non-firing state.
        m_burstCounter = 0;
        m_burstTimer = 0f;
        m_isFiring = false;
    }

    public override void SetTarget(Vector3 target) {
        muzzle.LookAt(target);
    }
}
