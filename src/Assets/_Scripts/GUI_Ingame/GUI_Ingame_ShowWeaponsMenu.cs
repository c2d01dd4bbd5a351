/*
 * Shows a swipeable row of 3D weapon previews while the game is paused. Every weapon has its own
 * index into previewPoints. When a weapon reaches its point, the index moves by one and wraps
 * around, and the weapon jumps to one spacing past the far end so it slides back in. Dragging
 * moves the weapons directly. Letting go starts a fling whose speed decays under scrollGravity
 * until it falls to 0.5, when each weapon snaps onto its point. Time is frozen throughout, so all
 * timing uses unscaled time. ShowMenu and HideMenu swap this view with the pause menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUI_Ingame_ShowWeaponsMenu : MonoBehaviour {
    [System.Serializable]
    public class SelectableWeapon {
        public GameObject weapon;
        public int curPreviewPoint;
    }

    public Player_WeaponController weaponController;
    public SelectableWeapon[] weapons;
    public Transform[] previewPoints;
    public GUI_Ingame_PauseMenu pauseMenu;

    public Button exitButton;
    public Camera pauseCamera;
    public Image backgroundCanvas;

    /// <summary>
    /// scrollGravity is how much the fling speed drops per unscaled second. scrollSpeed scales how
    /// fast weapons lerp toward their points.
    /// </summary>
    public float scrollGravity = 7.0f;
    public float scrollSpeed = 10.0f;

    private bool m_menuEnabled;

    private int m_curSelectionID;
    /// <summary>
    /// The middle preview index; 5 points give 2.
    /// </summary>
    private int m_previewPointID;

    private bool m_weaponsScrolling;
    private bool m_scrollingRight;

    /// <summary>
    /// The spacing vector from point 0 to point 1, so at least two preview points are needed.
    /// Wrapped weapons are placed one spacing beyond either end.
    /// </summary>
    private Vector3 m_distBetweenPoints;

    private Vector3 m_touchBeganPos;
    private Vector3 m_previousTouchPos;
    private float m_touchStartTime;
    private float m_scrollVelocity;

    private bool m_shouldScrollNext;

    public bool MenuEnabled {
        get {
            return m_menuEnabled;
        }
    }

    private void Awake () {
        m_previewPointID = previewPoints.Length / 2;

        // The object is deactivated so that Update does not run until ShowMenu turns it back on.
        this.gameObject.SetActive(false);
        exitButton.gameObject.SetActive(false);
        backgroundCanvas.enabled = false;

        m_distBetweenPoints = previewPoints[1].position - previewPoints[0].position;
    }

    private void OnEnable () {
    }

    private void OnDisable () {
    }

    private void OnDestroy () {
    }

    private void Start () {
    }

    /// <summary>
    /// Uses unscaled time because timeScale is 0 while this view is open, which makes
    /// Time.deltaTime 0.
    /// </summary>
    private void Update () {
        if (m_menuEnabled) {
            for (int i = 0; i < Input.touchCount; ++i) {
                Touch t = Input.GetTouch(i);

                // Touching during a fling sets the speed to 0. The weapons then finish at the
                // slowest lerp rate and snap onto their current target points.
                if (t.phase == TouchPhase.Began) {
                    m_touchBeganPos = t.position;
                    m_previousTouchPos = m_touchBeganPos;
                    m_touchStartTime = Time.unscaledTime;
                    if (m_weaponsScrolling) {
                        m_scrollVelocity = 0.0f;
                    }
                } else if (t.phase == TouchPhase.Moved) {
                    // Dragging only starts once the finger has moved more than 20 pixels
                    // horizontally from where the touch began.
                    if (Mathf.Abs(t.position.x - m_touchBeganPos.x) > 20) {
                        float moveVal = t.position.x - m_previousTouchPos.x;
                        // A finger moving right lowers each weapon's index. m_scrollingRight is
                        // false here and records the direction the fling will continue in.
                        if (moveVal > 0.0f) {
                            m_scrollingRight = false;
                            if (!m_weaponsScrolling) {
                                for (int j = 0; j < weapons.Length; ++j) {
                                    // A weapon within 0.1 of its point snaps there and targets the
                                    // point one lower. Going below 0 wraps it to the last index
                                    // and places it one spacing past the last point; with 5
                                    // points, index 0 becomes 4.
                                    if (Vector3.Distance(weapons[j].weapon.transform.position, previewPoints[weapons[j].curPreviewPoint].position) < 0.1f) {
                                        weapons[j].weapon.transform.position = previewPoints[weapons[j].curPreviewPoint].position;
                                        weapons[j].curPreviewPoint--;
                                        if (weapons[j].curPreviewPoint < 0) {
                                            weapons[j].weapon.transform.position = previewPoints[previewPoints.Length - 1].position + m_distBetweenPoints;
                                            weapons[j].curPreviewPoint = previewPoints.Length - 1;
                                        }
                                    }
                                    // Speed is measured in screen widths per second. In the move
                                    // below the frame time cancels out, so a weapon travels 2
                                    // world units along its negative right axis for each full
                                    // screen width dragged.
                                    m_scrollVelocity = ((t.position.x - m_previousTouchPos.x) / Screen.width) / Time.unscaledDeltaTime;
                                    weapons[j].weapon.transform.position -= weapons[j].weapon.transform.right * m_scrollVelocity * Time.unscaledDeltaTime * 2.0f;
                                }
                            }
                        }
                        // Mirror of the case above for a finger moving left. Indices go up, and
                        // passing the last index wraps to 0, one spacing before point 0.
                        if (moveVal < 0.0f) {
                            m_scrollingRight = true;
                            if (!m_weaponsScrolling) {
                                for (int j = 0; j < weapons.Length; ++j) {
                                    if (Vector3.Distance(weapons[j].weapon.transform.position, previewPoints[weapons[j].curPreviewPoint].position) < 0.1f) {
                                        weapons[j].weapon.transform.position = previewPoints[weapons[j].curPreviewPoint].position;
                                        weapons[j].curPreviewPoint++;
                                        if (weapons[j].curPreviewPoint >= previewPoints.Length) {
                                            weapons[j].weapon.transform.position = previewPoints[0].position - m_distBetweenPoints;
                                            weapons[j].curPreviewPoint = 0;
                                        }
                                    }
                                    m_scrollVelocity = (t.position.x - m_previousTouchPos.x) / Screen.width / Time.unscaledDeltaTime;
                                    weapons[j].weapon.transform.position -= weapons[j].weapon.transform.right * m_scrollVelocity *   Time.unscaledDeltaTime * 2.0f;
                                }
                            }
                        }
                        // This is only updated after the dead zone is passed, so the first drag
                        // step is measured from where the touch began.
                        m_previousTouchPos = t.position;
                    }
                } else if (t.phase == TouchPhase.Canceled || t.phase == TouchPhase.Ended) {
                    // The fling speed is total horizontal travel in screen widths divided by touch
                    // duration; 540 px on a 1080 px screen over 0.25 s gives 2.0. A plain tap,
                    // such as 10 px over 0.1 s, gives about 0.09, so the weapons just settle.
                    m_scrollVelocity = (t.position.x - m_touchBeganPos.x) / Screen.width / (Time.unscaledTime - m_touchStartTime);
                    m_weaponsScrolling = true;
                }
            }

            // During a fling, a weapon within 0.01 of its point either stops everything, if the
            // speed is 0.5 or less, or moves on to the next index in the last drag direction, with
            // the same wrapping as the drag.
            if (m_weaponsScrolling) {
                for (int i = 0; i < weapons.Length; ++i) {
                    if (Vector3.Distance(weapons[i].weapon.transform.position, previewPoints[weapons[i].curPreviewPoint].position) < 0.01f) {
                        if (Mathf.Abs(m_scrollVelocity) <= 0.5f) {
                            weapons[i].weapon.transform.position = previewPoints[weapons[i].curPreviewPoint].position;
                            m_scrollVelocity = 0.0f;
                            m_weaponsScrolling = false;
                        } else {
                            if (m_scrollingRight) {
                                weapons[i].weapon.transform.position = previewPoints[weapons[i].curPreviewPoint].position;
                                weapons[i].curPreviewPoint++;
                                if (weapons[i].curPreviewPoint >= previewPoints.Length) {
                                    weapons[i].weapon.transform.position = previewPoints[0].position - m_distBetweenPoints;
                                    weapons[i].curPreviewPoint = 0;
                                }
                            } else {
                                weapons[i].weapon.transform.position = previewPoints[weapons[i].curPreviewPoint].position;
                                weapons[i].curPreviewPoint--;
                                if (weapons[i].curPreviewPoint < 0) {
                                    weapons[i].weapon.transform.position = previewPoints[previewPoints.Length - 1].position + m_distBetweenPoints;
                                    weapons[i].curPreviewPoint = previewPoints.Length - 1;
                                }
                            }
                        }
                    }
                    // The lerp factor is scrollSpeed times the speed, with 0.5 as the lowest speed
                    // used. With the defaults at 60 fps that is 10 × 0.5 / 60 ≈ 0.083 of the
                    // remaining distance per frame. Vector3.Lerp clamps t, so any factor above 1
                    // lands exactly on the point.
                    weapons[i].weapon.transform.position = Vector3.Lerp(weapons[i].weapon.transform.position, previewPoints[weapons[i].curPreviewPoint].position, scrollSpeed * Mathf.Max(Mathf.Abs(m_scrollVelocity), 0.5f) * Time.unscaledDeltaTime);
                }

                // The speed decays toward zero and stops decaying at 0.5 or below. With the
                // default gravity of 7, a speed of 2 gets there in about 0.21 s.
                if (Mathf.Abs(m_scrollVelocity) > 0.5f) {
                    m_scrollVelocity -= Mathf.Sign(m_scrollVelocity) * scrollGravity * Time.unscaledDeltaTime;
                }
            }
        }
    }

    /// <summary>
    /// Only works from Pause. pauseMenu.HideMenu restores the earlier state and sets timeScale to
    /// 1, so after that call this method freezes time again, hides the pause button that HideMenu
    /// showed, and sets Pause again.
    /// </summary>
    public void ShowMenu () {
        if (Level_Manager.Instance.gameState == Level_Manager.GameState.Pause) {
            SetWeaponPoints(weaponController.CurWeaponID);

            m_menuEnabled = true;

            exitButton.gameObject.SetActive(true);

            pauseMenu.HideMenu();

            Time.timeScale = 0.0f;

            pauseMenu.pauseMenuButton.gameObject.SetActive(false);
            backgroundCanvas.enabled = true;
            pauseCamera.enabled = true;

            GUI_Ingame_Manager.Instance.ToggleGUI(false);
            Level_Manager.Instance.gameState = Level_Manager.GameState.Pause;

            // Each weapon is placed on its current point, so an interrupted scroll does not carry
            // on from mid-way.
            for (int i = 0; i < weapons.Length; ++i) {
                weapons[i].weapon.transform.position = previewPoints[weapons[i].curPreviewPoint].position;
            }

            this.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Stops any fling and snaps the weapons before giving control back. pauseMenu.ShowMenu runs
    /// while the state is still Pause, so the pause menu keeps the state it saved first.
    /// </summary>
    public void HideMenu () {
        m_scrollVelocity = 0.0f;

        for (int i = 0; i < weapons.Length; ++i) {
            weapons[i].weapon.transform.position = previewPoints[weapons[i].curPreviewPoint].position;
        }

        m_menuEnabled = false;

        exitButton.gameObject.SetActive(false);
        backgroundCanvas.enabled = false;
        pauseMenu.ShowMenu();
        this.gameObject.SetActive(false);
    }

    private void SetWeaponPoints (int curWeapon) {
    }

    /// <summary>
    /// Returns true when two different weapon objects share a preview index. Weapons are compared
    /// by GameObject reference, so the same object listed twice does not count as a collision.
    /// </summary>
    private bool CheckPreviewPointCollisions () {
        for (int i = 0; i < weapons.Length; ++i) {
            for (int j = weapons.Length - 1; j > 0; --j) {
                if (weapons[i].weapon != weapons[j].weapon) {
                    if (weapons[i].curPreviewPoint == weapons[j].curPreviewPoint) {
                        return true;
                    }
                }
            }
        }
        return false;
    }
}
