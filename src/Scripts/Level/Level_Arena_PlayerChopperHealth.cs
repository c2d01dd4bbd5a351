/*
 * Tracks the health of the helicopter the player flies in the arena, drives its health-bar UI and
 * low-health warning, and plays out its death and respawn. SetDamage lowers health only while the
 * player is inside, resets a heal delay and works out how long regeneration back to full takes.
 * Update then regenerates, pulses the warning light and, after death, counts down to the explosion
 * and ragdoll. Death also puts the on-foot player at the chopper camera and kills them.
 * HandlePlayerRespawn, hooked to both death cameras' disable events, restores full health, the
 * mesh and kinematic physics. The component registers itself in Level_Manager.destructibles so
 * other code can reach it as an IDestructible.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_Arena_PlayerChopperHealth : MonoBehaviour, IDestructible
{
    public int maxHealth = 100;
    public float healDelay = 3.0f;
    public int healRate = 20;
    public float lowHealthLightIntensity = 3.0f;
    public int lowHealthAmount = 50;
    public float lowHealthLerpTime = 0.7f;
    public float explosionDelay = 3.0f;
    public Rigidbody chopperBody;
    public Rigidbody ragdollBody;
    public Collider hitBox;
    public Collider chopperbodyCollider;
    public GameObject ragdoll;
    public GameObject meshObject;
    public Camera chopperCamera;
    public Player_DeathCamera deathCam;
    public float levelRestartTime = 5.0f;
    public AudioSource chopperFlyAudio;
    public Light lowHealthLight;
    public AudioSource lowHealthAudio;
    public GameObject[] healthBarObjects;
    public Image healthBar;
    public Image damageBar;
    public Text curHealthText;
    public ParticleSystem[] smokeParticles;
    public ParticleSystem[] explosionParticles;
    public AudioSource explosionAudio;
    public ParticleSystem dustParticles;
    public Text wastedText;

    [HideInInspector]
    public Chopper_Controller chopperController;

    /// <summary>
    /// Set to maxHealth in Start and lowered by SetDamage; regeneration in Update raises it again.
    /// </summary>
    private int m_curHealth;
    /// <summary>
    /// Seconds left before the explosion after death; set to explosionDelay and counted down in
    /// unscaled time, so Time.timeScale does not affect it.
    /// </summary>
    private float m_explosionTimer;
    private AudioListener m_mainCamListener;
    /// <summary>
    /// Time left before regeneration starts; reset to healDelay on each hit and counted down every
    /// frame, so it goes negative while healing.
    /// </summary>
    private float m_healDelayTimer;
    /// <summary>
    /// Total regeneration time worked out in SetDamage; m_healRateTimer counts down from it.
    /// </summary>
    private float m_healTime;
    private float m_healRateTimer;
    /// <summary>
    /// Position within one pulse of the low-health light, running from 0 up to lowHealthLerpTime.
    /// </summary>
    private float m_lowHealthLerpTimer;
    private bool m_hit;
    private bool m_dead;
    private bool m_exploded;
    private bool m_lowHealth;
    private Vector3 m_hitPos;

    public int CurHealth { get { return m_curHealth; } }

    public bool Dead { get { return m_dead; } }

    private void Awake()
    {
        // Cached so the chopper camera's listener can be switched off when the chopper dies.
        m_mainCamListener = chopperCamera.GetComponent<AudioListener>();

        // The shared list may not exist yet when the first destructible wakes, so whichever wakes
        // first creates it; Contains stops a second registration.
        if (Level_Manager.destructibles == null) { Level_Manager.destructibles = new System.Collections.Generic.List<IDestructible>(); }
        if (!Level_Manager.destructibles.Contains(this)) { Level_Manager.destructibles.Add(this); }

        // The ragdoll stays hidden until the chopper explodes or is destroyed.
        ragdoll.SetActive(false);
    }

    private void OnEnable()
    {
        // HandlePlayerRespawn runs when either this chopper's death camera or the player's death
        // camera is switched off; the player's one is only hooked if Player_Health.Instance exists
        // at this moment.
        deathCam.onDisableCamera += HandlePlayerRespawn;
        if (Player_Health.Instance != null)
            Player_Health.Instance.deathCamera.onDisableCamera += HandlePlayerRespawn;
    }

    private void OnDisable()
    {
        deathCam.onDisableCamera -= HandlePlayerRespawn;
        if (Player_Health.Instance != null)
            Player_Health.Instance.deathCamera.onDisableCamera -= HandlePlayerRespawn;
    }

    protected virtual void OnDestroy()
    {
    }

    private void Start()
    {
        wastedText.enabled = false;
        lowHealthLight.intensity = 0.0f;
        for (int i = 0; i < smokeParticles.Length; i++)
        {
            smokeParticles[i].Stop();
        }
        for (int i = 0; i < explosionParticles.Length; i++)
        {
            explosionParticles[i].Stop();
            // Unparenting leaves the explosion effects in world space, so they no longer follow
            // the chopper's transform.
            explosionParticles[i].transform.parent = null;
        }
        // The solid body collider is only needed once the chopper falls after death.
        chopperbodyCollider.enabled = false;

        m_curHealth = maxHealth;
    }

    private void Update()
    {
        // Regeneration waits until healDelay seconds have passed since the last hit.
        if (m_healDelayTimer <= 0.0f && !m_dead)
        {
            if (m_healRateTimer > 0.0f)
            {
                // Each frame, health moves toward maxHealth by the fraction of the heal time that
                // has passed, starting from the current, already partly healed value, and the int
                // cast truncates. Example: halfway through, health 40 of 100 becomes (int)Lerp(40,
                // 100, 0.5) = 70.
                m_curHealth = (int)Mathf.Lerp(m_curHealth, maxHealth, 1.0f - (m_healRateTimer / m_healTime));
                healthBar.fillAmount = (float)m_curHealth / (float)maxHealth;
                curHealthText.text = m_curHealth.ToString();
                m_healRateTimer -= Time.deltaTime;

                // Climbing back above lowHealthAmount ends the warning: the sound stops, the light
                // goes dark and the pulse restarts.
                if (m_curHealth > lowHealthAmount)
                {
                    m_lowHealth = false;
                    lowHealthAudio.Stop();
                    lowHealthLight.intensity = 0.0f;
                    m_lowHealthLerpTimer = 0.0f;
                }
            }
            else
            {
                // With no heal pending, including before the first hit, this keeps health pinned
                // at maxHealth.
                m_curHealth = maxHealth;
                curHealthText.text = m_curHealth.ToString();
            }
        }
        m_healDelayTimer -= Time.deltaTime;

        if (m_lowHealth)
        {
            // Each time a pulse completes, the light drops back to zero and the warning sound
            // plays again. Example: with lowHealthLerpTime 0.7 and intensity 3, the light reaches
            // 1.5 after 0.35 seconds.
            if (m_lowHealthLerpTimer >= lowHealthLerpTime)
            {
                m_lowHealthLerpTimer = 0.0f;
                lowHealthAudio.Play();
            }
            lowHealthLight.intensity = Mathf.Lerp(0.0f, lowHealthLightIntensity, m_lowHealthLerpTimer / lowHealthLerpTime);
            m_lowHealthLerpTimer += Time.deltaTime;
        }

        // Dead state: the wasted text is shown every frame and, once explosionDelay has run out,
        // the explosion happens a single time.
        if (m_curHealth <= 0)
        {
            wastedText.enabled = true;

            if (m_explosionTimer < 0.0f && !m_exploded)
            {
                for (int i = 0; i < explosionParticles.Length; i++)
                {
                    explosionParticles[i].Play();
                }

                // The ragdoll takes the chopper's current pose before it appears, then gets a push
                // along the chopper's right and down axes.
                ragdoll.transform.position = transform.position;
                ragdoll.transform.rotation = transform.rotation;
                ragdoll.SetActive(true);
                ragdollBody.AddForceAtPosition((transform.right * 2.0f) - (transform.up * 3.0f), transform.forward);

                m_exploded = true;
                meshObject.SetActive(false);
            }

            m_explosionTimer -= Time.unscaledDeltaTime;
        }
    }

    public void SetDamage(int amount)
    {
        // Damage is ignored while the player is not in the chopper.
        if (!chopperController.InChopper)
        {
            return;
        }

        m_curHealth -= amount;
        m_hit = true;

        // Heal time is 60 seconds times the missing health divided by healRate. Example: maxHealth
        // 100, healRate 20 and health down to 40 give 60 × 60 / 20 = 180 seconds.
        m_healTime = 60.0f * ((float)(maxHealth - m_curHealth) / healRate);
        m_healRateTimer = m_healTime;

        curHealthText.text = m_curHealth.ToString();
        healthBar.fillAmount = ((float)m_curHealth / (float)maxHealth);
        damageBar.fillAmount = healthBar.fillAmount;

        m_healDelayTimer = healDelay;

        // Negative amounts raise health; this caps it at maxHealth.
        if (m_curHealth > maxHealth)
        {
            m_curHealth = maxHealth;
        }

        if (m_curHealth <= lowHealthAmount && !m_dead)
        {
            m_lowHealth = true;
        }

        // First lethal hit only: the chopper becomes a falling physics body with a solid collider,
        // the player is taken out through the controller's action button handler, and the on-foot
        // player is placed at the chopper camera and given more damage than their max health.
        if (m_curHealth <= 0 && !m_dead)
        {
            chopperbodyCollider.enabled = true;
            chopperBody.isKinematic = false;
            chopperBody.useGravity = true;

            if (chopperController.InChopper)
            {
                chopperController.HandleActionButton();
                chopperController.actionButton.HideButton();
            }

            Player_Health.Instance.gameObject.SetActive(true);
            Player_Health.Instance.transform.position = chopperCamera.transform.position;
            Player_Health.Instance.transform.rotation = chopperCamera.transform.rotation;
            Player_Health.Instance.SetDamage(Player_Health.Instance.maxHealth + 1);

            m_lowHealth = false;
            lowHealthAudio.Stop();
            // Adds a sideways shove to the falling body, opposite to its right axis.
            chopperBody.velocity += -transform.right * 25.0f;
            // Starts the countdown that Update reads before the explosion.
            m_explosionTimer = explosionDelay;

            for (int i = 0; i < smokeParticles.Length; i++)
            {
                smokeParticles[i].Play();
            }

            for (int i = 0; i < healthBarObjects.Length; i++)
            {
                healthBarObjects[i].SetActive(false);
            }

            m_mainCamListener.enabled = false;
            chopperCamera.enabled = false;

            m_dead = true;
        }
    }

    public void DestroyChopper()
    {
        // Only for an empty chopper: plays the explosion where the mesh is and shows the ragdoll
        // in place of the mesh. Health is left unchanged, so Update's death branch does not run.
        if (!chopperController.InChopper)
        {
            for (int i = 0; i < explosionParticles.Length; i++)
            {
                explosionParticles[i].transform.position = meshObject.transform.position;
                explosionParticles[i].Play();
            }
            chopperFlyAudio.Stop();
            explosionAudio.Play();

            m_exploded = true;

            // Kinematic with gravity off keeps the ragdoll where it appears.
            ragdollBody.isKinematic = true;
            ragdollBody.useGravity = false;

            dustParticles.Stop();
            ragdoll.SetActive(true);
            m_dead = true;
            meshObject.SetActive(false);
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
        return 0;
    }

    public int GetMaxHealth()
    {
        return 1;
    }

    /// <summary>
    /// Redraws both bars and the number from current health without changing it.
    /// </summary>
    public void SetHealthBar()
    {
        healthBar.fillAmount = (float)m_curHealth / (float)maxHealth;
        damageBar.fillAmount = healthBar.fillAmount;
        curHealthText.text = m_curHealth.ToString();
    }

    /// <summary>
    /// Undoes both death paths: full health, ragdoll hidden, mesh shown, and the body returned to
    /// kinematic with gravity and its solid collider off.
    /// </summary>
    private void HandlePlayerRespawn()
    {
        chopperFlyAudio.Play();

        m_curHealth = maxHealth;
        ragdoll.SetActive(false);
        m_exploded = false;
        m_dead = false;

        chopperBody.isKinematic = true;
        chopperBody.useGravity = false;
        chopperbodyCollider.enabled = false;
        meshObject.SetActive(true);
    }
}
