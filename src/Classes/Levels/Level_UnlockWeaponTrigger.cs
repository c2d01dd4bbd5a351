/*
 * On the first player entry into its collider, asks the unlock GUI to unlock weaponID and saves
 * the game; later entries do nothing.
 */
using UnityEngine;

/// <summary>
/// Show unlock weapon GUI
/// </summary>

[RequireComponent (typeof (Collider))]
public class Level_UnlockWeaponTrigger : MonoBehaviour {

    public GUI_Unlock_Controller weaponUnlockGUI;
    public Player_WeaponController playerWeaponController;
    public int weaponID;

    private bool m_unlocked;

    void Awake () {

    }

    void OnEnable () {


    }

    void OnDisable () {


    }

    void OnDestroy () {


    }

    void Start () {

        // A weaponID below the number of weapons already in the controller counts as unlocked. For
        // example, with 3 weapons, ID 2 leaves the trigger inert.
        if (weaponID < playerWeaponController.weapons.Count) {

            m_unlocked = true;
        }
    }

    void OnTriggerEnter (Collider other) {

        if (!m_unlocked && other.CompareTag ("Player")) {

            m_unlocked = true;
            weaponUnlockGUI.UnlockWeapon (weaponID);

            // Saving right after the unlock records it before the player continues.
            SaveGame_Serializer.Instance.Save ();

        }
    }

    
}
