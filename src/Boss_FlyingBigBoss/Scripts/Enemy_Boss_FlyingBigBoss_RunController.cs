/*
 * Drops the object under gravity until it touches a collider on the Floor layer. It then freezes
 * its physics and enables its NavMeshAgent, and two seconds later sends it toward target. It
 * deactivates itself on arrival, and Spawn repositions and rearms it for another drop.
 */
using UnityEngine;

public class Enemy_Boss_FlyingBigBoss_RunController : MonoBehaviour {
    public bool Spawned { get; set; }
    public bool Landed { get; set; }

    public Transform target;

    private NavMeshAgent m_agent;
    private Rigidbody m_rigidbody;

    private void Awake() {
        m_rigidbody = rigidbody;
        m_agent = GetComponent<NavMeshAgent>();
    }

    private void OnEnable() { }

    private void OnDisable() { }

    private void OnDestroy() {}

    // Use this for initialization
    void Start () {
        m_rigidbody.isKinematic = false;
        m_rigidbody.useGravity = true;

        m_agent.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
        // The hasPath test keeps the object active during the two-second wait after landing, when
        // the agent is enabled but has no destination yet.
        if (m_agent.enabled && m_agent.hasPath && m_agent.remainingDistance <= m_agent.stoppingDistance) {
            gameObject.SetActive(false);
        }
	}

    private void OnCollisionEnter(Collision hit) {
        // Checking isKinematic makes the landing branch run once per drop, since later floor
        // contacts find it already kinematic until Spawn clears it.
        if (!m_rigidbody.isKinematic && hit.gameObject.layer == LayerMask.NameToLayer("Floor")) {
            m_rigidbody.isKinematic = true;
            m_rigidbody.useGravity = false;
            m_agent.enabled = true;
            Landed = true;
            // Invoke finds StartMove by its name string, so renaming that method silently stops
            // the move.
            Invoke("StartMove", 2f);
        }
    }

    public void Spawn(Vector3 pos, Quaternion rot) {
        Spawned = true;
        Landed = false;
        transform.position = pos;
        transform.rotation = rot;
        gameObject.SetActive(true);
        // falling again, as Start leaves him the first time
        m_rigidbody.isKinematic = false;
        m_rigidbody.useGravity = true;
        m_agent.enabled = false;
    }
   
    void StartMove() {
        m_agent.SetDestination(target.position);
    }
    
}
