/*
 * Oldtown version of the fall sequence. The player drops toward a parachute bag, and once the
 * parachute is caught the camera glides to a fixed view, fades out and hands over to the start
 * cutscene. Catching the parachute also completes fallObjective, and a respawn during the fall
 * brings back and resets the falling chopper.
 */
using UnityEngine;

public class Level_Oldtown_FallController : Level_Fall_PlayerController
{
	public Level_Objective fallObjective;
	public Level_Oldtown_StartCutscene startCutscene;
	public Level_Oldtown_FallChopper fallChopper;
	
	protected override void Awake()
	{
		base.Awake();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	// Use this for initialization
	protected override void Start ()
	{
		// Start replaces the base setup: it records the player's fall start pose and hides the
		// fall objects, the parachute and the GUI until EnableFall.
		deathCamera.onDisableCamera += HandlePlayerRespawn;

		m_fallStartPos = playerObject.transform.position;
		m_fallStartRot = playerObject.transform.rotation;

		m_mainCamListener = Player_Health.Instance.GetComponent<AudioListener>();
		m_fallCamListener = fallCamera.GetComponent<AudioListener>();

		fallSource.Stop();
		
		paraObject.SetActive(false);
		
		fallParticles.Stop();
		
		playerObject.SetActive(false);

		paraGuiParent.SetActive(false);

		fallCamera.enabled = false;

		for(int i = 0; i < fallObjects.Length; i++)
		{
			fallObjects[i].SetActive(false);
		}
	}

	// Update is called once per frame
	protected override void Update ()
	{
		if(m_inFall)
		{
			if(!m_hasParachute)
			{
				if(GUI_Ingame_Manager.Instance.GuiEnabled)
				{
					GUI_Ingame_Manager.Instance.ToggleGUI(false);
				}

				playerAnimator.CrossFade(fallAnimation.name);
				playerObject.transform.Translate(-Vector3.up * fallSpeed * Time.deltaTime);
				pivotPoint.transform.Translate(-Vector3.up * fallSpeed * Time.deltaTime);
				followMarker.rectTransform.position = fallCamera.WorldToScreenPoint(paraBag.position);
				// The distance is cast to int, so 12.8 units shows as "12".
				distanceText.text = ((int)Vector3.Distance(playerObject.transform.position, paraBag.position)).ToString();
				HandleInput();
			}
			else
			{
				m_paraLerpTimer -= Time.deltaTime;
				playerAnimator.CrossFade(paraAnimation.name);
				fallCamera.transform.position = Vector3.Lerp(playerObject.transform.position + cameraDistance, paraCamPosition.position, 1f - m_paraLerpTimer/openLerpTime);
				Quaternion look = Quaternion.LookRotation(paraObject.transform.position - fallCamera.transform.position);
				fallCamera.transform.rotation = Quaternion.Slerp(fallCamera.transform.rotation, look, 1f - m_paraLerpTimer/openLerpTime);


				// The fade starts once the remaining glide time drops to cameraFade.fadeOutTime,
				// which leaves the fade that many seconds before the timer reaches 0.
				if(m_paraLerpTimer <= cameraFade.fadeOutTime)
				{
					cameraFade.StartFadeOut();
				}
				if(m_paraLerpTimer <= 0)
				{
					DisableFall();
					startCutscene.PlayCutscene();
				}
			}
		}
	}

	protected override void HandleInput()
	{
		base.HandleInput();
	}

	public override void EnableFall()
	{
		// With skipFall set, the whole drop is skipped and the start cutscene plays at once.
		if(skipFall)
		{
			paraGuiParent.SetActive(false);
			DisableFall();
			startCutscene.PlayCutscene();
		}
		else
		{
			base.EnableFall();
		}
	}

	public override void DisableFall()
	{
		base.DisableFall();
	}

	public override void OnCatchParachute()
	{
		base.OnCatchParachute();
		fallObjective.SetComplete();
		Level_Manager.Instance.SetNextObjective();
	}

	public override void KillPlayer(Vector3 contactPoint, Vector3 contactNormal)
	{
		base.KillPlayer(contactPoint, contactNormal);
	}

	protected override void HandlePlayerRespawn()
	{
		base.HandlePlayerRespawn();
		// The fall chopper deactivates itself near its target, so it is reactivated and reset when
		// the player respawns mid-fall.
		if(m_inFall)
		{
			fallChopper.gameObject.SetActive(true);
			fallChopper.Reset();
		}
	}
}
