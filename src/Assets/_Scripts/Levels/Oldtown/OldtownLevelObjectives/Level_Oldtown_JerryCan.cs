/*
 * Collectible can that shows the action button while the player stands in its trigger. Pressing
 * the button raises onCollected, marks the can collected and deactivates its object. If the player
 * dies while inside, the button is hidden.
 */
using UnityEngine;

public class Level_Oldtown_JerryCan : MonoBehaviour
{
	public GUI_Ingame_ActionButton actionButton;
	
	public delegate void CollectedEventHandler();
	public event CollectedEventHandler onCollected;

	private bool m_inTrigger;
	private bool m_collected;

	public bool Collected { get { return m_collected; }}

	// Use this for initialization
	void Awake ()
	{
	
	}

	void OnEnable()
	{
		Player_Health.onPlayerKilled += HandlePlayerDeath;
	}

	void OnDisable()
	{
		Player_Health.onPlayerKilled -= HandlePlayerDeath;
	}

	void OnDestroy()
	{
	
	}

	// Use this for initialization
	void Start ()
	{
	
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player")) 
		{
			actionButton.ShowButton(() => {
				HandleActionButtonClicked();
			});
			m_inTrigger = true;
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if (other.CompareTag("Player")) 
		{ 
			m_inTrigger = false;
			actionButton.HideButton ();
		}
	}

	private void HandlePlayerDeath()
	{
		if (m_inTrigger)
		{
			actionButton.HideButton ();
			m_inTrigger = false;
		}
	}

	private void HandleActionButtonClicked()
	{
		// The flag check ignores a click that arrives after the player has left or died, because
		// both of those paths clear the flag.
		if (m_inTrigger)
		{
			actionButton.HideButton();
			// onCollected fires before Collected turns true, so a handler that reads Collected
			// still sees false.
			OnCollected();
			m_inTrigger = false;
			m_collected = true;
			gameObject.SetActive(false);
		}
	}

	private void OnCollected()
	{
		if (onCollected != null)
		{ onCollected(); }
	}
}
