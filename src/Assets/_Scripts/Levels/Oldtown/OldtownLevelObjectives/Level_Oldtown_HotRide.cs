/*
 * Lets the player ride a cart once its room is cleared. Entering the trigger shows the action
 * button. Pressing it swaps the main camera and audio listener for the cart's, hides the in-game
 * GUI, plays the cart animation and sets the level state to Chopper. Update ramps the animation
 * speed from 0.1 up to 1 over accelerateTime. Once the clip stops playing, Update reverses every
 * swap and sets the state back to Play.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class Level_Oldtown_HotRide : MonoBehaviour
{
	public GUI_Ingame_ActionButton actionButton;
	public GUI_Ingame_FireButton fireButton;
	public Animation cartAnimator;
	public TP_Camera mainCam;
	public Camera cartCam;
	public GameObject cartPlayerObject;
	public Level_Room room;
	public AudioListener mainCamListener;
	public AudioListener cartCamListener;
	public AudioSource cartAudio;

	/// <summary>
	/// Seconds for the cart animation to ramp from 0.1 to full speed; it divides the timer, so it
	/// must be above zero.
	/// </summary>
	public float accelerateTime;

	private float m_accelerateTimer;
	private bool m_inCart;
	private bool m_inAccelerate;
	/// <summary>
	/// True only while this trigger is showing the action button, so OnTriggerExit hides only a
	/// button it showed.
	/// </summary>
	private bool m_inTrigger;

	// Use this for initialization
	void Awake ()
	{
	
	}

	void OnEnable()
	{
	
	}

	void OnDisable()
	{
		
	}

	void OnDestroy()
	{
	
	}

	// Use this for initialization
	void Start ()
	{
		cartPlayerObject.SetActive(false);
		cartCamListener.enabled = false;
		cartAudio.Stop();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_inCart)
		{
			if (m_inAccelerate)
			{
				if (m_accelerateTimer >= accelerateTime)
				{ m_inAccelerate = false; }
				// Example: with accelerateTime 2 and 1 second elapsed, the speed is Lerp(0.1, 1,
				// 0.5) = 0.55; the last step may run slightly past 1 before the flag clears.
				cartAnimator[cartAnimator.clip.name].speed = Mathf.Lerp(0.1f, 1f, m_accelerateTimer / accelerateTime);
				m_accelerateTimer += Time.deltaTime;
			}

			// The clip no longer playing marks the end of the ride; every camera, listener, GUI
			// and state change made in HandleActionButtonClicked is undone here.
			if (!cartAnimator.IsPlaying(cartAnimator.clip.name))
			{ 
				m_inCart = false;
				m_inAccelerate = false;
				GUI_Ingame_Manager.Instance.ToggleGUI(true);
				fireButton.gameObject.SetActive(true);
				cartCam.enabled = false;
				mainCam.enabled = true;
				mainCam.cam.enabled = true;
				mainCamListener.enabled = true;
				cartAudio.Stop();
				cartPlayerObject.SetActive(false);
				cartCamListener.enabled = false;
				mainCamListener.enabled = true;
				Level_Manager.Instance.gameState = Level_Manager.GameState.Play;
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		// No button is offered while a ride is running or before the room's enemies are cleared.
		if (other.CompareTag("Player") && !m_inCart && room.cleared)
		{
			actionButton.ShowButton(() => {
				HandleActionButtonClicked();
			});
			m_inTrigger = true;
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if (other.CompareTag("Player") && !m_inCart && m_inTrigger)
		{ 
			actionButton.HideButton();
			m_inTrigger = false;
		}
	}

	private void HandleActionButtonClicked()
	{
		actionButton.HideButton();
		fireButton.gameObject.SetActive(false);
		GUI_Ingame_Manager.Instance.ToggleGUI(false);
		m_inTrigger = false;
		mainCam.enabled = false;
		mainCam.cam.enabled = false;
		mainCamListener.enabled = false;
		cartCam.enabled = true;
		mainCamListener.enabled = false;
		cartCamListener.enabled = true;
		cartPlayerObject.SetActive(true);
		m_inCart = true;
		m_inAccelerate = true;
		m_accelerateTimer = 0f;
		cartAnimator[cartAnimator.clip.name].speed = 0.1f;
		cartAnimator.Play();
		cartAudio.Play();
		Level_Manager.Instance.gameState = Level_Manager.GameState.Chopper;
	}
}
