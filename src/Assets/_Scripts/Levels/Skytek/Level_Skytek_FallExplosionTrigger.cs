/*
 * Runs a one-shot explosion the first time the player enters the trigger: particles and sound
 * play, hidden ragdolls appear, and from then on every ragdoll-layer body within 30 units is
 * pushed outward each frame. Reset stops the particles and hides the ragdolls again at their
 * recorded start positions.
 */
using UnityEngine;

public class Level_Skytek_FallExplosionTrigger : MonoBehaviour 
{
	public ParticleSystem[] explosionParticles;
	public GameObject[] ragdolls;
	public Transform explosionPosition;
	public AudioSource explosionSource;

	public float minExplosionForce = 100;
	public float maxExplosionForce = 200;

	bool m_explosionStarted;

	Vector3[] m_ragdollStartPositions;

	void Awake()
	{
		// Sized here so that Start can fill it by index with each ragdoll's position.
		m_ragdollStartPositions = new Vector3[ragdolls.Length];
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
		for (int i = 0; i < explosionParticles.Length; i++)
		{
			explosionParticles[i].Stop();
		}

		for (int i = 0; i < ragdolls.Length; i++)
		{
			ragdolls[i].SetActive(false);

			m_ragdollStartPositions[i] = ragdolls[i].transform.position;
		}
	}

	void Update()
	{
		if (m_explosionStarted)
		{
			// The force is applied again every frame with a new random strength between the min
			// and max, from a point one unit above the explosion position, with a 30-unit radius.
			Collider[] cols = Physics.OverlapSphere(explosionPosition.position, 30.0f, 1 << LayerMask.NameToLayer("Ragdoll"));

			for (int i = 0; i < cols.Length; i++)
			{
				if (cols[i].rigidbody)
				{
					cols[i].rigidbody.AddExplosionForce(Random.Range(minExplosionForce, maxExplosionForce), explosionPosition.position + Vector3.up, 30.0f);
				}
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player") && !m_explosionStarted)
		{
			for (int i = 0; i < explosionParticles.Length; i++)
			{
				explosionParticles[i].Play();
			}

			for (int i = 0; i < ragdolls.Length; i ++)
			{
				ragdolls[i].SetActive(true);
			}

			explosionSource.Play();

			m_explosionStarted = true;
		}
	}

	public void Reset ()
	{
		m_explosionStarted = false;

		for (int i = 0; i < explosionParticles.Length; i++)
		{
			explosionParticles[i].Stop();
			explosionParticles[i].Clear();
		}

		for (int i = 0; i < ragdolls.Length; i++)
		{
			ragdolls[i].transform.position = m_ragdollStartPositions[i];

			ragdolls[i].SetActive(true);
			ragdolls[i].SetActive(false);
		}
	}
}
