/*
 * Turns the chopper camera by finger drags, but only while Level_Manager is in the Chopper game
 * state. Yaw and pitch are offsets from the local rotation captured in Awake, clamped to ±maxYaw
 * and to the range minPitch to maxPitch. Only one finger is tracked: the first touch to begin
 * while none is tracked. It is dropped when it ends or is cancelled, when the state leaves
 * Chopper, or when the component is enabled again.
 */
using UnityEngine;

public class Chopper_Camera : MonoBehaviour
{
	//PUBLIC MEMBERS ----------------------
	public float lookSpeed = 90.0f;		//degrees for a drag across the whole screen
	public float maxYaw = 60.0f;
	public float minPitch = -20.0f;
	public float maxPitch = 40.0f;

	//MEMBER FIELDS -----------------------
	private Transform m_transform;
	private Quaternion m_startRotation;
	private float m_yaw;
	private float m_pitch;
	private int m_lookFingerId = -1;
	private Vector2 m_lastLookPos;

	//MONODEVELOP METHODS ---------------------
	void Awake()
	{
		m_transform = transform;
		m_startRotation = m_transform.localRotation;
	}

	void OnEnable()
	{
		m_lookFingerId = -1;
	}

	//the player looks around from the chopper by dragging a finger
	void Update()
	{
		if(Level_Manager.Instance.gameState != Level_Manager.GameState.Chopper)
		{
			m_lookFingerId = -1;
			return;
		}

		for(int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);

			if(touch.phase == TouchPhase.Began)
			{
				if(m_lookFingerId < 0)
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

					// A drag across half the screen width at lookSpeed 90 adds 45 degrees of yaw.
					// Moving a finger up lowers the pitch.
					m_yaw = Mathf.Clamp(m_yaw + delta.x / Screen.width * lookSpeed, -maxYaw, maxYaw);
					m_pitch = Mathf.Clamp(m_pitch - delta.y / Screen.height * lookSpeed, minPitch, maxPitch);
				}
			}
		}

		// The rotation is rebuilt from the start rotation every frame, so the offsets never stack
		// onto the current rotation.
		m_transform.localRotation = m_startRotation * Quaternion.Euler(m_pitch, m_yaw, 0.0f);
	}
}
