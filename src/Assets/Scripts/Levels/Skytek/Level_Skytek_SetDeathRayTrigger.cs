/*
 * Each time a Player-tagged collider enters this trigger, it passes the assigned death ray to the
 * boss controller's HandleDeathRaySet. It has no once-only guard, so re-entering calls it again.
 */
using UnityEngine;

public class Level_Skytek_SetDeathRayTrigger : MonoBehaviour
{
    #region Public Fields
    public Level_Skytek_DeathRay deathRay;
    public Enemy_Boss_BigBoss_Controller bossController;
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

    private void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("Player"))
        {
            bossController.HandleDeathRaySet(deathRay);
        }
    }
    #endregion
}
