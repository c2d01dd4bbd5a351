/*
 * Drives a chopper-mounted minigun each frame while the player is in the chopper. It runs a screen
 * fade in or out, reads the ingame fire button, turns the gun toward whatever the screen-center
 * ray hits, shows a health bar for targeted enemies, destructibles or scene choppers, and tracks
 * overheating. Update builds m_ray before FireWeapon runs, and FireWeapon reuses that ray for its
 * own raycast, impact particles and damage. The chopperSceneController reference supplies the
 * chopper health list used for both the health bar and damage.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_Observatory_ChopperMinigun : Chopper_Minigun {

	public Level_Observatory_ChopperSceneController chopperSceneController;

	protected override void Awake () {

        base.Awake();

	}
	
	protected override void Start () {
	
        base.Start();
        // The fade-in begins as soon as the component starts, and Update then counts m_fadeTimer
        // down.
        StartFadeIn();

	}
	
	protected override void Update () {

        if(m_inChopper) {
            // Outside the Chopper game state the gun is forced to stop firing and the rest of the
            // frame is skipped, so no fading, aiming or heat change happens.
            if(Level_Manager.Instance.gameState != Level_Manager.GameState.Chopper) {
                SetIsFiring(false);
                return;
            }

            if(m_inFadeIn) {
                // On reaching zero the plane is hidden and OnFadeInComplete runs, and the color
                // line below still runs once more that frame.
                if(m_fadeTimer <= 0.0f) {
                    m_inFadeIn = false;
                    fadePlane.enabled = false;
                    OnFadeInComplete();
                }
	            // The ratio falls with the timer, so the plane goes from black toward clear. For
	            // example, with fadeInTime 2 and 0.5 seconds left the ratio is 0.25, which gives a
	            // mostly clear plane.
	            fadePlane.color = Color.Lerp(Color.clear, Color.black, (m_fadeTimer / fadeInTime));
	            m_fadeTimer -= Time.deltaTime;
            }else if(m_inFadeOut) {
                if(m_fadeTimer <= 0.0f) {
                    m_inFadeOut = false;
                    fadePlane.enabled = false;
                    chopperCamera.enabled = false;
                    OnFadeOutComplete();
                }
	            // Here the lerp runs the other way, so the plane darkens toward black as the timer
	            // falls. On completion the chopper camera is disabled, which also stops the aim
	            // block below because that block requires the camera to be enabled.
	            fadePlane.color = Color.Lerp(Color.black, Color.clear, (m_fadeTimer / fadeOutTime));
	            m_fadeTimer -= Time.deltaTime;
            }
            

            // While overheated, firing is forced off no matter what the button does.
            if(!m_overheated) {    
	            //check for fire
	            if(GUI_Ingame_FireButton.Instance.ButtonDown) {
	                SetIsFiring(true);
	            }else {
                    SetIsFiring(false);
                }
            }else {
                SetIsFiring(false);
            }

            // The bar is hidden every frame and is only re-enabled below when the ray lands on a
            // known target collider.
            enemyHealthBar.enabled = false;
	        
	        //crosshair /target stuff
	        crosshair.enabled = true;
	        crosshair.gameObject.SetActive(true);
	        // m_ray is kept in a field because FireWeapon reuses it later in the same frame.
	        m_ray = chopperCamera.ScreenPointToRay(m_screenCenter);
		    m_hit = new RaycastHit();

			// Aiming and the health bar only happen when the center ray hits something on
			// visibilityLayers and the chopper camera is enabled.
			if (Physics.Raycast(m_ray, out m_hit, Mathf.Infinity, visibilityLayers) && chopperCamera != null && chopperCamera.enabled) {

		        Quaternion targetRotation = Quaternion.LookRotation(m_hit.point - m_transform.position);
		        // The slerp moves a fraction of the way toward the hit point each frame, equal to
		        // m_aimSpeed * deltaTime, so the gun trails the crosshair instead of snapping to
		        // it.
		        m_transform.rotation = Quaternion.Slerp(m_transform.rotation, targetRotation, (m_aimSpeed * Time.deltaTime));

                if(Level_Manager.Instance.CurrentRoom != null) {
                    for(int i = 0; i < Level_Manager.Instance.CurrentRoom.EnemyList.Count; i++) {
		                
		                // Enemies of the current room are matched by their hit box, and the break
		                // keeps the first match.
		                if(Level_Manager.Instance.CurrentRoom.EnemyList[i].healthScript.hitBox == m_hit.collider) {
			                enemyHealthBar.enabled = true;
			                enemyHealthBar.rectTransform.position = crosshair.rectTransform.position;
			                enemyHealthBar.fillAmount = (float)Level_Manager.Instance.CurrentRoom.EnemyList[i].healthScript.CurHealth / (float)Level_Manager.Instance.CurrentRoom.EnemyList[i].healthScript.maxHealth;
			                break;
		                }
	                }
                }

                for(int i = 0; i < Level_Manager.destructibles.Count; i++) {

	                if(Level_Manager.destructibles[i].GetCollider() == m_hit.collider) {
		                enemyHealthBar.enabled = true;
		                enemyHealthBar.rectTransform.position = crosshair.rectTransform.position;
		                enemyHealthBar.fillAmount = (float)Level_Manager.destructibles[i].GetCurHealth() / (float)Level_Manager.destructibles[i].GetMaxHealth();
		                break;
	                }
                }

                // Scene choppers are checked last and also activate the bar's game object. Because
                // the three loops run in order, a later match overwrites an earlier one's fill.
                for(int i = 0; i < chopperSceneController.chopperHealthList.Length; i++) {
		            if(m_hit.collider == chopperSceneController.chopperHealthList[i].hitBox) {
			            enemyHealthBar.enabled = true;
                        enemyHealthBar.gameObject.SetActive(true);
			            enemyHealthBar.rectTransform.position = crosshair.rectTransform.position;
			            enemyHealthBar.fillAmount = (float)chopperSceneController.chopperHealthList[i].CurHealth / (float)chopperSceneController.chopperHealthList[i].maxHealth;
			            break;
	                }
                }
	        }
	        
	        //fire
	        if(m_isFiring) {

                FireWeapon();

			    // While firing, the spin speed is scaled by Lerp(3, 0, heat ratio). That gives 3x
			    // at zero heat, 1.5x at half heat and no spin at full heat.
			    barrels.localEulerAngles += Vector3.forward * fireRateRPM * Time.deltaTime * Mathf.Lerp(3.0f, 0.0f, (m_overheatAmount / overheatTime));
                // Heat rises by overheatRate per second. Once it reaches overheatTime the gun is
                // marked overheated and the cooldown timer starts, and firing stays blocked until
                // that timer expires.
                if(m_overheatAmount < overheatTime) {
                    m_overheatAmount += (Time.deltaTime * overheatRate);
                    barrelRenderer.material.SetColor("_Color", Color.Lerp(m_defaultBarrelColor, overheatColor, (m_overheatAmount / overheatTime)));
                    overheatParticles.emissionRate = Mathf.Lerp(0.0f, overheatedParticleRate, (m_overheatAmount / overheatTime));
                }else {
                    m_overheated = true;
                    m_overheatedCooldownTimer = overheatedCooldownDelay;
                }
	        }else if(!m_overheated) {
			    // When idle and not overheated, the barrels spin at up to 1x and heat drains by
			    // cooldownRate per second. Once heat is gone, the color and particle rate are set
			    // exactly to their rest values.
			    barrels.localEulerAngles += Vector3.forward * fireRateRPM * Time.deltaTime * Mathf.Lerp(1.0f, 0.0f, (m_overheatAmount / overheatTime));
                if(m_overheatAmount > 0.0f) {
                    m_overheatAmount -= (Time.deltaTime * cooldownRate);
                    barrelRenderer.material.SetColor("_Color", Color.Lerp(m_defaultBarrelColor, overheatColor, (m_overheatAmount / overheatTime)));
                    overheatParticles.emissionRate = Mathf.Lerp(0.0f, overheatedParticleRate, (m_overheatAmount / overheatTime));
                }else {
                    barrelRenderer.material.SetColor("_Color", m_defaultBarrelColor);
                    overheatParticles.emissionRate = 0.0f;
                }
            }else {
                m_overheatedCooldownTimer -= Time.deltaTime;
                // The cooldown ratio starts at 1, showing full overheat color and particles, and
                // falls to 0. When it expires, heat is cleared and firing is allowed again.
                barrelRenderer.material.SetColor("_Color", Color.Lerp(m_defaultBarrelColor, overheatColor, (m_overheatedCooldownTimer / overheatedCooldownDelay)));
                overheatParticles.emissionRate = Mathf.Lerp(0.0f, overheatedParticleRate, (m_overheatedCooldownTimer / overheatedCooldownDelay));
                if(m_overheatedCooldownTimer <= 0.0f) {
                    m_overheatAmount = 0.0f;
                    m_overheated = false;
                }
            }
	    }

	}
	
	protected override void LateUpdate () {
	
        base.LateUpdate();
	
	}

    protected override void FireWeapon() {
        // A shot fires only once m_fireRateTimer has run down. The timer is reset to m_fireRate
        // after each shot and decremented on every call, so it only advances on frames that call
        // FireWeapon.
        if(m_fireRateTimer <= 0.0f) {
            m_hit = new RaycastHit();
	        // This uses the weapon's range and hitLayers, not the aim raycast's infinite distance
	        // and visibilityLayers.
	        if(Physics.Raycast(m_ray, out m_hit, range, hitLayers)) {
		        
                for(int i = 0; i < hitParticles.Length; i++) {
			        // Impact particles are picked by comparing the collider's sharedMaterial with
			        // each entry's material. Every matching entry plays all of its systems at the
			        // hit point, facing out along the normal.
			        if(hitParticles[i].material == m_hit.collider.sharedMaterial) {
				        //play particle
				        for(int j = 0; j < hitParticles[i].particles.Length; j++) {
					        hitParticles[i].particles[j].transform.position = m_hit.point;
					        hitParticles[i].particles[j].transform.rotation = Quaternion.LookRotation(m_hit.normal);
					        hitParticles[i].particles[j].Play();
				        }
			        }
		        }

		        // Only Enemy-tagged colliders are checked against the chopper health list. Each
		        // match is queued, then given damage, the hit point and a hit direction of the ray
		        // direction times 3.
		        if(m_hit.collider.CompareTag("Enemy")) {

                    for(int i = 0; i < chopperSceneController.chopperHealthList.Length; i++) {
	                    if(m_hit.collider == chopperSceneController.chopperHealthList[i].hitBox) {
		                    m_hitEnemies.Enqueue(chopperSceneController.chopperHealthList[i]);
                        }    
                    }

			        while(m_hitEnemies.Count > 0) {
				        m_curHitEnemy = m_hitEnemies.Dequeue();
				        m_curHitEnemy.SetDamage(damage, true);
				        m_curHitEnemy.hitPoint = m_hit.point;
				        m_curHitEnemy.hitDirection = m_ray.direction * 3.0f;
			        }
		        }

                // Destructibles are checked whatever the collider's tag is.
                for(int i = 0; i < Level_Manager.destructibles.Count; i++) {
	                if(m_hit.collider == Level_Manager.destructibles[i].GetCollider()) {
		                m_hitDestructibles.Enqueue(Level_Manager.destructibles[i]);
	                }
                }

                while(m_hitDestructibles.Count > 0) {
	                m_curHitDestructible = m_hitDestructibles.Dequeue();
	                m_curHitDestructible.SetHitPosition(m_hit.point);
	                m_curHitDestructible.SetDamage(damage);
                }
	        }

	        m_fireRateTimer = m_fireRate;
        }
        // The frame is recorded on every call, even on a call where the timer blocks the shot.
        m_lastFrameShot = Time.frameCount;
        m_fireRateTimer -= Time.deltaTime;
    }

    public override void SetInChopper(bool inChopper) {
	    base.SetInChopper(inChopper);
    }

    public override void SetIsFiring(bool isFiring) {
	    base.SetIsFiring(isFiring);
    }
}
