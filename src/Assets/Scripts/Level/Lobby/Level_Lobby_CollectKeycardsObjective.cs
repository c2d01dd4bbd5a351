/*
 * Objective to collect keycards that killed enemies drop. SetActive parents each card to the enemy
 * at the same index and subscribes to kill and pickup events. Each kill drops the next card that
 * has not yet dropped, and each pickup updates a "collected/total" counter, completing the
 * objective when every card is taken. Before the objective icon shows a path, the objective moves
 * itself to the card nearest the player by NavMesh path.
 */
using UnityEngine;

public class Level_Lobby_CollectKeycardsObjective : Level_Objective 
{
	public Level_Lobby_Keycard[] keycards;
	public Enemy_Health_Base[] enemies;

	private int m_keycardsCollected = 0;
	private Transform m_player;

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
		if(m_active && !m_complete)
		{
            // Unsubscribes only while still active and incomplete, because SetComplete has already
            // removed the handler otherwise.
            GUI_Ingame_ObjectiveIcon.onPreShowPath -= HandlePreShowPath;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	protected override void Start()
	{
		base.Start();
		for(int i=0; i<keycards.Length; ++i)
		{
			keycards[i].gameObject.SetActive(false);
		}
		// Player_Health.Instance must exist by Start.
		m_player = Player_Health.Instance.transform;
	}

	protected override void Update()
	{
		base.Update();
	}

	public override void SetActive()
	{
		m_active = true;
		m_complete = false;
        m_keycardsCollected = 0;
		for(int i=0; i<enemies.Length; ++i)
		{
			enemies[i].onKilled += DropKeycard;
		}
		for(int i=0; i<keycards.Length; ++i)
		{
			// Cards are matched to enemies by index, so enemies needs at least as many entries as
			// keycards. A card that has not dropped follows its enemy as a child.
			keycards[i].transform.position = enemies[i].transform.position;
			keycards[i].transform.parent = enemies[i].transform;
			keycards[i].onPickup += HandleKeycardPickup;
		}
        GUI_Ingame_ObjectiveIcon.onPreShowPath += HandlePreShowPath;
		// With objectiveText "Keycards" and three cards, this shows "Keycards 0/3".
		Level_Manager.Instance.objectiveGUI.SetText(objectiveText + " " + m_keycardsCollected + "/" + keycards.Length);
	}

	public override void SetComplete()
	{
		m_active = false;
		m_complete = true;
		for(int i=0; i<enemies.Length; ++i)
		{
			enemies[i].onKilled -= DropKeycard;
		}
		for(int i=0; i<keycards.Length; ++i)
		{
			keycards[i].onPickup -= HandleKeycardPickup;
		}
        GUI_Ingame_ObjectiveIcon.onPreShowPath -= HandlePreShowPath;
	}

	private void DropKeycard(Enemy_Health_Base healthScript)
	{
		// Which card drops is not tied to the enemy killed. The first card that has not dropped is
		// placed at the dead enemy's position.
		for(int i=0; i<keycards.Length; ++i)
		{
			if(!keycards[i].Spawned)
			{
				keycards[i].transform.parent = null;
				keycards[i].gameObject.SetActive(true);
				keycards[i].Spawn(healthScript.transform.position);
				break;
			}
		}
	}

    private Vector3 FindObjectivePosition()
    {
        NavMeshPath[] paths = new NavMeshPath[keycards.Length];
        float[] pathLength = new float[keycards.Length];
		float shortestPath = float.MaxValue;
        Vector3 objectivePos = transform.position;

        Vector3 playerPos = m_player.position;
		NavMeshHit hit;
		// Positions are snapped onto the NavMesh within 10 units so path finding can start and end
		// there. Otherwise the raw position is used.
		if(NavMesh.SamplePosition(m_player.position, out hit, 10f, int.MaxValue))
		{
			playerPos = hit.position;
        }

		for(int i=0; i<paths.Length; ++i)
        {
            pathLength[i] = float.MaxValue;
			// Cards already picked up (dropped and now inactive) are skipped. Cards that have not
			// dropped still count, so the path can lead to an enemy carrying one.
			if(keycards[i].Spawned && !keycards[i].gameObject.activeInHierarchy)
			{
				continue;
			}
			
            paths[i] = new NavMeshPath();
			Vector3 keycardPos = keycards[i].transform.position;
			if(NavMesh.SamplePosition(keycards[i].transform.position, out hit, 10f, int.MaxValue))
			{
				keycardPos = hit.position;
			}
			
			if(NavMesh.CalculatePath(playerPos, keycardPos, int.MaxValue, paths[i]))
			{
				// Length is measured from the player's actual position to the first corner, then
				// along each corner-to-corner segment.
				pathLength[i] = Vector3.Distance(m_player.position, paths[i].corners[0]);
				
				if(paths[i].corners.Length>1)
				{
					for(int k=1; k<paths[i].corners.Length; k++)
					{
						pathLength[i] += Vector3.Distance(paths[i].corners[k-1], paths[i].corners[k]);
					}
				}
			}
		}

        for(int i=0; i<keycards.Length; ++i)
        {
            // Entries whose path failed keep float.MaxValue and are never picked. If none qualify,
            // the objective keeps its own position.
            if(paths[i] != null && pathLength[i] < shortestPath)
            {
                shortestPath = pathLength[i];
                objectivePos = keycards[i].transform.position;
            }
        }

        return objectivePos;
    }

    private void HandlePreShowPath()
    {
        transform.position = FindObjectivePosition();
    }

	private void HandleKeycardPickup()
	{
		m_keycardsCollected++;
		Level_Manager.Instance.objectiveGUI.SetText(objectiveText + " " + m_keycardsCollected + "/" + keycards.Length);
		// Uses >= so a count past the total still completes the objective.
		if(m_keycardsCollected >= keycards.Length)
		{
			SetComplete();
			Level_Manager.Instance.SetNextObjective();
		}
	}
}
