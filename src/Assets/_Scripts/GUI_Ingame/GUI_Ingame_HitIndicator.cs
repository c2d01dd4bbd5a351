/*
 * Turns an on-screen arrow toward whoever last hit the player for showTime seconds, re-aiming each
 * frame as the camera turns; a new hit resets both the timer and the target.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUI_Ingame_HitIndicator : MonoBehaviour
{
	//PUBLIC MEMBERS ----------------------
	public Image indicator;
	public float showTime = 1.0f;

	//MEMBER FIELDS -----------------------
	private Vector3 m_attackerPos;
	private float m_showTimer;

	//MONODEVELOP METHODS -----------------
	void Awake()
	{
		indicator.enabled = false;
	}
	void Update()
	{
		if(!indicator.enabled)
		{
			return;
		}

		m_showTimer -= Time.deltaTime;
		if(m_showTimer <= 0.0f)
		{
			indicator.enabled = false;
			return;
		}

		PointAtAttacker();
	}

	//METHODS -----------------------------
	public void ShowIndicator(Vector3 attackerPos)
	{
		m_attackerPos = attackerPos;
		m_showTimer = showTime;
		indicator.enabled = true;
		PointAtAttacker();
	}

	private void PointAtAttacker()
	{
		//angle of the attacker around the camera's view: 0 ahead, positive to the right
		Transform cam = TP_Camera.Instance.transform;
		Vector3 localDir = cam.InverseTransformDirection(m_attackerPos - cam.position);
		float angle = Mathf.Atan2(localDir.x, localDir.z) * Mathf.Rad2Deg;
		// Negated because a positive z rotation turns the arrow counterclockwise: an attacker
		// straight to the right gives 90 degrees and a z rotation of -90.
		indicator.rectTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, -angle);
	}
}
