/*
 * Fades a cutscene camera in and out through a full-screen image and raises an event when each
 * fade ends. StartFadeIn turns the camera and a black plane on and fades the plane to clear;
 * StartFadeOut fades the plane to black and then turns the camera off. Update runs whichever fade
 * is active, counting one shared timer down to zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_CutsceneCamera : MonoBehaviour
{
	//DELEGATES/EVENTS --------------------
	public delegate void EventHandler();
	public event EventHandler onFadeInComplete;
	public event EventHandler onFadeOutComplete;

	//PUBLIC MEMBERS ----------------------
	public Camera cam;
	public Image fadePlane;
	public float fadeInTime = 0.3f;
	public float fadeOutTime = 0.3f;

	//MEMBER FIELDS -----------------------
	protected float m_fadeTimer;
	protected bool m_inFadeIn;
	protected bool m_inFadeOut;
	protected bool m_fadedOut;

	//MONODEVELOP METHODS ---------------------
	protected virtual void Awake()
	{
		if(!cam)
		{
			cam = GetComponent<Camera>();
		}
	}

	protected virtual void Update()
	{
		//handle fading in
		if(m_inFadeIn)
		{
			if(m_fadeTimer <= 0f)
			{
				m_inFadeIn = false;
				fadePlane.enabled = false;
				OnFadeInComplete();
			}
			// The timer runs from fadeInTime down to 0, so the plane goes from black to clear; a
			// 0.3 s fade with 0.15 s left is half black.
			fadePlane.color = Color.Lerp(Color.clear, Color.black, m_fadeTimer / fadeInTime);
			m_fadeTimer -= Time.deltaTime;
		}
		//handle fading out
		else if(m_inFadeOut)
		{
			if(m_fadeTimer <= 0f)
			{
				m_inFadeOut = false;
				m_fadedOut = true;
				fadePlane.enabled = false;
				cam.enabled = false;
				OnFadeOutComplete();
			}
			// The ratio is reversed here: with the full fadeOutTime left the plane is clear, and
			// it reaches black as the timer nears 0.
			fadePlane.color = Color.Lerp(Color.black, Color.clear, m_fadeTimer / fadeOutTime);
			m_fadeTimer -= Time.deltaTime;
		}
	}

//METHODS ---------------------------------
	public void StartFadeIn()
	{
		if(!m_inFadeIn)
		{
			m_inFadeIn = true;
			m_inFadeOut = false;
			m_fadedOut = false;
			m_fadeTimer = fadeInTime;

			fadePlane.color = Color.black;
			cam.enabled = true;
			fadePlane.enabled = true;
		}
	}

	//cutscenes call this every frame once they end: a fade out running, or done while the camera stays off, is not restarted
	public void StartFadeOut()
	{
		if(!m_inFadeOut && !(m_fadedOut && !cam.enabled))
		{
			m_inFadeOut = true;
			m_inFadeIn = false;
			m_fadeTimer = fadeOutTime;

			fadePlane.color = Color.clear;
			fadePlane.enabled = true;
		}
	}

	protected void OnFadeInComplete()
	{
		if(onFadeInComplete != null) onFadeInComplete();
	}

	protected void OnFadeOutComplete()
	{
		if(onFadeOutComplete != null) onFadeOutComplete();
	}
}
