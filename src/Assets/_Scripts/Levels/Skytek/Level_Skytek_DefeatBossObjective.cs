/*
 * Setting the objective active plays the boss entrance cutscene. While the objective is active and
 * not complete, its transform is moved onto the boss each frame, and completing it stops the
 * following.
 */
using UnityEngine;

public class Level_Skytek_DefeatBossObjective : Level_Objective
{
	public Level_Skytek_BossEntranceCutscene entranceCutscene;

	Transform m_transform;

	protected override void Awake()
	{
		m_transform = transform;
	}

	protected override void Update()
	{
		if (m_active && !m_complete)
		{
			m_transform.position = entranceCutscene.bossController.transform.position;
		}
	}

	public override void SetActive()
	{
		base.SetActive();

		m_active = true;
		m_complete = false;

		entranceCutscene.PlayCutscene();
	}

	public override void SetComplete()
	{
		base.SetComplete();

		m_active = false;
		m_complete = true;
	}
}
