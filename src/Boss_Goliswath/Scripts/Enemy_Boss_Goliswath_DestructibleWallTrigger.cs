/*
 * Swaps a solid wall for loose physics pieces when the boss's hit box enters this trigger, with
 * particles and a sound, and restores it when the player respawns. Awake records the pose of every
 * child under ragdollParent, then freezes and hides them. The trigger unfreezes and shows those
 * children and pushes them away from the boss. ResetWall puts each one back at its recorded pose
 * and hides it again, and m_destroyed keeps the break from repeating until then.
 */
using UnityEngine;

public class Enemy_Boss_Goliswath_DestructibleWallTrigger : MonoBehaviour {
    public GameObject wallParent;
    public GameObject ragdollParent;
    public ParticleSystem[] particles;
    public Collider bossHitBox;
    public AudioSource destroyAudio;

    public float explosionForce = 200;
    public float explosionRadius = 20;
    
    Rigidbody[] m_ragdollBodies;
    GameObject[] m_ragdollObjects;

    Vector3[] m_ragdollStartPositions;
    Quaternion[] m_ragdollStartRotations;

    bool m_destroyed = false;

    private void Awake() {
        // The arrays are sized once from the child count at Awake, so children added later are
        // neither broken off nor reset.
        m_ragdollBodies = new Rigidbody[ragdollParent.transform.childCount];
        m_ragdollObjects = new GameObject[m_ragdollBodies.Length];

        m_ragdollStartPositions = new Vector3[m_ragdollBodies.Length];
        m_ragdollStartRotations = new Quaternion[m_ragdollBodies.Length];

        for (int i = 0; i < m_ragdollBodies.Length; i++) {
            // Every direct child of ragdollParent must carry a Rigidbody; the pieces start
            // kinematic so they hold still until the wall breaks.
            m_ragdollBodies[i] = ragdollParent.transform.GetChild(i).rigidbody;
            m_ragdollBodies[i].isKinematic = true;
            m_ragdollBodies[i].useGravity = false;
            m_ragdollObjects[i] = ragdollParent.transform.GetChild(i).gameObject;

            // World poses are captured before the pieces are hidden so ResetWall can put each one
            // back exactly.
            m_ragdollStartPositions[i] = m_ragdollObjects[i].transform.position;
            m_ragdollStartRotations[i] = m_ragdollObjects[i].transform.rotation;
            m_ragdollObjects[i].SetActive(false);
        }

        for (int i = 0; i < particles.Length; i++) {
            particles[i].Stop();
        }
    }
    private void OnEnable() {
        Player_Health.onPlayerRespawn += ResetWall;
    }

    private void OnDisable() {
        Player_Health.onPlayerRespawn -= ResetWall;
    }

    private void OnDestroy() {
    }

    private void Start() {
    }

    private void Update() {
    }

    void OnTriggerEnter(Collider other) {
        // Only the exact boss hit box collider triggers the break, and m_destroyed blocks repeats
        // until ResetWall clears it.
        if(other == bossHitBox && !m_destroyed) {
            wallParent.SetActive(false);

            for (int i = 0; i < particles.Length; i++) {
                particles[i].Play();
            }

            for (int i = 0; i < m_ragdollObjects.Length; i++) {
                m_ragdollObjects[i].SetActive(true);
                m_ragdollBodies[i].isKinematic = false;
                m_ragdollBodies[i].useGravity = true;
                // The push uses a force of 100 and a radius of 10, centred on the boss hit box, so
                // pieces nearer the boss fly harder.
                m_ragdollBodies[i].AddExplosionForce(100, bossHitBox.transform.position, 10);
            }

            m_destroyed = true;
            destroyAudio.Play();
        }
    }

    public void ResetWall() {
        for (int i = 0; i < m_ragdollObjects.Length; i++) {
            m_ragdollObjects[i].transform.position = m_ragdollStartPositions[i];
            m_ragdollObjects[i].transform.rotation = m_ragdollStartRotations[i];
            // Each piece is frozen before it is hidden, so the next break starts from rest at its
            // recorded pose.
            m_ragdollBodies[i].isKinematic = true;
            m_ragdollBodies[i].useGravity = false;
            m_ragdollObjects[i].SetActive(false);
        }

        wallParent.SetActive(true);
        m_destroyed = false;
    }
}
