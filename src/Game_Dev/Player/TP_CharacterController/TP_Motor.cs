/*
 * Each UpdateMotor call first turns the body to the camera's yaw, then scales the local move input
 * by the speed for its direction, rotates it into world space, adds a falling vertical speed and
 * moves the CharacterController once by it.
 */
using UnityEngine;

public class TP_Motor : MonoBehaviour
{
	//PUBLIC MEMBERS ----------------------
	public TP_Controller controllerScript;
	public float forwardSpeed = 6.0f;
	public float backwardSpeed = 4.0f;
	public float strafeSpeed = 5.0f;
	public float terminalVelocity = 20.0f;

	//MEMBER FIELDS -----------------------
	private Transform m_transform;
	private float m_verticalVelocity;

	//PROPERTIES --------------------------------
	//the local move input (x strafe, z forward) until UpdateMotor turns it into the world movement
	public Vector3 MoveVector
	{
		get;
		set;
	}

	//MONODEVELOP METHODS ---------------------
	void Awake()
	{
		m_transform = transform;

		if(!controllerScript)
		{
			controllerScript = GetComponent<TP_Controller>();
		}
	}

//METHODS ---------------------------------
	public void UpdateMotor()
	{
		AlignWithCamera();
		ProcessMotion();
	}

	private void AlignWithCamera()
	{
		m_transform.rotation = Quaternion.Euler(0.0f, TP_Camera.Instance.transform.eulerAngles.y, 0.0f);
	}

	private void ProcessMotion()
	{
		Vector3 input = MoveVector;
		input.y = 0.0f;
		if(input.magnitude > 1.0f)
		{
			input = input.normalized;
		}

		input.x *= strafeSpeed;
		input.z *= input.z > 0.0f ? forwardSpeed : backwardSpeed;

		Vector3 move = m_transform.TransformDirection(input);

		//gravity
		if(controllerScript.controller.isGrounded && m_verticalVelocity < -1.0f)
		{
			// A grounded fall speed is held at -1 so it stops building while standing, yet still
			// pushes the controller down each frame so isGrounded stays true.
			m_verticalVelocity = -1.0f;
		}
		if(m_verticalVelocity > -terminalVelocity)
		{
			m_verticalVelocity += Physics.gravity.y * Time.deltaTime;
		}
		move.y = m_verticalVelocity;

		// MoveVector is overwritten with the world velocity, so fresh input must be set before the
		// next UpdateMotor.
		MoveVector = move;
		controllerScript.controller.Move(MoveVector * Time.deltaTime);
	}
}
