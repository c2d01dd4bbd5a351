/*
 * Plays the closing cutscene, then loads the next scene by build index. PlayCutscene fades the
 * main camera out, and that fade's completion runs HandleFadeIn, which swaps Granzilla for its
 * cutscene copy, switches camera and listener and plays the animation. Near the clip's end, Update
 * fades the cutscene camera out, and that completion runs HandleFadeOut to load the next level.
 */
using UnityEngine;

public class Level_Skytek_EndCutscene : MonoBehaviour
{
	public Level_CutsceneCamera cutsceneCamera;
	public TP_Camera mainCam;

	public Animation cutsceneAnimator;

	public AudioListener playerListener;
	public AudioListener cutsceneCameraListener;

	public GameObject cutsceneGranzillaObject;
	public GameObject granzillaObject;

	bool m_cutsceneFinished;

	bool m_isPlaying;
	bool m_isFading;

	public bool CutsceneFinished
	{
		get
		{
			return m_cutsceneFinished;
		}
	}

	public bool IsPlaying
	{
		get
		{
			return m_isPlaying;
		}
	}

	void Awake()
	{
	}

	void OnEnable()
	{
		mainCam.onFadeOutComplete += HandleFadeIn;
		cutsceneCamera.onFadeOutComplete += HandleFadeOut;
	}

	void OnDisable()
	{
		mainCam.onFadeOutComplete -= HandleFadeIn;
		cutsceneCamera.onFadeOutComplete -= HandleFadeOut;
	}

	void OnDestroy()
	{
	}

	void Start()
	{
		m_cutsceneFinished = false;
		m_isPlaying = false;
		cutsceneCamera.enabled = false;
		cutsceneCameraListener.enabled = false;

		cutsceneGranzillaObject.SetActive(false);
	}

	void Update()
	{
		// The fade starts past 90% of the clip, e.g. after 9 s of a 10 s clip, so it overlaps the
		// clip's tail.
		if (m_isPlaying && cutsceneAnimator[cutsceneAnimator.clip.name].normalizedTime > 0.9f)
		{
			cutsceneCamera.StartFadeOut();
		}
	}

	public void PlayCutscene()
	{
		mainCam.StartFadeOut();
		m_isFading = true;

		GUI_Ingame_Manager.Instance.ToggleGUI(false);

		Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
	}

	void HandleFadeIn()
	{
		// Ignores main-camera fade-outs that PlayCutscene did not start.
		if (!m_isFading)
		{
			return;
		}

		m_isFading = false;

		m_cutsceneFinished = false;
		m_isPlaying = true;

		granzillaObject.SetActive(false);
		cutsceneGranzillaObject.SetActive(true);
		cutsceneCamera.enabled = true;

		cutsceneCamera.StartFadeIn();

		playerListener.enabled = false;
		cutsceneCameraListener.enabled = true;

		cutsceneAnimator.Play();
	}

	void HandleFadeOut()
	{
		m_isPlaying = false;

		m_cutsceneFinished = true;

		int nextLevelIndex = Application.loadedLevel + 1;

		Application.LoadLevel(nextLevelIndex);
	}
}
