/*
 * Places the camera each LateUpdate behind and above the player, rotated by yaw and pitch. During
 * Play, a drag that starts on the right half of the screen changes the view. With no drag, an
 * auto-aim target slerps the yaw towards it, and StartShake adds a random offset that fades over
 * its duration. Instance points to the last camera to run Awake. The player is looked up by type,
 * retried every frame until found, and finding it or re-enabling the camera resets the view to
 * behind the player.
 */
using UnityEngine;

public class TP_Camera : Level_CutsceneCamera
{
	//PUBLIC MEMBERS ----------------------
	public float distance = 4.0f;
	public float height = 1.8f;
	public float touchSensitivity = 1.0f;
	public float orbitSpeed = 180.0f;
	public float minPitch = -30.0f;
	public float maxPitch = 60.0f;
	public float autoAimSpeed = 5.0f;
	[HideInInspector]
	public bool hasAutoAimTarget;
	[HideInInspector]
	public Vector3 autoAimTargetPos;

	//MEMBER FIELDS -----------------------
	private static TP_Camera g_instance;
	private Transform m_transform;
	private Transform m_player;
	private float m_yaw;
	private float m_pitch;
	private int m_lookFingerId = -1;
	private Vector2 m_lastLookPos;
	private float m_shakeTimer;
	private float m_shakeTime;
	private float m_shakeAmount;

	//PROPERTIES --------------------------------
	public static TP_Camera Instance
	{
		get{return g_instance;}
	}

	//MONODEVELOP METHODS ---------------------
	protected override void Awake()
	{
		base.Awake();
		g_instance = this;
		m_transform = transform;

		//same range as GUI_Ingame_PauseMenu's sensitivity setting (1 to 10)
		if(PlayerPrefs.HasKey("settings_sensitivity"))
		{
			// Dividing by 10.0f is float division. A setting of 10 gives 1.5, 5 gives 1.0, and 1
			// gives 0.6.
			touchSensitivity = Mathf.Lerp(0.5f, 1.5f, PlayerPrefs.GetInt("settings_sensitivity") / 10.0f);
		}
	}

	void OnEnable()
	{
		if(m_player != null)
		{
			ResetBehindPlayer();
		}
	}

	void Start()
	{
		FindPlayer();
	}

	void LateUpdate()
	{
		if(m_player == null)
		{
			FindPlayer();
			if(m_player == null)
			{
				return;
			}
		}

		if(Level_Manager.Instance.gameState == Level_Manager.GameState.Play)
		{
			GetLookInput();
		}
		else
		{
			m_lookFingerId = -1;
		}

		//turn towards the target the player's weapon aims at, unless the player drags the view
		if(hasAutoAimTarget && m_lookFingerId < 0)
		{
			Vector3 dir = autoAimTargetPos - m_player.position;
			dir.y = 0.0f;
			if(dir.sqrMagnitude > 0.0f)
			{
				// Each frame moves a fraction of the remaining angle. At autoAimSpeed 5 and a
				// 0.02-second frame, that is 0.1 of the gap. Pitch is left unchanged.
				Quaternion aimRot = Quaternion.Slerp(Quaternion.Euler(0.0f, m_yaw, 0.0f), Quaternion.LookRotation(dir), autoAimSpeed * Time.deltaTime);
				m_yaw = aimRot.eulerAngles.y;
			}
		}

		Quaternion rot = Quaternion.Euler(m_pitch, m_yaw, 0.0f);
		m_transform.rotation = rot;
		// At pitch 0 and yaw 0 with the defaults, the camera sits at the player's position plus
		// (0, 1.8, -4).
		m_transform.position = m_player.position + Vector3.up * height - rot * Vector3.forward * distance;

		if(m_shakeTimer > 0.0f)
		{
			// The offset range shrinks linearly. With a duration of 0.5 and an amount of 0.2, it
			// is ±0.2 at the start and ±0.1 halfway through. A zero duration never enters this
			// block.
			float amount = m_shakeAmount * m_shakeTimer / m_shakeTime;
			m_transform.position += new Vector3(Random.Range(-amount, amount), Random.Range(-amount, amount), Random.Range(-amount, amount));
			m_shakeTimer -= Time.deltaTime;
		}
	}

//METHODS ---------------------------------
	public void StartShake(float duration, float amount)
	{
		m_shakeTime = duration;
		m_shakeTimer = duration;
		m_shakeAmount = amount;
	}

	//the player may still be inactive when the camera starts
	private void FindPlayer()
	{
		TP_Controller player = FindObjectOfType<TP_Controller>();
		if(player != null)
		{
			m_player = player.transform;
			ResetBehindPlayer();
		}
	}

	private void ResetBehindPlayer()
	{
		m_yaw = m_player.eulerAngles.y;
		m_pitch = 0.0f;
		m_lookFingerId = -1;
	}

	//a touch that begins on the right half of the screen drags the view
	private void GetLookInput()
	{
		for(int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);

			if(touch.phase == TouchPhase.Began)
			{
				// Screen.width / 2 is integer division. Touches on the left half are never taken
				// for looking.
				if(m_lookFingerId < 0 && touch.position.x >= Screen.width / 2)
				{
					m_lookFingerId = touch.fingerId;
					m_lastLookPos = touch.position;
				}
			}
			else if(touch.fingerId == m_lookFingerId)
			{
				if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					m_lookFingerId = -1;
				}
				else
				{
					Vector2 delta = touch.position - m_lastLookPos;
					m_lastLookPos = touch.position;

					// Yaw is not clamped, unlike pitch. A drag across the full width at
					// sensitivity 1 turns the view 180 degrees.
					m_yaw += delta.x / Screen.width * orbitSpeed * touchSensitivity;
					m_pitch = Mathf.Clamp(m_pitch - delta.y / Screen.height * orbitSpeed * touchSensitivity, minPitch, maxPitch);
				}
			}
		}
	}
}
