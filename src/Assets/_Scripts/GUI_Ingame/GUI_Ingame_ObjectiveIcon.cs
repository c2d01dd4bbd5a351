/*
 * Shows an icon over the current objective for showTime seconds, moving it each frame to follow
 * the objective; just before each showing it raises a static event that every subscriber hears,
 * whichever icon raised it.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUI_Ingame_ObjectiveIcon : MonoBehaviour
{
	//DELEGATES/EVENTS --------------------
	public delegate void EventHandler();
	public static event EventHandler onPreShowPath;

	//PUBLIC MEMBERS ----------------------
	public Image icon;
	public float showTime = 3.0f;

	//MEMBER FIELDS -----------------------
	private float m_showTimer;

	//MONODEVELOP METHODS -----------------
	void Awake()
	{
		icon.enabled = false;
	}
	void Update()
	{
		// Zero or below means hidden, so nothing runs until ShowIcon sets the timer.
		if(m_showTimer <= 0.0f)
		{
			return;
		}

		m_showTimer -= Time.deltaTime;
		if(m_showTimer <= 0.0f)
		{
			icon.enabled = false;
			return;
		}

		PlaceIcon();
	}

	//METHODS -----------------------------
	public void ShowIcon()
	{
		OnPreShowPath();

		m_showTimer = showTime;
		icon.enabled = true;
		PlaceIcon();
	}

	private void PlaceIcon()
	{
		//the current objective's transform marks where it is; kept on screen, behind the camera at the bottom edge
		Vector3 screenPos = TP_Camera.Instance.cam.WorldToScreenPoint(Level_Manager.Instance.CurObjective.transform.position);
		if(screenPos.z < 0.0f)
		{
			// Behind the camera the projected x lands on the wrong side, so it is mirrored: on a
			// 1000-wide screen, 300 becomes 700.
			screenPos.x = Screen.width - screenPos.x;
			screenPos.y = 0.0f;
		}
		screenPos.x = Mathf.Clamp(screenPos.x, 0.0f, Screen.width);
		screenPos.y = Mathf.Clamp(screenPos.y, 0.0f, Screen.height);
		screenPos.z = 0.0f;
		icon.rectTransform.position = screenPos;
	}

	private void OnPreShowPath()
	{
		if(onPreShowPath != null) onPreShowPath();
	}
}
