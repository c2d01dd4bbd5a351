/*
 * Objective that lets the player finish it with an action button in its trigger, but only while
 * every generator reports its frozen status effect. SetActive plays the start cutscene and the
 * button's on animation, and Update recomputes m_enabled every frame while the objective runs.
 * Pressing the button completes the objective: it disables all generators, plays the radar
 * cutscene and asks Level_Manager for the next objective.
 */
using UnityEngine;

/// <summary>
/// Level objective to disable the generator tesla coils
/// </summary>

public class Level_Arena_DisableGeneratorsObjective : Level_Objective {

    public GUI_Ingame_ActionButton actionButton;
    public Level_Arena_GeneratorFrozenEffect[] generators;
    public Level_Arena_StartCutscene startCutscene;
    public Animation buttonAnimator;
    public AnimationClip onClip;
    public AnimationClip offClip;
    public Level_Arena_DisableRadarCutscene disableRadarCutscene;

    private bool m_enabled;
    private bool m_inTrigger;

    protected override void Awake () {

    }

    protected override void OnEnable () {

        Player_Health.onPlayerKilled += HandlePlayerKilled;

    }

    protected override void OnDisable () {

        Player_Health.onPlayerKilled -= HandlePlayerKilled;

    }

    protected override void OnDestroy () {

    }

    protected override void Start () {

    }

    protected override void Update () {

        // m_enabled is rebuilt every frame. One generator without StatusEffectActive makes it
        // false, and an empty generators array leaves it true.
        if (m_active && !m_complete) {

            m_enabled = true;

            for (int i = 0; i < generators.Length; i++) {

                if (!generators[i].StatusEffectActive) {

                    m_enabled = false;

                }

            }
        }

    }


    public override void SetActive () {

        m_active = true;
        m_complete = false;

        startCutscene.PlayCutscene ();

        buttonAnimator.Play (onClip.name);

    }

    public override void SetComplete () {

        m_active = false;
        m_complete = true;

        for (int i = 0; i < generators.Length; i++) {

            generators[i].DisableGenerator ();

        }

        disableRadarCutscene.PlayCutscene ();

    }

    void OnTriggerEnter (Collider other) {

        // m_enabled is checked on entry, so the button appears only if all generators were frozen
        // when the player stepped in.
        if (other.CompareTag ("Player") && m_enabled) {

             actionButton.ShowButton (delegate { HandleActionButtonClicked (); });
             m_inTrigger = true;
        }
    }

    void OnTriggerExit (Collider other) {

        if (other.CompareTag ("Player") && m_enabled) {

             actionButton.HideButton ();
             m_inTrigger = false;
        }
    }

    private void HandlePlayerKilled () {

        // The button is hidden on death only while the objective is running, which is the only
        // time it can be shown.
        if (m_active && !m_complete) {

            actionButton.HideButton ();
            m_inTrigger = false;
        }
    }

    private void HandleActionButtonClicked () {

        actionButton.HideButton ();
        // m_enabled stays false after this, because SetComplete sets m_complete and Update then
        // stops recomputing it.
        m_enabled = false;
        m_inTrigger = false;

        buttonAnimator.Play (offClip.name);
        SetComplete ();

        // SetComplete runs first, so generators are disabled and the radar cutscene has started
        // before the next objective begins.
        Level_Manager.Instance.SetNextObjective ();

    }


}
