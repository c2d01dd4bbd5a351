using UnityEngine;

/// <summary>
/// A pooled ragdoll, detached and hidden in Awake. On each death it copies the enemy's pose and is
/// shown again.
/// </summary>
public class Enemy_Ragdoll : MonoBehaviour {

	//////////////////////////////////////////////////////////////////////////
	// The ragdoll hierarchy structure will not be an exact copy of the ragdoll model
	// and the skeleton that their equipped to!! The structure of the ragdolls will
	// instead match that of the model and skeleton that the Enemy_Ragdoll script
	// is attached to.  The Ragdoll Model transform referenced will be the overall
	// model that this script is riding on, and not the ragdoll model that the
	// inspector will be set with, although they should, and are supposed to, match
	// exactly
	//////////////////////////////////////////////////////////////////////////
	
	public AudioClip[] dieSoundClips; // the array of audio clips used when the ragdoll dies
	public float dissolveTimeFromEnd = 1.5f; 	// the timeframe before the end that the ragdoll starts dissolving
	public float killTimer;		// the timer of the ragdoll of how long it will take for it to disable.
	public Transform ownerMesh;	// the enemy's model that the ragdoll will copy and move towards
	public Transform modelMesh; // the ragdoll's transform
	public Vector2 forceMultiplier = new Vector2(10, 20); // the multiplier amount of force to exert on the ragdoll upon AddForceAtPos
	public SkinnedMeshRenderer modelRenderer;	// the model renderer of the ragdoll
	public bool dissolveEnabled;	// is this object going to dissolve.  this means it uses a different shader
	public bool disableOnTimer;		// does this deactivate if it has a timer.  will deactivate after timer
	
	protected Vector3 m_hitPosition;	// stores the position of the hit
	protected Vector3 m_hitDirection;	// stores the direction of the hit
	protected float m_timer;	// the timer used in conjunction with killTimer  
	protected bool m_forceAdded;	// is the force added
	protected Vector3 m_startLerpPos;	// the start and end positions for llinear dissolve OnUpdate lerp (for non dissolve model animations like flinger)
	protected Transform m_transform;	// cache of the transform component
	protected AudioSource ragdollAudio;	// cache of the audio component
	
	public static int ActiveInstances = 0; // the amount of active ragdoll instances
	
	private void Awake() {
		m_transform = transform;
		// parent ownerMesh with null
		m_transform.parent = null;
		gameObject.SetActive(false);
		
		ragdollAudio = audio;
		
		// True here so no force is applied before the first EnableRagdoll.
		m_forceAdded = true;
	}
	
	public void Update() {
		// Force will be added on the next tick, this ensures the context of the UI slowdown mode doesn't effect the ragdoll forces as is applied with rigidbodies.
		
		if(!m_forceAdded) {
			AddForceAtPos(m_hitPosition, m_hitDirection);
			m_forceAdded = true;
		}
		
		if(disableOnTimer) {
			if(dissolveEnabled) {
				// Alpha fades from 1 to 0 over the last dissolveTimeFromEnd seconds. With 1.5 and
				// 0.75 left, alpha is 0.5.
				if(m_timer <= dissolveTimeFromEnd) {
					modelRenderer.material.SetFloat("_Alpha", Mathf.Lerp(1f, 0f, (1f - m_timer/dissolveTimeFromEnd)));
				}
			} else {
				if(m_timer <= dissolveTimeFromEnd) {
					// Vector3.zero marks that sinking has not started; EnableRagdoll resets it.
					// Bodies are made kinematic so physics does not fight the 2-unit sink.
					if(m_startLerpPos == Vector3.zero) {
						m_startLerpPos = transform.position;
						
						Rigidbody[] rbArray = m_transform.GetComponentsInChildren<Rigidbody>();
						
						for(int i = 0; i < rbArray.Length; i++) {
							rbArray[i].isKinematic = true;
						}
					}
									
					// default behaviour
					m_transform.position = Vector3.Lerp(m_startLerpPos, m_startLerpPos - Vector3.up * 2f, (1f - m_timer/dissolveTimeFromEnd));
				}
			}
			
			// Checked before the decrement, so the ragdoll disables on the first frame the timer
			// is at or below zero.
			if(m_timer <= 0f) {
				DisableRagdoll();
			}
			
			m_timer -= Time.deltaTime;
		}
	}
	
	/// <summary>
	/// Enables the ragdoll.  Ragdoll is positioned on the dead enemy's position, force is added at point with dead enemy's direction of when he was killed
	/// </summary>
	/// <param name='velocity'>
	/// Velocity.
	/// </param>
	public virtual void EnableRagdoll(Vector3 velocity) {
		m_transform.position = ownerMesh.transform.position;

		CopyTransformsRecursive(ownerMesh, modelMesh, velocity);
		gameObject.SetActive(true);
		
		ActiveInstances++;
		
		if(ragdollAudio) {
			// dieSoundClips must not be empty when an AudioSource exists. The integer Range
			// excludes its upper bound.
			ragdollAudio.clip = dieSoundClips[UnityEngine.Random.Range(0, dieSoundClips.Length)];
			ragdollAudio.loop = false;
			ragdollAudio.Play();
		}
		
		// start off by enabling shader alpha
		if(dissolveEnabled) {
			modelRenderer.material.SetFloat("_Alpha", 1f);
			
			// Raises killTimer so the whole fade fits. The field keeps the raised value for later
			// deaths.
			if(killTimer < dissolveTimeFromEnd) {
				killTimer = dissolveTimeFromEnd;
			}
		}
		
		m_startLerpPos = Vector3.zero;
		
		m_forceAdded = false;
		// FOR SOME REASON AddForceAtPos was acting invalidly if not called on next step in update (in menus).
		
		m_timer = killTimer;
	}
	
	
	/************************************************************
	* Custom Functions
	* 
	*************************************************************/
	/// <summary>
	/// Disables the ragdoll.
	/// </summary>
	private void DisableRagdoll() {
		// Clamped so extra disables never drive the count below zero.
		ActiveInstances--;
		if(ActiveInstances < 0) {
			ActiveInstances = 0;
		}
		m_forceAdded = true;
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Copies the transforms recursive.  Passed in two transforms, the source, and the destination.  by passing a reference of the transform, rather than
	/// the actual transform, we are able to get a pointer to the child dst, and search for a match in the src.  when the child matches are found, the
	/// transform is modified to reflect the source.  This way we copy the transforms from not just the top level bottom level, but all bottom levels as well.
	/// </summary>
	/// <param name='src'>
	/// Src: Source object to copy from 
	/// </param>
	/// <param name='dst'>
	/// We pass in a transform referece to retain a global variable context.  the dst will be the child in the structure
	/// all copies will be made to the ragdoll.
	/// </param>
	public virtual void CopyTransformsRecursive(Transform src, Transform dst, Vector3 velocity) {
		// The bone is kinematic while it is moved, so the teleport adds no physics motion.
		// Afterwards it gets the death velocity and gravity.
		Rigidbody rb = dst.GetComponent<Rigidbody>();
		
		// enable kinematic for the ragdolls while copying the model's source transform
		if(rb != null) {
			rb.isKinematic = true;
		}
		
		dst.position = src.position;
		dst.rotation = src.rotation;
		
		if(rb != null) {
			rb.isKinematic = false;
			rb.velocity = velocity;
			rb.useGravity = true;
		}

		// Children are matched by name among src's direct children. A child with no match is
		// skipped along with its whole subtree.
		foreach(Transform child in dst) {
			// recurse if child exists..
			Transform curChild = src.Find(child.name);
			if(curChild) {
				CopyTransformsRecursive(curChild, child, velocity);
			}
		}
	}
	
	private void AddForceAtPos(Vector3 pos, Vector3 direction) {
		Ray ray = new Ray(pos, direction);
		RaycastHit hit;
		// The ray checks 2 units along the hit direction on the Ragdoll layer. The impulse is
		// (direction + up) * mass * random multiplier: mass 2, multiplier 15 and forward give (0,
		// 30, 30).
		if(Physics.Raycast(ray, out hit, 2f, 1 << LayerMask.NameToLayer("Ragdoll")) && hit.rigidbody) {
			hit.rigidbody.AddForce((direction + Vector3.up) * hit.rigidbody.mass * Random.Range(forceMultiplier.x, forceMultiplier.y), ForceMode.Impulse);
		} else {
			// If nothing is hit, every ragdoll body within 1 unit gets an explosion force of 30 *
			// mass * multiplier with radius 50.
			Collider[] colls = Physics.OverlapSphere(pos, 1f, 1 << LayerMask.NameToLayer("Ragdoll"));
			
			// force fail safe method of converting fail raycast shots into an explosion force
			foreach(Collider c in colls) {
				Rigidbody rb = c.GetComponent<Rigidbody>();
				
				if(rb) {
					rb.AddExplosionForce(30f * rb.mass * Random.Range(forceMultiplier.x, forceMultiplier.y), pos, 50f);
				}
			}
		}
	}

	
	/// <summary>
	/// Only stores the values. The force is applied in the first Update after EnableRagdoll.
	/// </summary>
	public virtual void SetForceAtPos(Vector3 pos, Vector3 direction) {
		m_hitPosition = pos;
		m_hitDirection = direction;
	}
}
