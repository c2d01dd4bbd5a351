/*
 * Objective where the player collects a key from a container once the linked room is cleared.
 * SetActive resets the room and shows the key. HandleRoomCleared then opens the container and
 * enables the trigger, and entering the trigger shows an action button. Pressing that button hides
 * the key, completes the objective and asks Level_Manager for the next one.
 */
using UnityEngine;

public class Level_Oldtown_CollectKeysObjective : Level_Objective
{
	public GUI_Ingame_ActionButton actionButton;
	public Level_Room room;
	public Animation containerDoorAnimator;
	public AnimationClip containerOpenClip;
	public AnimationClip containerCloseClip;
	public GameObject keyObject;
	public AudioSource collectAudio;

	bool m_enabled = false;
	bool m_inTrigger = false;
	
	protected override void Awake()
	{
		// Detached from its parent so its playback no longer depends on the parent's transform or
		// active state.
		collectAudio.transform.parent = null;
	}

	protected override void OnEnable()
	{
		Player_Health.onPlayerKilled += HandlePlayerKilled;
		Level_Manager.Instance.onRoomCleared += HandleRoomCleared;
	}
	
	protected override void OnDisable()
	{
		Player_Health.onPlayerKilled -= HandlePlayerKilled;
		Level_Manager.Instance.onRoomCleared -= HandleRoomCleared;
	}

	protected override void OnDestroy()
	{

	}

	// Use this for initialization
	protected override void Start ()
	{
		if(!m_active)
		{
			keyObject.SetActive(false);
		}
		else if(!room.cleared)
        {
			containerDoorAnimator.Play(containerCloseClip.name);
        }

		m_enabled = false;
	}

    public override void SetActive()
	{
		m_active = true;
		m_complete = false;

		// A room that is already cleared is reset, so it must be cleared again before the key can
		// be taken.
		if(room.cleared)
		{
			room.cleared = false;
			room.ResetRoom();
        }

		keyObject.SetActive(true);
    }

	public override void SetComplete()
	{
		m_active = false;
		m_complete = true;
	}

	void OnTriggerEnter(Collider other)
	{
		// m_enabled stays false until this objective's room is cleared while the objective is
		// active.
		if(other.CompareTag("Player") && m_enabled)
		{
			actionButton.ShowButton(() => { HandleActionButtonClicked(); });

			m_inTrigger = true;
        }
    }

    void OnTriggerExit(Collider other)
	{
		if(other.CompareTag("Player") && m_enabled)
		{
			actionButton.HideButton();

			m_inTrigger = false;
		}
	}

    void HandlePlayerKilled()
    {
		if(m_inTrigger)
		{
			actionButton.HideButton();
			m_inTrigger = false;
		}
	}

	void HandleActionButtonClicked()
	{
		actionButton.HideButton();
		m_enabled = false;
		m_inTrigger = false;
		keyObject.SetActive(false);
		collectAudio.Play();
		SetComplete();
		Level_Manager.Instance.SetNextObjective();
    }

    void HandleRoomCleared(Level_Room room)
	{	
       	if(this.room == room && m_active)
		{	
			m_enabled = true;	
			containerDoorAnimator.Play(containerOpenClip.name);
        }
	}
}
