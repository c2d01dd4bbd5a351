/*
 * Starts the Skytek fall the first time a Player-tagged collider enters the trigger. The
 * m_activated flag blocks later entries and is never cleared, so EnableFall is called from here at
 * most once.
 */
using UnityEngine;

public class Level_Skytek_StartFallTrigger : MonoBehaviour
{
    #region Public Fields
    public Level_Skytek_PlayerFallController fallController;
    #endregion

    #region Private Fields
    private bool m_activated;
    #endregion

    #region Unity Methods
    private void Awake()
    {
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    private void OnDestroy()
    {
    }

	// Use this for initialization
	private void Start()
    {
    }
    
    public void OnTriggerEnter(Collider other)
    {
        if(!m_activated && other.CompareTag("Player"))
        {
            fallController.EnableFall();
            m_activated = true;
        }
    }
    #endregion
}
