/*
 * Stands in for the jointed ragdoll with one Rigidbody for a drone. EnableRagdoll moves it to the
 * owner, gives it the owner's velocity, plays a death sound and sets the timer. The next Update
 * starts smoke and fire. When killTimer runs out, DisableRagdoll stops them, places a pooled
 * explosion and deactivates the object.
 */
using UnityEngine;

public class Enemy_Ragdoll_Drone : Enemy_Ragdoll {
	public ParticleSystem smokeTrailParticles;
	public ParticleSystem fireParticles;

	private Transform m_explosion;

	private void Awake () {
		transform.parent = null;
		gameObject.SetActive(false);
	}
	
	private void OnEnable() {
		
	}
	
	private void OnDisable() {
		
	}
	
	private void OnDestroy() {
		
	}
	
	/// <summary>
	/// Awake deactivates the object, so Start runs on the first EnableRagdoll, before the Update
	/// that plays the particles.
	/// </summary>
	private void Start () {
		smokeTrailParticles.Stop();
		fireParticles.Stop();
	}
	
	private void Update () {
		// Here m_forceAdded marks that the particles were started for this activation.
		if(!m_forceAdded) {
			smokeTrailParticles.Play();
			fireParticles.Play();
			
			m_forceAdded = true;
		}
		
		if(disableOnTimer) {
			if(m_timer <= 0f) {
				DisableRagdoll();
			}
			
			m_timer -= Time.deltaTime;
		}
	}
	
	public override void EnableRagdoll(Vector3 velocity) {
		transform.position = ownerMesh.transform.position;

		CopyTransformsRecursive(ownerMesh, modelMesh, velocity);
		gameObject.SetActive(true);
		
		Enemy_Ragdoll.ActiveInstances++;
		
		if(this.GetComponent<AudioSource>()) {
			this.GetComponent<AudioSource>().clip = dieSoundClips[UnityEngine.Random.Range(0, dieSoundClips.Length)];
			this.GetComponent<AudioSource>().loop = false;
			GetComponent<AudioSource>().Play();
		}

		m_forceAdded = false;
	
		m_timer = killTimer;
	}

	
	
	private void DisableRagdoll() {
		// The counter is shared with Enemy_Ragdoll and clamped at zero.
		Enemy_Ragdoll.ActiveInstances--;
		if(Enemy_Ragdoll.ActiveInstances < 0) {
			Enemy_Ragdoll.ActiveInstances = 0;
		}
		
		smokeTrailParticles.Stop();
		fireParticles.Stop();
		
		for(int i = 0; i < Level_Manager.explosions.Length; i++) {
			if(!Level_Manager.explosions[i].gameObject.activeInHierarchy) {
				m_explosion = Level_Manager.explosions[i].transform;
				m_explosion.position = transform.position;
				m_explosion.rotation = transform.rotation;
				Level_Manager.explosions[i].gameObject.SetActive(true);
				break;
			}
		}
		
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Only the top transform is copied, and the velocity goes to this object's own Rigidbody
	/// rather than to child bodies.
	/// </summary>
	public override void CopyTransformsRecursive(Transform src, Transform dst, Vector3 velocity) {
		dst.position = src.position;
		dst.rotation = src.rotation;
		
		rigidbody.velocity = velocity;
	}
	
	private void AddForceAtPos(Vector3 pos, Vector3 direction) {
		rigidbody.AddForce((m_hitPosition + m_hitDirection) * 30f);
	}
	
	public override void SetForceAtPos(Vector3 pos, Vector3 direction) {
		m_hitPosition = pos;
		m_hitDirection = direction;
	}
}
