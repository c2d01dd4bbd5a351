/*
 * Runs the flying big boss through a cycle of animated hover points. Idle waits activateDelay,
 * then Attack hovers for the current point's hoverTime while it aims and fires whenever it can see
 * the player. Move then plays that point's transition clip while the boss cannot be damaged, and
 * returns to Attack at the next point, wrapping at the end of droneClips. States run only while
 * the level is in Play, and the player respawning resets the cycle and the boss's health. Spawn
 * and Despawn show or hide the health bar and subscribe or unsubscribe from hit events.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Enemy_Boss_FlyingBigBoss_Controller : MonoBehaviour
{
	public delegate void State();

	[Serializable]
	public class AnimationWaypoint
	{
		public AnimationClip hoverClip;

		public AnimationClip nextMoveClip;

		public float hoverTime;
	}

	public float activateDelay = 4f;

	public float attackTime = 2f;

	/// <summary>
	/// Distance over which the aim offsets are blended in State_Attack.
	/// </summary>
	public float attackDistance = 5f;

	public Animation droneAnimator;

	/// <summary>
	/// Hover points in the order they are visited; m_curDroneClipID indexes them.
	/// </summary>
	public AnimationWaypoint[] droneClips;

	public Enemy_Boss_FlyingBigBoss_Weapon weapon;

	public Enemy_Boss_FlyingBigBoss_Health healthScript;

	public Audio_BigBoss_TauntController tauntController;

	public Transform lookRotationTransform;

	public HeadLookController headlook;

	public Image healthBar;

	public Image healthFrame;

	public LayerMask visibilityLayers;

	private State m_handleState;

	private Transform m_transform;

	private Transform m_playerTransform;

	private int m_curDroneClipID;

	private float m_curHoverTimer;

	private float m_activateTimer;

	private int m_attackCycles;

	private float m_attackTimer;

	private Vector3 m_fromAttackPos;

	private Vector3 m_toAttackPos;

	private Vector3 m_curAttackPos;

	private void Awake()
	{
		m_curDroneClipID = 0;
		m_activateTimer = activateDelay;
		m_transform = base.transform;
		// The health bar stays hidden until Spawn enables it.
		healthBar.enabled = false;
		healthFrame.enabled = false;
	}

	private void OnEnable()
	{
		Player_Health.onPlayerRespawn += HandlePlayerRespawn;
	}

	private void OnDisable()
	{
		Player_Health.onPlayerRespawn -= HandlePlayerRespawn;
	}

	private void OnDestroy()
	{
	}

	private void Start()
	{
		m_playerTransform = Player_Health.Instance.transform;
		m_handleState = EnterState_Idle;
	}

	private void Update()
	{
		// States are frozen outside the Play game state, including their timers.
		if (Level_Manager.Instance.gameState != Level_Manager.GameState.Play)
		{
			return;
		}
		if (m_handleState != null)
		{
			m_handleState();
		}
	}

	private void EnterState_Idle()
	{
		droneAnimator.CrossFade(droneClips[m_curDroneClipID].hoverClip.name);
		m_handleState = State_Idle;
	}

	private void State_Idle()
	{
		if (m_activateTimer <= 0f)
		{
			ExitState_Idle(EnterState_Attack);
		}
		// Only counts down on the first idle after Awake or a respawn; Spawn sets State_Idle, so
		// the timer may already have run out.
		m_activateTimer -= Time.deltaTime;
	}

	private void ExitState_Idle(State targetState)
	{
		m_handleState = targetState;
	}

	private void EnterState_Attack()
	{
		droneAnimator.CrossFade(droneClips[m_curDroneClipID].hoverClip.name);
		m_curHoverTimer = droneClips[m_curDroneClipID].hoverTime;
		headlook.enabled = true;
		m_handleState = State_Attack;
	}

	private void State_Attack()
	{
		LookAtPlayer(6f);
		if (CanSeePlayer())
		{
			Vector3 toPlayer = m_playerTransform.position - m_transform.position;
			toPlayer.y = 0f;
			float playerDistance = toPlayer.magnitude;
			Vector3 aimPos = m_playerTransform.position;
			// Within 5 units the boss aims straight at the player. Farther away, t = distance /
			// attackDistance is clamped by Mathf.Lerp: with attackDistance 20 and distance 10, the
			// aim is 0.5 up and sweeps ±2.5 along the player's right. With the default of 5, t is
			// always 1, so the aim is at player height and sweeps ±5.
			if (playerDistance > 5f)
			{
				// PingPong moves from 0 to 1 and back every 2 seconds, so the aim crosses from the
				// player's left to right each second.
				float sweep = Mathf.PingPong(Time.time, 1f);
				aimPos = m_playerTransform.position + Vector3.up * Mathf.Lerp(1f, 0f, playerDistance / attackDistance) + Vector3.Lerp((-m_playerTransform.right) * Mathf.Lerp(0f, 5f, playerDistance / attackDistance), m_playerTransform.right * Mathf.Lerp(0f, 5f, playerDistance / attackDistance), sweep);
			}
			weapon.SetTarget(aimPos);
			headlook.target = aimPos;
			weapon.FireWeapon();
		}
		else
		{
			weapon.StopFire();
		}
		// The hover time runs even while the player is hidden, so the boss moves on whether or not
		// it fired.
		if (m_curHoverTimer <= 0f)
		{
			ExitState_Attack(EnterState_Move);
		}
		m_curHoverTimer -= Time.deltaTime;
	}

	private void ExitState_Attack(State targetState)
	{
		headlook.enabled = false;
		weapon.StopFire();
		// The transition clip starts here, and State_Move waits for it to stop playing.
		droneAnimator.CrossFade(droneClips[m_curDroneClipID].nextMoveClip.name);
		m_handleState = targetState;
	}

	private void EnterState_Move()
	{
		// SetIsTargetable(false) makes the health script ignore damage for the whole transition.
		healthScript.SetIsTargetable(false);
		// Taunts on about one move in five.
		if (UnityEngine.Random.value < 0.2f)
		{
			tauntController.PlayTaunt(Audio_BigBoss_TauntController.BossTauntState.YouCannot);
		}
		m_handleState = State_Move;
	}

	private void State_Move()
	{
		LookAtPlayer(4f);
		if (!droneAnimator.IsPlaying(droneClips[m_curDroneClipID].nextMoveClip.name))
		{
			ExitState_Move(EnterState_Attack);
		}
	}

	private void ExitState_Move(State targetState)
	{
		healthScript.SetIsTargetable(true);
		// Advances to the next hover point; with three points the IDs run 0, 1, 2, 0.
		m_curDroneClipID++;
		if (m_curDroneClipID >= droneClips.Length)
		{
			m_curDroneClipID = 0;
		}
		m_handleState = targetState;
	}

	public void Spawn()
	{
		healthScript.Spawn();
		weapon.StopFire();
		headlook.enabled = false;
		droneAnimator.gameObject.SetActive(true);
		healthScript.onHitByPlayer += HandleHitByPlayer;
		tauntController.PlayTaunt(Audio_BigBoss_TauntController.BossTauntState.Story);
		// Both the GameObject and the Image component are checked, because Despawn only disables
		// the component.
		if (!healthBar.gameObject.activeInHierarchy)
		{
			healthBar.fillAmount = (float)healthScript.CurHealth / (float)healthScript.maxHealth;
			healthBar.gameObject.SetActive(true);
			healthFrame.gameObject.SetActive(true);
		}
		if (!healthBar.enabled)
		{
			healthBar.fillAmount = (float)healthScript.CurHealth / (float)healthScript.maxHealth;
			healthBar.enabled = true;
			healthFrame.enabled = true;
		}
		// Goes straight to State_Idle, without the hover crossfade in EnterState_Idle.
		m_handleState = State_Idle;
	}

	public void Despawn()
	{
		healthScript.onHitByPlayer -= HandleHitByPlayer;
		healthBar.enabled = false;
		healthFrame.enabled = false;
		weapon.StopFire();
		droneAnimator.gameObject.SetActive(false);
	}

	/// <summary>
	/// Turns about the vertical axis only; Slerp by speed × deltaTime closes about a tenth of the
	/// gap per frame at speed 6 and 60 fps.
	/// </summary>
	private void LookAtPlayer(float rotationSpeed)
	{
		Vector3 direction = m_playerTransform.position - lookRotationTransform.position;
		direction.y = 0f;
		Quaternion targetRotation = Quaternion.LookRotation(direction);
		lookRotationTransform.rotation = Quaternion.Slerp(lookRotationTransform.rotation, targetRotation, rotationSpeed * Time.deltaTime);
	}

	private bool CanSeePlayer()
	{
		// Requires a clear line to the player on visibilityLayers, the player within 120° of the
		// boss's forward, and the player object active.
		if (!Physics.Linecast(m_transform.position, m_playerTransform.position, visibilityLayers) && Vector3.Angle(m_transform.forward, m_playerTransform.transform.position - m_transform.position) < 120f && m_playerTransform.gameObject.activeInHierarchy)
		{
			return true;
		}
		return false;
	}

	private void HandleHitByPlayer(Vector3 hitDirection)
	{
		// Fill is the health fraction, e.g. 75 / 100 gives 0.75.
		healthBar.fillAmount = (float)healthScript.CurHealth / (float)healthScript.maxHealth;
	}

	/// <summary>
	/// Restarts the cycle from the first hover point with a full activateDelay and full health.
	/// </summary>
	private void HandlePlayerRespawn()
	{
		m_curDroneClipID = 0;
		droneAnimator.CrossFade(droneClips[m_curDroneClipID].hoverClip.name);
		m_activateTimer = activateDelay;
		healthScript.Spawn();
		healthBar.fillAmount = (float)healthScript.CurHealth / (float)healthScript.maxHealth;
		weapon.StopFire();
		m_handleState = EnterState_Idle;
	}
}
