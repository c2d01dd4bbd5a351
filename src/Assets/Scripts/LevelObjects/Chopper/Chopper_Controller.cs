/*
 * Switches the player between on-foot play and a chopper mode when the action button is pressed
 * inside this object's trigger. Entering happens at once: the player and third-person camera are
 * hidden, the chopper camera, listener, camera controllers and minigun are turned on, and the game
 * state becomes Chopper. Exiting takes two steps: ExitChopper asks the minigun to fade out, and
 * only when the minigun raises onFadeOutComplete does HandleFadeOut move the player to
 * exitPosition and restore the on-foot setup. The flags m_enabled, m_inChopper and m_isFading hold
 * the shared state, and a player death or respawn clears all three.
 */
using UnityEngine;

public class Chopper_Controller : MonoBehaviour {
	public GameObject getInHeli;
	public GameObject fpsHeli;
	public Camera chopperCamera;
	public AudioListener chopperListener;
	public Chopper_Camera[] chopperCameraControllers;
	public GameObject playerObject;
	public Transform exitPosition;
	public Chopper_Minigun minigun;
	public GameObject fireButton;
	public GUI_Ingame_ActionButton actionButton;

	public bool canExitChopper = true;
	[HideInInspector]
	public bool triggerEnabled = true;

	/// <summary>
	/// m_enabled becomes true in OnTriggerEnter and is cleared on trigger exit, death, respawn and
	/// after leaving the chopper; HandleActionButton ignores presses while it is false.
	/// </summary>
	private bool m_inChopper, m_enabled;
	/// <summary>
	/// Set when an exit fade is requested, so repeated exit presses start only one fade and
	/// HandleFadeOut ignores fade completions it did not ask for.
	/// </summary>
	private bool m_isFading;
	private AudioListener m_playerListener;
	
	public delegate void EventHandler();
	public event EventHandler onEnterChopper;
	public event EventHandler onExitChopper;

	public bool InChopper { get { return m_inChopper; } }
	
	void Awake() {
		// Requires a TP_Controller in the scene with an AudioListener on the same object;
		// EnterChopper and HandleFadeOut swap this listener with chopperListener so that only one
		// is enabled.
		m_playerListener = GameObject.FindObjectOfType<TP_Controller>().GetComponent<AudioListener>();
	}
	
	void OnEnable() {
		Player_Health.onPlayerKilled += HandlePlayerKilled;
		// Respawn goes to the same handler as death, so either event resets the flags and hides
		// the button.
		Player_Health.onPlayerRespawn += HandlePlayerKilled;

		minigun.onFadeOutComplete += HandleFadeOut;
	}
	
	void OnDisable() {
		Player_Health.onPlayerKilled -= HandlePlayerKilled;
		Player_Health.onPlayerRespawn -= HandlePlayerKilled;

		minigun.onFadeOutComplete -= HandleFadeOut;
	}
	
	void OnDestroy() {
		
	}
	
	// Use this for initialization
	void Start () {
		chopperCamera.enabled = false;
		chopperListener.enabled = false;
		for(int i = 0; i < chopperCameraControllers.Length; i++) {
			chopperCameraControllers[i].enabled = false;
		}
		fpsHeli.SetActive(false);
	}

	private void EnterChopper() {
		getInHeli.SetActive(false);
		fpsHeli.SetActive(true);
		playerObject.SetActive (false);
		TP_Camera.Instance.gameObject.SetActive(false);
		chopperCamera.gameObject.SetActive(true);
		m_playerListener.enabled = false;
		chopperListener.enabled = true;
		chopperCamera.enabled = true;
		
		GUI_Ingame_Manager.Instance.ToggleGUI (false);
		fireButton.SetActive(true);
		for(int j = 0; j < chopperCameraControllers.Length; j++) {
			chopperCameraControllers[j].enabled = true;
		}


		if(!canExitChopper) {
			actionButton.HideButton();
		}
		
		Level_Manager.Instance.gameState = Level_Manager.GameState.Chopper;
		
		minigun.SetInChopper(true);
		m_inChopper = true;
		OnEnterChopper();
	}
	
	private void ExitChopper() {
		if(!m_isFading) {
			m_isFading = true;
			minigun.StartFadeOut();
		}
	}

	/// <summary>
	/// Runs when the minigun reports that its fade-out has finished, and acts only if ExitChopper
	/// started that fade.
	/// </summary>
	private void HandleFadeOut() {
		if(!m_isFading) {
			return;
		}
		
		m_isFading = false;
		
		playerObject.transform.position = exitPosition.position;
		playerObject.SetActive (true);
		TP_Camera.Instance.gameObject.SetActive (true);
		TP_Camera.Instance.StartFadeIn();
		chopperListener.enabled = false;
		m_playerListener.enabled = true;
		getInHeli.SetActive(true);
		fpsHeli.SetActive(false);
		Level_Manager.Instance.gameState = Level_Manager.GameState.Play;
		GUI_Ingame_Manager.Instance.ToggleGUI (true);

		if(!canExitChopper) {
			actionButton.HideButton();
		}
		
		for(int i = 0; i < chopperCameraControllers.Length; i++) {
			chopperCameraControllers[i].enabled = false;
		}
		
		minigun.SetInChopper(false);
		m_inChopper = false;
		chopperCamera.enabled = false;
		chopperCamera.gameObject.SetActive(false);
		// Cleared because the player now stands at exitPosition, so another press needs
		// OnTriggerEnter to fire again first.
		m_enabled = false;
		
		OnExitChopper();
	}
	
	void OnTriggerEnter(Collider other) {
		// The button is offered only in the Play state, so it does not appear while the game is in
		// Chopper or another state.
		if(triggerEnabled && other.collider.CompareTag("Player") && Level_Manager.Instance.gameState == Level_Manager.GameState.Play) {
			m_enabled = true;
			// The callback hands control to HandleActionButton, which uses m_inChopper to choose
			// between entering and exiting.
			actionButton.ShowButton(() => { HandleActionButton(); });
		}
	}
	
	void OnTriggerExit(Collider other) {
		if(triggerEnabled && other.collider.CompareTag("Player")) {
			m_enabled = false;
			actionButton.HideButton();
		}
	}
	
	private void HandlePlayerKilled() {
		m_enabled = false;
		m_isFading = false;
		m_inChopper = false;
		actionButton.HideButton();
	}
	
	public void HandleActionButton() {
		if(!m_enabled) {
			return;
		}
		
		if(!m_inChopper) {
			EnterChopper();
		} else {
			ExitChopper();
		}

		// The button is hidden after either branch, so entering or exiting needs a fresh
		// ShowButton call before it can be pressed again.
		actionButton.HideButton();
	}

	private void OnEnterChopper() {
		if(onEnterChopper != null) {
			onEnterChopper();
		}
	}
	
	private void OnExitChopper() {
		if(onExitChopper != null) {
			onExitChopper();
		}
	}
}
