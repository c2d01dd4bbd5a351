/*
 * Keeps two paired platforms balanced like a scale. Each platform's weight is the number of its
 * barrels still standing; the heavier one goes down and the lighter one goes up. Each move plays
 * the platform clip and the gate clip together. Barrel destruction and the player entering or
 * leaving the trigger make both platforms re-run CheckWeight.
 */
using UnityEngine;

public class Level_Observatory_PlatformController : MonoBehaviour {

	public Level_Observatory_PlatformController otherPlatform;
	public Animation platformAnimator;

	public AnimationClip upClip;
	public AnimationClip downClip;

	public Animation gateAnimator;
	public AnimationClip gateUpClip;
	public AnimationClip gateDownClip;

	public Level_Observatory_PlatformBarrel[] barrels;

	private bool m_isUp = false;
	
	private bool m_playerInTrigger = false;
	
	private int m_curWeight = 0;

	public int CurWeight {
		get { return m_curWeight; }
	}
	public bool PlayerInTrigger {
		get { return m_playerInTrigger; }
	}

	void Awake() {
		// Each barrel counts as one unit, and HandleBarrelDestroyed subtracts one per onDestroyed
		// event.
		m_curWeight = barrels.Length;
	}
	void OnEnable() {
		for (int i = 0; i < barrels.Length; i++)
			barrels[i].onDestroyed += HandleBarrelDestroyed;
	}
	void OnDisable() {
		for (int i = 0; i < barrels.Length; i++)
			barrels[i].onDestroyed -= HandleBarrelDestroyed;
	}
	
	// Use this for initialization
	void Start() {
		// Only a strictly heavier platform starts down, so equal weights start with both platforms
		// up.
		if (m_curWeight > otherPlatform.CurWeight) {
			m_isUp = false;
			platformAnimator.Play(downClip.name);
			gateAnimator.Play(gateDownClip.name);
		}
		else {
			m_isUp = true;
			platformAnimator.Play(upClip.name);
			gateAnimator.Play(gateUpClip.name);
		}
	}
	
	// Update is called once per frame
	void Update() {
	
	}
	

	void HandleBarrelDestroyed () {
		m_curWeight--;
		CheckWeight();
		otherPlatform.CheckWeight();
	}
	
	public void CheckWeight() {
		if (m_curWeight > otherPlatform.CurWeight) {
			if (m_isUp) {
				platformAnimator.Play(downClip.name);	
				gateAnimator.Play(gateDownClip.name);
			}
			m_isUp = false;
		}
		else if (m_curWeight == otherPlatform.CurWeight) {
			if (m_playerInTrigger) {
				if (m_isUp) {
					platformAnimator.Play(downClip.name);	
					gateAnimator.Play(gateDownClip.name);
				}
				otherPlatform.SetIsUp(true);
				m_isUp = false;
			}
		}
		else {
			if (!m_isUp) {
				platformAnimator.Play(upClip.name);
				gateAnimator.Play(gateUpClip.name);
			}
			m_isUp =  true;
		}
	}
	
	public void SetIsUp(bool isUp) {
		// Clips play only on an actual change of state.
		if (m_isUp == isUp)
			return;
		m_isUp = isUp;
		if (isUp) {
			platformAnimator.Play(upClip.name);
			gateAnimator.Play(gateUpClip.name);
		}
		else {
			platformAnimator.Play(downClip.name);	
			gateAnimator.Play(gateDownClip.name);
		}
	}


	void OnTriggerEnter(Collider other) {
			
		if (other.CompareTag("Player")) {
			// Parenting the player to the platform carries them along with its animation.
			other.transform.parent = transform;
			m_playerInTrigger = true;
			CheckWeight();
			otherPlatform.CheckWeight();
		}
	}
	
	void OnTriggerExit(Collider other) {
		
		if (other.CompareTag("Player")) {
			other.transform.parent = null;
			m_playerInTrigger = false;
			CheckWeight();
			otherPlatform.CheckWeight();
		}
	}
	
}
