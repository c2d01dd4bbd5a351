/*
 * A lingering area effect plays its particles and audio once, then damages only a Player-tagged
 * collider that is in range and not blocked by obstacleLayers, on a fixed tick. After
 * damageTickCount ticks it stops the particles and deactivates itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Level_GasExplosion : MonoBehaviour 
{

	//PUBLIC MEMBERS ----------------------
	public int damage = 5;
	public float radius = 10.0f;
	public ParticleSystem[] particles;
	public LayerMask damageLayers;
	public LayerMask obstacleLayers;
	public float damageTick = 0.3f;
	public int damageTickCount = 10;
	public AudioSource explosionAudio;

	//MEMBER FIELDS -----------------------
	private int m_tickCounter;
	private Collider[] m_hitColliders;
	private RaycastHit m_currentHit;

	void Awake()
	{
		
	}

	void OnEnable()
	{
		// As with Level_Explosion, enabling within the first 3 seconds of a level does nothing.
		if(Time.timeSinceLevelLoad > 3.0f)
		{
			StartCoroutine(Explode ());
		}
	}

	void OnDisable()
	{
		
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

	private IEnumerator Explode()
	{
		m_tickCounter = damageTickCount;

		for(int i = 0; i < particles.Length; i++)
		{
			particles[i].Play();
		}
		
		explosionAudio.Play();

		// With the defaults (10 ticks, 0.3 s apart, 5 damage), the player can take up to 50 damage
		// over about 3 seconds. Each tick scans the sphere again, so leaving it stops the damage.
		while(m_tickCounter > 0)
		{
			m_hitColliders = Physics.OverlapSphere(transform.position, radius, damageLayers);

			for(int i = 0; i < m_hitColliders.Length; i++)
			{
				//if the explosion is not obstructed, damage the player
				if(!Physics.Linecast(transform.position, m_hitColliders[i].transform.position, out m_currentHit, obstacleLayers) &&
				    m_hitColliders[i].collider.CompareTag("Player"))
				{
					Player_Health.Instance.SetDamage(damage);
				}
			}
			yield return new WaitForSeconds(damageTick);
			m_tickCounter--;
		}
		
		yield return null;
		Kill();
	}

	private void Kill()
	{
		for(int i = 0; i < particles.Length; i++)
		{
			particles[i].Stop();
		}
		gameObject.SetActive(false);
	}
}
