/*
 * Enemy gun for the chopper scene that, at most once per fire interval, aims a tracer at the
 * player, plays the fire sound and damages playerHealth. FireWeapon records the frame of each
 * shot. LateUpdate shows both muzzle flash meshes with a random scale and roll only on that frame
 * and hides them on every other frame.
 */
using UnityEngine;

public class Enemy_ChopperScene_WeaponBase : MonoBehaviour
{
    public Transform rotateMuzzleFlash;
    public Transform scaleMuzzleFlash;
    public ParticleSystem tracerParticles;
    public AudioSource fireAudio;

    public int damage = 1;
    public int fireRatePerMinute = 300;

    [HideInInspector]
    public Chopper_Health playerHealth;

    int m_lastFrameShot;

    float m_muzzleFlashScale;
    Vector3 m_muzzleFlashEuler;
    float m_fireRate;
    float m_fireRateTimer;
    MeshRenderer[] m_muzzleFlashes;

    void Awake()
    {
        // Seconds between shots; 300 per minute gives 0.2 s.
        m_fireRate = 60f / fireRatePerMinute;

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
    }

    void Update()
    {

    }

    void LateUpdate()
    {
        if (m_lastFrameShot == Time.frameCount)
        {
            scaleMuzzleFlash.localScale = Vector3.one * (m_muzzleFlashScale * UnityEngine.Random.Range(0.7f, 1.3f));
            // Each shot rolls the flash by a random whole number of degrees from 0 to 358 on top
            // of its starting angles.
            rotateMuzzleFlash.localEulerAngles = m_muzzleFlashEuler + Vector3.forward * UnityEngine.Random.Range(0, 359);

            for (int i = 0; i < m_muzzleFlashes.Length; i++)
            {
                m_muzzleFlashes[i].enabled = true;
            }
        }
        else
        {
            for (int i = 0; i < m_muzzleFlashes.Length; i++)
            {
                m_muzzleFlashes[i].enabled = false;
            }
        }
    }

    public virtual void FireWeapon()
    {
        if (m_fireRateTimer <= 0f)
        {
            tracerParticles.transform.LookAt(playerHealth.transform);
            tracerParticles.Emit(1);
            fireAudio.Play();
            playerHealth.SetDamage(damage);

            m_lastFrameShot = Time.frameCount;

            m_fireRateTimer = m_fireRate;
        }
        // The timer counts down only while FireWeapon is being called, so time spent not firing
        // does not store up a ready shot.
        m_fireRateTimer -= Time.deltaTime;
    }
}
