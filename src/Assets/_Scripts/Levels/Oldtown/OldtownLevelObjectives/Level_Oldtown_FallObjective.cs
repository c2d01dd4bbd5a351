/*
 * Objective that adds nothing to Level_Objective beyond its flags: each lifecycle method forwards
 * to the base class.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_Oldtown_FallObjective : Level_Objective
{
	// Use this for initialization
	protected override void Awake ()
	{
		base.Awake ();
	}

	protected override void OnEnable()
	{
		base.OnEnable ();
	}

	protected override void OnDisable()
	{
		base.OnDisable ();
	}

	protected override void Start ()
	{
		base.Start ();
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}

	protected override void Update ()
	{
		base.Update ();
	}

	public override void SetActive()
	{
		// Both setters write the flags after the base call, so these values hold whatever the base
		// methods set.
		base.SetActive();	
		m_active = true;
		m_complete = false;
	}

	public override void SetComplete()
	{
		base.SetComplete();
		m_active = false;
		m_complete = true;
	}
}
