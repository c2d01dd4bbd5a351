/*
 * A practice target that counts as a destructible so explosions can hit it. It rises when the
 * player first enters its trigger. A hit knocks it down only while it is up. Update then waits
 * upDelay seconds, plays the up clip and marks it up once the clip finishes. Its health reads 1
 * when up and 0 when down.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class Level_PracticeTargetTrigger : MonoBehaviour, IDestructible {

	//PUBLIC MEMBERS ----------------------
	public Animation targetAnimator;
	public AnimationClip upClip;		//clip that is played when the target goes up
	public AnimationClip downClip;		//clip that is played when the target goes down
	public Collider hitBox;
	public float upDelay = 5.0f;
	public AudioSource hitAudio;
	public AudioClip[] hitClips;
	public AudioClip spawnClip;
	
	//MEMBER FIELDS -----------------------
	private float m_upTimer;
	private Vector3 m_hitPos;
	private bool m_isUp;
	private bool m_animPlaying;
	private bool m_enabled;

	void Awake()
	{ 
		// Registering in the shared destructibles list lets Level_Explosion match hitBox against
		// it. Contains stops duplicate entries.
		if(Level_Manager.destructibles == null)
		{
			Level_Manager.destructibles = new List<IDestructible>();
		}
		if(!Level_Manager.destructibles.Contains(this))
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
	void OnDestroy ()
	{ 
		
	}
	void Start () 
	{
		targetAnimator.Play(downClip.name);
		m_enabled = false;
	}
	void Update () 
	{
		// The timer runs only while the target is down. When it reaches zero, the up clip plays
		// once and m_isUp is set only after that clip stops playing.
		if(m_enabled && !m_isUp)
		{
			if(m_upTimer <= 0)
			{
				if(!m_animPlaying)
				{
					targetAnimator.Play(upClip.name);
					m_animPlaying = true;
				}
				else if(!targetAnimator.IsPlaying(upClip.name))
				{
					m_isUp = true;
					m_animPlaying = false;
				}
			}
			m_upTimer -= Time.deltaTime;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		// m_isUp stays false here. The next Update finds the timer at zero, restarts the up clip,
		// and raises the target when the clip ends.
		if(other.CompareTag("Player") && !m_enabled)
		{
			//play spawn sound
			hitAudio.clip = spawnClip;
			hitAudio.Play();
			targetAnimator.Play(upClip.name);
			m_enabled = true;
		}
	}

//INTERFACES -------------------------------
	public void SetDamage(int damage)
	{
		// Hits on a target that is down or rising are ignored, so the down clip and timer are
		// never restarted mid-way.
		if(m_isUp)
		{
			targetAnimator.Play(downClip.name);
			m_isUp = false;
			m_upTimer = upDelay;
			
			//play random hit sound
			hitAudio.clip = hitClips[Random.Range(0, hitClips.Length)];
			hitAudio.Play();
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
		int health = 1;
		if(!m_isUp)
			health = 0;
		return health;
	}

	public int GetMaxHealth()
	{
		return 1;
	}
}
