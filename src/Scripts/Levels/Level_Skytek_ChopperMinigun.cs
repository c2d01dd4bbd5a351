using UnityEngine;

/// <summary>
/// Chopper minigun controller for the level "Skytek". Expands off of default weapon controller to implement shooting and aiming, but reduced to more of a press fire button over hold.
/// </summary>

public class Level_Skytek_ChopperMinigun : Chopper_Minigun {
	// Variables //
	public Level_Skytek_ChopperSceneController sceneController;	// Reference to chopper scene's controller.


	// Functions //
	protected override void Awake () {
		base.Awake();
	}

	protected override void Start () {
		base.Start();
	}

	/// <summary>
	/// base.Update is not called, so all per-frame aiming, firing and heat logic for this gun lives
	/// here.
	/// </summary>
	protected override void Update () {
		// Ensure player is in chopper and game is in play state
		if (m_inChopper) {
			// Outside the Chopper state (cutscenes, fades) firing is forced off and aiming and
			// heat are skipped for the frame.
			if (Level_Manager.Instance.gameState != Level_Manager.GameState.Chopper) {
				SetIsFiring(false);
				return;
			}

			// If the gun has not overheated
			if (!m_overheated) {

				// Determine if we're firing and fire the weapon
				if (GUI_Ingame_FireButton.Instance.ButtonDown)
					SetIsFiring(true);
				else
					SetIsFiring(false);

			} else {
				// While overheated, firing stays off whatever the fire button reports, until the
				// cooldown delay ends.
				SetIsFiring(false);
			}


			// Set ray position/target
			m_ray = chopperCamera.ScreenPointToRay(m_screenCenter);
			
			// Process aiming down sights
			m_hit = new RaycastHit();



			// Turn off aim GUI
			enemyHealthBar.enabled = false;
			
			// Activate components
			crosshair.gameObject.SetActive(true);
			enemyHealthBar.gameObject.SetActive(true);
			crosshair.enabled = true;

			// The aim ray is unlimited in distance and uses visibilityLayers. FireWeapon casts its
			// own ray with range and hitLayers, so a target can be aimed at but be out of range.
			if (Physics.Raycast(m_ray, out m_hit, Mathf.Infinity, visibilityLayers)) {
				if (chopperCamera != null && chopperCamera.enabled) {
					// Process aiming
					Quaternion aimRotation = Quaternion.LookRotation(m_hit.point - m_transform.position);
					// The Slerp factor is m_aimSpeed * deltaTime. For example, an aim speed of 5
					// at 60 fps closes about 8% of the remaining angle each frame.
					m_transform.rotation = Quaternion.Slerp(m_transform.rotation, aimRotation, m_aimSpeed * Time.deltaTime);

						
					// Process aim GUIs
					if (Level_Manager.Instance.CurrentRoom != null) {
						// Three lookups run in order: room enemies, then destructibles, then scene
						// enemies. Each stops at its first match, and a later match overwrites the
						// bar.
						for (int i = 0; i < Level_Manager.Instance.CurrentRoom.EnemyList.Count; i++) {
							if (Level_Manager.Instance.CurrentRoom.EnemyList[i].healthScript.hitBox == m_hit.collider) {
								enemyHealthBar.enabled = true;
								enemyHealthBar.rectTransform.position = crosshair.rectTransform.position;
								// Fill is the fraction of health left. For example, 30 of 120
								// gives 0.25.
								enemyHealthBar.fillAmount = (float)Level_Manager.Instance.CurrentRoom.EnemyList[i].healthScript.CurHealth / (float)Level_Manager.Instance.CurrentRoom.EnemyList[i].healthScript.maxHealth;
								break;
							}
						}
					}

					for (int i = 0; i < Level_Manager.destructibles.Count; i++) {
						if (Level_Manager.destructibles[i].GetCollider() == m_hit.collider) {
							enemyHealthBar.enabled = true;
							enemyHealthBar.rectTransform.position = crosshair.rectTransform.position;
							enemyHealthBar.fillAmount = (float)Level_Manager.destructibles[i].GetCurHealth() / (float)Level_Manager.destructibles[i].GetMaxHealth();
							break;
						}
					}

					for (int i = 0; i < sceneController.enemyHealthList.Length; i++) {
						if (sceneController.enemyHealthList[i].hitBox == m_hit.collider) {
							enemyHealthBar.enabled = true;
							enemyHealthBar.rectTransform.position = crosshair.rectTransform.position;
							enemyHealthBar.fillAmount = (float)sceneController.enemyHealthList[i].CurHealth / (float)sceneController.enemyHealthList[i].maxHealth;
							break;
						}
					}
				}
			}


			// If we're firing, fire the weapon
			if (m_isFiring) {
				// Called every firing frame. FireWeapon's own timer decides whether a shot is
				// spent, so that timer only counts down while firing.
				FireWeapon();

				// Spinning
				barrels.localEulerAngles += Vector3.forward * fireRateRPM * Time.deltaTime * Mathf.Lerp(3f, 0f, m_overheatAmount / overheatTime);


				// Overheat
				if (m_overheatAmount < overheatTime) {
					// Heat rises by overheatRate per second of firing. With overheatTime 5 and
					// rate 1, about 5 seconds of firing overheats the gun.
					m_overheatAmount += Time.deltaTime * overheatRate;
					barrelRenderer.material.SetColor("_Color", Color.Lerp(m_defaultBarrelColor, overheatColor, m_overheatAmount / overheatTime));
					overheatParticles.emissionRate = Mathf.Lerp(0f, overheatedParticleRate, m_overheatAmount / overheatTime);
				} else {
					m_overheated = true;
					// The cooldown delay restarts here. Barrel colour and particles then fade from
					// full heat back to default as it counts down.
					m_overheatedCooldownTimer = overheatedCooldownDelay;
				}


			// If we're not firing
			} else {

				if (!m_overheated) { // If not overheated
					// Spinning
					barrels.localEulerAngles += Vector3.forward * fireRateRPM * Time.deltaTime * Mathf.Lerp(1f, 0f, m_overheatAmount / overheatTime);


					// Cooldown
					if (m_overheatAmount > 0f) {
						// Heat can dip just below zero on the last step. The next frame takes the
						// else branch and restores the default colour.
						m_overheatAmount -= Time.deltaTime * cooldownRate;
						barrelRenderer.material.SetColor("_Color", Color.Lerp(m_defaultBarrelColor, overheatColor, m_overheatAmount / overheatTime));
						overheatParticles.emissionRate = Mathf.Lerp(0f, overheatedParticleRate, m_overheatAmount / overheatTime);
					} else {
						barrelRenderer.material.SetColor("_Color", m_defaultBarrelColor);
						overheatParticles.emissionRate = 0f;
					}
				} else { // If overheated


					// Cooling Down Over Delay
					m_overheatedCooldownTimer -= Time.deltaTime;
					barrelRenderer.material.SetColor("_Color", Color.Lerp(m_defaultBarrelColor, overheatColor, m_overheatedCooldownTimer / overheatedCooldownDelay));
					overheatParticles.emissionRate = Mathf.Lerp(0f, overheatedParticleRate, m_overheatedCooldownTimer / overheatedCooldownDelay);

					if (m_overheatedCooldownTimer <= 0) {
						// Heat is zeroed when the delay ends, so the next burst heats up from
						// nothing.
						m_overheatAmount = 0f;
						m_overheated = false;
					}

				}

			}
		}
	}

	protected override void LateUpdate () {
		base.LateUpdate();
	}



	// Weapon Functions //
	protected override void FireWeapon () {
		// Wait until fire rate is available
		if (m_fireRateTimer <= 0) {

			// Determine what we're hitting
			m_hit = new RaycastHit();		// Create new information
			// A separate ray, limited by range and hitLayers, decides what a shot actually hits.
			if (Physics.Raycast(m_ray, out m_hit, range, hitLayers)) {

				// Spawn fitting particles on surface
				for (int i = 0; i < hitParticles.Length; i++) {
					// Particles are chosen by the collider's physics material. A material with no
					// entry spawns none.
					if (hitParticles[i].material == m_hit.collider.sharedMaterial) {
						for (int p = 0; p < hitParticles[i].particles.Length; p++) {
							hitParticles[i].particles[p].transform.position = m_hit.point;
							hitParticles[i].particles[p].transform.rotation = Quaternion.LookRotation(m_hit.normal);
							hitParticles[i].particles[p].Play();
						}
					}
				}

				// Check if we are hitting an enemy and damage them, if so
				if (m_hit.collider.CompareTag("Enemy")) {
					// Only colliders tagged "Enemy" that are also listed in the scene controller
					// take damage.
					for (int i = 0; i < sceneController.enemyHealthList.Length; i++) {
						if (m_hit.collider == sceneController.enemyHealthList[i].hitBox) {
							// Add enemy to hit enemy queue
							m_hitEnemies.Enqueue( sceneController.enemyHealthList[i] );

							// Pass information to the enemy about the hit
							sceneController.enemyHealthList[i].hitPoint = m_hit.point;
							sceneController.enemyHealthList[i].hitDirection = m_ray.direction;
						}
					}

					// Damage enemies
					while (m_hitEnemies.Count > 0) {
						// The queue is drained within the same shot, so nothing carries over to
						// the next one.
						m_curHitEnemy = m_hitEnemies.Dequeue();
						m_curHitEnemy.SetDamage(damage, true);
					}
				}

				// Check if we are hitting a ragdoll and apply physics
				if (m_hit.rigidbody && m_hit.collider.gameObject.layer == LayerMask.NameToLayer("Ragdoll"))
					m_hit.rigidbody.AddForceAtPosition( (m_ray.direction*30 + Vector3.up*20) * m_hit.rigidbody.mass, m_hit.point, ForceMode.Impulse);



				// Check destructibles
				for (int i = 0; i < Level_Manager.destructibles.Count; i++) {
					if (m_hit.collider == Level_Manager.destructibles[i].GetCollider()) {
						m_hitDestructibles.Enqueue( Level_Manager.destructibles[i] );
					}
				}

				// Damage destructibles
				while (m_hitDestructibles.Count > 0) {
					m_curHitDestructible = m_hitDestructibles.Dequeue();
					// The hit position is set before damage, so the destructible has it when
					// damage is applied.
					m_curHitDestructible.SetHitPosition(m_hit.point);
					m_curHitDestructible.SetDamage(damage);
				}
			}


			// Reset fire rate timer
			m_fireRateTimer = m_fireRate;
		}
		
		// Mark last fire
		m_lastFrameShot = Time.frameCount;
		
		// Subtract from fire rate
		m_fireRateTimer -= Time.deltaTime;
	}

	public override void SetInChopper (bool inChopper) {
		base.SetInChopper(inChopper);
	}

	public override void SetIsFiring (bool isFiring) {
		base.SetIsFiring(isFiring);
	}
}
