/*
 * Moves a falling chopper forward at a fixed speed while turning it toward lookTarget. It then
 * wobbles until it nears the target and deactivates itself, with a pulsing low-health light and
 * alarm sound throughout. Reset restores the start pose so the sequence can run again.
 */
using UnityEngine;

public class Level_Oldtown_FallChopper : MonoBehaviour
{
	public float speed = 15f;
	public float angle = 30f;
	public float angleSpeed = 3f;
	public Transform lookTarget;
	public ParticleSystem trailParticles;
	public Light lowHealthLight;
	public float lowHealthLightIntensity = 3;
	public float lowHealthLerpTime = 0.7f;
	public AudioSource lowHealthAudio;

	float m_lowHealthLerpTimer = 0;

	Vector3 m_startPosition;
	Quaternion m_stratRotation;
	Vector3 m_startEulerRotation;
	
	float m_lookRotationTimer = 0;

	// Use this for initialization
	void Awake ()
	{
	}

	void OnEnable()
	{}
	
	void OnDisable()
	{}
	
	void OnDestroy()
	{}

	void Start()
	{
			m_startPosition = transform.position;
			m_stratRotation = transform.rotation;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// For the first 5 s the Slerp factor grows from 0 to 1, so the turn toward the target
		// tightens. The last look angles are kept as the base for the wobble.
		if(m_lookRotationTimer < 5)
		{
			m_lookRotationTimer += Time.deltaTime;

			Quaternion look = Quaternion.LookRotation(lookTarget.position - transform.position);
			m_startEulerRotation = look.eulerAngles;
			transform.rotation = Quaternion.Slerp(transform.rotation, look, m_lookRotationTimer/5f);
			
			if(!trailParticles.isPlaying)
			{
				trailParticles.Play();
			}
		}
		else
		{
			// Pitch and yaw both swing by sin(Time.time) × angle, so an angle of 30 gives ±30°.
			transform.rotation = Quaternion.Euler( m_startEulerRotation.x + Mathf.Sin (Time.time) * angle 
			                                     ,m_startEulerRotation.y + Mathf.Sin (Time.time) * angle
			                                     , m_startEulerRotation.z);

			if(Vector3.Distance(transform.position,lookTarget.position) < 20)
			{
				gameObject.SetActive(false);
			}
		}

		// The light ramps from 0 to lowHealthLightIntensity over lowHealthLerpTime, and the sound
		// plays at each restart, every 0.7 s by default.
		if(m_lowHealthLerpTimer >= lowHealthLerpTime)
		{
			m_lowHealthLerpTimer = 0;
			lowHealthAudio.Play();
		}
		lowHealthLight.intensity = Mathf.Lerp(0, lowHealthLightIntensity, m_lowHealthLerpTimer/lowHealthLerpTime);
		m_lowHealthLerpTimer += Time.deltaTime;

		rigidbody.velocity = transform.forward * speed;
		
		
	}

	public void Reset()
	{
		trailParticles.Stop();
		trailParticles.Clear();
		transform.position = m_startPosition;
		transform.rotation = m_stratRotation;
		m_lookRotationTimer = 0f;
	}
}
