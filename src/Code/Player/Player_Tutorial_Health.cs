/*
 * Keeps the tutorial player's integer health and mirrors it on the health bar, damage bar and
 * text. SetDamage subtracts health and starts a short invincibility window, during which Update
 * eases the damage bar down to the new value. OnHealthPickup starts a timed heal that Update
 * interpolates. Falling to lowHealthAmount or below turns on the warning sprite and heartbeat
 * audio, and reaching zero calls Kill, which ragdolls the player, hides the camera and GUI, and
 * completes the granny objective.
 */
using UnityEngine;
using UnityEngine.UI;

public class Player_Tutorial_Health : MonoBehaviour
{

	public Player_Ragdoll ragdoll;
	public TP_Controller controller;
	public Level_Tutorial_DefeatGrannyObjective grannyObjective;
	public int maxHealth = 100;
	public int lowHealthAmount = 40;
	public float minAudioDelay = 0.2f;
	public float maxAudioDelay = 1.0f;
	public float invincibilityTime = 0.5f;

	public Image healthBar;
	public Image damageBar;
	public Text curHealthText;
	public Image lowHealthSprite;
	public AudioSource lowHealthAudio;
	public GUI_Ingame_HitIndicator hitIndicator;
	public bool godMode;


	[HideInInspector]
	public Vector3 hitPoint;
	[HideInInspector]
	public Vector3 hitDirection;
	[HideInInspector]
	public Vector3 attackerPos;

	int m_curHealth;

	/// <summary>
	/// Pickup state: the health at the start of healing, the amount still queued, and the countdown
	/// over the heal duration.
	/// </summary>
	bool m_healthPickupActive;
	float m_healthToAdd;
	
	float m_addHealthTimer;
	float m_addHealthTime;
	float m_curHealthOnPickup;
	float m_damageTimer;
	float m_damageBarFill;

	bool m_damaged;

	bool m_inLowHealth;
	float m_curLowHealthAudioDelay;

	public int CurHealth {
		get {
			return m_curHealth;
		}
	}

	private void Awake ()
	{
		m_curHealth = maxHealth;
	}

	private void OnEnable ()
	{

	}

	private void OnDisable ()
	{

	}

	private void OnDestroy ()
	{

	}

	private void Start ()
	{
		ragdoll.transform.parent = null;
		m_inLowHealth = false;
		lowHealthSprite.enabled = false;
		lowHealthAudio.Stop();
		healthBar.fillAmount = (float)m_curHealth / (float)maxHealth;
		damageBar.fillAmount = (float)m_curHealth / (float)maxHealth;
		curHealthText.text = m_curHealth.ToString();
	}

	private void Update ()
	{
		if(m_healthPickupActive)
		{	
			// Example: starting at 30 with 50 queued over 2 seconds, after 1 second the timer is
			// 1, the factor is 0.5, and health becomes 55.
			float curHealth = Mathf.Lerp(m_curHealthOnPickup, m_curHealthOnPickup+m_healthToAdd, 1-(m_addHealthTimer/m_addHealthTime));
			m_curHealth = (int)curHealth;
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
			if(m_addHealthTimer <= 0f)
			{
				m_healthToAdd = 0;
				m_healthPickupActive = false;
			}
		}
		if(m_damaged)
		{
			// Slides the damage bar from its fill at the moment of the hit to the current health
			// fraction over invincibilityTime.
			damageBar.fillAmount = Mathf.Lerp(m_damageBarFill, (float)m_curHealth / (float)maxHealth, 1-(m_damageTimer/invincibilityTime));
			m_damageTimer -= Time.deltaTime;
			if(m_damageTimer <= 0f)
				m_damaged = false;
		}
		if(m_inLowHealth)
		{
			// Lower health shortens the gap between loops. With the defaults and lowHealthAmount
			// 40, a health of 20 gives a delay of 0.6 seconds.
			m_curLowHealthAudioDelay = Mathf.Lerp(minAudioDelay, maxAudioDelay, (float)m_curHealth/ (float)lowHealthAmount);
			if(!lowHealthAudio.isPlaying)
				lowHealthAudio.PlayDelayed(m_curLowHealthAudioDelay);
		}
	}

	#region helper functions

	public void SetDamage(int damage)
	{
		// Damage is ignored while the previous hit's invincibility timer runs.
		if(godMode || m_damaged)
			return;
		m_curHealth -= damage;
		// Lowers the heal base too, so an active pickup keeps interpolating from the reduced
		// value.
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

		// Only reachable with negative damage, which is capped at maxHealth.
		if(m_curHealth > maxHealth)
		{
			m_curHealth = maxHealth;
		}

		if(m_curHealth <= lowHealthAmount)
		{
			m_inLowHealth = true;
			lowHealthSprite.enabled = true;
		}
		healthBar.fillAmount = (float)m_curHealth / (float)maxHealth;
		if(m_curHealth <= 0)
			Kill();
		else
			Audio_PlayerTauntController.Instance.PlayerHit();
	}

	public void Kill()
	{
		m_curHealth = 0;
		ragdoll.SetForceAtPos(hitPoint, hitDirection);
		ragdoll.EnableRagdoll(controller.controller.velocity);
		TP_Camera.Instance.gameObject.SetActive(false);
		lowHealthAudio.Stop();
		lowHealthSprite.enabled = false;
		m_inLowHealth = false;
		grannyObjective.SetComplete();
		GUI_Ingame_Manager.Instance.ToggleGUI(false);
		controller.gameObject.SetActive(false);
	}

	public void ResetHealthBar()
	{
		healthBar.fillAmount = (float)m_curHealth / (float)maxHealth;
		damageBar.fillAmount = (float)m_curHealth / (float)maxHealth;
		curHealthText.text = m_curHealth.ToString();
	}

	public void OnHealthPickup (int amount, float addTime) {
		// A pickup during an active heal keeps the original base, adds to the queued amount and
		// restarts the full duration. The damage bar jumps to the capped target at once.
		if(!m_healthPickupActive)
			m_curHealthOnPickup = m_curHealth;

		m_addHealthTimer = addTime;
		m_addHealthTime = addTime;

		m_healthToAdd += amount;

		m_healthPickupActive = true;
		float damageBarFill = m_curHealthOnPickup + m_healthToAdd;
		if(damageBarFill > maxHealth)
			damageBarFill = maxHealth;
		damageBar.fillAmount = damageBarFill / maxHealth;
	}

	#endregion
}
