/*
 * Player chopper health that extends Chopper_Health and replaces its Update. After the heal delay
 * runs out, health moves toward maxHealth while m_healRateTimer is positive, then snaps to max. At
 * zero health, the death camera turns toward the falling body and the screen fades to grayscale.
 * Explosion particles and a destroyed material then follow. When m_levelRestartTimer runs out, the
 * static onPlayerRespawn event fires, and the chopper returns to its Awake pose with full health.
 */
using UnityEngine;

public class Level_Observatory_ChopperHealth : Chopper_Health {

	private Material m_defaultMaterial;
	private Vector3 m_startPos;
	private Quaternion m_startRot;

	public static event EventHandler onPlayerRespawn;

	protected override void Awake(){
		base.Awake();

		// Kept so that respawn can put back the material that the death sequence swaps out.
		m_defaultMaterial = chopperRenderer.material;
		// The local pose is saved once. Every respawn resets the chopper to it.
		m_startPos = transform.localPosition;
		m_startRot = transform.localRotation;
	}

	protected override void OnEnable(){
		base.OnEnable();
	}
	
	protected override void OnDisable(){
		base.OnDisable();
	}
	
	protected override void OnDestroy(){
		base.OnDestroy();
	}
	
	protected override void Start () {
		base.Start();
	}
	
	protected override void Update () {
		if(m_healDelayTimer <= 0 && !m_dead){
			if(m_healRateTimer > 0){
				// Lerps toward max by 1 minus remaining over total, and the int cast truncates.
				// For example, with healTime 2, timer 1.5, health 40 and max 100, t = 0.25 gives
				// 55. The result feeds back in each frame, so the steps compound.
				m_curHealth = (int)Mathf.Lerp(m_curHealth, maxHealth, 1 - (m_healRateTimer / m_healTime));
				healthBar.fillAmount = (float)m_curHealth / (float)maxHealth;
				curHealthText.text = m_curHealth.ToString();
				m_healRateTimer -= Time.deltaTime;

				// Rising above lowHealthAmount ends the warning, its audio and its light.
				if(m_curHealth > lowHealthAmount){
					m_lowHealth = false;
					lowHealthAudio.Stop();
					lowHealthLight.intensity = 0f;
					m_lowHealthLerpTimer = 0f;
				}

			}else{
				m_curHealth = maxHealth;
				healthBar.fillAmount = (float)m_curHealth / (float)maxHealth;
				curHealthText.text = m_curHealth.ToString();
			}
		}

		// Decreases every frame, including while dead, so the value goes negative.
		m_healDelayTimer -= Time.deltaTime;

		if(m_lowHealth){
			// Each full lerp cycle restarts the alarm sound and ramps the light from 0 up to
			// lowHealthLightIntensity again.
			if(m_lowHealthLerpTimer >= lowHealthLerpTime){
				m_lowHealthLerpTimer = 0f;
				lowHealthAudio.Play();
			}

			lowHealthLight.intensity = Mathf.Lerp(0f, lowHealthLightIntensity, m_lowHealthLerpTimer/lowHealthLerpTime);

			m_lowHealthLerpTimer += Time.deltaTime;
		}

		// The death sequence runs on unscaled time, so it does not depend on Time.timeScale.
		if(m_curHealth <= 0){
			wastedText.enabled = true;

			if(m_saturation){
				m_saturation.enabled = true;
				// Grayscale goes from 0 to 1 as the restart timer counts down from
				// levelRestartTime to zero.
				m_saturation.GrayscaleAmount = Mathf.Lerp(0, 1, 1 - (m_levelRestartTimer / levelRestartTime));
			}
			
			Quaternion lookRot = Quaternion.LookRotation(chopperBody.transform.position - chopperDeathCam.transform.position);
			chopperDeathCam.transform.rotation = Quaternion.Slerp(chopperDeathCam.transform.rotation, lookRot, 5f * Time.unscaledDeltaTime);
			
			// The factor reaches 1 when m_posLerpTimer hits zero. With the timer at 1, the camera
			// sits halfway between the chopper camera and deathCamTarget.
			chopperDeathCam.transform.position = Vector3.Lerp(chopperCamera.transform.position, deathCamTarget.position, 1 - (m_posLerpTimer/ 2));
			
			m_posLerpTimer -= Time.unscaledDeltaTime;
			m_levelRestartTimer -= Time.unscaledDeltaTime;
			
			// m_exploded makes the explosion play once, after m_explosionTimer drops below zero.
			// The material swap comes changeMatDelay seconds later.
			if(m_explosionTimer < 0 && !m_exploded){
				for (int i = 0; i < explosionParticles.Length; i++) {
					explosionParticles[i].Play();
				}
				
				chopperBody.AddForceAtPosition(transform.right * 2 - transform.up * 3, transform.forward );
				
				m_exploded = true;
			}

			if(m_explosionTimer < -changeMatDelay && m_exploded && chopperRenderer.material != destroyedChopperMat){
				chopperRenderer.material = destroyedChopperMat;
			}

			m_explosionTimer -= Time.unscaledDeltaTime;
		}

		// This timer decreases only during the death block above. HandlePlayerRespawn resets it to
		// levelRestartTime.
		if(m_levelRestartTimer <= 0){
			chopperCamera.enabled = true;
			chopperDeathCam.enabled = false;
			// Listeners run before the local reset below, while health is still at or below zero.
			OnPlayerRespawn();

			HandlePlayerRespawn();
		}
	}

	public override void SetDamage(int amount){
		base.SetDamage(amount);
	}

	private void HandlePlayerRespawn(){
		wastedText.enabled = false;
		lowHealthLight.intensity = 0f;
		m_lowHealth = false;
		m_exploded = false;
		chopperRenderer.material = m_defaultMaterial;

		if(m_saturation){
			m_saturation.enabled = false;
		}

		for (int i = 0; i < smokeParticles.Length; i++) {
			smokeParticles[i].Stop();
		}

		healthBar.fillAmount = (float)m_curHealth / (float)maxHealth;

		// Returns the body from falling physics to a kinematic state without gravity before its
		// transform is reset.
		chopperbodyCollider.enabled = false;
		chopperBody.useGravity = false;
		chopperBody.isKinematic = true;
		
		for (int i = 0; i < healthBarObjects.Length; i++) {
			healthBarObjects[i].SetActive(true);
		}
		
		transform.localPosition = m_startPos;
		transform.localRotation = m_startRot;
		
		m_deathCamListener.enabled = false;
		
		m_dead = false;
		m_levelRestartTimer = levelRestartTime;
		m_lastHitTime = Time.time;
		m_curHealth = maxHealth;
	}

	private void OnPlayerRespawn(){
		// Skips raising the event when nothing is subscribed.
		if(onPlayerRespawn != null){
			onPlayerRespawn ();
		}
	}

	public delegate void EventHandler();
}
