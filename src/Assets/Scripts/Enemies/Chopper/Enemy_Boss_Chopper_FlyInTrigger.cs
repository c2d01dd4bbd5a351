/*
 * Starts the boss fly-in cutscene when the player enters this trigger, unless the cutscene has
 * already finished. Enabling the trigger turns its collider and the cutscene component back on.
 * Disabling it turns them off and hides the chopper parent, checking each reference first because
 * Unity objects read as false once destroyed.
 */
using UnityEngine;

public class Enemy_Boss_Chopper_FlyInTrigger : MonoBehaviour {

    #region Attributes

    public GameObject chopperParent;
    public Enemy_Boss_Chopper_FlyInCutscene flyInCutscene;

    #endregion

    #region MonoBehaviour

    // Use this for initialization
    void Awake ()
    {
	
    }

    void OnEnable()
    {
        collider.enabled = true;
        flyInCutscene.enabled = true;
    }

    void OnDisable()
    {
        if (collider)
        {
            collider.enabled = false;
        }

        if (chopperParent)
        {
            chopperParent.SetActive(false);
        }

        if (flyInCutscene)
        {
            flyInCutscene.enabled = false;
        }
    }

    void OnDestroy ()
    {

    }

    // Use this for initialization
    void Start ()
    {

    }
	
    // Update is called once per frame
    void Update ()
    {
        
    }

    void OnTriggerEnter (Collider other)
    {
        // CutsceneFinished keeps the cutscene from replaying once the fight has begun.
        if (other.CompareTag("Player") && !flyInCutscene.CutsceneFinished)
        {
            chopperParent.SetActive(true);
            flyInCutscene.enabled = true;
            flyInCutscene.PlayCutscene();
        }
    }

    #endregion
}
