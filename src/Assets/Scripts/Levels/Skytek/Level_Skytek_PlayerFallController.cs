/*
 * Skytek version of the fall sequence. Start subscribes respawn handling, records the player's
 * start pose, and hides the fall objects until EnableFall runs. While falling without the
 * parachute, Update keeps the HUD off, fades out bloom, moves the player and pivot down together,
 * and updates the bag marker and distance. After the parachute is caught, it blends the camera to
 * paraCamPosition, fades out, ends the fall, completes the jump objective and moves the level to
 * the next objective.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class Level_Skytek_PlayerFallController : Level_Fall_PlayerController
{
    #region Public Fields
    public Level_Skytek_JumpDownObjective jumpObjective;

    public Level_Skytek_FallExplosionTrigger[] explosionTriggers;

    public Level_Skytek_FallRagdollAddForce[] ragdolls;

    public BloomOptimized bloom;
    #endregion

    #region Private Fields
    private bool m_inAddBloom;
    private float m_addBloomTime;
    #endregion

    #region Unity Methods
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Checked because the death camera may already be destroyed when this runs.
        if (deathCamera)
        {
            deathCamera.onDisableCamera -= HandlePlayerRespawn;
        }
    }

    protected override void Start()
    {
        deathCamera.onDisableCamera += HandlePlayerRespawn;

        // Recorded start pose, taken before the player object is hidden below.
        m_fallStartPos = playerObject.transform.position;
        m_fallStartRot = playerObject.transform.rotation;
        
        m_mainCamListener = Player_Health.Instance.GetComponent<AudioListener>();
        m_fallCamListener = fallCamera.GetComponent<AudioListener>();
        m_fallCamListener.enabled = false;

        fallSource.Stop();
        paraObject.SetActive(false);
        paraGuiParent.SetActive(false);
        fallParticles.Stop();
        playerObject.SetActive(false);
    }

    protected override void Update()
    {
        if(m_inFall)
        {
            if(!m_hasParachute)
            {
                if(GUI_Ingame_Manager.Instance.GuiEnabled)
                {
                    GUI_Ingame_Manager.Instance.ToggleGUI(false);
                }

                if(m_inAddBloom)
                {
                    if(m_addBloomTime > 0.0f)
                    {
                        m_addBloomTime -= Time.deltaTime;
                        // Fades bloom from 2.5 down to 0 over 1.5 s, then turns it off. For
                        // example, with 0.75 s left the intensity is 1.25.
                        bloom.intensity = Mathf.Lerp(0.0f, 2.5f, m_addBloomTime / 1.5f);
                    }
                    else
                    {
                        m_inAddBloom = false;
                        bloom.enabled = false;
                    }
                }
                
                playerAnimator.CrossFade(fallAnimation.name);
                playerObject.transform.Translate(-Vector3.up * fallSpeed * Time.deltaTime);
                // The pivot falls with the player, so the parachute orbiting it descends at the
                // same speed.
                pivotPoint.transform.Translate(-Vector3.up * fallSpeed * Time.deltaTime);
                followMarker.rectTransform.position = fallCamera.WorldToScreenPoint(paraBag.position);
                // Distance to the bag, truncated to an integer. For example, 12.9 shows as "12".
                distanceText.text = ((int)Vector3.Distance(playerObject.transform.position, paraBag.position)).ToString();

                HandleInput();
            }
            else
            {
                m_paraLerpTimer -= Time.deltaTime;

                playerAnimator.CrossFade(paraAnimation.name);

                // The blend fraction is 1 − timer/openLerpTime. For example, with openLerpTime 2
                // and 0.5 s left, the camera is 75% of the way to paraCamPosition.
                fallCamera.transform.position = Vector3.Lerp(playerObject.transform.position + cameraDistance, paraCamPosition.position, 1.0f - m_paraLerpTimer / openLerpTime);

                Quaternion camRot = Quaternion.LookRotation(paraObject.transform.position - fallCamera.transform.position);

                fallCamera.transform.rotation = Quaternion.Slerp(fallCamera.transform.rotation, camRot, 1.0f - m_paraLerpTimer / openLerpTime);

                // The fade-out starts once the time left is no more than the fade's length, so the
                // screen is dark by the time the fall ends.
                if(m_paraLerpTimer <= cameraFade.fadeOutTime)
                {
                    cameraFade.StartFadeOut();
                }

                if (m_paraLerpTimer <= 0.0f)
                {
                    // The fall is turned off first, then the objective is completed, then the
                    // level moves on.
                    DisableFall();
                    jumpObjective.SetComplete();
                    Level_Manager.Instance.SetNextObjective();
                }
            }
        }
    }
    #endregion

    #region Overrides
    public override void EnableFall()
    {
        base.EnableFall();

        // Starts at 2.5, the level the jump cutscene's bloom ramp ends on, and Update fades it out
        // from there.
        bloom.intensity = 2.5f;
        m_addBloomTime = 1.5f;
        m_inAddBloom = true;
        bloom.enabled = true;
    }

    public override void DisableFall()
    {
        base.DisableFall();
    }

    protected override void HandleInput()
    {
        base.HandleInput();
    }

    public override void OnCatchParachute()
    {
        base.OnCatchParachute();
    }
    
    public override void KillPlayer(Vector3 contactPoint, Vector3 contactNormal)
    {
        base.KillPlayer(contactPoint, contactNormal);
    }

    /// <summary>
    /// After the base respawn, resets every explosion trigger and ragdoll so the fall hazards play
    /// again.
    /// </summary>
    protected override void HandlePlayerRespawn()
    {
        base.HandlePlayerRespawn();
        
        for(int i = 0; i < explosionTriggers.Length; i++)
        {
            explosionTriggers[i].Reset();
        }
        for(int i = 0; i < ragdolls.Length; i++)
        {
            ragdolls[i].Reset();
        }
    }
    #endregion
}
