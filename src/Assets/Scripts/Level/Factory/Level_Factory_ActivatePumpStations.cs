/*
 * Tracks an objective that is met once every pump station in the array has reported activation.
 * Awake hides the stations and their full jars. SetActive shows the stations and resets the
 * counter. After that, each station's onActivated event raises the count and the on-screen
 * "n/total" text, and the last one completes the objective and asks the level manager for the
 * next. While the objective is active, the objective icon's pre-show-path event moves this object
 * onto the nearest active station by walked NavMesh distance.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_Factory_ActivatePumpStations : Level_Objective
{
    public Level_Factory_PumpStation[] pumpStations;

    /// <summary>
    /// Number of onActivated events received since SetActive. Every event counts, whichever station
    /// sent it.
    /// </summary>
    private int m_pumpsActivated;
    private Transform m_player;

#region MonoBehaviour

    protected override void Awake()
    {
        for (int i = 0; i < pumpStations.Length; i++)
        {
            pumpStations[i].fullJar.SetActive(false);
            pumpStations[i].gameObject.SetActive(false);
        }
    }

    protected override void OnEnable()
    {
        for (int i = 0; i < pumpStations.Length; i++)
        {
            pumpStations[i].onActivated += HandleActivatePumpStation;
        }
    }

    protected override void OnDisable()
    {
        for (int i = 0; i < pumpStations.Length; i++)
        {
            pumpStations[i].onActivated -= HandleActivatePumpStation;
        }

        // The path handler is only subscribed between SetActive and SetComplete, so it is removed
        // here only inside that window.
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
        m_pumpsActivated = 0;
        m_player = Player_Health.Instance.transform;
    }

    protected override void Update()
    {

    }

#endregion

#region Objective Methods

    public override void SetActive()
    {
        m_active = true;
        m_complete = false;

        m_pumpsActivated = 0;

        for (int i = 0; i < pumpStations.Length; i++)
        {
            pumpStations[i].gameObject.SetActive(true);
        }

        GUI_Ingame_ObjectiveIcon.onPreShowPath += HandlePreShowPath;
        // With 3 stations the text starts as the objective text followed by " 0/3".
        Level_Manager.Instance.objectiveGUI.SetText(objectiveText + " " + m_pumpsActivated + "/" + pumpStations.Length);
    }

    public override void SetComplete()
    {
        m_active = false;
        m_complete = true;

        GUI_Ingame_ObjectiveIcon.onPreShowPath -= HandlePreShowPath;
    }

#endregion

    /// <summary>
    /// Sums the NavMesh path length from the player to each active station and returns the position
    /// of the shortest. Inactive or unreachable stations keep float.MaxValue and can never pass the
    /// strict less-than test, so if none qualifies this object's own position is returned. Reads
    /// pumpStations[0] up front, so the array must not be empty.
    /// </summary>
    private Vector3 FindObjectivePosition()
    {
        NavMeshPath[] paths = new NavMeshPath[pumpStations.Length];
        float[] pathDistances = new float[pumpStations.Length];
        float closestPathDistance = float.MaxValue;

        Vector3 objectivePos = transform.position;
        Vector3 targetPos = pumpStations[0].transform.position;
        Vector3 startPos = m_player.position;

        NavMeshHit sample;
        // Snap the start onto the NavMesh within 10 units; if no point is found, the raw player
        // position is used.
        if (NavMesh.SamplePosition(m_player.position, out sample, 10.0f, int.MaxValue))
        {
            startPos = sample.position;
        }

        for (int i = 0; i < paths.Length; i++)
        {
            pathDistances[i] = float.MaxValue;

            if (!pumpStations[i].gameObject.activeInHierarchy)
                continue;                                

            paths[i] = new NavMeshPath();
            targetPos = pumpStations[i].transform.position;
            if (NavMesh.SamplePosition(pumpStations[i].transform.position, out sample, 10.0f, int.MaxValue))
            {
                targetPos = sample.position;
            }

            if (NavMesh.CalculatePath(startPos, targetPos, int.MaxValue, paths[i]))
            {
                // Length is the hop from the unsampled player position to the first corner plus
                // each corner-to-corner leg. For example, a 1 unit hop then legs of 4 and 3 give
                // 8.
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

        for (int i = 0; i < pumpStations.Length; i++)
        {
            if (paths[i] != null)
            {
                if (pathDistances[i] < closestPathDistance)
                {
                    closestPathDistance = pathDistances[i];
                    objectivePos = pumpStations[i].transform.position;
                }
            }
        }

        return objectivePos;
    }

    void HandlePreShowPath()
    {
        transform.position = FindObjectivePosition();
    }

    void HandleActivatePumpStation()
    {
        m_pumpsActivated++;
        Level_Manager.Instance.objectiveGUI.SetText(objectiveText + " " + m_pumpsActivated + "/" + pumpStations.Length);

        // The count reaching the total, e.g. the third event with 3 stations showing "3/3", ends
        // the objective here.
        if (m_pumpsActivated >= pumpStations.Length)
        {
            SetComplete();
            Level_Manager.Instance.SetNextObjective();
        }
    }
}
