using UnityEngine;

/// <summary>
/// Controller for the player's chopper, tracking certain inputs for the chopper's GUIs and enabling and disabling the chopper's cameras.
/// </summary>

public class Level_Skytek_ChopperController : MonoBehaviour {
	// Variables //
	public Chopper_Minigun minigun;		// Minigun weapon script in the chopper.
	public Chopper_Camera[] cameras;	// List of chopper cameras.
	public Camera chopperCamera;		// Main chopper camera component.
	public GameObject fireButton;		// Chopper's fire button GUI.
	public Chopper_Health healthScript;	// Chopper health script.
	public MeshCollider chopperCollider;	// Chopper collider.

	// Private
	private bool m_inChopper;	// Is the player in the chopper?
	/// <summary>
	/// Held so the player and chopper listeners can be swapped and only one AudioListener is
	/// enabled at a time.
	/// </summary>
	private AudioListener m_playerListener;
	private AudioListener m_chopperListener;


	// Functions //
	private void Awake () {
		// Determine references
		m_playerListener = FindObjectOfType<TP_Controller>().GetComponent<AudioListener>();
		// Taken in Awake and switched off at once, so only the player's listener is active until
		// EnterChopper runs.
		m_chopperListener = chopperCamera.GetComponent<AudioListener>();

		// Disable chopper cam listener
		m_chopperListener.enabled = false;
	}

	private void OnEnable () {

	}

	private void OnDisable () {

	}

	private void OnDestroy () {

	}

	private void Start () {
	
	}

	private void Update () {
		if (m_inChopper) {

			// Determine if we should show the fire button
			if (Level_Manager.Instance.gameState == Level_Manager.GameState.Chopper && !fireButton.activeInHierarchy) {
				fireButton.SetActive(true);
			}


			// Nothing here clears m_inChopper on death, so this shutdown repeats every frame while
			// the chopper stays dead.
			if (healthScript.Dead) {
				// Disable cameras
				for (int i = 0; i < cameras.Length; i++) {
					cameras[i].enabled = false;
				}

				// Disable fire button
				fireButton.SetActive(false);

				// Tell minigun to stop shooting 	
				minigun.SetInChopper (false);

			}
		}
	}


	// Gameplay Functions // - Functions used as the player moves in and out of the chopper during gameplay
	public void EnterChopper () {
		// Tell level manager to change game state to chopper
		Level_Manager.Instance.gameState = Level_Manager.GameState.Chopper;

		// Tell GUI manager to disable player GUIs
		GUI_Ingame_Manager.Instance.ToggleGUI(false);

		// Disable TP camera
		TP_Camera.Instance.cam.enabled = false;

		// Disable chopper collider
		chopperCollider.enabled = false;


		// Enable chopper camera
		chopperCamera.enabled = true;

		// Enable chopper audio listener
		m_playerListener.enabled = false;
		// Disable the player listener before enabling the chopper one, so exactly one
		// AudioListener stays active.
		m_chopperListener.enabled = true;


		// Enable fire button
		fireButton.SetActive(true);

		// Tell minigun player has entered chopper
		minigun.SetInChopper(true);

		// Mark player in chopper
		m_inChopper = true;
	}

	/// <summary>
	/// Undoes EnterChopper. It also resets the player health bar and puts the game state back to
	/// Play.
	/// </summary>
	public void ExitChopper () {
		// Disable chopper cameras
		for (int i = 0; i < cameras.Length; i++) {
			cameras[i].enabled = false;
		}

		// Disable chopper camera
		chopperCamera.enabled = false;

		// Disable chopper audio listener
		m_chopperListener.enabled = false;
		m_playerListener.enabled = true;


		// Enable chopper collider
		chopperCollider.enabled = true;

		// Tell minigun player has left chopper
		minigun.SetInChopper(false);


		// Enable player GUIs
		GUI_Ingame_Manager.Instance.ToggleGUI(true);

		// Enable main camera
		TP_Camera.Instance.cam.enabled = true;

		// Reset player health bar
		Player_Health.Instance.ResetHealthBar();


		// Tell level manager to change game state to play
		Level_Manager.Instance.gameState = Level_Manager.GameState.Play;

		// Mark player not in chopper
		m_inChopper = false;
	}
}
