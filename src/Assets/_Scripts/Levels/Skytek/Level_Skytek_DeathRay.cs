/*
 * A destructible laser hazard. EnableRay aims the lightning particles at the target point, starts
 * the looping audio and the player death trigger, and refills health. DisableRay turns the beam
 * and trigger off, plays the explosion clip and particles once, and sets health to zero. Damage
 * counts only while the ray is marked targetable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Level_Skytek_DeathRay : MonoBehaviour, ITargetable<Collider>, IDestructible 
{
	public Collider hitBox;
	public Collider activationTrigger;
	public FX_LightningBolt particles;
	public Transform particelTarget;
	public Level_PlayerDeathTrigger deathTrigger;
	public AudioSource particleAudio;
	public AudioClip enabledClip;
	public AudioClip explosionClip;
	public ParticleSystem[] laserExplosionParticles;

	public int maxHealth = 200;

	int m_curHealth;

	bool m_isTargetable;

	public int CurHealth
	{
		get
		{
			return m_curHealth;
		}
	}

	void Awake()
	{
		// Creates the shared destructibles list on first use and adds this ray only if absent, so
		// it is never registered twice.
		if (Level_Manager.destructibles == null) {
			Level_Manager.destructibles = new List<IDestructible>();
		}

		if (!Level_Manager.destructibles.Contains(this)) {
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

	}

	/// <summary>
	/// Health is not clamped: with 200 left, a hit of 250 leaves -50.
	/// </summary>
	public void SetDamage (int damage)
	{
		if (m_isTargetable)
			m_curHealth -= damage;
	}

	public Collider GetCollider()
	{
		return(hitBox);
	}


	public void SetHitPosition (Vector3 pos)
	{
	}

	public int GetCurHealth(){
		return (m_curHealth);
	}

	public int GetMaxHealth(){
		return (maxHealth);
	}

	public void SetIsTargetable (bool isTargetable)
	{
		m_isTargetable = isTargetable;
	}

	public bool GetIsTargetable ()
	{
		return m_isTargetable;
	}

	public void EnableRay()
	{
		particles.SetTarget(particelTarget.position);
		particles.EnableParticles();
		particleAudio.clip = enabledClip;
		particleAudio.loop = true;
		particleAudio.Play();
		deathTrigger.enabled = true;

		for (int i = 0; i < laserExplosionParticles.Length; i++)
		{
			// The isPlaying checks keep particles already in the wanted state from being
			// restarted.
			if (laserExplosionParticles[i].isPlaying)
			{
				laserExplosionParticles[i].Stop();
			}
		}

		m_curHealth = maxHealth;
	}

	public void DisableRay()
	{
		particles.DisableParticles();
		deathTrigger.enabled = false;
		particleAudio.clip = explosionClip;
		particleAudio.loop = false;
		particleAudio.Play();

		for (int i = 0; i < laserExplosionParticles.Length; i++)
		{
			if (!laserExplosionParticles[i].isPlaying)
			{
				laserExplosionParticles[i].Play();
			}
		}

		m_curHealth = 0;
	}
}
