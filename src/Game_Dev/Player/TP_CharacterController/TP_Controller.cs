using UnityEngine;

public class TP_Controller : MonoBehaviour
{
	//PUBLIC MEMBERS ----------------------
	public CharacterController controller;
	public TP_Motor motorScript;
	public Player_WeaponController weaponController;
	[HideInInspector]
	public bool overrideMoveFromCutscene;
	public float stickRadius = 0.15f;		//of the screen height
	public float stickDeadZone = 0.1f;		//of the stick radius

	//MEMBER FIELDS -----------------------
	private TP_Animator m_animator;
	private Player_Targeting m_targeting;
	private Player_Weapon_Melee m_melee;
	private int m_moveFingerId = -1;
	private Vector2 m_moveStartPos;
	private bool m_inControl;

	//MONODEVELOP METHODS ---------------------
	void Awake()
	{
		if(!controller)
		{
			controller = GetComponent<CharacterController>();
		}
		if(!motorScript)
		{
			motorScript = GetComponent<TP_Motor>();
		}
		if(!weaponController)
		{
			weaponController = GetComponent<Player_WeaponController>();
		}
		m_animator = GetComponent<TP_Animator>();
		m_targeting = GetComponent<Player_Targeting>();
		m_melee = GetComponentInChildren<Player_Weapon_Melee>();
	}

	void Update()
	{
		//cutscenes move the player themselves
		if(Level_Manager.Instance.gameState != Level_Manager.GameState.Play || overrideMoveFromCutscene)
		{
			if(m_inControl)
			{
				ReleaseControl();
			}
			return;
		}
		m_inControl = true;

		motorScript.MoveVector = GetMoveInput();
		m_animator.DetermineMoveDirection();
		motorScript.UpdateMotor();

		//a swing lasts its melee clip; an enemy locked within the melee weapon's reach is struck rather than shot
		if(m_animator.InMelee)
		{
			m_melee.attackTime = m_animator.MeleeAnimTime;
		}
		else if(GUI_Ingame_FireButton.Instance.ButtonDown && !weaponController.InSwitch)
		{
			if(m_melee != null && m_targeting.TargetTransform != null && m_targeting.TargetDistance <= m_melee.attackDistance)
			{
				weaponController.currentWeapon.StopFire();
				m_animator.SetMeleeAnimation(true);
			}
			else
			{
				weaponController.currentWeapon.FireWeapon();
			}
		}
		else
		{
			weaponController.currentWeapon.StopFire();
		}
	}

//METHODS ---------------------------------
	//a touch that begins on the left half of the screen is the move stick: its offset from where it began
	private Vector3 GetMoveInput()
	{
		Vector2 input = Vector2.zero;

		for(int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);

			if(touch.phase == TouchPhase.Began)
			{
				if(m_moveFingerId < 0 && touch.position.x < Screen.width / 2)
				{
					m_moveFingerId = touch.fingerId;
					m_moveStartPos = touch.position;
				}
			}
			else if(touch.fingerId == m_moveFingerId)
			{
				if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					m_moveFingerId = -1;
				}
				else
				{
					input = Vector2.ClampMagnitude((touch.position - m_moveStartPos) / (stickRadius * Screen.height), 1.0f);
					if(input.magnitude < stickDeadZone)
					{
						input = Vector2.zero;
					}
				}
			}
		}

		return new Vector3(input.x, 0.0f, input.y);
	}

	//the stick and the fire button are let go when the player stops being in control
	private void ReleaseControl()
	{
		m_inControl = false;
		m_moveFingerId = -1;
		weaponController.currentWeapon.StopFire();

		if(!overrideMoveFromCutscene)
		{
			motorScript.MoveVector = Vector3.zero;
			m_animator.DetermineMoveDirection();
		}
	}
}
