/*
 * Reports whether fire is held, either through pointer events on the button or through any live
 * touch inside a screen rectangle; the last instance to wake is the static one.
 */
using UnityEngine;

public class GUI_Ingame_FireButton : MonoBehaviour
{
	//PUBLIC MEMBERS ----------------------
	public Rect screenArea = new Rect(0.75f, 0.0f, 0.25f, 0.4f);

	//MEMBER FIELDS -----------------------
	private bool m_pointerDown;
	private static GUI_Ingame_FireButton g_instance;

	//PROPERTIES --------------------------
	public static GUI_Ingame_FireButton Instance
	{
		get{return g_instance;}
	}
	public bool ButtonDown
	{
		get{return enabled && gameObject.activeInHierarchy && (m_pointerDown || TouchInArea());}
	}

	//MONODEVELOP METHODS -----------------
	void Awake()
	{
		g_instance = this;
	}
	void OnDisable()
	{
		// Clears a press held when the object went inactive, so it does not count as down when the
		// object comes back.
		m_pointerDown = false;
	}

	//METHODS -----------------------------
	public void OnPointerDown()
	{
		m_pointerDown = true;
	}

	public void OnPointerUp()
	{
		m_pointerDown = false;
	}

	private bool TouchInArea()
	{
		Touch[] touches = Input.touches;
		for(int i = 0; i < touches.Length; i++)
		{
			if(touches[i].phase == TouchPhase.Ended || touches[i].phase == TouchPhase.Canceled)
			{
				continue;
			}
			// Scales to 0..1 of the screen so screenArea is a fraction: on a 1000x500 screen a
			// touch at (900,100) becomes (0.9,0.2), inside the default area.
			Vector2 pos = new Vector2(touches[i].position.x / Screen.width, touches[i].position.y / Screen.height);
			if(screenArea.Contains(pos))
			{
				return true;
			}
		}
		return false;
	}
}
