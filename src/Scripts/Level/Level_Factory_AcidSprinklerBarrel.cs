/*
 * A destructible barrel that starts burning below a health threshold and then keeps taking 1
 * damage every burningDamageTick seconds until it explodes. On death it leaves the destructibles
 * list, activates a free pooled explosion from Level_Manager.explosions at its pose, raises
 * onDestroyed and deactivates itself. Level_Factory_AcidSprinkler listens to that event.
 */
using UnityEngine;

public class Level_Factory_AcidSprinklerBarrel : MonoBehaviour, IDestructible
{
    public delegate void DestroyedEventHandler();
    public event DestroyedEventHandler onDestroyed;
    public int maxHealth = 100;
    public int burningParticlesHealth = 25;
    public float burningDamageTick = 0.2f;
    public Collider barrelCollider;
    public GameObject barrelObject;
    public ParticleSystem burningParticles;

    private int m_curHealth;
    private bool m_isBurning;
    private float m_burningDamageTimer;
    private Transform m_explosion;
    private Vector3 m_hitPos;

    private void Awake()
    {
        if (Level_Manager.destructibles == null) { Level_Manager.destructibles = new System.Collections.Generic.List<IDestructible>(); }
        if (!Level_Manager.destructibles.Contains(this)) { Level_Manager.destructibles.Add(this); }
    }

    private void OnEnable()
    {
        burningParticles.Stop();
    }

    private void OnDisable()
    {
    }

    private void OnDestroy()
    {
    }

    private void Start()
    {
        m_curHealth = maxHealth;
    }

    private void Update()
    {
        // The timer starts at 0, so the first burn tick lands on the first frame after burning
        // begins. Example: with 25 burn health and a 0.2 second tick, health falls from 25 to -1
        // in 26 ticks, about 5 seconds.
        if (m_isBurning)
        {
            if (m_burningDamageTimer <= 0.0f)
            {
                SetDamage(1);
                m_burningDamageTimer = burningDamageTick;
            }
            m_burningDamageTimer -= Time.deltaTime;
        }
    }

    public void SetDamage(int damage)
    {
        m_curHealth -= damage;
        // Negative damage heals, capped at maxHealth.
        if (m_curHealth > maxHealth)
        {
            m_curHealth = maxHealth;
        }
        // Once burning starts, only Kill stops it.
        if (m_curHealth <= burningParticlesHealth)
        {
            if (!burningParticles.isPlaying)
            {
                burningParticles.Play();
            }
            m_isBurning = true;
        }

        // Death needs health below zero; exactly zero is not enough.
        if (m_curHealth < 0)
        {
            Kill();
        }
    }

    public Collider GetCollider()
    {
        return barrelCollider;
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

    private void Kill()
    {
        if (Level_Manager.destructibles.Contains(this))
        {
            Level_Manager.destructibles.Remove(this);
        }

        if (burningParticles.isPlaying)
        {
            burningParticles.Stop();
        }

        // Uses the first inactive explosion in the pool; if every one is active, no explosion is
        // shown.
        for (int i = 0; i < Level_Manager.explosions.Length; i++)
        {
            if (!Level_Manager.explosions[i].gameObject.activeInHierarchy)
            {
                m_explosion = Level_Manager.explosions[i].transform;
                m_explosion.position = transform.position;
                m_explosion.rotation = transform.rotation;
                Level_Manager.explosions[i].gameObject.SetActive(true);
                break;
            }
        }

        m_isBurning = false;
        // Listeners are told before the barrel's objects are deactivated.
        OnDestroyed();
        barrelObject.SetActive(false);
        gameObject.SetActive(false);
    }

    private void OnDestroyed()
    {
        if (onDestroyed != null)
        {
            onDestroyed();
        }
    }
}
