/*
 * Plays a short turret-boss intro in the lobby, driven by camera fade callbacks. PlayCutscene
 * fades out the main camera. When that fade ends, HandleFadeIn switches to the cutscene camera and
 * listener and starts m_cutsceneTimer. Update plays the box animation, shows the GUI when 1.5 s
 * remain, and ends the cutscene at zero or when a touch is held for a second. EndCutscene fades
 * the cutscene camera out, and HandleFadeOut restores the main camera, GUI and listener, spawns
 * the turret and hides the box.
 */
using UnityEngine;

public class Level_Lobby_TurretCutscene : MonoBehaviour {

	public Enemy_Boss_Turret_Controller turretController;
	public Level_CutsceneCamera cutsceneCamera;
	public TP_Camera mainCam;
	public AudioListener cutsceneCamListener;
	public AudioListener mainCamListener;
	public GameObject boxParent;
	public Animation boxAnimation;
	public AnimationClip boxOpenClip;
	public GameObject guiObject;
	public UnityEngine.UI.Image skipFillImage;
	public UnityEngine.UI.Text skipText;

	public float cutsceneTime = 5f;

	private bool m_isPlaying;
	private bool m_isFading;
	private bool m_cutsceneFinished;
	private bool m_guiPlayed;
	private float m_cutsceneTimer;
	private float m_cancelCutsceneTimer;
	/// <summary>
	/// Counts how long the GUI stays up, in unscaled time. Nothing in this class resets it.
	/// </summary>
	private float m_guiTimer = 2.23f;

	public bool CutsceneFinished {
		get { return m_cutsceneFinished; }
	}
	
	
	public bool IsPlaying {
		get { return m_isPlaying; }
	}
	
	void Awake(){
	
	}

	void OnEnable(){
		mainCam.onFadeOutComplete += HandleFadeIn;
		cutsceneCamera.onFadeOutComplete += HandleFadeOut;
	}

	void OnDisable(){
		mainCam.onFadeOutComplete -= HandleFadeIn;
		cutsceneCamera.onFadeOutComplete -= HandleFadeOut;
	}

	void OnDestroy(){
	
	}

	void Start () {
		if(!m_isPlaying){
			cutsceneCamera.enabled = false;
			cutsceneCamListener.enabled = false;
		}

		skipFillImage.enabled = false;
		skipFillImage.fillAmount = 0f;

		guiObject.SetActive(false);
	}

	void Update () {
		if(m_isPlaying){

			for (int i = 0; i < Input.touchCount; i ++) {
				Touch touch = Input.GetTouch(i);
				
				// A held touch, moved or stationary, drains the one-second skip timer, and lifting
				// the finger resets it. Each held finger drains it once per frame.
				if(touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary){
					m_cancelCutsceneTimer -= Time.deltaTime;

					if(m_cancelCutsceneTimer <= 0f){
						EndCutscene();
					}
				}

				if(touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended){
					m_cancelCutsceneTimer = 1f;
				}
			}

			// With cutsceneTime 5, the box opens while 4 to 3 seconds remain.
			if(m_cutsceneTimer <= (cutsceneTime - 1f) && m_cutsceneTimer >= (cutsceneTime - 2f) && !boxAnimation.isPlaying){
				PlayBoxAnimation();
			}

			if(m_cutsceneTimer <= 1.5f && !m_guiPlayed){
				EnableGUI();
			}

			if(m_cutsceneTimer <= 0f){
				EndCutscene();
			}

			// While the GUI is shown, the cutscene timer is frozen. When the GUI timer runs out,
			// the GUI is hidden and Time.timeScale is set back to 1.
			if(guiObject.activeInHierarchy){
				if(m_guiTimer <= 0f){
					guiObject.SetActive(false);
					Time.timeScale = 1f;
				}
				
				m_guiTimer -= Time.unscaledDeltaTime;
			}else{
				m_cutsceneTimer -= Time.deltaTime;
			}
		}
	}

	public void PlayCutscene(){
		mainCam.StartFadeOut();
		m_isFading = true;
		GUI_Ingame_Manager.Instance.ToggleGUI(false);

		Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
	}

	public void EndCutscene(){
		cutsceneCamera.StartFadeOut();
		guiObject.SetActive(false);
		m_cutsceneFinished = true;

		skipFillImage.enabled = false;

		Level_Manager.Instance.gameState = Level_Manager.GameState.Play;
	}
	
	private void HandleFadeIn(){
		// mainCam can finish other fades too. This flag makes only the fade started by
		// PlayCutscene switch cameras.
		if(!m_isFading){
			return;
		}

		m_isFading = false;
		cutsceneCamera.enabled = true;
		cutsceneCamera.StartFadeIn();
		mainCamListener.enabled = false;
		cutsceneCamListener.enabled = true;
		m_cutsceneTimer = cutsceneTime;
		m_isPlaying = true;
		m_cutsceneFinished = false;
		m_cancelCutsceneTimer = 1f;
		m_guiPlayed = false;

		// Resets the skip indicator to empty and hidden each time the cutscene starts.
		skipFillImage.gameObject.SetActive(true);
		skipFillImage.fillAmount = 0f;
		skipFillImage.enabled = false;
		skipText.gameObject.SetActive(true);
	}
	
	private void HandleFadeOut(){
		mainCam.StartFadeIn();
		cutsceneCamListener.enabled = false;
		mainCamListener.enabled = true;
		m_isPlaying = false;
		GUI_Ingame_Manager.Instance.ToggleGUI(true);
		skipFillImage.gameObject.SetActive(false);
		skipText.gameObject.SetActive(false);

		turretController.Spawn();
		boxParent.SetActive(false);
	}

	public void EnableGUI(){
		m_guiPlayed = true;
		guiObject.SetActive(true);
	}

	public void PlayBoxAnimation(){
		if(!boxAnimation.IsPlaying(boxOpenClip.name)){
			boxAnimation.Play(boxOpenClip.name);
		}
	}
}
