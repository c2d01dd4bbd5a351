/*
 * Objective at the chopper with two modes chosen by lastObjective. In the normal mode, it waits
 * for the player to enter the trigger and for its room to be cleared, in either order. It then
 * plays the collect cutscene, completes itself and advances the objective. As the last objective,
 * entering the trigger plays the end-of-level cutscene once.
 */
using UnityEngine;

public class Level_Oldtown_EnterChopper : Level_Objective
{
	public Level_Room room;
	public bool lastObjective = false;
	public Level_Oldtown_CollectJerryCansCutscene collectCutscene;
	public Level_Oldtown_EndCutscene endLevelCutscene;

	bool m_collectCutsceneActive = false;
	bool m_endLevelCutsceneActive = false;
	bool m_roomCleared;
	bool m_triggered;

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
	
	protected override void Start()
	{
		base.Start();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	protected override void Update()
	{
		base.Update();
	}
	
	public override void SetActive()
	{
		base.SetActive();
		
		m_active = true;
		m_complete = false;

		if(!lastObjective)
		{
			Level_Manager.Instance.onRoomCleared += HandleRoomCleared;
		}
	}
	
	public override void SetComplete()
	{
		// Unsubscribes only while active, matching the subscription made in SetActive.
		if(m_active)
		{
			if(!lastObjective)
			{
				Level_Manager.Instance.onRoomCleared -= HandleRoomCleared;
			}
		}

		base.SetComplete();
		
		m_active = false;
		m_complete = true;
	}

	void OnTriggerEnter(Collider other)
	{
		if(m_active)
		{
			if(other.CompareTag("Player"))
			{
				if(lastObjective)
				{
					if(!m_endLevelCutsceneActive)
					{
						endLevelCutscene.PlayCutscene();
						m_endLevelCutsceneActive = true;
					}
				}
				else
				{
					m_triggered = true;

					// This branch covers the room being cleared first; HandleRoomCleared covers
					// the player arriving first.
					if(!m_collectCutsceneActive && m_roomCleared)
					{
						collectCutscene.PlayCutscene();
						m_collectCutsceneActive = true;
						SetComplete();
						Level_Manager.Instance.SetNextObjective();
					}
				}			
			}
		}
	}

	void HandleRoomCleared(Level_Room room)
	{	
		if(this.room == room)
		{
			m_roomCleared = true;
			if(m_triggered)
			{
				collectCutscene.PlayCutscene();
				m_collectCutsceneActive = true;
				SetComplete();
				Level_Manager.Instance.SetNextObjective();
			}
		}
	}
}
