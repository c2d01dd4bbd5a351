/*
 * Sends the pass chopper to its next waypoint the first time the player enters this trigger. On
 * each player respawn it rearms itself and resets the chopper through Init.
 */
using UnityEngine;

public class Level_Observatory_PassChopperTrigger : MonoBehaviour {

	public Level_Observatory_PassChopperController chopperController;
	
	private bool m_triggered;
	
	private void Awake()
    {
	}
	
	private void OnEnable()
    {
        Player_Health.onPlayerRespawn += HandlePlayerRespawn;
	}
	
	private void OnDisable()
    {
        Player_Health.onPlayerRespawn -= HandlePlayerRespawn;
	}
	
	private void OnDestroy()
    {
	}
	
	private void Start()
    {
        m_triggered = false;
	}

    private void OnTriggerEnter(Collider other) {

        // m_triggered blocks repeat entries until a respawn clears it.
        if(!m_triggered && other.CompareTag("Player")) {
            chopperController.SetNextWaypoint();
            m_triggered = true;
        }
    }

    private void HandlePlayerRespawn() {
        m_triggered = false;
	    chopperController.Init();
    }
}
