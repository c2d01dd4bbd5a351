/*
 * A tutorial objective that plays the granny introduction cutscene when it becomes active and the
 * end cutscene when it is completed. If it is still inactive at Start, it hides the granny object
 * so that granny first appears through the cutscene.
 */
using UnityEngine;

public class Level_Tutorial_DefeatGrannyObjective : Level_Objective
{
	public Level_Tutorial_GrannyCutscene grannyCutscene;
	public Level_Tutorial_EndCutscene endCutscene;

	private void Awake ()
	{
	
	}

	private void OnEnable ()
	{
	
	}
	
	private void OnDisable ()
	{
	
	}

	private void OnDestroy ()
	{
	
	}
	
	private void Start ()
	{
		if (!m_active)
		{
			grannyCutscene.grannyObject.SetActive(false);
		}
	}
	
	private void Update ()
	{
	}

	public override void SetActive ()
	{
		base.SetActive();

		m_active = true;
		m_complete = false;

		grannyCutscene.PlayCutscene();
	}

	public override void SetComplete ()
	{
		base.SetComplete();

		m_active = false;
		m_complete = true;

		endCutscene.PlayCutscene();
	}
}
