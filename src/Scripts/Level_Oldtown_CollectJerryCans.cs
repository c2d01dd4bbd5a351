/*
 * Objective that hides its jerry cans until activated and counts each can's onCollected event. It
 * shows the count as "text n/total" in the objective GUI, and once all cans are collected it
 * completes itself and advances the level to the next objective. While active it also handles
 * GUI_Ingame_ObjectiveIcon.onPreShowPath by moving its own transform to the uncollected can with
 * the shortest navmesh path from the player.
 */
using UnityEngine;

public class Level_Oldtown_CollectJerryCans : Level_Objective {

    public Level_Oldtown_JerryCan[] jerryCans;
    public AudioSource collectAudio;

    private int m_cansCollected = 0;
    private Transform m_player;

    protected override void Awake() {
        for (int i = 0; i < jerryCans.Length; i++)
            jerryCans[i].gameObject.SetActive(false);
        // Detached so it can be placed at the player's position for each pickup.
        collectAudio.transform.parent = null;
    }
    protected override void OnEnable() {
        for (int i = 0; i < jerryCans.Length; i++)
            jerryCans[i].onCollected += HandleCollectJerryCan;
    }
    protected override void OnDisable() {
        for (int i = 0; i < jerryCans.Length; i++)
            jerryCans[i].onCollected -= HandleCollectJerryCan;

        // This matches the condition under which SetActive subscribed and SetComplete has not yet
        // unsubscribed.
        if (m_active && !m_complete)
            GUI_Ingame_ObjectiveIcon.onPreShowPath -= HandlePreShowPath;
    }
    protected override void OnDestroy() {
    }

    protected override void Start() {
        m_cansCollected = 0;
        m_player = Player_Health.Instance.transform;
    }
    protected override void Update() {

    }
    public override void SetActive() {
        m_active = true;
        m_complete = false;
        for (int i = 0; i < jerryCans.Length; i++)
            jerryCans[i].gameObject.SetActive(true);

        Level_Manager.Instance.objectiveGUI.SetText(objectiveText + " " + m_cansCollected + "/" + jerryCans.Length);
        GUI_Ingame_ObjectiveIcon.onPreShowPath += HandlePreShowPath;
    }
    public override void SetComplete() {
        GUI_Ingame_ObjectiveIcon.onPreShowPath -= HandlePreShowPath;
        m_active = false;
        m_complete = true;
    }

    private void HandleCollectJerryCan() {
        m_cansCollected++;

        Level_Manager.Instance.objectiveGUI.SetText(objectiveText + " " + m_cansCollected + "/" + jerryCans.Length);

        collectAudio.transform.position = m_player.position;
        collectAudio.Play();

        // When the count reaches the number of cans, the objective completes and the level moves
        // on.
        if (m_cansCollected >= jerryCans.Length) {
            SetComplete();
            Level_Manager.Instance.SetNextObjective();
        }
    }

    private Vector3 GetClosestCanPosition () {
        NavMeshPath[] paths = new NavMeshPath[jerryCans.Length];
        float[] pathDistances = new float[jerryCans.Length];

        float leastPathDistance = float.MaxValue;
        Vector3 leastDistanceCanPosition = m_player.position;

        Vector3 updatedPlayerPosition;
        Vector3 updatedCanPosition;
        Vector3 updatedTestDestination = m_player.position;
        NavMeshHit hit;

        // Snaps the player onto the navmesh within 10 units across all areas; if that fails, paths
        // start from the raw player position.
        if (NavMesh.SamplePosition(m_player.position, out hit, 10f, int.MaxValue)) {
            updatedPlayerPosition = hit.position;
            updatedTestDestination = updatedPlayerPosition;
        }

        for(int i = 0; i < paths.Length; i++) { 
            pathDistances[i] = float.MaxValue;
            // Collected cans keep a null path and a MaxValue distance, and the selection loop
            // skips them.
            if (jerryCans[i].Collected)
                continue;
            paths[i] = new NavMeshPath();
            updatedCanPosition = jerryCans[i].transform.position;
            if (NavMesh.SamplePosition(jerryCans[i].transform.position, out hit, 10f, int.MaxValue))
                updatedCanPosition = hit.position;

            if (NavMesh.CalculatePath(updatedTestDestination, updatedCanPosition, int.MaxValue, paths[i])) {
                // Path length runs from the raw player position to the first corner, plus every
                // corner-to-corner segment: corners A, B, C give |P−A| + |A−B| + |B−C|.
                pathDistances[i] = Vector3.Distance(m_player.position, paths[i].corners[0]);
                if (paths[i].corners.Length > 1) {
                    for (int j = 1; j < paths[i].corners.Length; j++)
                        pathDistances[i] += Vector3.Distance(paths[i].corners[j - 1], paths[i].corners[j]);
                }
            }
        }

        for(int i = 0; i < jerryCans.Length; i++) {
            // An uncollected can whose path failed keeps MaxValue, which never beats the starting
            // MaxValue, so it is skipped too. With no reachable can, the player position is
            // returned. The can's own position is returned, not its navmesh-snapped one.
            if (paths[i] != null && pathDistances[i] < leastPathDistance) {
                leastPathDistance = pathDistances[i];
                leastDistanceCanPosition = jerryCans[i].transform.position;
            }
        }

        return leastDistanceCanPosition;
    }

    private void HandlePreShowPath() {
        transform.position = GetClosestCanPosition();
    }
}
