/*
 * Tracks the chopper's health and drives the health bar, the hit effects, a pulsing low-health
 * warning and a delayed regeneration, then plays a crash sequence and reloads the level once
 * health reaches zero. SetDamage lowers health, restarts the heal delay and works out how long
 * regeneration back to maxHealth will take. On the first drop to zero or below it frees the
 * rigidbody, switches to the death camera and sets m_dead. Update heals after the delay, pulses
 * the warning light and, while health is at or below zero, runs the death camera, the explosion,
 * the material swap and the restart countdown on unscaled time.
 */
using UnityEngine;
using UnityEngine.UI;

public class Chopper_Health : MonoBehaviour {

	public Rigidbody chopperBody;
	public Collider chopperbodyCollider;
	public Animation chopperPath;
	public Renderer chopperRenderer;
	public Material destroyedChopperMat;
	public Camera chopperCamera, chopperDeathCam;
	public Transform deathCamTarget;
	public int maxHealth = 100;
	public float healDelay = 3f;
	public int healRate = 20;
	public Light lowHealthLight;
	public float lowHealthLightIntensity = 3f;
	public int lowHealthAmount = 50;
	public float lowHealthLerpTime = 0.7f;
	public AudioSource lowHealthAudio;
	public ParticleSystem[] hitParticles;
	public AudioClip[] hitClips;
	public AudioSource hitAudio;
	public GameObject[] healthBarObjects;
	public Image healthBar;
	public Text curHealthText;

	public float maxHitDelay = 0.4f;
	public float explosionDelay = 3f;
	public float changeMatDelay = 1f;

	public ParticleSystem[] smokeParticles;
	public ParticleSystem[] explosionParticles;
	public Text wastedText;
	public float levelRestartTime = 5f;

	protected float m_levelRestartTimer;
	protected float m_posLerpTimer;
	protected float m_explosionTimer;
	protected FX_Saturation m_saturation;
	protected AudioListener m_mainCamListener, m_deathCamListener;
	/// <summary>
	/// Counts down from healDelay after every hit, and regeneration starts only once it reaches
	/// zero or below.
	/// </summary>
	protected float m_healDelayTimer;
	/// <summary>
	/// Set in SetDamage; m_healRateTimer counts down from it, and Update uses the ratio of the two
	/// as the lerp fraction.
	/// </summary>
	protected float m_healTime;
	protected float m_healRateTimer;
	protected int m_curHealth;
	protected float m_lowHealthLerpTimer;
	protected bool m_hit;
	protected bool m_dead;
	protected bool m_exploded;
	protected float m_lastHitTime;
	protected bool m_lowHealth;

	public int CurHealth { get { return m_curHealth; } }
	public bool Dead { get { return m_dead; } }

	protected virtual void Awake() {
		m_saturation = chopperDeathCam.GetComponent<FX_Saturation>();
		m_mainCamListener = chopperCamera.GetComponent<AudioListener>();
		m_deathCamListener = chopperDeathCam.GetComponent<AudioListener>();
		m_deathCamListener.enabled = false;
		chopperDeathCam.enabled = false;
	}

	protected virtual void OnEnable() {
		
	}

	protected virtual void OnDisable() {

	}

	protected virtual void OnDestroy() {
		
	}

	// Use this for initialization
	protected virtual void Start () {
		m_levelRestartTimer = levelRestartTime;
		wastedText.enabled = false;
		lowHealthLight.intensity = 0f;
		if(m_saturation) {
			m_saturation.enabled = false;
		}
		for(int i = 0; i < smokeParticles.Length; i++) {
			smokeParticles[i].Stop();
		}
		healthBar.fillAmount = (float)m_curHealth / maxHealth;
		chopperbodyCollider.enabled = false;
		for(int i = 0; i < healthBarObjects.Length; i++) {
			healthBarObjects[i].SetActive(true);
		}
		m_lastHitTime = Time.time;
		m_curHealth = maxHealth;
	}
	
	// Update is called once per frame
	protected virtual void Update () {
		if(m_healDelayTimer <= 0 && !m_dead) {
			if(m_healRateTimer > 0f) {
				// The lerp starts from the current health each frame, so health closes in on
				// maxHealth faster than linearly, and the int cast drops any gain of less than one
				// point in a frame.
				m_curHealth = (int)Mathf.Lerp(m_curHealth, maxHealth, 1 - (m_healRateTimer / m_healTime));
				healthBar.fillAmount = (float)m_curHealth / maxHealth;
				curHealthText.text = m_curHealth.ToString();
				m_healRateTimer -= Time.deltaTime;
				if(m_curHealth > lowHealthAmount) {
					m_lowHealth = false;
					lowHealthAudio.Stop();
					lowHealthLight.intensity = 0f;
					m_lowHealthLerpTimer = 0f;
				}
			} else {
				// Once the regeneration timer has run out, health is set straight to maxHealth and
				// the bar is refreshed on every later frame.
				m_curHealth = maxHealth;
				healthBar.fillAmount = (float)m_curHealth / maxHealth;
				curHealthText.text = m_curHealth.ToString();
			}
		}
		// Decremented every frame, including while dead, so it keeps falling below zero after the
		// delay ends.
		m_healDelayTimer -= Time.deltaTime;

		if(m_lowHealth) {
			// Intensity ramps from 0 to lowHealthLightIntensity over lowHealthLerpTime, then
			// restarts at 0 and replays the warning sound, which makes a repeating pulse; with 0.7
			// s and intensity 3, the light is at 1.5 after 0.35 s.
			if(m_lowHealthLerpTimer >= lowHealthLerpTime) {
				m_lowHealthLerpTimer = 0f;
				lowHealthAudio.Play();
			}
			lowHealthLight.intensity = Mathf.Lerp (0f, lowHealthLightIntensity, m_lowHealthLerpTimer / lowHealthLerpTime);
			m_lowHealthLerpTimer += Time.deltaTime;
		}
		
		if(m_curHealth <= 0) {
			wastedText.enabled = true;
			if(m_saturation) {
				m_saturation.enabled = true;
				// Grayscale rises as the restart timer runs down: with levelRestartTime at 5, it
				// reaches 0.5 after 2.5 s and 1 at reload.
				m_saturation.GrayscaleAmount = Mathf.Lerp(0f, 1f, 1 - (m_levelRestartTimer / levelRestartTime));
			}
			Quaternion toRot = Quaternion.LookRotation(chopperBody.transform.position - chopperDeathCam.transform.position);
			chopperDeathCam.transform.rotation = Quaternion.Slerp(chopperDeathCam.transform.rotation, toRot, 5f * Time.unscaledDeltaTime);
			// m_posLerpTimer starts at 2 in SetDamage, so over two seconds the camera slides from
			// the chopper camera's position to deathCamTarget; once the timer goes negative the
			// fraction is above 1, and Vector3.Lerp clamps it so the camera stays at the target.
			chopperDeathCam.transform.position = Vector3.Lerp(chopperCamera.transform.position, deathCamTarget.position, 1f - (m_posLerpTimer / 2f));
			m_posLerpTimer -= Time.unscaledDeltaTime;
			m_levelRestartTimer -= Time.unscaledDeltaTime;

			// Fires once, explosionDelay seconds after death, because m_exploded blocks any
			// repeat.
			if(m_explosionTimer < 0f && !m_exploded) {
				for(int i = 0; i < explosionParticles.Length; i++) {
					explosionParticles[i].Play();
				}
				chopperBody.AddForceAtPosition(transform.right * 2f - transform.up * 3f, transform.forward);
				m_exploded = true;
			}
	
			// The material is swapped changeMatDelay seconds after the explosion: with
			// explosionDelay 3 and changeMatDelay 1, this is about 4 s after death.
			if(m_explosionTimer < -changeMatDelay && m_exploded && chopperRenderer.material != destroyedChopperMat) {
				chopperRenderer.material = destroyedChopperMat;
			}

			m_explosionTimer -= Time.unscaledDeltaTime;

			// The live camera is restored before the current level is reloaded.
			if(m_levelRestartTimer <= 0f) {
				chopperCamera.enabled = true;
				chopperDeathCam.enabled = false;
				Application.LoadLevel(Application.loadedLevel);
			}
		}
	}

	public virtual void SetDamage(int amount) {
		m_curHealth -= amount;
		m_hit = true;

		// Regeneration time is 60 seconds per healRate points missing: with maxHealth 100,
		// healRate 20 and health at 60, this gives 60 * (40 / 20) = 120 s.
		m_healTime = 60 * ((float)(maxHealth - m_curHealth) / healRate);
		m_healRateTimer = m_healTime;

		// Reads element 0, so healthBarObjects must have at least one entry; the bars are shown
		// again only if health is still above zero.
		if(!healthBarObjects[0].activeInHierarchy && m_curHealth > 0) {
			for(int i = 0; i < healthBarObjects.Length; i++) {
				healthBarObjects[i].SetActive(true);
			}
		}
		// Hit effects play only if more time has passed since the last one than a random threshold
		// between 0.1 and maxHitDelay, so rapid hits do not stack sounds and particles.
		if(Time.time - m_lastHitTime > Random.Range(0.1f, maxHitDelay)) {
			hitAudio.clip = hitClips[Random.Range(0, hitClips.Length)];
			hitAudio.Play();
			hitParticles[Random.Range(0, hitParticles.Length)].Play();
			m_lastHitTime = Time.time;
		}

		curHealthText.text = m_curHealth.ToString();
		healthBar.fillAmount = (float)m_curHealth / maxHealth;
		m_healDelayTimer = healDelay;

		// A negative amount raises health, and the clamp to maxHealth happens here, after the text
		// and bar were already updated.
		if(m_curHealth > maxHealth) {
			m_curHealth = maxHealth;
		}

		if(m_curHealth <= lowHealthAmount && !m_dead) {
			m_lowHealth = true;
		}

		// The !m_dead guard makes this crash setup run once, while later damage still lowers
		// m_curHealth.
		if(m_curHealth <= 0 && !m_dead) {
			chopperbodyCollider.enabled = true;
			chopperBody.isKinematic = false;
			chopperBody.useGravity = true;
			chopperPath.Stop ();
			m_lowHealth = false;
			lowHealthAudio.Stop();
			chopperBody.velocity += -transform.right * 25f;
			chopperDeathCam.transform.position = chopperCamera.transform.position;
			chopperDeathCam.transform.rotation = chopperCamera.transform.rotation;
			// Unparenting keeps the target fixed in the world instead of following its former
			// parent, so the death camera lerps toward a stationary point.
			deathCamTarget.parent = null;
			m_posLerpTimer = 2f;
			m_explosionTimer = explosionDelay;
			for(int i = 0; i < smokeParticles.Length; i++) {
				smokeParticles[i].Play();
			}
			for(int i = 0; i < healthBarObjects.Length; i++) {
				healthBarObjects[i].SetActive(false);
			}
			m_mainCamListener.enabled = false;
			m_deathCamListener.enabled = true;
			chopperDeathCam.enabled = true;
			chopperCamera.enabled = false;
			
			m_dead = true;
		}
	}
}
