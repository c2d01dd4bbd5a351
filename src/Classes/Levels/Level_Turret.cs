/*
 * Turret that sweeps side to side until its laser ray meets the player. It then turns toward the
 * player and fires hitscan shots for attackStateTime seconds before returning to the sweep. Update
 * chooses between Seek and Attack and runs the detection raycast. LateUpdate shows muzzle flashes
 * on frames where Attack fired and redraws the LineRenderer laser to the first hit. m_enabled
 * starts false, so nothing runs until Enable is called.
 */
using UnityEngine;

/// <summary>
/// Turret used in some levels
/// </summary>

public class Level_Turret : MonoBehaviour {

    public Transform rotationRoot;
    public Transform laserTransform;
    public float angle = 60f;
    public float rotationSpeed = 5f;
    public float spread;
    public float seekDistance = 200f;
    public float attackStateTime = 5f;
    /// <summary>
    /// Shots per minute. Start turns this into seconds between shots, so 500 gives 60/500 = 0.12
    /// seconds.
    /// </summary>
    public int fireRate = 500;
    public int damage = 10;
    public Transform muzzle;
    public Transform horizontalMuzzleFlash;
    public Transform verticalMuzzleFlash;
    public ParticleSystem tracerParticles;
    public LayerMask visibilityLayers;

    private Ray m_ray;
    private RaycastHit m_hit;
    private LineRenderer m_laser;
    private Ray m_attackRay;
    private Vector3 m_startAngle;
    /// <summary>
    /// Sweep direction, either -1 or +1; Seek flips it at each end of the arc.
    /// </summary>
    private int rotDir = -1;
    private float m_rotationTimer;
    private bool m_seekState;
    private float m_attackStateTimer;
    private float m_fireRate;
    private float m_fireRateTimer;
    private Transform m_attackTarget;
    private int m_playerLayer;
    private int m_lastFrameShot;
    private MeshRenderer[] m_muzzleFlashRenderers;
    private Vector3 m_muzzleFlashScale;
    private float m_muzzleFlashScaleMin = 0.75f;
    private float m_muzzleFlashScaleMax = 1.3f;
    private bool m_enabled;

    void Awake () {

        m_laser = GetComponent<LineRenderer> ();

        // Both ray origins are fixed at Awake; only their directions are updated later.
        m_ray = new Ray (laserTransform.position, laserTransform.forward);
        m_attackRay = new Ray (muzzle.position, muzzle.forward + Vector3.right * Random.Range (-spread, spread) + Vector3.up * Random.Range (-spread, spread));

        m_muzzleFlashRenderers = new MeshRenderer[2];
        m_muzzleFlashRenderers[0] = horizontalMuzzleFlash.GetComponent <MeshRenderer> ();
        m_muzzleFlashRenderers[1] = verticalMuzzleFlash.GetComponent <MeshRenderer> ();

    }

    void OnEnable () {



    }

    void OnDisable () {


    }

    void OnDestroy () {

    }

    void Start () {

        m_startAngle = rotationRoot.eulerAngles;
        // Starting the timer at half of rotationSpeed makes the sweep begin at the centre of the
        // arc, because the Lerp factor is 0.5.
        m_rotationTimer = rotationSpeed / 2;
        m_playerLayer = LayerMask.NameToLayer ("Player");
        m_seekState = true;
        // The cast to float avoids integer division, which would give 0 for any fireRate above 60.
        m_fireRate = 60 / (float) fireRate;
        m_fireRateTimer = m_fireRate;
        m_muzzleFlashScale = horizontalMuzzleFlash.localScale;
    }

    void Update () {

        if (!m_enabled) return;

        if (m_seekState) {

            Seek ();

        } else {

            Attack ();

        }

        // Detection uses the direction set in the previous LateUpdate, and only visibilityLayers
        // can block or reveal the player.
        if (Physics.Raycast (m_ray, out m_hit, seekDistance, visibilityLayers) && m_seekState) {

            if (m_hit.collider.CompareTag ("Player")) {

                m_attackTarget = m_hit.collider.transform;
                m_attackStateTimer = attackStateTime;
                m_seekState = false;


            }

        }

        if (!m_seekState) {

            // The attack lasts attackStateTime from first sighting and is not refreshed while the
            // player stays in view, because detection only runs in seek state.
            if (m_attackStateTimer < 0) {
                
                tracerParticles.Stop ();
                m_seekState = true;
            }

            m_attackStateTimer -= Time.deltaTime;
        }

    }

    void LateUpdate () {

        if (!m_enabled) return;

        if (!m_seekState) {

            // Flashes appear only on the frame Attack recorded a shot, with a random roll and a
            // scale between 0.75 and 1.3 times the base.
            if (m_lastFrameShot == Time.frameCount) {

                for (int i = 0; i < m_muzzleFlashRenderers.Length; i++) {

                    m_muzzleFlashRenderers[i].enabled = true;
                }

                // With integer arguments, Random.Range excludes the maximum, so the roll is 0 to
                // 358 degrees.
                verticalMuzzleFlash.localEulerAngles = Vector3.forward * Random.Range (0, 359);
                verticalMuzzleFlash.localScale = m_muzzleFlashScale * Random.Range (m_muzzleFlashScaleMin, m_muzzleFlashScaleMax);
                horizontalMuzzleFlash.localScale = m_muzzleFlashScale * Random.Range (m_muzzleFlashScaleMin, m_muzzleFlashScaleMax);

            } else {

                for (int i = 0; i < m_muzzleFlashRenderers.Length; i++) {

                    m_muzzleFlashRenderers[i].enabled = false;
                }
            }
        } else {

            for (int i = 0; i < m_muzzleFlashRenderers.Length; i++) {

                m_muzzleFlashRenderers[i].enabled = false;
            }
        }

        m_ray.direction = laserTransform.forward;

        // The laser raycast has no layer mask, so the beam stops at any collider, unlike the
        // detection ray.
        if (Physics.Raycast (m_ray, out m_hit, seekDistance)) {

            DrawLaser (m_hit.point);

        } else {

            DrawLaser (laserTransform.position + laserTransform.forward * seekDistance);
        }

    }

    private void Seek () {

        // Yaw is offset from the start angle by Lerp(-angle, angle, t). With angle 60 and
        // rotationSpeed 5, a timer of 0 gives -60, 2.5 gives 0 and 5 gives +60.
        rotationRoot.eulerAngles = m_startAngle + Vector3.up * Mathf.Lerp (-angle, angle, m_rotationTimer / rotationSpeed);

        m_rotationTimer += Time.deltaTime * rotDir;

        if (m_rotationTimer >= rotationSpeed && rotDir > 0) rotDir *= -1;
        if (m_rotationTimer <= 0 && rotDir < 0) rotDir *= -1;


    }

    private void Attack () {

        var dir = m_attackTarget.position - rotationRoot.position;
        // Flattening the direction keeps the turret turning only around the vertical axis.
        dir.y = 0f;

        var quatDir2Target = Quaternion.LookRotation (dir);
        // Here rotationSpeed is a Slerp factor per second; at 5 and 60 fps the turret closes about
        // 8 percent of the gap each frame.
        rotationRoot.rotation = Quaternion.Slerp (rotationRoot.rotation, quatDir2Target, rotationSpeed * Time.deltaTime);

        if (m_fireRateTimer <= 0) {

            // Spread adds a random offset along world x and y to the muzzle direction, so larger
            // values scatter shots more widely.
            m_attackRay.direction = muzzle.forward + Vector3.right * Random.Range (-spread, spread) + Vector3.up * Random.Range (-spread, spread);

            if (Physics.Raycast (m_attackRay, out m_hit, seekDistance)) {


                if (m_hit.collider.CompareTag ("Player")) {

                   Player_Health.Instance.SetDamage (damage);

                }

            } 

            tracerParticles.transform.LookAt (m_hit.point);
            tracerParticles.Emit (1);
            // The timer is reset rather than accumulated, so at most one shot fires per frame,
            // whatever fireRate is.
            m_fireRateTimer = m_fireRate;
            m_lastFrameShot = Time.frameCount;
        }

        m_fireRateTimer -= Time.deltaTime;
    }

    private void DrawLaser (Vector3 hitPoint) {

        m_laser.SetPosition (0, laserTransform.position);
        m_laser.SetPosition (1, hitPoint);
    }


    /// <summary>
    /// Only gates behaviour; the seek and attack state from before a Disable call is kept.
    /// </summary>
    public void Enable () {

        m_enabled = true;
        m_laser.enabled = true;
    }

    public void Disable () {

        m_enabled = false;
        m_laser.enabled = false;

        rotationRoot.LookAt (rotationRoot.forward - rotationRoot.up);

    }


    
}
