/*
 * Keeps the player's weapon instances: it spawns prefabs under the hand holder, tracks the current
 * weapon, and runs timed weapon switches. SpawnUnlockedWeapons must run before any switch or ammo
 * event, because those paths dereference currentWeapon and index weapons. A switch call stops
 * firing, starts the animator's switch state and sets a countdown from the switch clip length.
 * Update swaps the active weapon object once the countdown passes half that length, and ends the
 * switch at zero. Each spawned weapon's onOutOfAmmo event is routed to HandleOutOfAmmo, and
 * OnDestroy unsubscribes these handlers.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Unity adds Player_Targeting when this component is added, so the GetComponent call in Awake
/// finds it.
/// </summary>
[RequireComponent(typeof(Player_Targeting))]

public class Player_WeaponController : MonoBehaviour
{
    [HideInInspector]
    public Player_Weapon_Base currentWeapon;
    [HideInInspector]
    public List<Player_Weapon_Base> weapons;
    public GameObject[] weaponPrefabs;
    public Transform handWeaponHolder;
    public TP_Animator playerAnimator;

    private Player_Targeting m_playerTargeting;


    /// <summary>
    /// Index into weapons; switch calls set it at once, but currentWeapon follows only in Update.
    /// </summary>
    private int m_curWeaponID = 0;

    private bool m_inSwitch = false;
    /// <summary>
    /// Makes the mid-switch swap happen once per switch.
    /// </summary>
    private bool m_newWeaponEquiped = false;
    private float m_switchTimer = 0f;
    /// <summary>
    /// Read from the animator's switch clip in Awake; it stays 0 if no clip is assigned.
    /// </summary>
    private float m_switchAnimLength;

    #region Public Variables

    public bool InSwitch
    {
        get { return m_inSwitch; }
    }

    public float SwitchAnimLength
    {
        get { return m_switchAnimLength; }
    }

    public int CurWeaponID
    {
        get { return m_curWeaponID; }
    }

    #endregion Public Variables

    
    
    #region Initalization Methods

    /// <summary>
    /// playerAnimator must be assigned in the Inspector before Awake runs.
    /// </summary>
    void Awake()
    {
        m_playerTargeting = GetComponent<Player_Targeting>();
        weapons = new List<Player_Weapon_Base>();

        if (playerAnimator.switchWeaponClip != null)
        {
            m_switchAnimLength = playerAnimator.switchWeaponClip.length;
        }
    }

    void OnEnable()
    {

    }

    void OnDisable()
    {

    }

    void OnDestroy()
    {
        if (weapons != null)
        {
            if (weapons.Count > 0)
            {
                for (int i = 0; i < weapons.Count; i++)
                {
                    weapons[i].onOutOfAmmo -= HandleOutOfAmmo;
                }

                weapons.Clear();
            }
        }
    }

    void Start()
    {
        
    }

    #endregion Initialization Methods

    #region Fighting And Firing

    void Update()
    {
        if(m_inSwitch)
        {
            // Example: with a 1.2 s clip, the timer starts at 1.2, the weapon objects swap on the
            // first frame the timer is below 0.6, and the switch ends once it reaches 0 or less.
            if(m_switchTimer < m_switchAnimLength / 2f && !m_newWeaponEquiped)
            {
                currentWeapon.gameObject.SetActive(false);
                currentWeapon = weapons[m_curWeaponID];
                m_playerTargeting.SetCurrentWeapon(currentWeapon);
                currentWeapon.gameObject.SetActive(true);
                m_newWeaponEquiped = true;
            }

            if(m_switchTimer <= 0f)
            {
                m_inSwitch = false;
                m_newWeaponEquiped = false;
            }
            m_switchTimer -= Time.deltaTime;
        }
    }

    #endregion Fighting And Firing

    #region Weapon Changes

    /// <summary>
    /// Spawns prefabs 0 through lastUnlockID inactive and subscribed, then activates lastUnlockID.
    /// The list indices match prefab indices only when weapons starts empty.
    /// </summary>
    public void SpawnUnlockedWeapons(int lastUnlockID)
    {
        for (int i = 0; i < weaponPrefabs.Length; i++)
        {
            if (i <= lastUnlockID)
            {
                weapons.Add(SpawnWeapon(weaponPrefabs[i]));
                weapons[i].PlayerAnimator = playerAnimator;
                weapons[i].gameObject.SetActive(false);
                weapons[i].onOutOfAmmo += HandleOutOfAmmo;
            }
        }

        m_curWeaponID = lastUnlockID;
        currentWeapon = weapons[m_curWeaponID];
        currentWeapon.gameObject.SetActive(true);
        m_playerTargeting.SetCurrentWeapon(currentWeapon);
    }

    /// <summary>
    /// Spawns any missing weapons up to weaponID and makes that index current, without activating
    /// it. Example: with 2 weapons and weaponID 4, the loop adds prefabs 2 and 3, then prefab 4 is
    /// added below.
    /// </summary>
    public void UnlockWeapon(int weaponID)
    {
        if (weaponID < weaponPrefabs.Length)
        {
            m_curWeaponID = weaponID;
            if(weapons.Count < m_curWeaponID)
            {
                for(int i = weapons.Count-1; i < m_curWeaponID-1; i++)
                {
                    weapons.Add(SpawnWeapon(weaponPrefabs[i + 1]));
                    weapons[i + 1].PlayerAnimator = playerAnimator;
                    weapons[i + 1].gameObject.SetActive(false);
                    weapons[i + 1].onOutOfAmmo += HandleOutOfAmmo;
                }
            }
            if (weapons.Count > m_curWeaponID)
            {
                return;
            }
            weapons.Add(SpawnWeapon(weaponPrefabs[m_curWeaponID]));
            weapons[m_curWeaponID].PlayerAnimator = playerAnimator;
            weapons[m_curWeaponID].gameObject.SetActive(false);
            weapons[m_curWeaponID].onOutOfAmmo += HandleOutOfAmmo;
        }
    }

    /// <summary>
    /// Only records the new index and starts the timed switch; Update performs the actual swap.
    /// </summary>
    public void SwitchWeapon(int weaponID)
    {
        m_curWeaponID = weaponID;
        currentWeapon.StopFire();
        playerAnimator.SetSwitchWeaponAnimation(true);
        m_inSwitch = true;
        m_switchTimer = m_switchAnimLength;
        m_newWeaponEquiped = false;
    }

    public void SwitchNextWeapon()
    {
        // Wraps past the last spawned weapon back to index 0.
        m_curWeaponID++;

        if (m_curWeaponID >= weapons.Count)
        {
            m_curWeaponID = 0;
        }

        currentWeapon.StopFire();
        playerAnimator.SetSwitchWeaponAnimation(true);
        m_inSwitch = true;
        m_switchTimer = m_switchAnimLength;
        m_newWeaponEquiped = false;
    }

    public void SwitchPreviousWeapon()
    {
        m_curWeaponID--;

        if (m_curWeaponID < 0)
        {
            m_curWeaponID = weapons.Count - 1;
        }

        currentWeapon.StopFire();
        playerAnimator.SetSwitchWeaponAnimation(true);
        m_inSwitch = true;
        m_switchTimer = m_switchAnimLength;
        m_newWeaponEquiped = false;
    }

    /// <summary>
    /// Parenting to the holder makes the weapon follow the hand; the result is null if the prefab
    /// has no Player_Weapon_Base.
    /// </summary>
    private Player_Weapon_Base SpawnWeapon(GameObject prefab)
    {
        GameObject weaponObject = Instantiate(prefab, handWeaponHolder.position, handWeaponHolder.rotation) as GameObject;
        weaponObject.transform.parent = handWeaponHolder;

        return weaponObject.GetComponent<Player_Weapon_Base>();
    }

    /// <summary>
    /// For a weapon after index 0, it searches downward from that weapon's index to 0. For index 0,
    /// or a weapon not in the list (−1), it scans upward from 0. The first weapon with ammo is
    /// switched to and the level enters its SwitchWeapon state; if none has ammo, nothing changes.
    /// </summary>
    private void HandleOutOfAmmo(Player_Weapon_Base weapon)
    {
        int weaponInd = weapons.IndexOf(weapon);
        if(weaponInd > 0)
        {
            for(int i = weaponInd; i >= 0; i--)
            {
                if(weapons[i].CurAmmo > 0)
                {
                    SwitchWeapon(i);
                    Level_Manager.Instance.gameState = Level_Manager.GameState.SwitchWeapon;
                    break;
                }
            }
        }
        else
        {
            for(int i = 0; i < weapons.Count; i++)
            {
                if(weapons[i].CurAmmo > 0)
                {
                    SwitchWeapon(i);
                    Level_Manager.Instance.gameState = Level_Manager.GameState.SwitchWeapon;
                    break;
                }
            }
        }
    }
    #endregion Weapon Changes
}
