/*
 * Runs the Granzilla intro cutscene and then hands control back to gameplay. PlayCutscene switches
 * the view and audio from the gameplay camera to the cutscene camera, shows the robot and the
 * walking boss, hides the real boss and HUD, and starts the cutscene clip. While the cutscene
 * plays, other callers invoke the public hatch, robot, grab, cheer and GUI methods, and Update
 * runs the hold-to-skip gauge, the skydiver flight and the paused GUI panel. The cutscene ends
 * when the clip stops or the hold gauge empties; SkipCutscene then starts the camera fade-out. The
 * real teardown happens in HandleFadeOut, the only place that sets CutsceneCompleted.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_Skytek_GranzillaSpawner : MonoBehaviour
{
    #region Public Fields
    public Enemy_Boss_Granzilla_Controller granzillaController;
    public GameObject cutsceneRobotObject;
    public AnimationClip cutsceneClip;
    public Animation hatchAnimator;
    public Audio_BigBoss_TauntController bossTauntController;
    public GameObject guiObject;

    public Transform playerPosition;
    public Transform bossGrabParent;
    public Transform bossGrabPosition;

    public NavMeshAgent bossAgent;
    public GameObject bossSeatedObject;

    public MeshRenderer[] eyeRenderers;

    public ParticleSystem hatchOpenParticles;

    public AudioSource hatchAudio;
    public AudioSource cheerAudio;

    public TP_Camera mainCam;
    public Level_CutsceneCamera cutsceneCamera;
    public Animation cutsceneAnimator;
    public Image skipFillImage;
    public Text skipText;

    public Transform startDivePos;
    public Transform endDivePos;

    public GameObject skydiverObject;
    
    public float skydiveTime = 3.0f;

    #endregion

    #region Private Fields

    private Animator m_robotAnim;

    private bool m_cutsceneCompleted;
    private bool m_cutscenePlaying;

    private float m_skydiveTimer;

    /// <summary>
    /// Seconds, counted in unscaled time, that the panel shown by EnableGUI stays up before Update
    /// hides it and sets timeScale back to 1.
    /// </summary>
    private float m_guiTimer = 2.23f;

    private AudioListener m_mainCamListener;
    private AudioListener m_cutsceneCamListener;

    /// <summary>
    /// Seconds of touch hold left before the cutscene is skipped. It is set to 1 by PlayCutscene
    /// and again whenever a touch ends or is cancelled.
    /// </summary>
    private float m_cancelCutsceneTimer;

    #endregion

    #region Public Properties
    /// <summary>
    /// Stays false until HandleFadeOut runs after the cutscene camera fades out. PlayCutscene sets
    /// it back to false.
    /// </summary>
    public bool CutsceneCompleted { get { return m_cutsceneCompleted; } }
    #endregion

    #region Unity Methods

    private void Awake()
    {
        m_robotAnim = cutsceneRobotObject.GetComponent<Animator>();
        // Takes the gameplay listener from the scene's TP_Controller. If the scene has no
        // TP_Controller, the call on the null result throws.
        m_mainCamListener = FindObjectOfType<TP_Controller>().GetComponent<AudioListener>();
        m_cutsceneCamListener = cutsceneCamera.GetComponent<AudioListener>();
        
        guiObject.SetActive(false);
    }

    private void OnEnable()
    {
        // Subscribing only while enabled means a fade-out completing on the cutscene camera
        // reaches HandleFadeOut only while this component is enabled.
        cutsceneCamera.onFadeOutComplete += HandleFadeOut;
    }

    private void OnDisable()
    {
        cutsceneCamera.onFadeOutComplete -= HandleFadeOut;
    }

    private void OnDestroy()
    {
    }

    private void Start()
    {
        // The robot's eyes start black; AnimateEyeColor later blinks them red.
        for(int i = 0; i < eyeRenderers.Length; i++)
        {
            eyeRenderers[i].material.SetColor("_Color", Color.black);
        }

        // If PlayCutscene ran before Start, this block is skipped so it does not hide the boss
        // agent or turn off the cutscene camera PlayCutscene just enabled.
        if (!m_cutscenePlaying)
        {
            granzillaController.gameObject.SetActive(false);

            bossSeatedObject.SetActive(false);
            bossAgent.gameObject.SetActive(false);

            cutsceneCamera.enabled = false;
            m_cutsceneCamListener.enabled = false;
        }
    }

    private void Update()
    {
        if (m_cutscenePlaying && !m_cutsceneCompleted)
        {
            // Every moved or stationary touch drains the timer each frame. With two fingers held,
            // the timer drains twice as fast, so the skip takes about half a second.
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                {
                    m_cancelCutsceneTimer -= Time.deltaTime;
                    skipFillImage.enabled = true;
                    // The fill grows as the timer drains. For example, 0.4 s left gives a fill of
                    // 0.6.
                    skipFillImage.fillAmount = 1.0f - m_cancelCutsceneTimer / 1.0f;
                    if (m_cancelCutsceneTimer <= 0.0f)
                    {
                        SkipCutscene();
                    }
                }

                // Lifting or cancelling a touch refills the timer, so the one-second hold has to
                // be unbroken.
                if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    m_cancelCutsceneTimer = 1.0f;
                    skipFillImage.enabled = false;
                    skipFillImage.fillAmount = 0.0f;
                }
            }

            // The skydiver moves linearly from start to end over skydiveTime seconds and is then
            // hidden. For example, with 3 s, at 1.5 s it is halfway.
            if(m_skydiveTimer < skydiveTime)
            {
                skydiverObject.transform.position = Vector3.Lerp(startDivePos.position, endDivePos.position, m_skydiveTimer / skydiveTime);
                m_skydiveTimer += Time.deltaTime;
            } 
            else
            {
                skydiverObject.SetActive(false);
            }
            
            // When the clip finishes on its own, it takes the same exit path as a skip.
            if (!cutsceneAnimator.IsPlaying(cutsceneClip.name))
            {
                SkipCutscene();
            }

            // EnableGUI sets timeScale to 0, which makes Time.deltaTime 0. The skip gauge and the
            // skydiver therefore freeze while this panel is up, and its countdown has to use
            // unscaled time.
            if(guiObject.activeInHierarchy)
            {
                if(m_guiTimer <= 0.0f)
                {
                    guiObject.SetActive(false);
                    Time.timeScale = 1.0f;
                }
                m_guiTimer -= Time.unscaledDeltaTime;
            }
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Copies the gameplay camera's position, rotation and field of view into the cutscene camera,
    /// so the cutscene opens from the player's view. It swaps the audio listeners so only one is
    /// on, and puts the game into the Cutscene state.
    /// </summary>
    public void PlayCutscene()
    {
        m_cutsceneCompleted = false;
        m_cutscenePlaying = true;
        cutsceneCamera.transform.position = mainCam.transform.position;
        cutsceneCamera.transform.rotation = mainCam.transform.rotation;
        cutsceneCamera.cam.fieldOfView = mainCam.cam.fieldOfView;
        cutsceneCamera.enabled = true;
        cutsceneCamera.StartFadeIn();
        m_mainCamListener.enabled = false;
        m_cutsceneCamListener.enabled = true;
        cutsceneAnimator.Play(cutsceneClip.name);
        cutsceneRobotObject.SetActive(true);
        bossAgent.gameObject.SetActive(true);
        granzillaController.gameObject.SetActive(false);
        m_cancelCutsceneTimer = 1.0f;
        GUI_Ingame_Manager.Instance.ToggleGUI(false);
        skipText.gameObject.SetActive(true);
        skipFillImage.gameObject.SetActive(true);
        skydiverObject.transform.position = startDivePos.position;
        skydiverObject.transform.rotation = startDivePos.rotation;
        Level_Manager.Instance.gameState = Level_Manager.GameState.Cutscene;
    }

    /// <summary>
    /// Only hides the skip UI and the panel and starts the fade-out. Objects, cameras and state are
    /// restored in HandleFadeOut once the cutscene camera reports that the fade is complete.
    /// </summary>
    public void SkipCutscene()
    {
        skipFillImage.enabled = false;
        skipText.gameObject.SetActive(false);
        skipFillImage.gameObject.SetActive(false);
        guiObject.SetActive(false);
        cutsceneCamera.StartFadeOut();
    }

    /// <summary>
    /// Runs on the cutscene camera's onFadeOutComplete. It swaps the robot and boss agent for the
    /// real boss and the seated boss, restores the HUD, and places the player and gameplay camera
    /// at playerPosition before the gameplay camera fades in. It then returns the game to the Play
    /// state.
    /// </summary>
    private void HandleFadeOut()
    {
        cutsceneRobotObject.SetActive(false);
        granzillaController.gameObject.SetActive(true);
        m_cutsceneCompleted = true;
        m_cutscenePlaying = false;
        // Moves the hatch clip's playback time to its length, its last frame, so a skipped
        // cutscene does not leave the hatch part-way through its animation.
        hatchAnimator[hatchAnimator.clip.name].time = hatchAnimator[hatchAnimator.clip.name].length;
        cutsceneAnimator.Stop();
        bossAgent.gameObject.SetActive(false);
        bossSeatedObject.SetActive(true);
        skydiverObject.SetActive(false);
        GUI_Ingame_Manager.Instance.ToggleGUI(true);
        bossTauntController.PlayTaunt(Audio_BigBoss_TauntController.BossTauntState.None);

        Player_Health.Instance.transform.position = playerPosition.position;
        Player_Health.Instance.transform.rotation = playerPosition.rotation;
        mainCam.transform.position = playerPosition.position;
        mainCam.enabled = true;
        mainCam.StartFadeIn();
        cutsceneCamera.enabled = false;
        m_cutsceneCamListener.enabled = false;
        m_mainCamListener.enabled = true;
        Level_Manager.Instance.gameState = Level_Manager.GameState.Play;
    }

    public void OnOpenHatch()
    {
        hatchAnimator.Play("open");
        bossTauntController.PlayTaunt(Audio_BigBoss_TauntController.BossTauntState.Story);
    }

    public void PlayHatchOpenParticles()
    {
        hatchOpenParticles.Play();
        hatchAudio.Play();
    }

    /// <summary>
    /// Starts the eye blink and sends the walking boss's NavMeshAgent to the grab position.
    /// </summary>
    public void OnPowerRobot()
    {
        StartCoroutine(AnimateEyeColor());

        bossAgent.SetDestination(bossGrabPosition.position);
    }

    public void PlayGrabBoss()
    {
        m_robotAnim.SetBool("pickup", true);
    }

    /// <summary>
    /// The agent is disabled before the transform is moved and reparented; an enabled NavMeshAgent
    /// keeps driving its own transform.
    /// </summary>
    public void GrabBoss()
    {
        bossAgent.enabled = false;
        bossAgent.transform.rotation = bossGrabParent.rotation;
        bossAgent.transform.position = bossGrabParent.position;
        bossAgent.transform.parent = bossGrabParent;
    }

    /// <summary>
    /// Clears the pickup flag and replaces the carried boss agent with the seated boss object.
    /// </summary>
    public void StopGrabBoss()
    {
        m_robotAnim.SetBool("pickup", false);
        bossAgent.gameObject.SetActive(false);
        bossSeatedObject.SetActive(true);
    }

    public void PlayCheer()
    {
        cheerAudio.Play();
        m_robotAnim.SetBool("cheer", true);
    }

    public void StopCheer()
    {
        m_robotAnim.SetBool("cheer", false);
    }

    /// <summary>
    /// Pauses the game while the panel shows. Update undoes both after m_guiTimer runs out.
    /// </summary>
    public void EnableGUI()
    {
        guiObject.SetActive(true);
        Time.timeScale = 0.0f;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Waits one frame, then blinks every eye red and then black five times, each phase lasting a
    /// random 0.1–0.3 s, for 1–3 s in all. The eyes are left red at the end.
    /// </summary>
    private System.Collections.IEnumerator AnimateEyeColor()
    {
        yield return null;

        int blinkCount = 5;
        while(blinkCount > 0)
        {
            for (int i = 0; i < eyeRenderers.Length; i++)
            {
                eyeRenderers[i].material.SetColor("_Color", Color.red);
            }

            yield return new WaitForSeconds(Random.Range(0.1f, 0.3f));

            for (int i = 0; i < eyeRenderers.Length; i++)
            {
                eyeRenderers[i].material.SetColor("_Color", Color.black);
            }

            yield return new WaitForSeconds(Random.Range(0.1f, 0.3f));

            blinkCount--;
        }

        for (int i = 0; i < eyeRenderers.Length; i++)
        {
            eyeRenderers[i].material.SetColor("_Color", Color.red);
        }
    }
    #endregion
}
