/*
 * A pooled, one-shot area blast runs each time the object is enabled. Explode first finds
 * colliders on damageLayers whose line to the centre is not blocked by obstacleLayers. It damages
 * the player (when allowed) and matching enemies in the current room at once, and queues
 * destructibles. Next frame it pushes rigidbodies on ragdollLayers. After that it damages the
 * queued destructibles one per frame. A scheduled Kill stops the particles and deactivates the
 * object after lifetime seconds, so it can be enabled again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Level_Explosion : MonoBehaviour 
{

	//PUBLIC MEMBERS ----------------------
	public int damage = 100;
	public float radius = 10.0f;
	public ParticleSystem[] particles;
	public LayerMask damageLayers;
	public LayerMask ragdollLayers;
	public LayerMask obstacleLayers;
	public float shakeAmount = 0.4f;
	public float shakeDuration = 1.0f;
	public AudioSource explosionAudio;
	public bool canDamagePlayer = false;
	public float lifetime = 1.2f;

	//MEMBER FIELDS -----------------------
	protected Collider[] m_hitColliders;
	protected RaycastHit m_currentHit;
	protected Queue<Enemy_Health_Base> m_hitEnemies;
	protected Queue<IDestructible> m_hitDestructibles;
	protected Enemy_Health_Base m_curHitEnemy;
	protected IDestructible m_curHitDestructible;
	


	protected virtual void Awake()
	{
		m_hitEnemies = new Queue<Enemy_Health_Base>();
		m_hitDestructibles = new Queue<IDestructible>();
	}

	protected virtual void OnEnable()
	{
		// Objects enabled within 3 seconds of level load, such as the pool copies
		// Level_Manager.Awake instantiates, neither explode nor schedule Kill.
		if(Time.timeSinceLevelLoad > 3.0f)
		{
			Invoke("Kill", lifetime);
			StartCoroutine(Explode ());
		}
	}

	protected virtual void OnDisable()
	{
		// The pending invoke means the object was disabled before lifetime ran out, so the
		// particles are stopped here because Kill will no longer run.
		if(IsInvoking("Kill"))
		{
			CancelInvoke("Kill");
			
			for(int i = 0; i < particles.Length; i++)
			{
				particles[i].Stop();
			}
		}
	}

	void OnDestroy () 
	{ 
		
	}
	void Start () 
	{ 
		
	}
	void Update()
	{

	}

	protected virtual IEnumerator Explode()
	{
		m_hitColliders = Physics.OverlapSphere(transform.position, radius, damageLayers);
		TP_Camera.Instance.StartShake(shakeDuration, shakeAmount);

		for(int i = 0; i < particles.Length; i++)
		{
			particles[i].Play();
		}
		explosionAudio.Play();
		for(int i = 0; i < m_hitColliders.Length; i++)
		{
			//if the explosion is not obstructed
			if(!Physics.Linecast(transform.position, m_hitColliders[i].transform.position, out m_currentHit, obstacleLayers))
			{
				//if the explosion damages players
				if(canDamagePlayer && m_hitColliders[i].collider.CompareTag("Player"))
				{
					Player_Health.Instance.SetDamage(damage);
				}

				//if the explosion damages enemies
				if(m_hitColliders[i].collider.CompareTag("Enemy"))
				{
					// Depends on Level_Manager having a current room. Matches are queued and
					// damaged only after this foreach ends, so the EnemyList enumeration finishes
					// before any SetDamage call.
					foreach(Enemy_Controller_Base enemy in Level_Manager.Instance.CurrentRoom.EnemyList)
					{
						if(m_hitColliders[i].collider == enemy.healthScript.GetCollider())
						{
							m_hitEnemies.Enqueue(enemy.healthScript);
							enemy.healthScript.hitPoint = m_hitColliders[i].transform.position;
							enemy.healthScript.hitDirection = m_hitColliders[i].transform.position - transform.position;
						}
					}
					while(m_hitEnemies.Count > 0)
					{
						m_curHitEnemy = m_hitEnemies.Dequeue();
						m_curHitEnemy.SetDamage(damage, true);
					}
				}
				else	//if the object is a destructible
				{
					// Destructibles are only collected here. They take damage at the end of
					// Explode, after the ragdoll pass.
					foreach(IDestructible destructible in Level_Manager.destructibles)
					{
						if(m_hitColliders[i].collider == destructible.GetCollider())
						{
							m_hitDestructibles.Enqueue(destructible);
						}
					}
				}
			}
		}

		//apply physics force to rdigidbodies within range
		yield return null;
		m_hitColliders = Physics.OverlapSphere(transform.position, radius, ragdollLayers);
		for(int i = 0; i < m_hitColliders.Length; i++)
		{
			//if the explosion is not obstructed, apply physics force
			if(!Physics.Linecast(transform.position, m_hitColliders[i].transform.position, out m_currentHit, obstacleLayers) &&
			   m_hitColliders[i].rigidbody != null)
			{
				// The force is fixed at 100 whatever the damage, and falls off across radius.
				m_hitColliders[i].rigidbody.AddExplosionForce(100.0f, transform.position, radius);
			}
		}

		//if the gasoline tanks are in range, damage them
		while(m_hitDestructibles.Count > 0)
		{
			// Each queued destructible is handled on its own frame. The hit point comes from
			// m_currentHit as the last Linecast left it.
			yield return null;
			m_curHitDestructible = m_hitDestructibles.Dequeue();
			m_curHitDestructible.SetHitPosition(m_currentHit.point);
			m_curHitDestructible.SetDamage(damage);
		}
	}

	/// <summary>
	/// Runs through Invoke after lifetime seconds. Deactivating the object returns it to the pool.
	/// </summary>
	private void Kill()
	{
		for(int i = 0; i < particles.Length; i++)
		{
			particles[i].Stop();
		}
		gameObject.SetActive(false);
	}
}
