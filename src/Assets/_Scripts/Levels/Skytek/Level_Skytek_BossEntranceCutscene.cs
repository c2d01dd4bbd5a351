/*
 * Runs the boss entrance cutscene. PlayCutscene hands view and audio from the main camera to the
 * cutscene camera. It also moves the boss agent to its start point with a path to the target,
 * turns off the boss controller and every laser, and plays the camera clip. Update ends the
 * cutscene when a touch is held long enough or when the clip stops; either way EndCutscene starts
 * the cutscene camera's fade-out. HandleFadeOut runs on that fade's completion and returns control
 * with the boss at its target, spawned and active, and all lasers running.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_Skytek_BossEntranceCutscene : MonoBehaviour {
	public Animation cutsceneAnimator;
	public AnimationClip cutsceneCameraClip;
	public Level_CutsceneCamera cutsceneCamera;
	public AudioListener cutsceneCamListener;
	public TP_Camera mainCamera;
	public AudioListener mainCamListener;
	public Enemy_Boss_BigBoss_Controller bossController;
	public NavMeshAgent bossAgent;
	public Transform bossStartPos;
	public Transform bossTargetPos;
	public Image skipFillImage;
	public Text skipText;

	bool m_cutsceneFinished;

	bool m_isPlaying;

	/// <summary>
	/// Seconds a touch must still be held before the cutscene is skipped; set to 1 when playback
	/// starts and whenever a touch ends.
	/// </summary>
	float m_cancelCutsceneTimer;

	int m_curLaserParticles;

	void Awake()
	{
	}

	void OnEnable()
	{
		cutsceneCamera.onFadeOutComplete += HandleFadeOut;
	}

	void OnDisable()
	{
		cutsceneCamera.onFadeOutComplete -= HandleFadeOut;
	}

	void OnDestroy()
	{
	}

	void Start()
	{
		// Turns off the cutscene camera, its listener and the clip. Every laser's death trigger,
		// particles and audio stay off until PlayCutscene or HandleFadeOut changes them.
		if (!m_isPlaying)
		{
			m_cutsceneFinished = false;
			m_isPlaying = false;
			cutsceneCamera.enabled = false;
			cutsceneCamListener.enabled = false;

			cutsceneAnimator.Stop();

			for (int i = 0; i < bossController.lasers.Length; i++)
			{
				bossController.lasers[i].deathTrigger.enabled = false;
				bossController.lasers[i].particles.DisableParticles();
				bossController.lasers[i].particleAudio.Stop();
			}
		}
	}

	void Update()
	{
		if (m_isPlaying)
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);

				if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
				{
					if (!m_cutsceneFinished)
					{
						// Each moving or stationary touch drains the timer by the frame time, and
						// the fill grows as the timer drops: after 0.4 s held the timer is 0.6 and
						// the fill is 0.4.
						m_cancelCutsceneTimer -= Time.deltaTime;

						skipFillImage.enabled = true;
						skipFillImage.fillAmount = 1 - (m_cancelCutsceneTimer / 1);
					}

					if (m_cancelCutsceneTimer <= 0)
					{
						EndCutscene();
					}
				}

				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					m_cancelCutsceneTimer = 1;

					skipFillImage.enabled = false;
					skipFillImage.fillAmount = 0;
				}
			}

			if (!cutsceneAnimator.IsPlaying(cutsceneCameraClip.name))
			{
				EndCutscene();
			}
		}
	}

	public void PlayCutscene()
	{
		m_cutsceneFinished = false;
		m_isPlaying = true;

		mainCamera.cam.enabled = false;

		mainCamListener.enabled = false;
		cutsceneCamListener.enabled = true;
		cutsceneCamera.enabled = true;

		cutsceneCamera.StartFadeIn();

		bossAgent.transform.position = bossStartPos.position;
		bossAgent.SetDestination(bossTargetPos.position);

		bossController.enabled = false;

		for (int i = 0; i < bossController.lasers.Length; i++)
		{
			bossController.lasers[i].deathTrigger.enabled = false;
			bossController.lasers[i].particles.DisableParticles();
			bossController.lasers[i].particleAudio.Stop();
		}

		m_curLaserParticles = 0;

		cutsceneAnimator.Play(cutsceneCameraClip.name);

		m_cancelCutsceneTimer = 1;

		GUI_Ingame_Manager.Instance.ToggleGUI(false);

		Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;

		skipText.gameObject.SetActive(true);
		skipFillImage.gameObject.SetActive(true);
		skipFillImage.fillAmount = 0;
	}

	/// <summary>
	/// This only starts the fade and hides the skip UI; the camera hand-back and boss activation
	/// wait for the fade-out event handled in HandleFadeOut.
	/// </summary>
	public void EndCutscene()
	{
		cutsceneCamera.StartFadeOut();

		skipText.gameObject.SetActive(false);
		skipFillImage.gameObject.SetActive(false);
	}

	void HandleFadeOut()
	{
		mainCamera.StartFadeIn();

		cutsceneCamListener.enabled = false;
		mainCamListener.enabled = true;

		m_isPlaying = false;

		m_cutsceneFinished = true;

		// Snaps the boss to its target, so a skipped cutscene leaves it where a completed one
		// would.
		bossAgent.transform.position = bossTargetPos.position;

		bossController.healthScript.Spawn();
		bossController.enabled = true;

		// Turns on every laser, however many EnableLaserParticles already switched on, restarting
		// each looping clip and stopping its explosion particles.
		for (int i = 0; i < bossController.lasers.Length; i++)
		{
			bossController.lasers[i].deathTrigger.enabled = true;
			bossController.lasers[i].particles.EnableParticles();
			bossController.lasers[i].particleAudio.clip = bossController.lasers[i].enabledClip;
			bossController.lasers[i].particleAudio.loop = true;
			bossController.lasers[i].particleAudio.Play();

			for (int j = 0; j < bossController.lasers[i].laserExplosionParticles.Length; j++)
			{
				bossController.lasers[i].laserExplosionParticles[j].Stop();
			}
		}

		GUI_Ingame_Manager.Instance.ToggleGUI(true);

		Level_Manager.Instance.gameState = Level_Manager.GameState.Play;
	}

	/// <summary>
	/// Switches on the next laser in order and advances the index. Since only PlayCutscene resets
	/// the index, each playthrough can call this at most lasers.Length times.
	/// </summary>
	public void EnableLaserParticles()
	{
		bossController.lasers[m_curLaserParticles].deathTrigger.enabled = true;
		bossController.lasers[m_curLaserParticles].particles.EnableParticles();
		bossController.lasers[m_curLaserParticles].particleAudio.clip = bossController.lasers[m_curLaserParticles].enabledClip;
		bossController.lasers[m_curLaserParticles].particleAudio.loop = true;
		bossController.lasers[m_curLaserParticles].particleAudio.Play();

		for (int i = 0; i < bossController.lasers[m_curLaserParticles].laserExplosionParticles.Length; i++)
		{
			bossController.lasers[m_curLaserParticles].laserExplosionParticles[i].Stop();
		}

		m_curLaserParticles++;
	}
}
