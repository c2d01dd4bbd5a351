/*
 * Turns on acid sprinklers when any of its barrels is destroyed, then fades out and removes a
 * group of bots over disableTime seconds. It subscribes to each barrel's onDestroyed while
 * enabled. The first call activates the sprinklers and raises onActivated, and later barrel events
 * are ignored. Update drives the fade through each bot material's _Alpha and, when the timer runs
 * out, stops the sprinklers and deactivates the bots.
 */
using UnityEngine;

public class Level_Factory_AcidSprinkler : MonoBehaviour
{
    public delegate void ActivatedEventHandler();
    public event ActivatedEventHandler onActivated;
    public Level_Factory_AcidSprinklerBarrel[] barrels;
    public ParticleSystem[] sprinklerParticles;
    public GameObject[] bots;
    public AudioSource[] sprinklerAudio;
    public float disableTime = 5.0f;

    private float m_disableTimer;
    private bool m_disabled;
    private bool m_activated;
    private MeshRenderer[] m_botRenderers;

    public bool Activated { get { return m_activated; } }

    private void Awake()
    {
        // Rebuilt from the AudioSource on each sprinkler particle object, replacing whatever was
        // set on the field, so sprinklerAudio[i] pairs with sprinklerParticles[i].
        sprinklerAudio = new AudioSource[sprinklerParticles.Length];
        for (int i = 0; i < sprinklerParticles.Length; i++)
        {
            sprinklerAudio[i] = sprinklerParticles[i].GetComponent<AudioSource>();
        }

        m_botRenderers = new MeshRenderer[bots.Length];
        for (int i = 0; i < m_botRenderers.Length; i++)
        {
            m_botRenderers[i] = bots[i].GetComponent<MeshRenderer>();
        }
    }

    private void OnEnable()
    {
        for (int i = 0; i < barrels.Length; i++)
        {
            // Enabling also reactivates the barrels.
            barrels[i].gameObject.SetActive(true);
            barrels[i].onDestroyed += HandleBarrelDestroyed;
        }
    }

    private void OnDisable()
    {
        for (int i = 0; i < barrels.Length; i++)
        {
            // Unity's null check also skips barrels that have already been destroyed.
            if (barrels[i] != null)
            {
                barrels[i].onDestroyed -= HandleBarrelDestroyed;
                barrels[i].gameObject.SetActive(false);
            }
        }
    }

    private void OnDestroy()
    {
    }

    private void Start()
    {
        for (int i = 0; i < sprinklerParticles.Length; i++)
        {
            sprinklerParticles[i].Stop();
            sprinklerAudio[i].Stop();
        }
    }

    private void Update()
    {
        if (m_activated && !m_disabled)
        {
            // When time is up, the sprinklers and sound stop and the bots are removed; m_disabled
            // stops any further updates.
            if (m_disableTimer <= 0.0f)
            {
                for (int i = 0; i < sprinklerParticles.Length; i++)
                {
                    sprinklerParticles[i].Stop();
                    sprinklerAudio[i].Stop();
                }
                for (int i = 0; i < bots.Length; i++)
                {
                    bots[i].SetActive(false);
                }
                m_disabled = true;
            }

            // Alpha follows the remaining time, from 1 at activation down to a clamped 0. Example:
            // with disableTime 5 and 2.5 seconds left it is 0.5. Accessing material gives each
            // renderer its own material instance.
            for (int i = 0; i < m_botRenderers.Length; i++)
            {
                m_botRenderers[i].material.SetFloat("_Alpha", Mathf.Lerp(0.0f, 1.0f, m_disableTimer / disableTime));
            }

            m_disableTimer -= Time.deltaTime;
        }
    }

    private void HandleBarrelDestroyed()
    {
        // Only the first destroyed barrel counts.
        if (!m_activated)
        {
            m_activated = true;
            for (int i = 0; i < sprinklerParticles.Length; i++)
            {
                sprinklerParticles[i].Play();
                sprinklerAudio[i].Play();
            }
            m_disableTimer = disableTime;
            m_disabled = false;
            OnActivated();
        }
    }

    private void OnActivated()
    {
        if (onActivated != null)
        {
            onActivated();
        }
    }
}
