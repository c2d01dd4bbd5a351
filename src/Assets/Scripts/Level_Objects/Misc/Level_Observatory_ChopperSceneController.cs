/*
 * Runs the chopper scene. Entering it enables the chopper camera, plays the player's path
 * animation and puts the player in the chopper. Leaving it hides the enemy animators, stops the
 * rotor and audio, jumps the path clip to its end and exits the chopper. Update waits for that
 * animation to finish while chopper health is above zero, then completes the landing objective,
 * places the player and camera at the landed pose and advances the level. A player respawn during
 * the scene restarts all animations and respawns each enemy chopper.
 */
using UnityEngine;

public class Level_Observatory_ChopperSceneController : MonoBehaviour {

	public Enemy_Health_Base[] chopperHealthList;
	public Level_Observatory_ChopperController playerController;
	public Animation[] enemyAnimators;
	public Level_Observatory_ChopperHealth chopperHealth;
	public Animation playerAnimator;
	public Camera chopperCamera;
	public RoatateMe_Euler playerChopperRotor;
	public AudioSource playerChopperAudio;
	public TP_Camera mainCam;
	public Transform playerLandedPos;
	public Transform playerTransform;
	public Level_Observatory_ChopperObjective landChopperObjective;
	public bool landingTest;

	private bool m_inChopperScene;
	
	public bool InChopperScene {
		get { return m_inChopperScene; }
	}

	private void Awake () {
	
	}
	
	private void OnEnable () {
	    Level_Observatory_ChopperHealth.onPlayerRespawn += HandlePlayerRespawn;
	}
	
	private void OnDisable () {
	    Level_Observatory_ChopperHealth.onPlayerRespawn -= HandlePlayerRespawn;
	}
	
	private void OnDestroy () {
	
	}
	
	private void Start () {
		// When the scene loads with the landing objective already complete, the player starts out
		// of the chopper.
		if(landChopperObjective.Complete) {
			playerController.ExitChopperOnLoad();
		}
	}
	
	private void Update () {
		// Completing the objective calls back into SetInChopperScene(false), which clears
		// m_inChopperScene, so this block runs only once.
		if(m_inChopperScene && !playerAnimator.isPlaying && chopperHealth.CurHealth > 0) {

			landChopperObjective.SetComplete();
			playerTransform.position = playerLandedPos.position;
			playerTransform.rotation = playerLandedPos.rotation;
			// The camera is placed 3 units behind the landed pose and faces the same way.
			mainCam.transform.position = playerLandedPos.position - playerLandedPos.forward * 3.0f;
			mainCam.transform.rotation = playerLandedPos.rotation;
	    	
	    	//start the next level
	    	Level_Manager.Instance.SetNextObjective();
		}
	}

    public void SetInChopperScene(bool inChopperScene) {
	    if(inChopperScene) {
		    m_inChopperScene = true;
		    chopperCamera.enabled = true;
		    playerAnimator.Play();
		    playerController.EnterChopper();

	    }else {
		    //re-enable player
		    
		    for(int i = 0; i < enemyAnimators.Length; i++) {
			    enemyAnimators[i].gameObject.SetActive(false);
		    }
		    
		    m_inChopperScene = false;
		    playerChopperRotor.enabled = false;
		    playerChopperAudio.Stop();
		    
            // Setting the clip time to its length moves the player's path animation to its end
            // pose.
            playerAnimator[playerAnimator.clip.name].time = playerAnimator[playerAnimator.clip.name].length;
            chopperHealth.enabled = false;
            
            playerController.ExitChopper();
	    }
    }

    private void HandlePlayerRespawn() {
		if(m_inChopperScene) {
		    playerAnimator.Rewind();
		    playerAnimator.Play();
		    chopperCamera.enabled = true;
		    playerController.EnterChopper();

		    for(int i = 0; i < enemyAnimators.Length; i++) {
			    enemyAnimators[i].Rewind();
			    enemyAnimators[i].Play();
		    }
			
			for(int i = 0; i < chopperHealthList.Length; i++) {
				chopperHealthList[i].gameObject.SetActive(true);
				chopperHealthList[i].Spawn();	
			}
			
		}
    }
}
