/*
 * Runs an objective that completes only when every acid sprinkler has reported activation and
 * every listed room is cleared. Start keeps the sprinklers off until the objective is active and
 * the moving platforms off until it is complete. SetActive enables the sprinklers and subscribes
 * to the path-display and room-cleared events. Both the sprinkler and room handlers recheck the
 * same two conditions, since either can finish last. Completion turns the moving platforms on,
 * deactivates every sprinkler's bots and hands over to the next objective.
 */
using UnityEngine;

public class Level_Factory_BotStorageObjective : Level_Objective
{
    public Level_Factory_AcidSprinkler[] sprinklers;
    public Level_Room[] rooms;
    public Level_Factory_MovingPlatform movingPlatforms;

    /// <summary>
    /// Counts onActivated events and is not reset in SetActive.
    /// </summary>
    private int m_activatedSprinklerCount;
    private Transform m_player;

#region MonoBehaviour

    protected override void Awake()
    {

    }

    protected override void OnEnable()
    {
        for(int i = 0; i < sprinklers.Length; i++)
        {
            sprinklers[i].onActivated += HandleSprinklerActivated;
        }
    }

    protected override void OnDisable()
    {
        for(int i = 0; i < sprinklers.Length; i++)
        {
            sprinklers[i].onActivated -= HandleSprinklerActivated;
        }

        if (m_active && !m_complete)
        {
            GUI_Ingame_ObjectiveIcon.onPreShowPath -= HandlePreShowPath;
        }
    }

    protected override void OnDestroy()
    {

    }

    protected override void Start()
    {
        if(!m_active)
        {
            for (int i = 0; i < sprinklers.Length; i++)
            {
                sprinklers[i].enabled = false;
            }
        }

        // The platforms stay off until the objective completes.
        if(!m_complete)
        {
            movingPlatforms.enabled = false;
            movingPlatforms.SetEnabled(false);
        }

        m_player = Player_Health.Instance.transform;
    }

#endregion

#region Objective Methods

    public override void SetActive()
    {
        m_active = true;
        m_complete = false;

        for(int i = 0; i < sprinklers.Length; i++)
        {
            sprinklers[i].enabled = true;
        }

        GUI_Ingame_ObjectiveIcon.onPreShowPath += HandlePreShowPath;
        Level_Manager.Instance.onRoomCleared += HandleRoomCleared;
    }

    public override void SetComplete()
    {
        // Removing the room-cleared handler and switching on the platforms are tied to having been
        // active. On an inactive objective, SetComplete only sets the flags, hides the bots and
        // drops the path handler.
        if (m_active)
        {
            Level_Manager.Instance.onRoomCleared -= HandleRoomCleared;
            movingPlatforms.SetEnabled(true);
            movingPlatforms.enabled = true;
        }

        m_active = false;
        m_complete = true;

        for (int i = 0; i < sprinklers.Length; i++)
        {
            for(int j = 0; j < sprinklers[i].bots.Length; j++)
            {
                sprinklers[i].bots[j].SetActive(false);
            }
        }

        GUI_Ingame_ObjectiveIcon.onPreShowPath -= HandlePreShowPath;
    }

#endregion

    /// <summary>
    /// Returns the position of the sprinkler with the shortest NavMesh path from the player,
    /// looking only at sprinklers not yet activated. Activated or unreachable sprinklers keep
    /// float.MaxValue and cannot win, and this object's position is returned if none qualifies.
    /// Reads sprinklers[0] up front, so the array must not be empty.
    /// </summary>
    private Vector3 FindObjectivePosition()
    {
        NavMeshPath[] paths = new NavMeshPath[sprinklers.Length];
        float[] pathDistances = new float[sprinklers.Length];
        float closestPathDistance = float.MaxValue;

        Vector3 objectivePos = transform.position;
        Vector3 targetPos = sprinklers[0].transform.position;
        Vector3 startPos = m_player.position;

        NavMeshHit sample;
        if(NavMesh.SamplePosition(m_player.position, out sample, 10.0f, int.MaxValue))
        {
            startPos = sample.position;
        }

        for (int i = 0; i < paths.Length; i++)
        {
            pathDistances[i] = float.MaxValue;

            if (sprinklers[i].Activated)
                continue;

            paths[i] = new NavMeshPath();
            targetPos = sprinklers[i].transform.position;
            if (NavMesh.SamplePosition(sprinklers[i].transform.position, out sample, 10.0f, int.MaxValue))
            {
                targetPos = sample.position;
            }
            
            if (NavMesh.CalculatePath(startPos, targetPos, int.MaxValue, paths[i]))
            {
                // Path length is the hop from the unsampled player position to the first corner
                // plus each corner-to-corner leg.
                pathDistances[i] = Vector3.Distance(m_player.position, paths[i].corners[0]);

                if (paths[i].corners.Length > 1)
                {
                    for (int j = 1; j < paths[i].corners.Length; j++)
                    {
                        pathDistances[i] += Vector3.Distance(paths[i].corners[j - 1], paths[i].corners[j]);
                    }
                }
            }
        }

        for (int i = 0; i < sprinklers.Length; i++)
        {
            if (paths[i] != null)
            {
                if (pathDistances[i] < closestPathDistance)
                {
                    closestPathDistance = pathDistances[i];
                    objectivePos = sprinklers[i].transform.position;
                }
            }
        }

        return objectivePos;
    }

    void HandlePreShowPath()
    {
        transform.position = FindObjectivePosition();
    }
    
    void HandleSprinklerActivated()
    {
        m_activatedSprinklerCount++;

        // Rooms left is the number whose cleared flag is false. For example, 3 rooms with 2
        // cleared leave 1, so completion waits even if all sprinklers are done.
        int curRoomsLeft = rooms.Length;

        for (int i = 0; i < rooms.Length; i++)
        {
            if (rooms[i].cleared)
            {
                curRoomsLeft--;
            }
        }

        if (m_activatedSprinklerCount >= sprinklers.Length && curRoomsLeft <= 0)
        {
            SetComplete();
            Level_Manager.Instance.SetNextObjective();
        }
    }

    /// <summary>
    /// With both of 2 sprinklers already activated, clearing the last room makes this handler
    /// complete the objective.
    /// </summary>
    void HandleRoomCleared(Level_Room room)
    {
        int curRoomsLeft = rooms.Length;

        for (int i = 0; i < rooms.Length; i++)
        {
            if (rooms[i].cleared)
            {
                curRoomsLeft--;
            }
        }

        if (m_activatedSprinklerCount >= sprinklers.Length && curRoomsLeft <= 0)
        {
            SetComplete();
            Level_Manager.Instance.SetNextObjective();
        }
    }
}
