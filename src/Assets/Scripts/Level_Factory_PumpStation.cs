/*
 * Lets the player use a pump station with the action button while standing in its trigger.
 * Entering shows the button, and pressing it shows the full jar, raises onActivated and
 * deactivates the station. Player death hides the button. Leaving only clears the flag, so a later
 * press does nothing.
 */
using UnityEngine;

public class Level_Factory_PumpStation : MonoBehaviour 
{
    public GameObject fullJar;
    public GUI_Ingame_ActionButton actionButton;

    private bool m_inTrigger;

    public event ActivatedEventHandler onActivated;

    public delegate void ActivatedEventHandler();

    // Unity callbacks
    void Awake()
    {
    }

    void OnEnable()
    {
        Player_Health.onPlayerKilled += HandlePlayerDeath;
    }

    void OnDisable()
    {
        Player_Health.onPlayerKilled -= HandlePlayerDeath;
    }

    void OnDestroy()
    {    
    }

    void Start()
    {
    }

    // event handlers
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            actionButton.ShowButton(() =>
            {
                HandleActionButtonClicked();
            });
            m_inTrigger = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            m_inTrigger = false;
        }
    }

    void HandlePlayerDeath()
    {
        if (m_inTrigger)
        {
            actionButton.HideButton();
            m_inTrigger = false;
        }
    }

    void HandleActionButtonClicked()
    {
        if (m_inTrigger)
        {
            actionButton.HideButton();
            fullJar.SetActive(true);
            OnActivated();
            m_inTrigger = false;
            // onActivated fires before deactivation, which runs OnDisable and detaches the death
            // handler.
            gameObject.SetActive(false);
        }
    }

    void OnActivated()
    {
        if (onActivated != null)
        {
            onActivated();
        }
    }
}
