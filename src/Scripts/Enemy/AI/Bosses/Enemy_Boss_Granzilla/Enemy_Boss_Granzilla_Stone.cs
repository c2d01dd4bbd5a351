/*
 * Runs a stone that shatters when it hits the floor or player layer while flying. On impact it
 * plays detached particles at the contact point, damages a player in range by distance, swaps the
 * stone for rigidbody fragments blown outward, and turns off its own mesh and physics. Update then
 * counts the fragments down, shrinks them over the last second and restores them under their
 * parent. IsFlying must be set by the caller before any impact counts, and Init re-arms the stone.
 */
using UnityEngine;

public class Enemy_Boss_Granzilla_Stone : MonoBehaviour
{
	/// <summary>
	/// Seconds the fragments lie at full size before shrinking; with the next constant the
	/// countdown starts at 3 + 1 = 4 seconds.
	/// </summary>
	private const float m_ragdollScaleDelay = 3f;
	private const float m_ragdollScaleTime = 1f;

	public int minDamage = 10;
	public int maxDamage = 100;
	public float explosionRadius;
	public ParticleSystem[] explosionParticles;
	public Transform stoneRagdollParent;
	public GameObject[] stoneRagdollObjects;

	private MeshRenderer m_stoneMesh;
	private int m_floorLayer;
	private int m_playerLayer;
	private Vector3[] m_ragdollRelativePositions;
	private Quaternion[] m_ragdollRelativeRotations;
	private Vector3[] m_ragdollRelativeScale;
	public AudioSource rockBreakAudio;
	private bool m_ragdollSpawned;
	private Vector3 m_collisionNormal;
	private float m_ragdollScaleTimer;
	private bool m_ragdollScaleStarted;
	public bool IsFlying { get; set; }

	private Transform m_transform;


	private void Awake()
	{
		m_transform = transform;
		m_floorLayer = LayerMask.NameToLayer("Floor");
		m_playerLayer = LayerMask.NameToLayer("Player");
		m_stoneMesh = GetComponent<MeshRenderer>();
		for (int i = 0; i < explosionParticles.Length; i++)
		{
			// Unparented so the effects stay where they are placed at impact instead of following
			// the stone.
			explosionParticles[i].transform.parent = null;
		}
		// The inspector value is replaced by the parent's children, and each child's local
		// position, rotation and scale is recorded so ResetRagdoll can rebuild the intact
		// arrangement.
		stoneRagdollObjects = new GameObject[stoneRagdollParent.childCount];
		m_ragdollRelativePositions = new Vector3[stoneRagdollObjects.Length];
		m_ragdollRelativeRotations = new Quaternion[stoneRagdollObjects.Length];
		m_ragdollRelativeScale = new Vector3[stoneRagdollObjects.Length];
		for (int i = 0; i < stoneRagdollObjects.Length; i++)
		{
			stoneRagdollObjects[i] = stoneRagdollParent.GetChild(i).gameObject;
			m_ragdollRelativePositions[i] = stoneRagdollObjects[i].transform.localPosition;
			m_ragdollRelativeRotations[i] = stoneRagdollObjects[i].transform.localRotation;
			m_ragdollRelativeScale[i] = stoneRagdollObjects[i].transform.localScale;
		}
		stoneRagdollParent.gameObject.SetActive(false);
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
	}

	private void OnDestroy()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
		if (m_ragdollSpawned)
		{
			if (m_ragdollScaleStarted)
			{
				for (int i = 0; i < stoneRagdollObjects.Length; i++)
				{
					// Here the timer runs from 1 down to 0, so t = 1 - timer: with 0.5 seconds
					// left a fragment is halfway to 0.1 scale, and at 0 it reaches 0.1. The flag
					// is set below, so shrinking starts the frame after the timer crosses 1.
					stoneRagdollObjects[i].transform.localScale = Vector3.Lerp(m_ragdollRelativeScale[i], Vector3.one * 0.1f, 1f - m_ragdollScaleTimer / m_ragdollScaleTime);
				}
			}
			if (m_ragdollScaleTimer <= m_ragdollScaleTime)
			{
				m_ragdollScaleStarted = true;
			}
			if (m_ragdollScaleTimer <= 0f)
			{
				m_ragdollScaleStarted = false;
				ResetRagdoll();
			}
			m_ragdollScaleTimer -= Time.deltaTime;
		}
	}

	private void OnCollisionEnter(Collision contact)
	{
		if (IsFlying)
		{
			// Only floor or player contacts break the stone; other hits leave it flying.
			if (contact.gameObject.layer == m_floorLayer || contact.gameObject.layer == m_playerLayer)
			{
				IsFlying = false;
				for (int i = 0; i < explosionParticles.Length; i++)
				{
					explosionParticles[i].transform.position = contact.contacts[0].point;
					explosionParticles[i].Play();
				}
				// A second impact before the countdown ends reuses the fragments already out and
				// does not restart the timer.
				if (!m_ragdollSpawned)
				{
					stoneRagdollParent.position = m_transform.position;
					stoneRagdollParent.gameObject.SetActive(true);
					m_ragdollScaleTimer = m_ragdollScaleDelay + m_ragdollScaleTime;
					m_ragdollSpawned = true;
				}
				for (int i = 0; i < stoneRagdollObjects.Length; i++)
				{
					// Detached so the fragments fall freely; ResetRagdoll reparents them.
					stoneRagdollObjects[i].transform.parent = null;
					stoneRagdollObjects[i].GetComponent<Rigidbody>().AddExplosionForce(500f, contact.contacts[0].point, 10f, 0.3f);
				}
				// Damage falls linearly from maxDamage at the stone's centre to minDamage at
				// explosionRadius. With the defaults and a radius of 5, a player 2.5 units away
				// takes (int)Lerp(10, 100, 0.5) = 55. Lerp clamps, so a player the sphere catches
				// whose centre lies beyond the radius takes minDamage.
				if (Physics.CheckSphere(m_transform.position, explosionRadius, 1 << m_playerLayer))
				{
					Player_Health.Instance.attackerPos = m_transform.position;
					Player_Health.Instance.SetDamage((int)Mathf.Lerp(minDamage, maxDamage, 1f - Vector3.Distance(m_transform.position, Player_Health.Instance.transform.position) / explosionRadius));
				}
				rockBreakAudio.Play();
				Disable();
			}
		}
	}

	/// <summary>
	/// Shows the stone again with a solid collider. enablePhysics chooses between a gravity-driven
	/// rigidbody and a kinematic one that stays where it is placed.
	/// </summary>
	public void Init(Vector3 pos, Quaternion rot, bool enablePhysics)
	{
		m_transform.position = pos;
		m_transform.rotation = rot;
		if (enablePhysics)
		{
			GetComponent<Rigidbody>().isKinematic = false;
			GetComponent<Rigidbody>().useGravity = true;
		}
		else
		{
			GetComponent<Rigidbody>().isKinematic = true;
			GetComponent<Rigidbody>().useGravity = false;
		}
		m_stoneMesh.enabled = true;
		GetComponent<Collider>().isTrigger = false;
	}

	public void Init()
	{
		Init(m_transform.position, m_transform.rotation, false);
	}

	public void Disable()
	{
		m_stoneMesh.enabled = false;
		GetComponent<Collider>().isTrigger = true;
		GetComponent<Rigidbody>().isKinematic = true;
		GetComponent<Rigidbody>().useGravity = false;
	}

	private void ResetRagdoll()
	{
		for (int i = 0; i < stoneRagdollObjects.Length; i++)
		{
			stoneRagdollObjects[i].transform.parent = stoneRagdollParent;
			stoneRagdollObjects[i].transform.localPosition = m_ragdollRelativePositions[i];
			stoneRagdollObjects[i].transform.localRotation = m_ragdollRelativeRotations[i];
			stoneRagdollObjects[i].transform.localScale = m_ragdollRelativeScale[i];
		}
		m_ragdollSpawned = false;
		stoneRagdollParent.gameObject.SetActive(false);
	}
}
