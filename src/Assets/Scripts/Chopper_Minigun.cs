/*
 * Drives a chopper-mounted minigun while the player is in the chopper. Each frame Update fades the
 * chopper view, reads the fire button, turns the gun toward whatever the screen-centre ray hits,
 * and shows a health bar for a targeted enemy or destructible. While firing, FireWeapon reuses
 * that same ray at a fixed rate to play impact particles and deal damage, and heat builds until
 * the gun locks for a cooldown. LateUpdate then reads m_lastFrameShot to switch muzzle flashes and
 * audio. Nothing in Update runs until SetInChopper(true) has been called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Chopper_Minigun : MonoBehaviour {

	[System.Serializable]
	public class HitParticles{
		public PhysicMaterial material;
		public ParticleSystem[] particles;
	}

	public delegate void EventHandler();
	public event EventHandler onFadeInComplete;
	public event EventHandler onFadeOutComplete;
	public Camera chopperCamera;
	public Image fadePlane;
	public Image crosshair;
	public Image enemyHealthBar;
	public LayerMask visibilityLayers;
	public Transform muzzle;
	public Transform muzzleFlashStatic;
	public Transform muzzleFlashRotate;
	public Transform barrels;
	public ParticleSystem overheatParticles;
	public MeshRenderer barrelRenderer;
	public Color overheatColor;
	public LayerMask hitLayers;
	public HitParticles[] hitParticles;
	public float fadeInTime = 0.3f;
	public float fadeOutTime = 0.3f;
	public int damage = 5;
	public float range = 100f;
	/// <summary>
	/// Rounds per minute. Awake turns it into seconds per shot, and it also sets barrel spin speed
	/// in degrees per second.
	/// </summary>
	public int fireRateRPM = 900;
	/// <summary>
	/// Heat level at which the gun locks. Heat rises by overheatRate per second while firing and
	/// falls by cooldownRate per second when idle. With the defaults, 5 / 3 ≈ 1.67 s of continuous
	/// fire overheats it.
	/// </summary>
	public float overheatTime = 5f;
	public float overheatRate = 3f;
	public float cooldownRate = 2f;
	/// <summary>
	/// Seconds the gun stays locked after overheating. When the lock ends, heat resets straight to
	/// zero.
	/// </summary>
	public float overheatedCooldownDelay = 5f;
	public float overheatedParticleRate = 25f;
	public AudioClip mainClip;
	public AudioClip endClip;
	public AudioClip overheatClip;
	protected Ray m_ray;
	protected RaycastHit m_hit;
	/// <summary>
	/// Each shot adds at most one entry to these queues, and the same FireWeapon call drains them.
	/// </summary>
	protected Queue<Enemy_Health_Base> m_hitEnemies;
	protected Queue<IDestructible> m_hitDestructibles;
	protected Enemy_Health_Base m_curHitEnemy;
	protected IDestructible m_curHitDestructible;
	protected Vector3 m_screenCenter;
	protected Transform m_transform;
	protected float m_fireRate;
	protected float m_aimSpeed = 5f;
	protected float m_fireRateTimer;
	/// <summary>
	/// Time.frameCount of the last FireWeapon call. LateUpdate compares it with the current frame.
	/// </summary>
	protected int m_lastFrameShot;
	protected float m_overheatAmount;
	protected float m_overheatedCooldownTimer;
	protected bool m_overheated;
	protected Color m_defaultBarrelColor;
	protected MeshRenderer[] m_muzzleFlashRenderers;
	protected float m_muzzleFlashScaleMin = 0.75f;
	protected float m_muzzleFlashScaleMax = 1.3f;
	protected Vector3 m_muzzleFlashScale;
	protected bool m_inChopper;
	protected bool m_isFiring;
	protected float m_fadeTimer;
	protected bool m_inFadeOut;
	protected bool m_inFadeIn;

	protected virtual void Awake() {
		m_transform = transform;
		// Seconds between shots, for example 60 / 900 ≈ 0.067 s at the default 900 RPM.
		m_fireRate = 60f / fireRateRPM;
		// The timer starts full, so the first shot comes one interval after firing begins.
		m_fireRateTimer = m_fireRate;
		m_hitEnemies = new Queue<Enemy_Health_Base>();
		m_hitDestructibles = new Queue<IDestructible>();
		m_muzzleFlashRenderers = new MeshRenderer[2];
		m_muzzleFlashRenderers[0] = muzzleFlashStatic.GetComponent<MeshRenderer>();
		m_muzzleFlashRenderers[1] = muzzleFlashRotate.GetComponent<MeshRenderer>();
		// Kept so the heat tint can lerp away from this colour and later be restored to it.
		m_defaultBarrelColor = barrelRenderer.material.GetColor("_Color");
		// Base scale that each firing frame multiplies by a random factor, so the scaling never
		// compounds.
		m_muzzleFlashScale = muzzleFlashStatic.localScale;
	}

	void OnEnable() {}
	void OnDisable() {}
	void OnDestroy() {}

	protected virtual void Start() {
		m_screenCenter = new Vector3(Screen.width / 2, Screen.height / 2, 0f);

		for(int i = 0; i < hitParticles.Length; i++) {
			for(int j = 0; j < hitParticles[i].particles.Length; j++) {
				// Unparented so that placing them at world hit points is not affected by the gun's
				// own movement.
				hitParticles[i].particles[j].transform.parent = null;
				hitParticles[i].particles[j].Stop();
			}
		}
	}

	protected virtual void Update() {
		//when in chopper
		if(m_inChopper) {
			//turn off when player stops being in this particular chopper
			if(Level_Manager.Instance.gameState != Level_Manager.GameState.Chopper) {
				// Leaving the Chopper game state stops firing and skips the rest of the frame,
				// fades included.
				SetIsFiring(false);
				return;
			}
			//handle fading in
			if(m_inFadeIn) {
				// The end check runs before the colour update, and Color.Lerp clamps t, so a timer
				// that has gone slightly negative still gives a valid colour. Fade-in goes from
				// black (t = 1) to clear (t = 0).
				if(m_fadeTimer <= 0f) {
					m_inFadeIn = false;
					fadePlane.enabled = false;
					OnFadeInComplete();
				}
				fadePlane.color = Color.Lerp(Color.clear, Color.black, m_fadeTimer / fadeInTime);
				m_fadeTimer -= Time.deltaTime;
			}
			//handle fading out
			else if(m_inFadeOut) {
				if(m_fadeTimer <= 0f) {
					m_inFadeOut = false;
					fadePlane.enabled = false;
					// Fade-out ends on black and also switches chopperCamera off. StartFadeIn
					// switches it back on.
					chopperCamera.enabled = false;
					OnFadeOutComplete();
				}
				fadePlane.color = Color.Lerp(Color.black, Color.clear, m_fadeTimer / fadeOutTime);
				m_fadeTimer -= Time.deltaTime;
			}
			//check if pressing shoot
			if(!m_overheated) {
				// While overheated, the button is ignored and firing is forced off until the
				// cooldown lock ends.
				if(GUI_Ingame_FireButton.Instance.ButtonDown) {
					SetIsFiring(true);
				} else {
					SetIsFiring(false);
				}
			}
			else {
				SetIsFiring(false);
			}
			//do raycast to target direction
			m_ray = chopperCamera.ScreenPointToRay(m_screenCenter);
			m_hit = new RaycastHit();

			//handle turning off stuff initially
			enemyHealthBar.enabled = false;
			if(!enemyHealthBar.gameObject.activeInHierarchy) enemyHealthBar.gameObject.SetActive(true);
			//if it hit something in 3D space
			if(Physics.Raycast(m_ray, out m_hit, Mathf.Infinity, visibilityLayers)) {
				//query rotation
				if(chopperCamera != null && chopperCamera.enabled) {
					Quaternion lookRotation = Quaternion.LookRotation(m_hit.point - m_transform.position);
					// This eases toward the target by m_aimSpeed * deltaTime of the remaining
					// angle per frame, about 5 / 60 ≈ 0.083 at 60 fps.
					m_transform.rotation = Quaternion.Slerp(m_transform.rotation, lookRotation, m_aimSpeed * Time.deltaTime);

					//see if what we're hitting a threat, if so display a health bar
					if(Level_Manager.Instance.CurrentRoom != null) {
						for(int i = 0; i < Level_Manager.Instance.CurrentRoom.EnemyList.Count; i++) {
							if(Level_Manager.Instance.CurrentRoom.EnemyList[i].healthScript.hitBox == m_hit.collider) {
								enemyHealthBar.enabled = true;
								enemyHealthBar.rectTransform.position = crosshair.rectTransform.position;
								// The float cast keeps the ratio fractional, for example 30 / 100
								// gives a fill of 0.3.
								enemyHealthBar.fillAmount = (float)Level_Manager.Instance.CurrentRoom.EnemyList[i].healthScript.CurHealth / Level_Manager.Instance.CurrentRoom.EnemyList[i].healthScript.maxHealth;
							
								break;
							}
						}
					}
					// This runs even after an enemy match, so if a collider is in both lists the
					// destructible's health is what shows.
					for(int i = 0; i < Level_Manager.destructibles.Count; i++) {
						if(Level_Manager.destructibles[i].GetCollider() == m_hit.collider) {
							enemyHealthBar.enabled = true;
							enemyHealthBar.rectTransform.position = crosshair.rectTransform.position;
							enemyHealthBar.fillAmount = (float)Level_Manager.destructibles[i].GetCurHealth() / Level_Manager.destructibles[i].GetMaxHealth();
							break;
						}
					}
				}

				if(!crosshair.gameObject.activeInHierarchy) crosshair.gameObject.SetActive(true);
				crosshair.enabled = true;
			}

			//firing bullets or spinning gun
			if(m_isFiring) {
				FireWeapon();
				// Spin speed falls as heat rises. The factor goes from 3 at zero heat to 0 at
				// overheatTime, which is 2700 degrees per second when cool at 900 RPM.
				barrels.localEulerAngles += Vector3.forward * fireRateRPM * Time.deltaTime * Mathf.Lerp(3f, 0f, m_overheatAmount / overheatTime);

				// Heat stops climbing at overheatTime. The next firing frame that finds it there
				// sets the lock.
				if(m_overheatAmount < overheatTime) {
					m_overheatAmount += Time.deltaTime * overheatRate;
					barrelRenderer.material.SetColor("_Color", Color.Lerp(m_defaultBarrelColor, overheatColor, m_overheatAmount / overheatTime));
					overheatParticles.emissionRate = Mathf.Lerp(0f, overheatedParticleRate, m_overheatAmount/overheatTime);
				}
				else {
					m_overheated = true;
					m_overheatedCooldownTimer = overheatedCooldownDelay;
				}
			}
			//cooling down
			else {
				if(!m_overheated) {
					// The idle spin uses a factor of 1 when cool, slowing toward 0 as heat nears
					// overheatTime.
					barrels.localEulerAngles += Vector3.forward * fireRateRPM * Time.deltaTime * Mathf.Lerp(1f, 0f, m_overheatAmount / overheatTime);

					if(m_overheatAmount > 0f) {
						// The last step can leave heat slightly below zero. The next frame then
						// takes the else branch, which restores the default colour and stops the
						// particles.
						m_overheatAmount -= Time.deltaTime * cooldownRate;
						barrelRenderer.material.SetColor("_Color", Color.Lerp(m_defaultBarrelColor, overheatColor, m_overheatAmount / overheatTime));
						overheatParticles.emissionRate = Mathf.Lerp(0f, overheatedParticleRate, m_overheatAmount/overheatTime);
					}
					else {
						barrelRenderer.material.SetColor("_Color", m_defaultBarrelColor);
						overheatParticles.emissionRate = 0f;
					}
				}
				//overheated, wait cooldown timer
				else {
					// During the lock, the tint and particle rate fade from full overheat to
					// default over overheatedCooldownDelay. After that, heat jumps back to zero.
					m_overheatedCooldownTimer -= Time.deltaTime;
					barrelRenderer.material.SetColor("_Color", Color.Lerp(m_defaultBarrelColor, overheatColor, m_overheatedCooldownTimer / overheatedCooldownDelay));
					overheatParticles.emissionRate = Mathf.Lerp(0f, overheatedParticleRate, m_overheatedCooldownTimer/overheatedCooldownDelay);
					if(m_overheatedCooldownTimer <= 0f) {
						m_overheatAmount = 0f;
						m_overheated = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Flashes show on every frame FireWeapon was called, not only on frames when a bullet was
	/// cast. The looping mainClip is replaced by a single endClip or overheatClip when firing
	/// stops. Because that clip does not loop, the swap happens only once.
	/// </summary>
	protected virtual void LateUpdate() {
		//check if we're shooting this frame
		if(m_lastFrameShot == Time.frameCount) {
			//update muzzle flashes
			for(int i = 0; i < m_muzzleFlashRenderers.Length; i++) {
				m_muzzleFlashRenderers[i].enabled = true;
			}
			//handle audio
			if(!audio.isPlaying || audio.clip != mainClip) {
				audio.clip = mainClip;
				audio.loop = true;
				audio.Play();
			}
			//rotate flash
			muzzleFlashRotate.localEulerAngles = Vector3.forward * Random.Range(0, 359);
			//scale flash
			muzzleFlashStatic.localScale = m_muzzleFlashScale * Random.Range(m_muzzleFlashScaleMin, m_muzzleFlashScaleMax);
		}
		else {
			//update muzzle flashes
			for(int i = 0; i < m_muzzleFlashRenderers.Length; i++) {
				m_muzzleFlashRenderers[i].enabled = false;
			}
			//handle audio
			if(audio.isPlaying && audio.loop == true) {
				if(!m_overheated) {
					audio.clip = endClip;
					audio.loop = false;
					audio.Play();
				}
				else {
					audio.clip = overheatClip;
					audio.loop = false;
					audio.Play();
				}
			}
		}
	}

	public virtual void SetInChopper(bool inChopper) {
		m_inChopper = inChopper;
	}

	/// <summary>
	/// Called every firing frame. It casts at most one shot per call and then restarts the timer
	/// rather than carrying the overshoot. With frames longer than m_fireRate, the real rate
	/// therefore drops, for example 10 shots per second at 10 fps instead of 15.
	/// </summary>
	protected virtual void FireWeapon() {
		//shoot if on rate of fire
		if(m_fireRateTimer <= 0f) {
			//do raycast
			m_hit = new RaycastHit();
			if(Physics.Raycast(m_ray, out m_hit, range, hitLayers)) {
				//handle particles
				for(int i = 0; i < hitParticles.Length; i++) {
					// Every entry whose material matches plays all of its particles, placed at the
					// hit point and facing along the surface normal.
					if(hitParticles[i].material == m_hit.collider.sharedMaterial) {
						for(int j = 0; j < hitParticles[i].particles.Length; j++) {
							hitParticles[i].particles[j].transform.position = m_hit.point;
							hitParticles[i].particles[j].transform.rotation = Quaternion.LookRotation(m_hit.normal);
							hitParticles[i].particles[j].Play();
						}
					}
				}
				//check if hit enemy
				if(m_hit.collider.CompareTag("Enemy")) {
					for(int i = 0; i < Level_Manager.Instance.CurrentRoom.EnemyList.Count; i++) {
						if(m_hit.collider == Level_Manager.Instance.CurrentRoom.EnemyList[i].healthScript.hitBox) {
							// hitPoint and hitDirection are set before SetDamage runs below, so
							// the damage handling can read them.
							m_hitEnemies.Enqueue(Level_Manager.Instance.CurrentRoom.EnemyList[i].healthScript);
							Level_Manager.Instance.CurrentRoom.EnemyList[i].healthScript.hitPoint = m_hit.point;
							Level_Manager.Instance.CurrentRoom.EnemyList[i].healthScript.hitDirection = m_ray.direction;
							break;
						}
					}
					while(m_hitEnemies.Count > 0) {
						m_curHitEnemy = m_hitEnemies.Dequeue();
						m_curHitEnemy.SetDamage(damage, true);
					}
				}

				//check if hit destructible
				for(int i = 0; i < Level_Manager.destructibles.Count; i++) {
					if(m_hit.collider == Level_Manager.destructibles[i].GetCollider()) {
						m_hitDestructibles.Enqueue(Level_Manager.destructibles[i]);
						break;
					}
				}
				while(m_hitDestructibles.Count > 0) {
					m_curHitDestructible = m_hitDestructibles.Dequeue();
					m_curHitDestructible.SetHitPosition(m_hit.point);
					m_curHitDestructible.SetDamage(damage);
				}
			}
			//reset rate of fire timer
			m_fireRateTimer = m_fireRate;
		}
		// Recorded on every call, so LateUpdate treats the frames between shots as firing too.
		m_lastFrameShot = Time.frameCount;
		m_fireRateTimer -= Time.deltaTime;
	}

	public virtual void SetIsFiring(bool isFiring) {
		// Update overwrites this every frame from the fire button while in the chopper.
		m_isFiring = isFiring;
	}

	public void StartFadeIn() {
		// Repeat calls during a fade-in are ignored. It starts from opaque black with the camera
		// on. m_inFadeOut is not cleared, and Update's if/else-if order means fade-in takes
		// precedence.
		if(!m_inFadeIn) {
			m_inFadeIn = true;
			m_fadeTimer = fadeInTime;

			fadePlane.color = Color.black;
			chopperCamera.enabled = true;
			fadePlane.enabled = true;
		}
	}

	public void StartFadeOut() {
		// Starts clear and darkens to black. Update disables the camera when the timer runs out.
		// Both fades only advance while in the chopper and in the Chopper game state.
		if(!m_inFadeOut) {
			m_inFadeOut = true;
			m_fadeTimer = fadeOutTime;

			fadePlane.color = Color.clear;
			fadePlane.enabled = true;
		}
	}

	protected void OnFadeInComplete() {
		if(onFadeInComplete != null) onFadeInComplete();
	}

	protected void OnFadeOutComplete() {
		if(onFadeOutComplete != null) onFadeOutComplete();
	}

}
