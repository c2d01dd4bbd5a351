/*
 * A one-shot trigger: when the player touches it, the controller opens the parachute and the
 * trigger deactivates itself.
 */
using UnityEngine;

public class Level_Fall_OpenParaTrigger : MonoBehaviour {

	public Level_Fall_PlayerController fallController;

	void Awake() {}
	void OnEnable() {}
	void OnDisable() {}
	void OnDestroy() {}

	void OnTriggerEnter(Collider other) {
		if(other.CompareTag("Player")) {
			fallController.OnCatchParachute();
			gameObject.SetActive(false);
		}
	}
}
