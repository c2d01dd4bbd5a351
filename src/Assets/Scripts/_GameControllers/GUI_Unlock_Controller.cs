/*
 * Plays a weapon-unlock presentation. UnlockWeapon hides the in-game GUI, enters the Cutscene
 * state, unlocks and selects the weapon, and fades the main camera out. When that fade finishes,
 * HandleFadeIn moves the unlock camera to the main camera's pose, fades it in and shows the panel.
 * The close button fades the unlock camera out, and when that completes the GUI, the Play state
 * and a main camera fade-in are restored.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUI_Unlock_Controller : MonoBehaviour {

	public GameObject guiParent, closeButtonParent;
	/// <summary>
	/// One entry per weapon panel; UnlockWeapon compares id with its argument to decide which panel
	/// to show.
	/// </summary>
	[System.Serializable]
	public class Weapon
	{
		public Image weaponIcon, weaponName;
		public Text weaponDescription;
		public int id;
	}

	public Weapon[] weapons;
	public Text unlockText;

	public TP_Camera mainCam;
	public Level_CutsceneCamera unlockCamera;

	/// <summary>
	/// Set only by UnlockWeapon, so HandleFadeIn ignores main-camera fade-outs that this class did
	/// not start.
	/// </summary>
	private bool m_mainCamFading;

	public Player_WeaponController weaponController;
	public GUI_Ingame_WeaponSelectionButton weaponSelection;

	void Awake() {
		
	}

	void OnEnable() {
		mainCam.onFadeOutComplete += HandleFadeIn;
		unlockCamera.onFadeOutComplete += HandleFadeOut;
	}

	void OnDisable() {
		mainCam.onFadeOutComplete -= HandleFadeIn;
		unlockCamera.onFadeOutComplete -= HandleFadeOut;
	}

	void OnDestroy() {
		
	}

	// Use this for initialization
	void Start () {
		guiParent.SetActive(false);
		closeButtonParent.SetActive(false);
		unlockCamera.cam.enabled = false;
		unlockCamera.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void UnlockWeapon(int id) {
		GUI_Ingame_Manager.Instance.ToggleGUI(false);
		GUI_Ingame_PauseMenu.Instance.pauseMenuButton.gameObject.SetActive(false);
		Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
		mainCam.StartFadeOut();
		m_mainCamFading = true;

		// Only entries whose id matches are shown: if none matches, every panel is hidden, and if
		// several share the id, all of them show.
		for(int i = 0; i < weapons.Length; i++) {
			if(weapons[i].id == id) {
				weapons[i].weaponIcon.enabled = true;
				weapons[i].weaponName.enabled = true;
				weapons[i].weaponDescription.enabled = true;
			} else {
				weapons[i].weaponIcon.enabled = false;
				weapons[i].weaponName.enabled = false;
				weapons[i].weaponDescription.enabled = false;
			}
		}

		weaponController.UnlockWeapon(id);
		weaponSelection.OnSelectWeaponClick(id);
	}

	private void ShowGUI() {
		guiParent.SetActive(true);
		closeButtonParent.SetActive(true);
	}

	private void HideGUI() {
		GUI_Ingame_Manager.Instance.ToggleGUI(true);
		GUI_Ingame_PauseMenu.Instance.pauseMenuButton.gameObject.SetActive(true);
		mainCam.cam.enabled = true;
		unlockCamera.enabled = false;
		Level_Manager.Instance.gameState = Level_Manager.GameState.Play;
		guiParent.SetActive(false);
		closeButtonParent.SetActive(false);
	}

	private void HandleFadeIn() {
		if(!m_mainCamFading) {
			return;
		}

		m_mainCamFading = false;

		unlockCamera.enabled = true;
		unlockCamera.transform.position = mainCam.transform.position;
		unlockCamera.transform.rotation = mainCam.transform.rotation;
		unlockCamera.StartFadeIn();

		ShowGUI();
	}

	/// <summary>
	/// Has no guard, so any fade-out completion reported by unlockCamera ends the presentation.
	/// </summary>
	private void HandleFadeOut() {
		HideGUI();
		unlockCamera.enabled = false;
		mainCam.StartFadeIn();
	}

	public void HandleCloseClick() {
		unlockCamera.StartFadeOut();
	}
}
