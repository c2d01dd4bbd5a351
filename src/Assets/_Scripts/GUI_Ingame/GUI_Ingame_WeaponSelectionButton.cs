/*
 * Controls the weapon-switch button and its slot panel. Opening the panel needs the Play state. It
 * freezes time, sets SwitchWeapon, and fills in ammo counts only for slots the weapon controller
 * actually holds. Choosing a slot tells the controller to switch, moves the highlight and closes
 * the panel. For the next SwitchAnimLength seconds, Update keeps refreshing the button icon. The
 * pause menu calls DisableGUI to close the panel before it pauses.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GUI_Ingame_WeaponSelectionButton : MonoBehaviour {
    public Player_WeaponController weaponController;
    public Button switchButton;

    public GameObject weaponSelectionParent;
    public Image[] weaponIcons;
    public Image[] slotBackgrounds;
    public Text[] curAmmoTexts;
    public Text[] maxAmmoTexts;
    public Text[] slashTexts;

    public Color selectedBackgroundColor;
    /// <summary>
    /// Read from slot 0 in Awake; used to clear the highlight from the slot that was selected
    /// before.
    /// </summary>
    private Color m_defaultBackgroundColor;

    private float m_hideMenuTimer = 1.0f;

    /// <summary>
    /// Counts down in scaled seconds while m_inSwitch is set, and the button icon is refreshed
    /// every frame during that time.
    /// </summary>
    private float m_switchWeaponCooldown;

    private bool m_inSwitch;

    private int m_curSlotID;

    private bool m_menuEnabled;

    public bool MenuEnabled {
        get {
            return m_menuEnabled;
        }
    }

    private void Awake () {
        m_defaultBackgroundColor = slotBackgrounds[0].color;
    }

    private void OnEnable () {
    }

    private void OnDisable () {
    }

    private void OnDestroy () {
    }

    private void Start () {
        if (weaponController.currentWeapon != null) {
            switchButton.image.sprite = weaponController.currentWeapon.weaponIcon;
        }

        m_curSlotID = 0;

        DisableGUI();
    }

    private void Update () {
        if (Level_Manager.Instance.gameState == Level_Manager.GameState.Play || Level_Manager.Instance.gameState == Level_Manager.GameState.SwitchWeapon) {
            // If the state is SwitchWeapon while the panel is closed and no switch is running, a
            // switch countdown starts and the state goes straight back to Play.
            if (!m_menuEnabled && !m_inSwitch && Level_Manager.Instance.gameState == Level_Manager.GameState.SwitchWeapon) {
                m_inSwitch = true;
                m_switchWeaponCooldown = weaponController.SwitchAnimLength;
                Level_Manager.Instance.gameState = Level_Manager.GameState.Play;
            }
            if (m_inSwitch) {
                // The check comes before the refresh, so the icon is still updated on the frame
                // the countdown ends.
                if (m_switchWeaponCooldown <= 0.0f) {
                    m_inSwitch = false;
                }
                switchButton.image.sprite = weaponController.currentWeapon.weaponIcon;
                m_switchWeaponCooldown -= Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Only opens from Play. Slots whose index is at or beyond the weapon count are hidden, so 2
    /// weapons and 4 slots hide slots 2 and 3.
    /// </summary>
    public void EnableGUI () {
        if (Level_Manager.Instance.gameState == Level_Manager.GameState.Play) {
            slotBackgrounds[m_curSlotID].color = selectedBackgroundColor;
            weaponSelectionParent.SetActive(true);
            for (int i = 0; i < weaponIcons.Length; ++i) {
                if (i < weaponController.weapons.Count) {
                    weaponIcons[i].enabled = true;
                } else {
                    weaponIcons[i].enabled = false;
                }
            }
            for (int i = 0; i < slashTexts.Length; ++i) {
                if (i < weaponController.weapons.Count) {
                    slashTexts[i].enabled = true;
                } else {
                    slashTexts[i].enabled = false;
                }
            }
            for (int i = 0; i < curAmmoTexts.Length; ++i) {
                if (i < weaponController.weapons.Count) {
                    curAmmoTexts[i].enabled = true;
                    curAmmoTexts[i].text = weaponController.weapons[i].CurAmmo.ToString();
                } else {
                    curAmmoTexts[i].enabled = false;
                }
            }
            for (int i = 0; i < maxAmmoTexts.Length; ++i) {
                if (i < weaponController.weapons.Count) {
                    maxAmmoTexts[i].enabled = true;
                    maxAmmoTexts[i].text = weaponController.weapons[i].maxAmmo.ToString();
                } else {
                    maxAmmoTexts[i].enabled = false;
                }
            }

            m_menuEnabled = true;
            m_hideMenuTimer = 1.0f;
            GUI_Ingame_Manager.Instance.ToggleGUI(false);

            Time.timeScale = 0.0f;

            Level_Manager.Instance.gameState = Level_Manager.GameState.SwitchWeapon;
        }
    }

    /// <summary>
    /// Always hides the panel. GUI, time and state are only restored when the state is
    /// SwitchWeapon, so a call in any other state, such as from Start, changes nothing else.
    /// </summary>
    public void DisableGUI () {
        weaponSelectionParent.SetActive(false);
        m_menuEnabled = false;

        if (Level_Manager.Instance.gameState == Level_Manager.GameState.SwitchWeapon) {

            GUI_Ingame_Manager.Instance.ToggleGUI(true);

            Time.timeScale = 1.0f;

            Level_Manager.Instance.gameState = Level_Manager.GameState.Play;
        }
    }

    public void OnWeaponSelectionOpenClick () {
        if (!m_menuEnabled) {
            EnableGUI();
        } else {
            DisableGUI();
        }
    }

    /// <summary>
    /// IDs beyond the held weapons are ignored. DisableGUI runs after the switch starts, returning
    /// to Play with time running. m_inSwitch is then set, which keeps the check in Update from
    /// starting a second countdown.
    /// </summary>
    public void OnSelectWeaponClick (int weaponID) {
        if (weaponID < weaponController.weapons.Count) {
            slotBackgrounds[m_curSlotID].color = m_defaultBackgroundColor;
            m_curSlotID = weaponID;
            slotBackgrounds[m_curSlotID].color = selectedBackgroundColor;

            weaponController.SwitchWeapon(weaponID);

            m_switchWeaponCooldown = weaponController.SwitchAnimLength;

            DisableGUI();

            m_curSlotID = weaponID;
            m_inSwitch = true;
        }
    }
}
