/*
 * Tracks the player's hit points and the health HUD, and runs death and respawn. SetDamage lowers
 * health and opens a short invincibility window while the damage bar trails down; at zero it calls
 * Kill, which hands the body to the ragdoll, swaps to the death camera and sets GameOver.
 * OnHealthPickup raises health gradually through Update. When the death camera raises
 * onDisableCamera, HandlePlayerRespawn restores the player at the current spawner and returns to
 * Play.
 */
using UnityEngine;
using UnityEngine.UI;

public class Player_Health : MonoBehaviour
{
	public delegate void EventHandler();
	public static event EventHandler onPlayerKilled;
	public static event EventHandler onPlayerRespawn;
	
	private static Player_Health m_instance;
	
	public Player_Ragdoll ragdoll;
	public TP_Controller controller;
	public Player_DeathCamera deathCamera;
	
	public Image healthBar;
	public Image damageBar;
	public Text curHealthText;
	
	public Image lowHealthSprite;
	public AudioSource lowHealthAudio;
	
	public GUI_Ingame_HitIndicator hitIndicator;
	
	public bool godMode = false;
	
	[HideInInspector]
	public Vector3 hitPoint;
	[HideInInspector]
	public Vector3 hitDirection;
	[HideInInspector]
	public Vector3 attackerPos;
	
	public int maxHealth = 100;
	public int lowHealthAmount = 40;
	
	public float minAudioDelay = 0.2f;
	public float maxAudioDelay = 1.0f;
	
	private int m_curHealth;
	
	private bool m_healthPickupActive;
	private float m_healthToAdd;
	private float m_addHealthTimer;
	private float m_addHealthTime;
	private float m_curHealthOnPickup;
	
	private float m_damageTimer;
	private float m_damageBarFill;
	
	private AudioListener m_mainAudioListener;
	
	private bool m_damaged;
	
	private bool m_inLowHealth;
	
	private float m_curLowHealthAudioDelay;
	public float invincibilityTime = 0.5f;
	
	public static Player_Health Instance
	{
		get
		{
			return m_instance;	
		}
	}
	
	public int CurHealth
	{
		get
		{
			return m_curHealth;	
		}	
	}
	
	
	void Awake()
	{
		// The last instance to wake becomes the static Instance used by other scripts.
		m_instance = this;
		m_curHealth = maxHealth;
		m_mainAudioListener = controller.GetComponent<AudioListener>();
	}
	
	void OnEnable()
	{
		// The death camera subscription is added and removed only while health is above zero.
		if(m_curHealth > 0)
		{
			deathCamera.onDisableCamera += HandlePlayerRespawn;
		}
	}
	
	void OnDisable()
	{
		if(m_curHealth > 0)
		{
			deathCamera.onDisableCamera -= HandlePlayerRespawn;
		}
	}
	
	void OnDestroy()
	{
		
	}
	
	void Start()
	{
		deathCamera.gameObject.SetActive(false);
		ragdoll.transform.parent = null;
		
		m_inLowHealth = false;
		lowHealthSprite.enabled = false;
		lowHealthAudio.Stop();
		
		healthBar.fillAmount = (float)m_curHealth / (float)maxHealth;
		damageBar.fillAmount = (float)m_curHealth / (float)maxHealth;
		curHealthText.text = m_curHealth.ToString();
	}
	
	void Update()
	{
		if(m_healthPickupActive)
		{
			// Eases from the health held when the pickup began toward that value plus the pending
			// amount. For example, 50 health plus 30 over 1 s gives 65 after half a second. The
			// result is truncated to int and clamped to maxHealth every frame.
			float lerpValue = Mathf.Lerp(m_curHealthOnPickup, m_curHealthOnPickup + m_healthToAdd, 1.0f - (m_addHealthTimer/m_addHealthTime));
			m_curHealth = (int)lerpValue;
			
			if(m_curHealth > maxHealth)
			{
				m_curHealth = maxHealth;
			}
			
			if(m_curHealth > lowHealthAmount)
			{
				m_inLowHealth = false;
				lowHealthSprite.enabled = false;
				lowHealthAudio.Stop();
			}
			
			curHealthText.text = m_curHealth.ToString();
			
			healthBar.fillAmount = (float)m_curHealth / (float)maxHealth;
			
			m_addHealthTimer -= Time.deltaTime;
			
			if(m_addHealthTimer <= 0.0f)
			{
				m_curHealth = (int)(m_curHealthOnPickup + m_healthToAdd);
				
				if(m_curHealth > maxHealth)
				{
					m_curHealth = maxHealth;
				}
				
				curHealthText.text = m_curHealth.ToString();
				healthBar.fillAmount = (float)m_curHealth / (float)maxHealth;
				
				m_healthToAdd = 0.0f;
				m_healthPickupActive = false;
			}
		}
		
		if(m_damaged)
		{
			// The damage bar slides from its fill at the moment of the hit to the new health over
			// invincibilityTime, trailing the main bar.
			damageBar.fillAmount = Mathf.Lerp(m_damageBarFill, (float)m_curHealth / (float)maxHealth, 1.0f - (m_damageTimer / invincibilityTime));
			m_damageTimer -= Time.deltaTime;
			
			if(m_damageTimer <= 0.0f)
			{
				m_damaged = false;	
			}
		}
		
		if(m_inLowHealth)
		{
			// Lower health shortens the delay before the clip replays: 20 of a 40 threshold gives
			// t 0.5, so 0.6 s with the default 0.2 to 1.0.
			m_curLowHealthAudioDelay = Mathf.Lerp(minAudioDelay, maxAudioDelay, (float)m_curHealth / (float)lowHealthAmount);
			
			if(!lowHealthAudio.isPlaying)
			{
				lowHealthAudio.PlayDelayed(m_curLowHealthAudioDelay);
			}
		}
	}
	
	public void SetDamage(int damage)
	{
		// m_damaged doubles as invincibility, so further hits are ignored until Update clears it
		// invincibilityTime seconds after this one.
		if(godMode || m_damaged)
		{
			return;	
		}
		
		m_curHealth -= damage;
		// Also lowers the pickup base, so a running pickup continues from the reduced value.
		m_curHealthOnPickup -= damage;
		curHealthText.text = m_curHealth.ToString();
		
		if(attackerPos != Vector3.zero)
		{
			hitIndicator.ShowIndicator(attackerPos);
			attackerPos = Vector3.zero;
		}
		
		m_damageTimer = invincibilityTime;
		m_damageBarFill = damageBar.fillAmount;
		m_damaged = true;
		
		if(m_curHealth > maxHealth)
		{
			m_curHealth = maxHealth;	
		}
		
		// Low-health mode starts here and ends only when a pickup lifts health above the threshold
		// or Kill runs.
		if(m_curHealth <= lowHealthAmount)
		{
			m_inLowHealth = true;
			lowHealthSprite.enabled = true;
		}
		
		healthBar.fillAmount = (float)m_curHealth / (float)maxHealth;
		
		if(m_curHealth <= 0)
		{
			Kill();	
		}
		
		else
		{
			Audio_PlayerTauntController.Instance.PlayerHit();
		}
	}
	
	public void Kill()
	{
		m_curHealth = 0;
		OnPlayerKilled();
		
		// The hit must be handed over before EnableRagdoll, whose next ragdoll Update applies the
		// force once.
		ragdoll.SetForceAtPos(hitPoint, hitDirection);
		ragdoll.EnableRagdoll(controller.controller.velocity);
		
		deathCamera.transform.position = TP_Camera.Instance.transform.position;
		deathCamera.transform.rotation = TP_Camera.Instance.transform.rotation;
		
		m_mainAudioListener.enabled = false;
		
		deathCamera.gameObject.SetActive(true);
		TP_Camera.Instance.gameObject.SetActive(false);
		
		lowHealthAudio.Stop();
		lowHealthSprite.enabled = false;
		m_inLowHealth = false;
		
		GUI_Ingame_Manager.Instance.ToggleGUI(false);
		
		Level_Manager.Instance.gameState = Level_Manager.GameState.GameOver;
		controller.gameObject.SetActive(false);
	}
	
	public void ResetHealthBar()
	{
		healthBar.fillAmount = (float)m_curHealth / (float)maxHealth;
		damageBar.fillAmount = (float)m_curHealth / (float)maxHealth;
		curHealthText.text = m_curHealth.ToString();
	}
	
	void OnPlayerKilled()
	{
		if(onPlayerKilled != null)
		{
			onPlayerKilled();	
		}
	}
	
	void OnPlayerRespawn()
	{
		if(onPlayerRespawn != null)
		{
			onPlayerRespawn();
		}
	}
	
	/// <summary>
	/// A pickup taken while one is running keeps the original base, adds to the pending amount and
	/// restarts the timer with the new addTime. The damage bar jumps straight to the capped target
	/// fill.
	/// </summary>
	public void OnHealthPickup(int amount, float addTime)
	{
		if(!m_healthPickupActive)
		{
			m_curHealthOnPickup = m_curHealth;
		}
		
		m_addHealthTimer = addTime;
		m_addHealthTime = addTime;
		
		m_healthToAdd += amount;
		
		m_healthPickupActive = true;
		
		float damageFill = m_curHealthOnPickup + m_healthToAdd;
		
		if(damageFill > maxHealth)
		{
			damageFill = maxHealth;	
		}
		
		damageBar.fillAmount = damageFill / maxHealth;
	}
	
	void HandlePlayerRespawn()
	{
		// Deactivating the death camera object also triggers its OnDisable, which turns off the
		// camera and the text.
		Level_Manager.Instance.playerSpawnPoints[Level_Manager.Instance.CurrentPlayerSpawnerID].SpawnPlayer();
		controller.gameObject.SetActive(true);
		deathCamera.gameObject.SetActive(false);
		TP_Camera.Instance.gameObject.SetActive(true);
		m_mainAudioListener.enabled = true;
		m_curHealth = maxHealth;
		m_healthToAdd = 0.0f;
		m_healthPickupActive = false;
		
		ResetHealthBar();
		
		OnPlayerRespawn();
		
		if(Level_Manager.Instance.CurrentRoom != null && !Level_Manager.Instance.CurrentRoom.cleared)
		{
			Level_Manager.Instance.CurrentRoom.ResetRoom();	
		}
		
		ragdoll.gameObject.SetActive(false);
		Audio_PlayerTauntController.Instance.PlayPlayerRespawn();
		
		Level_Manager.Instance.gameState = Level_Manager.GameState.Play;
		GUI_Ingame_Manager.Instance.ToggleGUI(true);
	}
}
