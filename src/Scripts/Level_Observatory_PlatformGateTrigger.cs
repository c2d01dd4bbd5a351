using UnityEngine;

public class Level_Observatory_PlatformGateTrigger : MonoBehaviour {

	public Animation gateAnimator;
	public AnimationClip gateUpClip;
	public AnimationClip gateDownClip;

	// Use this for initialization
	void Start() {
		// The gate starts down. Any Player entry raises it, and nothing in this class lowers it
		// again.
		gateAnimator.Play(gateDownClip.name);
	}
	
	// Update is called once per frame
	void Update() {
	
	}
	

	void OnTriggerEnter(Collider other) {
		
		if (other.CompareTag("Player")) {
			gateAnimator.Play(gateUpClip.name);
		}
	}

}
