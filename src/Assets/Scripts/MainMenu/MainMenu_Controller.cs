/*
 * Drives the main menu. Each MenuState links a state to a GUI root, an Animator bool and a camera
 * field of view. Once the opening camera fade-in completes, the Main state shows. ChangeState
 * swaps the animator bools and hides the old GUI. Update blends the field of view across the
 * animator transition, then shows the new GUI and the back button. Escape toggles a quit
 * confirmation panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenu_Controller : MonoBehaviour
{
	public Camera mainCam;
	public Level_CutsceneCamera cameraFade;
	public Animator cameraAnimator;

	public MenuState[] states;

	public GameObject backButtonParent;
	public GameObject quitGameParent;

	private bool m_quitEnabled;

	private Dictionary<State, MenuState> m_states;
	private MenuState m_curState;
	private MenuState m_previousState;

	private float m_curCamFOV;
	private float m_targetCamFOV;

	private bool m_inTransition;

	public enum State
	{
		Main,
		Play,
		Options,
		Credits
	};

	[System.Serializable]
	public class MenuState
	{
		public State state;
		public GameObject guiAnchor;
		/// <summary>
		/// Used as the name of the Animator bool parameter that selects this state's camera
		/// animation.
		/// </summary>
		public string animationHash;
		public float cameraFOV;
	}

	private void Awake ()
	{
		m_states = new Dictionary<State, MenuState>();
		for (int i = 0; i < states.Length; ++i)
		{
			// Dictionary.Add throws on a repeated state, so each State may appear only once in
			// states; every GUI root starts hidden.
			m_states.Add(states[i].state, states[i]);
			states[i].guiAnchor.SetActive(false);
		}	
	}
	
	private void OnEnable ()
	{
		cameraFade.onFadeInComplete += HandleFadeInComplete;
	}
	
	private void OnDisable ()
	{
		cameraFade.onFadeInComplete -= HandleFadeInComplete;
	}
	
	private void OnDestroy ()
	{
	
	}
	
	private void Start ()
	{
		cameraFade.StartFadeIn();
		quitGameParent.SetActive(false);
	}
	
	private void Update ()
	{
		if (cameraAnimator.IsInTransition(0))
		{
			m_inTransition = true;
			float time = cameraAnimator.GetAnimatorTransitionInfo(0).normalizedTime;
			// Blends by the transition's progress: going from a field of view of 40 to 60, halfway
			// through gives 50.
			mainCam.fieldOfView = Mathf.Lerp(m_previousState.cameraFOV, m_curState.cameraFOV, time);
		}

		// On the first frame after the transition ends, the new state's GUI shows; the back button
		// shows only outside Main.
		if (m_inTransition && !cameraAnimator.IsInTransition(0))
		{
			m_inTransition = false;
			m_curState.guiAnchor.SetActive(true);

			if (m_curState.state == State.Main)
			{
				backButtonParent.SetActive(false);
			}
			else
			{
				backButtonParent.SetActive(true);
			}
		}

		// m_curState stays null until the fade-in completes, so Escape does nothing before then.
		if (Input.GetKeyDown(KeyCode.Escape) && m_curState != null)
		{
			if (m_quitEnabled)
			{
				quitGameParent.SetActive(false);
				m_curState.guiAnchor.SetActive(true);
				backButtonParent.SetActive(m_curState.state != State.Main);
				m_quitEnabled = false;
			}
			else
			{
				quitGameParent.SetActive(true);
				m_curState.guiAnchor.SetActive(false);
				backButtonParent.SetActive(false);
				m_quitEnabled = true;

			}
		}
	}

	/// <summary>
	/// Call this only after the fade-in has set m_curState, because the previous state is read
	/// afterwards; a state missing from states makes the lookup throw.
	/// </summary>
	public void ChangeState(State targetState)
	{
		backButtonParent.SetActive(false);
		
		m_previousState = m_curState;
		m_curState = m_states[targetState];

		// Turns the new state's bool on before clearing the old one.
		cameraAnimator.SetBool(m_curState.animationHash, true);
		cameraAnimator.SetBool(m_previousState.animationHash, false);

		m_previousState.guiAnchor.SetActive(false);
	}

	private void HandleFadeInComplete()
	{
		// The first state is applied directly, with no animator transition and no field-of-view
		// blend.
		m_curState = m_states[State.Main];
		mainCam.fieldOfView = m_curState.cameraFOV;
		m_curState.guiAnchor.SetActive(true);
	}

	public void OnQuitOK()
	{
		Application.Quit();
	}

	/// <summary>
	/// Does the same as closing the quit panel with Escape.
	/// </summary>
	public void OnQuitCancel()
	{
		quitGameParent.SetActive(false);
		m_curState.guiAnchor.SetActive(true);
		backButtonParent.SetActive(m_curState.state != State.Main);
		m_quitEnabled = false;
	}
}
