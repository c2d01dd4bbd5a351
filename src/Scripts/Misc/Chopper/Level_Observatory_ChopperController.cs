/*
 * Switches the player between third-person play and a chopper gunner view. EnterChopper sets the
 * game state to Chopper and hides the in-game GUI. It also turns off the third-person camera and
 * the chopper's mesh collider, and turns on the chopper camera, its Chopper_Camera scripts and its
 * audio listener. ExitChopper only starts the minigun's fade-out. The switch back happens in
 * HandleFadeOut, once the minigun raises onFadeOutComplete. ExitChopperOnLoad restores the same
 * state at once without a fade, but leaves the third-person camera script, the GUI and the health
 * bar as they are.
 */
using UnityEngine;

public class Level_Observatory_ChopperController : MonoBehaviour {

	public Chopper_Minigun minigun;
	public Chopper_Camera[] cameras;
	public Camera chopperCamera;
	public GameObject fireButton;
	public Level_Observatory_ChopperHealth healthScript;
	public MeshCollider chopperCollider;

	/// <summary>
	/// Gates the checks in Update. EnterChopper sets it, and both exit paths clear it.
	/// </summary>
	private bool m_inChopper;
	private AudioListener m_playerListener;
	private AudioListener m_chopperListener;

	void Awake(){
		// Caches the player's listener so the two listeners can be swapped, keeping only one of
		// them enabled at a time.
		m_playerListener = FindObjectOfType<TP_Controller>().GetComponent<AudioListener>();
		m_chopperListener = chopperCamera.GetComponent<AudioListener>();
	}

	void OnEnable(){
		minigun.onFadeOutComplete += HandleFadeOut;
	}

	void OnDisable(){
		minigun.onFadeOutComplete -= HandleFadeOut;
	}

	void OnDestroy(){
	
	}

	void Start () {
	
	}

	void Update () {
		if(m_inChopper){
			// Shows the fire button again whenever the state is Chopper and the button has been
			// hidden.
			if(Level_Manager.Instance.gameState == Level_Manager.GameState.Chopper && !fireButton.activeInHierarchy){
				fireButton.SetActive(true);
			}

			// m_inChopper is not cleared here, so this runs every frame while Dead stays true.
			// Once Dead turns false, the check above shows the fire button again.
			if(healthScript.Dead){
				for (int i = 0; i < cameras.Length; i++) {
					cameras[i].enabled = false;
				}

				fireButton.SetActive(false);
				minigun.SetInChopper(false);

			}
		}
	}

	public void EnterChopper(){
		Level_Manager.Instance.gameState = Level_Manager.GameState.Chopper;
		GUI_Ingame_Manager.Instance.ToggleGUI(false);

		TP_Camera.Instance.cam.enabled = false;
		TP_Camera.Instance.enabled = false;
		chopperCollider.enabled = false;

		chopperCamera.enabled = true;

		for (int i = 0; i < cameras.Length; i++) {
			cameras[i].enabled = true;
		}

		m_playerListener.enabled = false;
		m_chopperListener.enabled = true;

		fireButton.SetActive(true);
		minigun.SetInChopper(true);
		minigun.StartFadeIn();

		minigun.crosshair.gameObject.SetActive(true);
		minigun.enemyHealthBar.gameObject.SetActive(true);

		m_inChopper = true;
	}

	public void ExitChopper(){
		// Enables the minigun before its fade-out starts. The fade ends in HandleFadeOut through
		// onFadeOutComplete.
		minigun.enabled = true;
		minigun.StartFadeOut();
	}

	private void HandleFadeOut(){
		for (int i = 0; i < cameras.Length; i++) {
			cameras[i].enabled = false;
		}

		chopperCamera.enabled = false;
		m_chopperListener.enabled = false;
		m_playerListener.enabled = true;
		chopperCollider.enabled = true;
		minigun.SetInChopper(false);
		TP_Camera.Instance.enabled = true;
		TP_Camera.Instance.StartFadeIn();
		Player_Health.Instance.ResetHealthBar();
		GUI_Ingame_Manager.Instance.ToggleGUI(true);
		Level_Manager.Instance.gameState = Level_Manager.GameState.Play;
		m_inChopper = false;
	}

	public void ExitChopperOnLoad(){
		for (int i = 0; i < cameras.Length; i++) {
			cameras[i].enabled = false;
		}
		
		chopperCamera.enabled = false;
		m_chopperListener.enabled = false;
		m_playerListener.enabled = true;
		chopperCollider.enabled = true;
		minigun.SetInChopper(false);
		TP_Camera.Instance.StartFadeIn();
		Level_Manager.Instance.gameState = Level_Manager.GameState.Play;
		m_inChopper = false;
	}
}
