/*
 * Switch that enables its turret at Start and lets the player turn it off with the action button
 * while standing in its trigger. If isDestructible is set, it also takes damage through
 * IDestructible. When health falls below zero, it places a pooled explosion, disables the turret
 * and deactivates itself. Switching off is one-way, because m_enabled is only set true in Awake.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Disable turrets objective
/// </summary>


public class Level_TurretSwitch : MonoBehaviour, IDestructible {

    public Level_Turret turret;
    public GUI_Ingame_ActionButton actionButton;
    public Animation switchAnimator;
    public AnimationClip onAnimationClip;
    public AnimationClip offAnimationClip;
    public bool isDestructible;
    public int maxHealth;

    private bool m_enabled;
    private bool m_inTrigger;
    private Collider m_hitBox;
    private Transform m_explosion;
    private Vector3 m_hitPos;
    private int m_curHealth;

    void Awake () {

        m_hitBox = GetComponent<Collider> ();
        m_enabled = true;
        // Health starts full; SetDamage is the only method shown that changes it.
        m_curHealth = maxHealth;

    }

    void OnEnable () {

        Player_Health.onPlayerKilled += HandlePlayerKilled;

    }

    void OnDisable () {

        Player_Health.onPlayerKilled -= HandlePlayerKilled;

    }

    void OnDestroy () {

    }

    void Start () {

        turret.Enable ();
        switchAnimator.Play (onAnimationClip.name);

    }

    void OnTriggerEnter (Collider other) {

        // Once the switch has been used, m_enabled is false, so entering the trigger no longer
        // offers the button.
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

    #region IDestructible implementation

    public void SetDamage (int damage) {

        if (!isDestructible) return;

        m_curHealth -= damage;

        // Negative damage heals up to maxHealth. Kill runs only below zero, so with maxHealth 100,
        // damage 100 leaves it at 0 and one more point destroys it.
        if (m_curHealth > maxHealth) m_curHealth = maxHealth;
        if (m_curHealth < 0) Kill ();

    }

    public Collider GetCollider () {

        return m_hitBox;

    }

    public void SetHitPosition (Vector3 pos) {

        m_hitPos = pos;

    }

    public int GetCurHealth () {

        return m_curHealth;

    }

    public int GetMaxHealth () {

        return maxHealth;

    }

    #endregion

    private void Kill () {

        if (!isDestructible) return;

        // Removing itself keeps Level_Manager.destructibles from holding a switch that is about to
        // be deactivated.
        if (Level_Manager.destructibles.Contains (this)) Level_Manager.destructibles.Remove (this);

        // The first inactive explosion in the pool is reused. If all are active, no explosion is
        // shown, but the turret is still disabled.
        for (int i = 0; i < Level_Manager.explosions.Length; i++) {

            if (!Level_Manager.explosions[i].gameObject.activeInHierarchy) {

                m_explosion = Level_Manager.explosions[i].transform;
                m_explosion.position = transform.position;
                m_explosion.rotation = transform.rotation;
                Level_Manager.explosions[i].gameObject.SetActive (true);

                break;
            }
        }

        turret.Disable ();

        // Deactivating runs OnDisable, which unsubscribes from onPlayerKilled.
        gameObject.SetActive (false);
    }

    private void HandleActionButtonClicked () {

        actionButton.HideButton ();
        turret.Disable ();
        switchAnimator.Play (offAnimationClip.name);
        m_enabled = false;
        m_inTrigger = false;


    }

    private void HandlePlayerKilled () {

        // Checking m_inTrigger hides the button only if this switch showed it.
        if (m_inTrigger) {

            actionButton.HideButton ();
            m_inTrigger = false;
        }
    }
}
