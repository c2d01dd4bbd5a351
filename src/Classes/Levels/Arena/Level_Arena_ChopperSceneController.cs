/*
 * Drives a staged fly-in for each player chopper. SpawnChoppers shows the matching fakeChoppers
 * object and plays its fly-in animation, and Update waits for that animation to stop before
 * swapping in the real chopper and starting its dust. Index i refers to the same chopper in
 * flyInAnimators, fakeChoppers, chopperControllers and dustParticles, so those arrays must line up
 * and be at least as long as chopperControllers. Enter and exit events from every chopper go to
 * shared handlers. These show the occupied chopper's health bar, play the engine cutscene once,
 * and reset the player's health bar.
 */
using UnityEngine;

/// <summary>
/// Controller for the choppers animations and events in the Goliswath arena
/// </summary>


public class Level_Arena_ChopperSceneController : MonoBehaviour {

    public Animation[] flyInAnimators;
    public GameObject[] fakeChoppers;
    public Chopper_Controller[] chopperControllers;
    public ParticleSystem[] dustParticles;

    public Level_Arena_GoliswathEngineCutscene engineCutscene;

    private Level_Arena_PlayerChopperHealth[] m_chopperHealth;
    private bool m_flyIn;
    private bool m_cutscenePlayed;

    private int m_curChopperID;


    void Awake () {

        // The health array is sized to chopperControllers, so m_chopperHealth[i] always belongs to
        // chopperControllers[i].
        m_chopperHealth = new Level_Arena_PlayerChopperHealth[chopperControllers.Length];

        for (int i = 0; i < chopperControllers.Length; i++) {

            chopperControllers[i].gameObject.SetActive (false);
            // Each chopper object must carry a Level_Arena_PlayerChopperHealth, which is given a
            // back-reference to its controller here.
            m_chopperHealth[i] = chopperControllers[i].GetComponent <Level_Arena_PlayerChopperHealth> ();
            m_chopperHealth[i].chopperController = chopperControllers[i];
            // Dust stays off until Update sees this chopper's fly-in animation finish.
            dustParticles[i].Stop ();

        }

        DisableChoppers ();
        


    }

    void OnEnable () {

        for (int i = 0; i < chopperControllers.Length; i++) {

            // The handlers take no arguments, so they scan all choppers to find out which one is
            // occupied.
            chopperControllers[i].onEnterChopper += HandleEnterChopper;
            chopperControllers[i].onExitChopper += HandleExitChopper;

        }

    }

    void OnDisable () {

        for (int i = 0; i < chopperControllers.Length; i++) {

            chopperControllers[i].onEnterChopper -= HandleEnterChopper;
            chopperControllers[i].onExitChopper -= HandleExitChopper;


        }

    }

    void OnDestroy () {

    }

    void Start () {

    }

    void Update () {

        if (m_flyIn) {

            // Only one fly-in is tracked at a time, namely the chopper from the latest
            // SpawnChoppers call.
            if (!flyInAnimators[m_curChopperID].isPlaying) {

                fakeChoppers[m_curChopperID].SetActive (false);
                chopperControllers[m_curChopperID].gameObject.SetActive (true);

                dustParticles[m_curChopperID].Play ();

                m_flyIn = false;
            }
        }


    }


    public void SpawnChoppers (int chopperID) {

        // chopperID indexes all four parallel arrays, so it must be below the length of each.
        m_curChopperID = chopperID;

        fakeChoppers[m_curChopperID].SetActive (true);
        flyInAnimators[m_curChopperID].Play ();

        m_flyIn = true;

    }

    /// <summary>
    /// Hides only the fake fly-in objects; real choppers keep their current active state.
    /// </summary>
    public void DisableChoppers () {

        for (int i = 0; i < fakeChoppers.Length; i++) {

            fakeChoppers[i].SetActive (false);
        }

    }

    private void HandleEnterChopper () {

        // The engine cutscene plays on the first entry into any chopper, and only once for this
        // component's lifetime.
        if (!m_cutscenePlayed) {

            engineCutscene.PlayCutscene ();
            m_cutscenePlayed = true;
        }

        for (int i = 0; i < chopperControllers.Length; i++) {

            // The break means only the first chopper reporting InChopper has its health UI shown.
            if (chopperControllers[i].InChopper) {

                for (int j = 0; j < m_chopperHealth[i].healthBarObjects.Length; j++) {

                    m_chopperHealth[i].healthBarObjects[j].SetActive (true);
                }

                m_chopperHealth[i].healthBar.enabled = true;
                m_chopperHealth[i].curHealthText.enabled = true;

                m_chopperHealth[i].SetHealthBar ();


                break;
            }

        }
    }

    private void HandleExitChopper () {

        for (int i = 0; i < chopperControllers.Length; i++) {

            // The player's health bar is reset only if some chopper still reports InChopper when
            // the exit event fires.
            if (chopperControllers[i].InChopper) {

                Player_Health.Instance.ResetHealthBar ();

                break;
            }

        }

    }
}
