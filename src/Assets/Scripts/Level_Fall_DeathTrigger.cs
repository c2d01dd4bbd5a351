/*
 * An obstacle in the fall sequence. It can orbit the fall controller's pivot and plays random fly
 * sounds at random intervals. On touching the player it plays hit particles, lets its rigidbody
 * fall, kills the player and can hide itself. Reset puts it back to its start pose for a respawn.
 */
using UnityEngine;

public class Level_Fall_DeathTrigger : MonoBehaviour {

	public Level_Fall_PlayerController fallController;
	public ParticleSystem hitParticles;
	public Transform rotationTransform;
	public bool destroyOnHit;
	public AudioSource flyAudio;
	public AudioClip[] flyClips;
	public float maxAudioRandom = 2f;
	public float rotationSpeed;
	protected bool m_audioEnabled;
	protected Vector3 m_startPos;
	protected Quaternion m_startRot;

	void Awake() {}
	void OnEnable() {}
	void OnDisable() {}
	void OnDestroy() {}

	void Start() {
		// The local pose is stored so Reset can undo the orbiting.
		m_startPos = rotationTransform.localPosition;
		m_startRot = rotationTransform.localRotation;
		// Unparented so the particles stay where they were placed, even if this object moves or is
		// hidden.
		hitParticles.transform.parent = null;

		if(flyClips != null && flyClips.Length > 0) {
			m_audioEnabled = true;
		}
	}

	void Update() {
		if(rotationSpeed != 0f) {
			rotationTransform.RotateAround(fallController.pivotPoint.position, Vector3.up, rotationSpeed * Time.deltaTime);
		}
		// IsInvoking stops sounds from stacking. The next sound is scheduled 0.5 to maxAudioRandom
		// seconds ahead.
		if(m_audioEnabled && !IsInvoking("PlayAudio")) {
			Invoke("PlayAudio", Random.Range(0.5f, maxAudioRandom));
		}
	}

	void OnTriggerEnter(Collider other) {
		if(other.CompareTag("Player")) {
			if(hitParticles) {
				hitParticles.transform.position = transform.position;
				hitParticles.Play();
			}
			if(rigidbody) {
				rigidbody.useGravity = true;
			}
			// The contact point is the point on the player's bounds nearest this collider's
			// position. The direction runs from this trigger to the player.
			fallController.KillPlayer(other.ClosestPointOnBounds(collider.transform.position), other.transform.position - transform.position);
			if(destroyOnHit) gameObject.SetActive(false);
		}
	}

	void PlayAudio() {
		if(flyAudio.enabled) {
			flyAudio.clip = flyClips[Random.Range(0, flyClips.Length)];
			flyAudio.Play();
		}
	}

	public virtual void Reset() {
		if(rigidbody) {
			rigidbody.useGravity = false;
		}
		rotationTransform.localPosition = m_startPos;
		rotationTransform.localRotation = m_startRot;
		if(hitParticles) {
			hitParticles.Stop();
			hitParticles.Clear();
		}
	}
}
