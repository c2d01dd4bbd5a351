/*
 * Holds a detached, initially inactive ragdoll that replaces the player on death. EnableRagdoll
 * copies the player's bone poses and velocity onto it, activates it and plays a random death clip.
 * The next Update applies one impulse from the hit stored by SetForceAtPos.
 */
using UnityEngine;
using UnityEngine.Scripting;

public class Player_Ragdoll : MonoBehaviour
{
	public AudioClip[] dieSoundClips;
	
	public float killTimer;
	
	public Transform ownerMesh;
	public Transform modelMesh;
	
	public Vector2 forceMultiplier = new Vector2(10.0f, 20.0f);
	
	public Rigidbody followBody;
	
	public SkinnedMeshRenderer modelRenderer;
	
	
	private Transform m_deathCamFollowTransform;
	
	private Vector3 m_hitPosition;
	private Vector3 m_hitDirection;
	
	private bool m_forceAdded;
	
	
	public Transform DeathCamFollowTransform
	{
		get
		{
			return m_deathCamFollowTransform;	
		}	
	}
	
	void Awake()
	{	
		transform.parent = null;
		gameObject.SetActive(false);
		
		if(m_deathCamFollowTransform == null)
		{
			m_deathCamFollowTransform = followBody.transform;
		}
	}
	
	public void Update()
	{
		// Runs once per EnableRagdoll, which clears m_forceAdded.
		if(!m_forceAdded)
		{
			AddForceAtPos(m_hitPosition, m_hitDirection);
			m_forceAdded = true;
		}
	}
	
	public void EnableRagdoll(Vector3 velocity)
	{
		transform.position = ownerMesh.transform.position;
		
		CopyTransformsRecursive(ownerMesh, modelMesh, velocity);
		
		gameObject.SetActive(true);
		
		if(GetComponent<AudioSource>())
		{
			// Integer Random.Range excludes the upper bound, so any element can be chosen; the
			// array must not be empty.
			GetComponent<AudioSource>().clip = dieSoundClips[Random.Range(0, dieSoundClips.Length)];
			GetComponent<AudioSource>().loop = false;
			GetComponent<AudioSource>().Play();
		}
		
		m_forceAdded = false;
	}

	private void DisableRagdoll()
	{
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Copies each bone's pose from the source child with the same name; unmatched children and
	/// their subtrees are skipped. Bodies are kinematic while moved, then released with the given
	/// velocity.
	/// </summary>
	public void CopyTransformsRecursive(Transform src, Transform dst, Vector3 velocity) 
	{
		Rigidbody rb = dst.GetComponent<Rigidbody>();
		
		if (rb != null) 
		{
			rb.isKinematic = true;
		}
		
		dst.position = src.position;
		dst.rotation = src.rotation;
		
		if (rb != null) 
		{
			rb.isKinematic = false;
			rb.velocity = velocity;
			rb.useGravity = true;
		}
	
		foreach (Transform child in dst)
		{
			// Match the transform with the same name
			var curSrc = src.Find(child.name);
			
			if (curSrc)
			{
				CopyTransformsRecursive(curSrc, child, velocity);
			}
		}
	}
	
	void AddForceAtPos(Vector3 pos, Vector3 direction)
	{
		Ray ray = new Ray(pos, direction);
		RaycastHit hitInfo;
		
		// A rigidbody within 2 units along the direction gets an upward-tilted impulse, scaled by
		// mass and a random factor in forceMultiplier. Otherwise, bodies within 1 unit get an
		// explosion force.
		if(Physics.Raycast(ray, out hitInfo, 2.0f))
		{
			if(hitInfo.rigidbody)
			{
				hitInfo.rigidbody.AddForce((direction + Vector3.up) * hitInfo.rigidbody.mass * Random.Range(forceMultiplier.x, forceMultiplier.y), ForceMode.Impulse);
			}
		}
		
		else
		{
			Collider[] colliders = Physics.OverlapSphere(pos, 1.0f);
		
			foreach(Collider collider in colliders)
			{
				if(collider.GetComponent<Rigidbody>())
				{
					collider.GetComponent<Rigidbody>().AddExplosionForce((10 * collider.GetComponent<Rigidbody>().mass) * (Random.Range(forceMultiplier.x, forceMultiplier.y)), pos, 5.0f);
				}
			}
		}
	}
	
	public void SetForceAtPos(Vector3 pos, Vector3 direction)
	{
		m_hitPosition = pos;
		m_hitDirection = direction;
	}
}
