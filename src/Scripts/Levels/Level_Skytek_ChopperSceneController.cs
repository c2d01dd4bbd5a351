using UnityEngine;

/// <summary>
/// Runs the chopper scene: a camera fly-in cutscene, then chopper animation FlyIn → Idle → FlyOut,
/// then the next scene loads.
/// </summary>
public class Level_Skytek_ChopperSceneController : MonoBehaviour {
	// Enumerators //
	public enum ChopperAnimationState { FlyIn, Idle, FlyOut };


	// Variables //
	private static Level_Skytek_ChopperSceneController m_instance;	// Singleton instance;
	public Level_Skytek_ChopperController chopperController;		// Reference to chopper controller.
	public Animation chopperAnimator;								// Reference to chopper animator.
	public AnimationClip flyInClip;									// Reference to fly in animation.
	public AnimationClip hoverClip;									// Reference to fly idle animation.
	public AnimationClip flyOutClip;								// Reference to fly out animation.

	public Chopper_Health playerHealth;			// Reference to player's chopper health script.
	public Enemy_Health_Base[] enemyHealthList;	// Reference to enemy health scripts.
	public Enemy_ChopperScene_Controller[] enemyControllers;	// Reference to enemy controllers.
	public Transform[] enemySpawnPoints;		// List of start positions for the enemies.

	public Level_CutsceneCamera flyInCamera;	// Camera Component used in the fly in scene (Beginning).
	public Level_CutsceneCamera chopperCameraFade;		// Camera Component used for fading on the chopper scene.

	public Animation flyInAnimator;				// Animator used on the chopper scene.
	public AnimationClip flyInCameraClip;		// Clip for the animator on 'flyInAnimator'.
	public int healthToFlyOut = 75;				// Health left until chopper flies away.
	public int killsToFlyOut = 50;				// Kills until chopper flies away.

	private AudioListener m_mainCamListener;	// Main camera audio listener.
	private AudioListener m_cutsceneCamListener; // Cutscene camera audio listener.

	// Private //
	private ChopperAnimationState m_animState;	// Current animation state.
	private bool m_flyInCutscenePlayed;			// Has the fly in cutscene played?
	private int m_curKills;						// Current total kills.


	// Properties //
	public static Level_Skytek_ChopperSceneController Instance { get { return m_instance; } }
	public ChopperAnimationState AnimState { get { return m_animState; } }


	// Functions //
	private void Awake () {
		// Create singleton reference
		if (m_instance == null)
			m_instance = this;

		// The player's listener is turned off while the cutscene camera's listener plays, so only
		// one is active.
		m_mainCamListener = FindObjectOfType<TP_Controller>().GetComponent<AudioListener>();
		m_cutsceneCamListener = flyInCamera.GetComponent<AudioListener>();
		m_cutsceneCamListener.enabled = false;
	}

	private void OnEnable () {
		// Fade events are subscribed while enabled and removed in OnDisable, so handlers never run
		// on a disabled controller.
		flyInCamera.onFadeOutComplete += HandleFadeIn;
		chopperCameraFade.onFadeOutComplete += HandleFadeOut;
	}

	private void OnDisable () {
		flyInCamera.onFadeOutComplete -= HandleFadeIn;
		chopperCameraFade.onFadeOutComplete -= HandleFadeOut;
	}

	private void OnDestroy () {
		
	}
	
	/// <summary>
	/// The game state is set to Chopper during the fly-in already, so the minigun's state check
	/// passes once the player is placed in the chopper.
	/// </summary>
	private void Start () {
		// Setup
		GUI_Ingame_Manager.Instance.ToggleGUI(false);

		m_flyInCutscenePlayed = false;
		flyInAnimator.Play(flyInCameraClip.name);
		TP_Camera.Instance.cam.enabled = false;

		m_mainCamListener.enabled = false;
		m_cutsceneCamListener.enabled = true;

		flyInCamera.enabled = true;
		flyInCamera.StartFadeIn();

		// Change game state
		Level_Manager.Instance.gameState = Level_Manager.GameState.Chopper;

		m_animState = ChopperAnimationState.FlyIn;

		m_curKills = 0;
	}
	
	private void Update() {
		// Cutscene has played (entered chopper)
		if (m_flyInCutscenePlayed) {
			// Not flying in, so hover
			if (m_animState == ChopperAnimationState.FlyIn && !chopperAnimator.IsPlaying(flyInClip.name)) {
				// FlyIn becomes Idle once the clip stops. The Idle check below then runs in the
				// same frame.
				m_animState = ChopperAnimationState.Idle;
					chopperAnimator.Play(hoverClip.name);
			}


			// Idle
			if (m_animState == ChopperAnimationState.Idle) {
				// Determine if conditions for leaving have been met.
				if (m_curKills >= killsToFlyOut || playerHealth.CurHealth <= healthToFlyOut) {
					// Leave when kills reach killsToFlyOut or chopper health falls to
					// healthToFlyOut. The defaults are 50 kills or 75 health.
					m_animState = ChopperAnimationState.FlyOut;
					chopperAnimator.Play(flyOutClip.name);
				}
			}


			// Flying out
			if (m_animState == ChopperAnimationState.FlyOut) {
				// Past 95% of the fly-out clip, StartFadeOut is called every frame until the scene
				// changes.
				if (chopperAnimator[flyOutClip.name].normalizedTime > 0.95f) {
					chopperCameraFade.StartFadeOut();
				}
			}


			// Cutscene has not played (yet)
		} else {
			// The fly-in camera starts fading once its clip passes 85%. That fade's completion
			// calls HandleFadeIn.
			if (flyInAnimator[flyInCameraClip.name].normalizedTime > 0.85f) {
				flyInCamera.StartFadeOut();
			}
		}
	}



	// Gameplay Functions //
	/// <summary>
	/// Requests that an enemy respawn. Makes enemy 'active', moves him to a random spawn point and counts the kill.
	/// </summary>
	public void RequestEnemyRespawn (Enemy_Health_Base enemy) {
		// Find enemy and request respawn
		for (int i = 0; i < enemyHealthList.Length; i++) {
			// Every respawn request for a listed enemy counts as a kill. Unlisted enemies are
			// ignored and not counted.
			if (enemyHealthList[i] == enemy) {

				// The integer Random.Range excludes its upper bound, so this needs at least one
				// spawn point.
				enemyHealthList[i].transform.position = enemySpawnPoints[ Random.Range(0, enemySpawnPoints.Length) ].position;
				enemyHealthList[i].gameObject.SetActive(true);
				enemyHealthList[i].Spawn();

				// Increment kill total
				m_curKills++;

				break;
			}
		}
	}


	// EventHandlers //
	private void HandleFadeIn () {
		// Mark fly in cutscene as played
		m_flyInCutscenePlayed = true;

		m_cutsceneCamListener.enabled = false;

		// This runs when the fly-in camera finishes fading out. The view then fades in from the
		// chopper camera.
		chopperCameraFade.StartFadeIn();

		// Enable chopper controller
		chopperController.EnterChopper();
	}

	private void HandleFadeOut () {
		// Load scene
		int nextLevel = Application.loadedLevel + 1;
		// Loads the scene whose build index follows the current one.
		Application.LoadLevel(nextLevel);
	}
}
