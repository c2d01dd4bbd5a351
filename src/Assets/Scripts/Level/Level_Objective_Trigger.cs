/*
 * Completes the objective when a collider tagged Player enters while the objective is active and
 * incomplete, then asks Level_Manager to move to the next objective.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class Level_Objective_Trigger : Level_Objective 
{
	protected override void Awake()
	{
	}

	protected override void OnEnable()
	{
	}

	protected override void OnDisable()
	{
	}

	protected override void OnDestroy()
	{
	}

	protected override void Start()
	{
	}

	protected override void Update()
	{
	}

    public void OnTriggerEnter(Collider other)
	{
		if(m_active && !m_complete && other.CompareTag("Player"))
		{
			// SetComplete runs first, so the flags already block re-entry before the next
			// objective is set up.
			SetComplete();
            Level_Manager.Instance.SetNextObjective();
		}
	}

    public override void SetActive()
    {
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
