/*
 * Flies a scripted chopper along waypoint animation clips and strafes between attack points while
 * it hovers. Each SetNextWaypoint call advances m_curWaypointID, plays that waypoint's flight
 * clip, resets the attack timer and plays the end-of-fire sound. Past the last waypoint it stops
 * and hides the chopper. Update waits for the flight clip to end and then plays the matching hover
 * clip. While hovering it sweeps a raycast from hitFromPos between the attack point's transforms,
 * dealing max-health damage to the player or playing impact particles elsewhere. Init restores the
 * state before the first waypoint.
 */
using UnityEngine;
using System;

public class Level_Observatory_PassChopperController : MonoBehaviour {

    /// <summary>
    /// Entries are indexed by waypoint, and each sweeps its aim from 'from' to 'to' over 'time'
    /// seconds.
    /// </summary>
    [Serializable]
    public class AttackPoints {
        public Transform from;
        public Transform to;
        public float time;
    }
    
    public Animation chopperPathAnimator;
    public Transform chopperTransform;
    public AnimationClip[] waypointClips;
    public AnimationClip[] hoverClips;
    public AttackPoints[] attackPoints;
    
    public ParticleSystem[] hitParticles;
    public Transform hitFromPos;
    public MeshRenderer[] muzzleFlashes;
    public ParticleSystem tracerParticles;
    public LayerMask hitLayers;

    public AudioSource fireAudio;
    public AudioClip fireMainClip;
    public AudioClip fireEndClip;
    
    private int m_curWaypointID;
    private Transform m_transform;
    private bool m_isMoving;
    private Vector3 m_curHitPos;
    private float m_attackTimer;

	private void Awake()
    {
	    m_transform = transform;
	}
	
	private void OnEnable()
    {
	}
	
	private void OnDisable()
    {
	}
	
	private void OnDestroy()
    {
	}
	
	private void Start()
    {
        Init();
	}
	
	private void Update()
    {
        if(m_isMoving) {
            // The last waypoint's clip ends by hiding the chopper instead of hovering.
            if(!chopperPathAnimator.IsPlaying(waypointClips[m_curWaypointID].name)) {
                if(m_curWaypointID < waypointClips.Length - 1) {
                    m_isMoving = false;
	                chopperPathAnimator.Play(hoverClips[m_curWaypointID].name);
                }else {
		            chopperPathAnimator.Stop();
		            chopperTransform.gameObject.SetActive(false);
                }
            }
        }else {

            // An ID of -1 means no waypoint has started yet, so nothing fires.
            if(m_curWaypointID < 0) {
                return;
            }

            // When the timer runs out it restarts at the full time, so the sweep starts again from
            // 'from'.
            if(m_attackTimer <= 0.0f) {
                m_attackTimer = attackPoints[m_curWaypointID].time;
            }

            for(int i = 0; i < muzzleFlashes.Length; i++) {
                muzzleFlashes[i].enabled = true;
            }

            // For example, with time 4 and 1 second elapsed the timer is 3, so t = 1 - 3/4 = 0.25.
            // The aim sits a quarter of the way from 'from' to 'to'.
            m_curHitPos = Vector3.Lerp(attackPoints[m_curWaypointID].from.position, attackPoints[m_curWaypointID].to.position, 1.0f - (m_attackTimer / attackPoints[m_curWaypointID].time));
            m_attackTimer -= Time.deltaTime;

            if(!fireAudio.isPlaying) {
	            fireAudio.loop = true;
	            fireAudio.clip = fireMainClip;
	            fireAudio.Play();
            }

            if(!tracerParticles.isPlaying) {
	            tracerParticles.Play();
            }
            
            RaycastHit hit;
            if(Physics.Raycast(hitFromPos.position, m_curHitPos - hitFromPos.position, out hit, 200.0f, hitLayers)) {
	            tracerParticles.transform.LookAt(hit.point);

	            if(hit.collider.CompareTag("Player")) {
		            // Any hit on a Player-tagged collider deals damage equal to the player's max
		            // health.
		            Player_Health.Instance.SetDamage(Player_Health.Instance.maxHealth);
	            }else {
	                for(int i = 0; i < hitParticles.Length; i++) {
		                hitParticles[i].transform.position = hit.point;
		                hitParticles[i].transform.rotation = Quaternion.LookRotation(hit.normal);
		                hitParticles[i].Play();
	                }
                }
            }
        }
	}

    public void Init() {
        m_curWaypointID = -1;
        m_isMoving = false;
        chopperTransform.gameObject.SetActive(false);
        tracerParticles.Stop();
        fireAudio.Stop();
        
        for(int i = 0; i < muzzleFlashes.Length; i++) {
            muzzleFlashes[i].enabled = false;
        }
    }

    public void SetNextWaypoint() {
        // The guard keeps the index within waypointClips, and the first call also activates the
        // chopper.
        if(m_curWaypointID < waypointClips.Length - 1) {
            if(m_curWaypointID == -1) {
	            chopperTransform.gameObject.SetActive(true);
            }
            m_curWaypointID++;
            m_isMoving = true;
	        chopperPathAnimator.Play(waypointClips[m_curWaypointID].name);
	        
            if(m_curWaypointID < attackPoints.Length) {
                m_attackTimer = attackPoints[m_curWaypointID].time;
            }
            
            tracerParticles.Stop();
            
            // Firing stops while the chopper travels, with the non-looping end clip finishing the
            // sound.
            fireAudio.clip = fireEndClip;
            fireAudio.loop = false;
            fireAudio.Play();

            for(int i = 0; i < muzzleFlashes.Length; i++) {
                muzzleFlashes[i].enabled = false;
            }
        }else {
            chopperPathAnimator.Stop();
            chopperTransform.gameObject.SetActive(false);
        }
    }
}
