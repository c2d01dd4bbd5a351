/*
 * Runs an objective where the player walks into this object's trigger and presses the action
 * button to collect the acid jars. SetActive plays the start cutscene and shows the jars. Entering
 * the trigger shows the button, and leaving or dying hides it. Clicking hides the jars, plays the
 * collect sound, completes the objective and moves the level on to the next one.
 */
using UnityEngine;

public class Level_Factory_CollectAcidJars : Level_Objective 
{
    public GUI_Ingame_ActionButton actionButton;
    public Level_Factory_StartCutscene startCutscene;
    public GameObject[] jarObjects;
    public AudioSource collectAudio;

    /// <summary>
    /// Gates the trigger handlers. It is true from SetActive until the jars are collected, so the
    /// button cannot reappear afterward.
    /// </summary>
    private bool m_enabled;
    private bool m_inTrigger;

#region MonoBehaviour

    protected override void Awake()
    {
        // Detaches the audio source so its transform and active state no longer follow this
        // object's hierarchy.
        collectAudio.transform.parent = null;
    }

    protected override void OnEnable()
    {
        Player_Health.onPlayerKilled += HandlePlayerKilled;
    }

    protected override void OnDisable()
    {
        Player_Health.onPlayerKilled -= HandlePlayerKilled;
    }

    protected override void OnDestroy()
    {

    }

    protected override void Start()
    {
        // The jars stay visible only if this is already the current objective at Start.
        if (Level_Manager.Instance.CurObjective != this)
        {
            for (int i = 0; i < jarObjects.Length; i++)
            {
                jarObjects[i].SetActive(false);
            }
        }
    }

#endregion

#region Objective Methods

    public override void SetActive()
    {
        m_active = true;
        m_complete = false;

        startCutscene.PlayCutscene();

        m_enabled = true;
        for (int i = 0; i < jarObjects.Length; i++)
        {
            jarObjects[i].SetActive(true);
        }
    }

    public override void SetComplete()
    {
        m_active = false;
        m_complete = true;
    }

#endregion

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && m_enabled)
        {
            this.actionButton.ShowButton(delegate ()
            {
                this.HandleActionButtonClicked();
            });

            this.m_inTrigger = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player") && m_enabled)
        {
            this.actionButton.HideButton();
            this.m_inTrigger = false;
        }
    }

    void HandlePlayerKilled()
    {
        // Only hides the button when the player was inside the trigger.
        if (m_inTrigger)
        {
            this.actionButton.HideButton();
            this.m_inTrigger = false;
        }
    }

    private void HandleActionButtonClicked()
    {
        this.actionButton.HideButton();
        this.m_enabled = false;
        this.m_inTrigger = false;

        for (int i = 0; i < jarObjects.Length; i++)
        {
            jarObjects[i].SetActive(false);
        }

        this.collectAudio.Play();

        SetComplete();

        Level_Manager.Instance.SetNextObjective();
    }
}
