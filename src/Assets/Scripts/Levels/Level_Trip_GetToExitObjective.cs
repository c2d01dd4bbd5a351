/*
 * An exit objective that does nothing of its own: each lifecycle method forwards to
 * Level_Objective, and SetActive and SetComplete only set the active and complete flags, so
 * nothing in this class calls SetComplete.
 */
using UnityEngine;

public class Level_Trip_GetToExitObjective : Level_Objective
{
	protected override void Awake ()
	{
		base.Awake ();
	}
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
	}
	
	protected override void OnDisable ()
	{
		base.OnDisable ();
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}
	
	protected override void Start ()
	{
		base.Start ();
	}
	
	protected override void Update ()
	{
		base.Update ();
	}

	public override void SetActive()
	{
		base.SetActive();
		
		m_active = true;
		m_complete = false;
	}
	
	public override void SetComplete ()
	{
		base.SetComplete ();
		
		m_active = false;
		m_complete = true;
	}
}
