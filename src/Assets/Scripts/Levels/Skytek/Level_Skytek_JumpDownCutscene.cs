/*
 * Plays the cutscene in which the boss kicks the parachute bag away and flies off, then passes the
 * player into the fall sequence. PlayCutscene only fades the gameplay camera out. That camera's
 * onFadeOutComplete runs HandleFadeIn, which switches to the cutscene camera, positions the boss
 * and player, and starts the camera clip. During the clip, MoveToKick, PlayKick, FlyOut and
 * StartExplosions are called from outside, and Update drives the hold-to-skip gauge, the bloom
 * ramp and the player's walk. When the clip ends or the skip gauge empties, EndCutscene fades the
 * cutscene camera out, and HandleFadeOut turns on the fall camera and calls the fall controller's
 * EnableFall.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class Level_Skytek_JumpDownCutscene : MonoBehaviour
{
    #region Public Fields
    public Animation cutsceneAnimator;
    public AnimationClip cutsceneCameraClip;

    public Level_CutsceneCamera cutsceneCamera;
    public Level_CutsceneCamera fallCamera;
    public AudioListener cutsceneCamListener;

    public TP_Camera mainCamera;
    public AudioListener mainCamListener;

    public Image skipFillImage;
    public Text skipText;

    public TP_Controller playerController;
    public TP_Motor playerMotor;
    public TP_Animator playerAnimator;

    public Transform playerStartPos;
    public Transform playerEndPos;

    public Rigidbody paraBagBody;

    public Level_PlayerDeathTrigger playerDeathTrigger;

    public Level_Skytek_PlayerFallController fallController;

    public ParticleSystem[] explosionParticles;

    public AudioSource[] explosionAudio;

    public NavMeshAgent bossAgent;
    public Enemy_Boss_BigBoss_Controller bossController;
    public Enemy_Boss_BigBoss_Animator bossAnimator;
    public Transform kickPosition;
    public Transform flyTarget;

    public BloomOptimized bloom;
    #endregion

    #region Private Fields
    private bool m_cutsceneFinished;

    private bool m_isPlaying;
    /// <summary>
    /// Set only by PlayCutscene, so a gameplay-camera fade-out started elsewhere does not run
    /// HandleFadeIn's cutscene setup.
    /// </summary>
    private bool m_isFading;

    /// <summary>
    /// Set by SetPlayerMoving. While true, Update walks the player toward playerEndPos.
    /// </summary>
    private bool m_isPlayerMoving;

    private float m_cancelCutsceneTimer;

    private bool m_inAddBloom;
    /// <summary>
    /// Seconds left in the 1.5 s bloom ramp that StartExplosions starts.
    /// </summary>
    private float m_addBloomTime;
    #endregion

    #region Unity Methods
    private void Awake()
    {
    }

    private void OnEnable()
    {
        mainCamera.onFadeOutComplete += HandleFadeIn;
        cutsceneCamera.onFadeOutComplete += HandleFadeOut;
    }

    private void OnDisable()
    {
        mainCamera.onFadeOutComplete -= HandleFadeIn;
        cutsceneCamera.onFadeOutComplete -= HandleFadeOut;
    }

    private void OnDestroy()
    {
    }

	// Use this for initialization
	private void Start()
    {
        // Bloom is kept off until StartExplosions. The cutscene camera and its listener stay off
        // until HandleFadeIn.
        if(!m_isPlaying)
        {
            m_cutsceneFinished = false;
            cutsceneCamera.enabled = false;
            cutsceneCamListener.enabled = false;
            bloom.enabled = false;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if(m_isPlaying)
        {
            for(int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                if(touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                {
                    // The gauge drains only before the cutscene is marked finished.
                    if (!m_cutsceneFinished)
                    {
                        m_cancelCutsceneTimer -= Time.deltaTime;
                        skipFillImage.enabled = true;
                        skipFillImage.fillAmount = 1.0f - m_cancelCutsceneTimer / 1.0f;
                    }
                    // Clearing m_isPlaying stops this Update logic from the next frame on.
                    if (m_cancelCutsceneTimer <= 0.0f)
                    {
                        m_isPlaying = false;
                        m_cutsceneFinished = true;
                        EndCutscene();
                    }
                }

                if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    m_cancelCutsceneTimer = 1.0f;
                    skipFillImage.enabled = false;
                    skipFillImage.fillAmount = 0.0f;
                }
            }

            if(m_inAddBloom)
            {
                if (m_addBloomTime > 0.0f)
                {
                    m_addBloomTime -= Time.deltaTime;
                    // Intensity ramps from 0 to 2.5 over 1.5 s. For example, with 0.75 s left the
                    // fraction is 0.5, giving 1.25.
                    bloom.intensity = Mathf.Lerp(0.0f, 2.5f, (1.5f - m_addBloomTime) / 1.5f);
                }
                else
                {
                    m_inAddBloom = false;
                }
            }

            if (m_isPlayerMoving)
            {
                // Faces the flattened start-to-end direction, turning by a slerp factor of 8 ×
                // deltaTime each frame. It moves at 5 units per second toward playerEndPos, with
                // Physics.gravity added each frame as a downward velocity.
                Vector3 dir = playerEndPos.position - playerStartPos.position;
                dir.y = 0.0f;
                Quaternion rot = Quaternion.LookRotation(dir);

                playerController.transform.rotation = Quaternion.Slerp(playerController.transform.rotation, rot, 8.0f * Time.deltaTime);
                playerMotor.MoveVector = (playerEndPos.position - playerMotor.transform.position).normalized;
                playerController.controller.Move((playerMotor.MoveVector * 5.0f + Physics.gravity) * Time.deltaTime);

                playerAnimator.DetermineMoveDirection();
            }

            // This can call EndCutscene on several frames. m_isPlaying is only cleared when the
            // skip gauge empties or when HandleFadeOut runs.
            if (!cutsceneAnimator.IsPlaying(cutsceneCameraClip.name))
            {
                EndCutscene();
            }
        }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Only starts the gameplay camera's fade-out. The cutscene itself begins in HandleFadeIn when
    /// that fade completes.
    /// </summary>
    public void PlayCutscene()
    {
        m_isFading = true;
        mainCamera.StartFadeOut();

        GUI_Ingame_Manager.Instance.ToggleGUI(false);
        Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
    }

    public void EndCutscene()
    {
        cutsceneCamera.StartFadeOut();
        skipText.gameObject.SetActive(false);
        skipFillImage.gameObject.SetActive(false);
    }

    #endregion

    #region Private Methods
    /// <summary>
    /// Runs on the gameplay camera's onFadeOutComplete. It returns at once unless PlayCutscene set
    /// m_isFading, and clears the flag so a later fade-out does not restart the cutscene.
    /// </summary>
    private void HandleFadeIn()
    {
        if (!m_isFading) return;

        m_isFading = false;

        m_cutsceneFinished = false;
        m_isPlaying = true;
        cutsceneCamera.enabled = true;
        cutsceneCamera.StartFadeIn();
        mainCamera.cam.enabled = false;
        mainCamera.enabled = false;
        mainCamListener.enabled = false;
        cutsceneCamListener.enabled = true;
        // Puts the boss at its jump position facing the fly target. It then disables the boss
        // controller, its health bar and frame, and the player death trigger for the length of the
        // cutscene.
        bossController.transform.position = bossController.jumpPosition.position;
        bossController.transform.LookAt(flyTarget);
        cutsceneAnimator.Play(cutsceneCameraClip.name);
        bossController.healthBar.enabled = false;
        bossController.healthFrame.enabled = false;
        bossController.enabled = false;
        playerDeathTrigger.enabled = false;
        playerMotor.transform.LookAt(playerEndPos);
        playerController.transform.position = playerStartPos.position;
        m_cancelCutsceneTimer = 1.0f;
        skipText.gameObject.SetActive(true);
        skipFillImage.gameObject.SetActive(true);
        skipFillImage.fillAmount = 0.0f;
    }

    /// <summary>
    /// Runs on the cutscene camera's onFadeOutComplete. It fades in the fall camera, gives movement
    /// back to the player, stops the jetpack effects, hides the bag and boss, restores the HUD, and
    /// starts the fall.
    /// </summary>
    private void HandleFadeOut()
    {
        fallCamera.StartFadeIn();
        cutsceneCamera.enabled = false;
        cutsceneCamListener.enabled = false;
        mainCamListener.enabled = true;
        m_isPlaying = false;
        m_cutsceneFinished = true;
        for (int i =0; i < bossController.jetpackParticles.Length; i++)
        {
            bossController.jetpackParticles[i].Stop();
        }
        bossController.jetpackAudio.Stop();
        paraBagBody.gameObject.SetActive(false);
        bossController.gameObject.SetActive(false);

        playerController.overrideMoveFromCutscene = false;

        GUI_Ingame_Manager.Instance.ToggleGUI(true);

        fallController.EnableFall();
    }


    public void MoveToKick()
    {
        bossAgent.SetDestination(kickPosition.position);
    }

    /// <summary>
    /// Launches the bag at 45° toward flyTarget. The aim vector's rise is set equal to its
    /// horizontal distance d, because tan 45° = 1. Height difference y is added to the range, and
    /// speed is sqrt(range·g / sin 90°). For example, d = 10 and y = 5 give range 15 and, with g =
    /// 9.81, a speed of about 12.1. Impulse mode divides by mass, so the resulting velocity change
    /// is that speed divided by the bag's mass.
    /// </summary>
    public void PlayKick()
    {
        paraBagBody.isKinematic = false;
        paraBagBody.useGravity = true;

        Vector3 dir = flyTarget.position - paraBagBody.transform.position;
        float yDir = dir.y;
        dir.y = 0.0f;
        float dist = dir.magnitude;
        float angle = Mathf.PI / 4.0f;
        dir.y = dist * Mathf.Tan(angle);
        dist += yDir / Mathf.Tan(angle);
        
        float vel = Mathf.Sqrt(dist * Physics.gravity.magnitude / Mathf.Sin(2 * angle));
        paraBagBody.AddForce(vel * dir.normalized, ForceMode.Impulse);

        bossAnimator.DisableMoveAnim();
        bossAnimator.PlayKickAnimation();
    }

    public void SetPlayerMoving()
    {
        playerController.transform.position = playerStartPos.position;
        playerController.overrideMoveFromCutscene = true;
        m_isPlayerMoving = true;
    }

    /// <summary>
    /// Restarts the jetpack particles and audio that HandleFadeOut later stops, and sends the boss
    /// along its trajectory to flyTarget.
    /// </summary>
    public void FlyOut()
    {
        for(int i = 0; i < bossController.jetpackParticles.Length; i++)
        {
            bossController.jetpackParticles[i].Play();
        }
        bossController.jetpackAudio.Play();
        bossController.FlyInTrajectory(flyTarget.position);
        bossAnimator.PlayFlyAnimation();
    }

    /// <summary>
    /// Also starts the player's scripted walk. Bloom starts at 0 and Update ramps it to 2.5 over
    /// 1.5 s.
    /// </summary>
    public void StartExplosions()
    {
        SetPlayerMoving();

        m_inAddBloom = true;
        bloom.intensity = 0.0f;
        m_addBloomTime = 1.5f;
        bloom.enabled = true;

        for (int i = 0; i < explosionParticles.Length; i++)
        {
            explosionParticles[i].Play();
        }
        for(int i = 0; i < explosionAudio.Length; i++)
        {
            explosionAudio[i].Play();
        }
    }
    #endregion
}
