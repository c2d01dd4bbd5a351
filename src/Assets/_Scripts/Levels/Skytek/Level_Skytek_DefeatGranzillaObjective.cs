/*
 * While active, this objective moves its own transform onto Granzilla every frame. Activating it
 * plays the Granzilla spawner's cutscene, and completing it plays the end cutscene.
 */
using UnityEngine;

public class Level_Skytek_DefeatGranzillaObjective : Level_Objective
{
	public Level_Skytek_GranzillaSpawner granzillaCutscene;
	public Level_Skytek_EndCutscene endCutscene;
	public Transform granzillaTransform;

	Transform m_transform;

	protected override void Awake()
	{
		m_transform = transform;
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
		if (m_active)
		{
			m_transform.position = granzillaTransform.position;
		}
	}

	public override void SetActive()
	{
		base.SetActive();

		m_active = true;
		m_complete = false;

		granzillaCutscene.PlayCutscene();
	}

	public override void SetComplete()
	{
		base.SetComplete();

		m_active = false;
		m_complete = true;

		endCutscene.PlayCutscene();
	}
}
