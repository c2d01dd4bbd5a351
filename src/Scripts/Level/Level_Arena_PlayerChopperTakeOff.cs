/*
 * Moves the player chopper between its resting pose and a take-off target, and back again when
 * landing, by interpolating over takeOffTime. When the Player enters the trigger the action button
 * appears; pressing it records the start pose and starts take-off. LandChopper reverses the same
 * interpolation. Update only moves the chopper while the game state is Chopper, and an Enemy
 * touching it during landing destroys it. HandlePlayerRespawn, hooked to both death cameras, snaps
 * back to the start pose and re-arms the trigger, controller and fire button.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(Chopper_Controller))]
public class Level_Arena_PlayerChopperTakeOff : MonoBehaviour
{
    public Transform target;
    public float takeOffTime = 1.5f;
    public ParticleSystem dustParticles;
    public Level_Arena_PlayerChopperHealth chopperHealth;

    private Chopper_Controller m_chopperController;
    private float m_takeOffTimer;
    /// <summary>
    /// Set by the take-off button and cleared only on respawn; landing is a phase within it.
    /// </summary>
    private bool m_inTakeOff;
    /// <summary>
    /// Set by LandChopper; makes Update run the interpolation backwards, from the target to the
    /// start pose.
    /// </summary>
    private bool m_inLand;
    private Transform m_transform;
    private Vector3 m_startPos;
    private Quaternion m_startRot;
    private bool m_buttonEnabled;
    /// <summary>
    /// Set by DisableTrigger so the boarding button stays hidden until respawn.
    /// </summary>
    private bool m_disableTriggerOnLanded;

    private void Awake()
    {
        m_chopperController = GetComponent<Chopper_Controller>();
        m_transform = transform;
    }

    private void OnEnable()
    {
        if (Player_Health.Instance != null)
            Player_Health.Instance.deathCamera.onDisableCamera += HandlePlayerRespawn;
        chopperHealth.deathCam.onDisableCamera += HandlePlayerRespawn;
    }

    private void OnDisable()
    {
        if (Player_Health.Instance != null)
            Player_Health.Instance.deathCamera.onDisableCamera -= HandlePlayerRespawn;
        chopperHealth.deathCam.onDisableCamera -= HandlePlayerRespawn;
    }

    private void OnDestroy()
    {
    }

    private void Start()
    {
    }

    private void Update()
    {
        // Lerp and Slerp clamp t at 1, so after takeOffTime the chopper rests exactly at the end
        // pose while the timer keeps growing. Example: with takeOffTime 1.5, after 0.75 seconds it
        // is halfway.
        if (m_inTakeOff && m_chopperController.enabled)
        {
            if (Level_Manager.Instance.gameState != Level_Manager.GameState.Chopper)
            {
                return;
            }

            if (m_inLand)
            {
                m_transform.position = Vector3.Lerp(target.position, m_startPos, m_takeOffTimer / takeOffTime);
                m_transform.rotation = Quaternion.Slerp(target.rotation, m_startRot, m_takeOffTimer / takeOffTime);
                // Firing is held off for the whole landing.
                m_chopperController.fireButton.SetActive(false);
                m_chopperController.minigun.SetIsFiring(false);

                // Once landed with the player still aboard, dust starts, the controller's action
                // button handler runs and the fire button comes back.
                if (m_takeOffTimer >= takeOffTime && m_chopperController.InChopper)
                {
                    dustParticles.Play();
                    m_chopperController.HandleActionButton();
                    m_chopperController.fireButton.SetActive(true);
                }
            }
            else
            {
                m_transform.position = Vector3.Lerp(m_startPos, target.position, m_takeOffTimer / takeOffTime);
                m_transform.rotation = Quaternion.Slerp(m_startRot, target.rotation, m_takeOffTimer / takeOffTime);
                if (m_takeOffTimer >= takeOffTime)
                {
                    dustParticles.Stop();
                }
            }
            m_takeOffTimer += Time.deltaTime;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // The button is offered on entry, but not while landing, when dead, when already shown or
        // after DisableTrigger.
        if (!m_inLand && !chopperHealth.Dead && !m_buttonEnabled && !m_disableTriggerOnLanded)
        {
            if (other.CompareTag("Player"))
            {
                m_chopperController.actionButton.ShowButton(() =>
                    {
                        HandleActionButton();
                    });
                m_buttonEnabled = true;
            }
        }

        // Contact with an Enemy during landing wrecks the chopper and turns off its controller and
        // trigger collider until respawn.
        if (m_inLand && other.CompareTag("Enemy") && !chopperHealth.Dead)
        {
            chopperHealth.DestroyChopper();
            m_chopperController.enabled = false;
            collider.enabled = false;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (m_buttonEnabled && other.CompareTag("Player"))
        {
            m_chopperController.actionButton.HideButton();
            m_buttonEnabled = false;
        }
    }

    /// <summary>
    /// Restarts the timer so landing runs the full takeOffTime, from the target pose back to the
    /// recorded start pose.
    /// </summary>
    public void LandChopper()
    {
        m_takeOffTimer = 0.0f;
        m_inLand = true;
    }

    public void DisableTrigger()
    {
        m_disableTriggerOnLanded = true;
        m_chopperController.actionButton.HideButton();
        m_buttonEnabled = false;
        m_chopperController.triggerEnabled = false;
    }

    private void HandleActionButton()
    {
        m_inTakeOff = true;
        // The pose at the moment of the press is what landing and respawn return to.
        m_startPos = m_transform.position;
        m_startRot = m_transform.rotation;
        m_takeOffTimer = 0.0f;
    }

    private void HandlePlayerRespawn()
    {
        // Both death cameras can call this; an inactive chopper is left alone.
        if (gameObject.activeInHierarchy)
        {
            if (m_inTakeOff)
            {
                if (m_inLand)
                {
                    m_inLand = false;
                }
                m_transform.position = m_startPos;
                m_transform.rotation = m_startRot;
                m_inTakeOff = false;
                m_takeOffTimer = 0.0f;
            }

            m_disableTriggerOnLanded = false;
            m_buttonEnabled = false;
            dustParticles.Play();
            m_chopperController.enabled = true;
            collider.enabled = true;
            m_chopperController.triggerEnabled = true;
            m_chopperController.fireButton.SetActive(true);

            // Leaves the Chopper game state so normal play resumes.
            if (Level_Manager.Instance.gameState == Level_Manager.GameState.Chopper)
            {
                Level_Manager.Instance.gameState = Level_Manager.GameState.Play;
            }
        }
    }
}
