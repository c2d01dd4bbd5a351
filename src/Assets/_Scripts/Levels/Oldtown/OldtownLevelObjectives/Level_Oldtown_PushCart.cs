/*
 * Escort objective in which the cart moves along an Animator clip whose speed depends on whether
 * the player is inside its trigger. Coming within 3 units while facing the cart makes the jerry
 * cans appear one by one and lets the cart move. The cart speeds up over accelTime while the
 * player is in the trigger and slows down while away. A coroutine polls once a second for the cart
 * entering enemySpawnRoom, then resets and activates that room. The objective completes, plays the
 * keys cutscene and advances the level once the cart clip has finished and the room is cleared,
 * whether that is found in Update or in the room-cleared event.
 */
using UnityEngine;
using System.Collections;

public class Level_Oldtown_PushCart : Level_Objective
{
	public Level_Room enemySpawnRoom;
	public Animator cartAnimator;
	public GameObject chopperObject;
	public GameObject[] eyeObjects;
	public Animator ghostHouseDoorAnimator;
	public ParticleSystem ghostHouseDoorParticles;
	public AudioSource ghostHouseOpenAudio;
	public Level_Oldtown_CollectKeysCutscene keysCutscene;
	public GameObject[] jerryCans;
	public Transform playerTransform;

	/// <summary>
	/// Seconds to ramp between the slowest and full cart speed; it is also the upper bound of
	/// m_accelTimer.
	/// </summary>
	public float accelTime = 2f;
	public float canFlyTime = 0.3f;

	private Transform m_transform;
	private bool m_playerInTrigger;
	/// <summary>
	/// Counts down while the player pushes and up while away: 0 means full speed and accelTime
	/// means the slowest speed.
	/// </summary>
	private float m_accelTimer;
	private float m_curSpeed;
	private float m_canFlyTimer;
	private Vector3[] m_canStartPositions;
	private bool m_jerryCansEnabled;
	private bool m_enemiesReset;
	private bool m_canRoutineRunning;
	/// <summary>
	/// Set once the cart clip has finished, so that HandleRoomCleared can complete the objective if
	/// the room is cleared afterwards.
	/// </summary>
	private bool m_cansInChopper;

	// Use this for initialization
	protected override void Awake ()
	{
		base.Awake ();
		m_transform = transform;
		m_canStartPositions = new Vector3[jerryCans.Length];
	}

	protected override void OnEnable()
	{
		base.OnEnable ();
		Player_Health.onPlayerKilled += HandlePlayerKilled;
		Player_Health.onPlayerRespawn += HandlePlayerRespawn;
		// Level_Manager.Instance must already exist when this component is enabled.
		Level_Manager.Instance.onRoomCleared += HandleRoomCleared;
	}

	protected override void OnDisable()
	{
		base.OnDisable ();
		Player_Health.onPlayerKilled -= HandlePlayerKilled;
		Player_Health.onPlayerRespawn -= HandlePlayerRespawn;
		Level_Manager.Instance.onRoomCleared -= HandleRoomCleared;
	}

	protected override void Start ()
	{
		base.Start ();

		for (int i = 0; i < jerryCans.Length; i++)
		{ jerryCans[i].SetActive(false); }

		for (int i = 0; i < eyeObjects.Length; i++)
		{ eyeObjects[i].SetActive(false); }

		// If the objective is already complete at Start, the ghost house door is set to open.
		if (m_complete)
		{
			ghostHouseDoorAnimator.SetBool("open", true);
		}
	}

	protected override void Update ()
	{
		base.Update ();

		if (m_active)
		{
			// The angle test requires the cart to be within 90 degrees of the player's forward
			// direction, that is, in front of the player.
			if (!m_jerryCansEnabled && Vector3.Distance(m_transform.position, playerTransform.position) < 3f
			    && Vector3.Angle(playerTransform.forward, m_transform.position - playerTransform.position) < 90f)
			{
				StartCoroutine(EnableJerryCans());
				m_jerryCansEnabled = true;
			}

			if (!m_canRoutineRunning && m_jerryCansEnabled)
			{
				// A normalizedTime above 1 means the current state's clip has played through once;
				// the check is skipped while a transition is running.
				if (cartAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1f
				    && !cartAnimator.IsInTransition(0))
				{
					m_cansInChopper = true;
					if (enemySpawnRoom.cleared)
					{
						keysCutscene.PlayCutscene();
						SetComplete();
						Level_Manager.Instance.SetNextObjective();
					}
				}
			}

			if (m_jerryCansEnabled && Level_Manager.Instance.gameState == Level_Manager.GameState.Play)
			{
				if (m_playerInTrigger)
				{
					// A stopped cart is kicked to 0.2, above the 0.1 threshold, so the ramp below
					// takes over.
					if (m_curSpeed <= 0.1f)
					{
						m_curSpeed = 0.2f;
						cartAnimator.speed = m_curSpeed;
					}

					if (m_accelTimer > 0f)
					{ m_accelTimer -= Time.deltaTime; }
				}
				else
				{
					// Only a cart at 0.1 or below is stopped outright; a faster cart keeps slowing
					// through the ramp as the timer climbs toward accelTime.
					if (m_curSpeed <= 0.1f)
					{
						m_curSpeed = 0f;
						cartAnimator.speed = m_curSpeed;
					}

					if (m_accelTimer < accelTime)
					{ m_accelTimer += Time.deltaTime; }
				}

				if (m_curSpeed > 0.1f)
				{
					// Example: accelTime 2 and a timer of 0.5 give Lerp(0.1, 1, 0.75) = 0.775.
					m_curSpeed = Mathf.Lerp(0.1f, 1f, 1f - (m_accelTimer / accelTime));
					cartAnimator.speed = m_curSpeed;
				}
			}
		}
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}

	public override void SetActive()
	{
		m_active = true;
		m_complete = false;
		// The cart enters its push state frozen at speed 0; the timer starting at accelTime makes
		// the first push begin from the slowest speed.
		cartAnimator.SetBool("push", true);
		cartAnimator.speed = 0f;
		m_enemiesReset = false;
		StartCoroutine(CheckCartInTrigger());
		m_accelTimer = accelTime;
	}

	public override void SetComplete()
	{
		m_active = false;
		m_complete = true;
	}

	void OnTriggerEnter(Collider other)
	{
		if (m_active && other.CompareTag("Player")) 
		{ m_playerInTrigger = true; }
	}
	
	void OnTriggerExit(Collider other)
	{
		if (m_active && other.CompareTag("Player")) 
		{ m_playerInTrigger = false; }
	}

	private IEnumerator CheckCartInTrigger()
	{
		// Waits in one-second steps until Awake has cached the transform.
		while (m_transform == null)
		{ yield return new WaitForSeconds(1f); }

		// Polls once a second until the cart's position lies inside the room collider's bounds,
		// then clears, resets and reactivates the room once for this run.
		while (!m_enemiesReset)
		{
			if (enemySpawnRoom.collider.bounds.Contains(m_transform.position))
			{
				enemySpawnRoom.cleared = false;
				enemySpawnRoom.ResetRoom();
				enemySpawnRoom.ActivateRoom();
				m_enemiesReset = true;
			}
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Flies the cans to the chopper one at a time, last array entry first. Each can moves over
	/// canFlyTime, is hidden on arrival and is followed by a 0.33 s pause. Every can is unparented
	/// first so it no longer follows its old parent.
	/// </summary>
	public IEnumerator FlyCansToChoper()
	{
		int canCount = jerryCans.Length - 1;

		jerryCans[canCount].transform.parent = null;

		for (int i = 0; i < jerryCans.Length; i++)
		{
			m_canStartPositions[i] = jerryCans[i].transform.position;
			jerryCans[i].transform.parent = null;
		}

		while (canCount >= 0)
		{
			m_canFlyTimer -= Time.deltaTime;
			// Example: with canFlyTime 0.3 and 0.1 s left, the can is two thirds of the way from
			// its start to the chopper.
			jerryCans[canCount].transform.position = Vector3.Lerp(m_canStartPositions[canCount], chopperObject.transform.position, 1f - (m_canFlyTimer / canFlyTime));
			if (m_canFlyTimer <= 0f)
			{ 
				jerryCans[canCount].SetActive(false);
				canCount--; 
				m_canFlyTimer = canFlyTime;
				yield return new WaitForSeconds(0.33f);
			}
			yield return null;
		}
	}

	/// <summary>
	/// Shows the cans in reverse array order, one every 0.33 s.
	/// </summary>
	private IEnumerator EnableJerryCans()
	{
		int canCount = jerryCans.Length - 1;
		while (canCount >= 0)
		{
			jerryCans[canCount].SetActive(true);
			canCount--;
			yield return new WaitForSeconds(0.33f);
		}
	}

	private void HandleRoomCleared(Level_Room room)
	{
		if (room == enemySpawnRoom)
		{
			if (m_cansInChopper)
			{
				// The active-and-incomplete check keeps this handler and Update from both
				// completing the objective.
				if (m_active && !m_complete)
				{
					keysCutscene.PlayCutscene();
					SetComplete();
					Level_Manager.Instance.SetNextObjective();
				}
			}
		}
	}

	private void HandlePlayerKilled()
	{
		if (m_active)
		{
			// While the player is dead, the push state is dropped and the animator runs at normal
			// speed.
			cartAnimator.SetBool("push", false);
			cartAnimator.speed = 1f;
		}
	}


	private void HandlePlayerRespawn()
	{
		if (m_active)
		{
			// On respawn, the cart goes back to its frozen push state and the room poll restarts,
			// so the room is reset again when the cart reaches it.
			cartAnimator.SetBool("push", true);
			cartAnimator.speed = 0f;

			m_enemiesReset = false;
			StartCoroutine(CheckCartInTrigger());
			m_playerInTrigger = false;
		}
	}

	public IEnumerator AnimateEyes()
	{
		// The first yield delays the blinking by one frame; all eyes then blink five times with
		// random gaps of 0.1 to 0.3 s and are left switched on.
		yield return null;
		int blinkCount = 5;
		while (blinkCount > 0)
		{
			for (int i = 0; i < eyeObjects.Length; i++)
			{ eyeObjects[i].SetActive(true); }
			yield return new WaitForSeconds(Random.Range(0.1f, 0.3f));
			for (int i = 0; i < eyeObjects.Length; i++)
			{ eyeObjects[i].SetActive(false); }
			yield return new WaitForSeconds(Random.Range(0.1f, 0.3f));
			blinkCount--;
		}
		for (int i = 0; i < eyeObjects.Length; i++)
		{ eyeObjects[i].SetActive(true); }
	}
}
