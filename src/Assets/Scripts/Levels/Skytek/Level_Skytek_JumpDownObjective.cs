/*
 * Jump-down objective. When activated it starts the jump cutscene. While active, Update moves this
 * object to the parachute's position each frame. The fall controller completes it after the
 * parachute is caught.
 */
using UnityEngine;

public class Level_Skytek_JumpDownObjective : Level_Objective
{
    #region Public Fields
    public Level_Skytek_JumpDownCutscene jumpCutscene;

    public Level_Skytek_Parachute parachute;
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
    
    // Update is called once per frame
    private void Update()
    {
        if(m_active)
        {
            transform.position = parachute.transform.position;
        }
    }
    #endregion

    #region Overrides
    public override void SetActive()
    {
        base.SetActive();

        // Active and complete are set here as well as in the base call.
        m_active = true;
        m_complete = false;
        jumpCutscene.PlayCutscene();
    }

    public override void SetComplete()
    {
        base.SetComplete();

        m_active = false;
        m_complete = true;
    }
    #endregion
}
