/*
 * Runs the production line objective. Once it is active and the player reaches the trigger, every
 * line is reset and the platforms raised. Damaging a line then sends out its repairmen in stages.
 * Each line owns a consecutive block of repairmen, queued by health thresholds and released two
 * seconds apart through a spawner door. A killed repairman returns after a random delay while his
 * line still stands. The objective completes when all lines are destroyed and the room is cleared,
 * in either order; a player respawn stops spawning and resets lines, repairmen and platforms.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Level_Factory_ProductionLineObjective : Level_Objective 
{
    public Level_Factory_ProductionLine[] productionLines;
    public Enemy_Repairman_Controller[] repairmen;

    public Level_Room room;
    public Level_Factory_MovingPlatform platformController;
    public Collider objectiveTrigger;

    public Animator spawnerDoorAnimator;
    
    private int m_destroyedProductionLines;
    private int m_repairmenPerLine;
    private Queue<Enemy_Repairman_Controller> m_spawnQueue;
    private int m_enemiesToSpawn;
    private Transform m_player;
    
    // Unity callbacks
    protected override void Awake()
    {
        // Integer division splits the repairmen into blocks in array order. For example, 6
        // repairmen over 3 lines gives 2 each: indices 0–1, 2–3 and 4–5. Any remainder at the end
        // of the array is never assigned.
        m_repairmenPerLine = repairmen.Length / productionLines.Length;
    }

    protected override void OnEnable()
    {                
        for (int i = 0; i < productionLines.Length; ++i)
        {
            productionLines[i].onDestroyed += HandleLineDestroyed;
            productionLines[i].onDamaged += HandleLineDamaged;
            productionLines[i].onRepaired += HandleLineRepaired;
        }

        Player_Health.onPlayerRespawn += HandlePlayerRespawn;
    }

    protected override void OnDisable()
    {        
        for (int i = 0; i < productionLines.Length; ++i)
        {
            if (productionLines[i] != null)
            {
                productionLines[i].onDestroyed -= HandleLineDestroyed;
                productionLines[i].onDamaged -= HandleLineDamaged;
                productionLines[i].onRepaired -= HandleLineRepaired;

                // Disabled lines ignore damage in SetDamage.
                productionLines[i].enabled = false;
            }
        }

        Player_Health.onPlayerRespawn -= HandlePlayerRespawn;
        // SetActive attaches this handler, so it is removed here as well as in SetComplete.
        GUI_Ingame_ObjectiveIcon.onPreShowPath -= HandlePreShowPath;
    }

    protected override void OnDestroy()
    {
    }

    protected override void Start()
    {
        // initialize the objective
        if (!m_active)
        {
            // An inactive objective keeps its trigger off until SetActive; one that is already
            // active at start lowers the platforms immediately.
            objectiveTrigger.enabled = false;
        }
        else
        {
            platformController.MovePlatformsDown();
        }

        for (int i = 0; i < productionLines.Length; ++i)
        {
            // Every line starts disabled, so damage is ignored until HandleTriggerEnter enables
            // and initializes it.
            productionLines[i].enabled = false;
        }

        for (int i = 0; i < repairmen.Length; ++i)
        {
            // Repairmen are added to the room's enemy and health lists without duplicates, then
            // despawned so that none is present until damage queues them.
            if (!room.EnemyList.Contains(repairmen[i]))
            {
                room.EnemyList.Add(repairmen[i]);
            }

            if (!room.HealthList.Contains(repairmen[i].healthScript))
            {
                room.HealthList.Add(repairmen[i].healthScript);
            }

            repairmen[i].Despawn();
        }

        // Cached for the navmesh search in FindObjectivePosition; Player_Health.Instance must
        // exist by Start.
        m_player = Player_Health.Instance.transform;
    }

    public override void SetActive()
    {
        m_active = true;
        m_complete = false;
        objectiveTrigger.enabled = true;

        // HandleLineDamaged uses this queue, so it must exist before any line is damaged.
        m_spawnQueue = new Queue<Enemy_Repairman_Controller>();
        
        // listen to all repairmens spawn events
        for (int i = 0; i < repairmen.Length; ++i)
        {
            ((Enemy_Repairman_Health)repairmen[i].healthScript).onKilled += HandleRepairmanKilled;
            repairmen[i].onSpawnComplete += HandleRepairmanSpawnComplete;
        }

        if (!platformController.PlatformDown)
        {
            platformController.MovePlatformsDown();
        }

        GUI_Ingame_ObjectiveIcon.onPreShowPath += HandlePreShowPath;

        // Completion comes through whichever happens second: the last line falling
        // (HandleLineDestroyed) or the room clearing (HandleRoomCleared).
        Level_Manager.Instance.onRoomCleared += HandleRoomCleared;
    }

    public override void SetComplete()
    {
        // unregister from all enemy repairmen
        if (m_active)
        {
            for (int i = 0; i < repairmen.Length; ++i)
            {
                ((Enemy_Repairman_Health)repairmen[i].healthScript).onKilled -= HandleRepairmanKilled;
                repairmen[i].onSpawnComplete -= HandleRepairmanSpawnComplete;
            }

            GUI_Ingame_ObjectiveIcon.onPreShowPath -= HandlePreShowPath;

            Level_Manager.Instance.onRoomCleared -= HandleRoomCleared;
        }
        else
        {
            for (int i = 0; i < productionLines.Length; ++i)
            {
                productionLines[i].Disable();
            }
        }

        objectiveTrigger.enabled = false;
        m_active = false;
        m_complete = true;
    }

    public void HandleTriggerEnter()
    {
        // initialize all production lines
        for (int i = 0; i < productionLines.Length; ++i)
        {
            productionLines[i].enabled = true;
            productionLines[i].Init();
        }

        // check if elevator should come up
        if (platformController.PlatformDown)
        {
            platformController.MovePlatformsUp();
            platformController.SetEnabled(false);
        }

        // Turning the trigger off makes this run once per attempt; HandlePlayerRespawn turns it
        // back on.
        objectiveTrigger.enabled = false;       
    }

    void HandleLineDestroyed(Level_Factory_ProductionLine line)
    {
        // SetDamage ignores destroyed lines, so each line is counted once and the count reaches
        // productionLines.Length only when every line is down.
        m_destroyedProductionLines++;

        // production line all destroyed, despawn the enemies
        if (m_destroyedProductionLines >= productionLines.Length)
        {
            for (int i = 0; i < repairmen.Length; ++i)
            {
                // kill all the repairman
                if (repairmen[i].Spawned)
                {
                    repairmen[i].Despawn();
                }
            }

            // If the room is not cleared yet, HandleRoomCleared completes the objective later.
            if (room.cleared)
            {
                SetComplete();
                Level_Manager.Instance.SetNextObjective();
            }           
        }
    }

    void HandleLineDamaged(Level_Factory_ProductionLine line)
    {
        if (line.Destroyed) return;

        // Reset so the count covers only the repairmen queued by this hit.
        m_enemiesToSpawn = 0;

        // With maxHealth 100 and 2 repairmen per line, healthPerMen is 50. Repairman 0 qualifies
        // at any health up to 100, and repairman 1 at 50 or less. firstMan is the start of this
        // line's block, for example 2 for line index 1.
        int healthPerMen = line.maxHealth / m_repairmenPerLine;
        int firstMan = System.Array.IndexOf(productionLines, line) * m_repairmenPerLine;
        for (int i = 0; i < m_repairmenPerLine; ++i)
        {            
            // A repairman already spawned or queued is skipped, so repeated hits never queue him
            // twice. repairPositions needs at least m_repairmenPerLine entries.
            if (line.CurHealth <= line.maxHealth - (i * healthPerMen) && !repairmen[i + firstMan].Spawned && !m_spawnQueue.Contains(repairmen[i + firstMan]))
            {
                repairmen[i + firstMan].repairTarget = line;
                repairmen[i + firstMan].repairPos = line.repairPositions[i].position;

                m_spawnQueue.Enqueue(repairmen[i + firstMan]);
                m_enemiesToSpawn++;
            }
        }

        if (m_enemiesToSpawn > 0)
        {
            // Each hit that queues someone starts another run of this coroutine.
            StartCoroutine(SpawnRepairmenQueue());
        }
    }

    void HandleLineRepaired()
    {
    }

    void HandleRepairmanKilled(Enemy_Health_Base healthScript)
    {
        int index = 0;

        for (int i = 0; i < repairmen.Length; ++i)
        {
            if (repairmen[i].healthScript == healthScript)
            {
                index = i;

                // decide whether this guy should spawn again
                if (repairmen[index].repairTarget.Destroyed)
                {
                    // kill him permanently
                    repairmen[index].Despawn();
                }
                else
                {
                    m_enemiesToSpawn++;
                    // spawn him again after a short wait
                    StartCoroutine(SpawnRepairmanDelayed(repairmen[index], Random.Range(2.0f, 4.0f)));
                }

                break;
            }
        }
    }

    IEnumerator SpawnRepairmenQueue()
    {
        // Opens the door if needed, then releases one queued repairman every two seconds at his
        // own spawner until the queue is empty; HandleRepairmanSpawnComplete closes the door.
        if (!spawnerDoorAnimator.GetBool("open"))
        {
            spawnerDoorAnimator.SetBool("open", true);
        }

        while (m_spawnQueue.Count > 0)
        {
            // spawn the first one
            Enemy_Repairman_Controller enemy = m_spawnQueue.Dequeue();
            enemy.Spawn(enemy.spawner);            
            enemy.gameObject.SetActive(true);

            yield return new WaitForSeconds(2.0f);
        }        
    }

    IEnumerator SpawnRepairmanDelayed(Enemy_Repairman_Controller repairman, float spawnDelay)
    {
        yield return new WaitForSeconds(spawnDelay);

        // A repairman whose repairTarget is null when the delay ends is not respawned.
        if (repairman.repairTarget == null) yield break;

        if (!spawnerDoorAnimator.GetBool("open"))
        {
            spawnerDoorAnimator.SetBool("open", true);
        }

        repairman.Spawn(repairman.spawner);
        repairman.gameObject.SetActive(true);
    }

    void HandleRepairmanSpawnComplete()
    {
        m_enemiesToSpawn--;

        // The door closes only when nothing is queued, no counted spawn is pending and it is open.
        if (m_spawnQueue.Count <= 0 && m_enemiesToSpawn <= 0 && spawnerDoorAnimator.GetBool("open"))
        {
            spawnerDoorAnimator.SetBool("open", false);
        }
    }

    void HandlePlayerRespawn()
    {
        if (m_active)
        {
            // Stopping the coroutines drops queued and delayed spawns before everything is reset.
            // Re-enabling the trigger lets the player start the lines again.
            StopAllCoroutines();
            objectiveTrigger.enabled = true;
            m_destroyedProductionLines = 0;
            m_spawnQueue = new Queue<Enemy_Repairman_Controller>();

            if (!platformController.PlatformDown)
            {
                platformController.MovePlatformsDown();
            }

            for (int i = 0; i < repairmen.Length; ++i)
            {
                repairmen[i].Despawn();
            }

            for (int i = 0; i < productionLines.Length; ++i)
            {
                productionLines[i].Init();
            }
        }
    }

    //event handlers
    void HandleRoomCleared(Level_Room room)
    {
        // check if room that is being cleared is parent
        if (this.room == room && m_destroyedProductionLines >= productionLines.Length)
        {
            SetComplete();
            Level_Manager.Instance.SetNextObjective();            
        }
    }

    // helper functions
    Vector3 FindObjectivePosition()
    {
        // Returns the position of the line with the shortest navmesh route from the player, or
        // this objective's own position if no route is found.
        NavMeshPath[] paths = new NavMeshPath[productionLines.Length];
        float[] distances = new float[productionLines.Length];
        float shortDist = float.MaxValue;

        Vector3 objPos = transform.position;
        Vector3 targetPos;
        Vector3 playerPos = m_player.position;

        NavMeshHit hit;

        // The player's position is snapped to the nearest navmesh point within 10 units on all
        // areas, or kept unchanged if none is found.
        if (NavMesh.SamplePosition(m_player.position, out hit, 10.0f, System.Int32.MaxValue))
        {
            playerPos = hit.position;
        }

        // get required distance for each path
        for (int i = 0; i < paths.Length; ++i)
        {
            distances[i] = float.MaxValue;

            // reject the path if production line is destroyed
            if (productionLines[i].Destroyed && m_destroyedProductionLines < productionLines.Length)
            {
                continue;
            }

            paths[i] = new NavMeshPath();

            targetPos = productionLines[i].transform.position;
            if (NavMesh.SamplePosition(productionLines[i].transform.position, out hit, 10.0f, System.Int32.MaxValue))
            {
                targetPos = hit.position;
            }

            if (NavMesh.CalculatePath(playerPos, targetPos, System.Int32.MaxValue, paths[i]))
            {
                // For corners A, B and C, the length is |player−A| + |A−B| + |B−C|, measured from
                // the player's unsnapped position.
                distances[i] = Vector3.Distance(m_player.position, paths[i].corners[0]);
                // interpolate each corner and calculate distance
                if (paths[i].corners.Length > 1)
                {
                    for (int j = 1; j < paths[i].corners.Length; ++j)
                    {
                        distances[i] += Vector3.Distance(paths[i].corners[j - 1], paths[i].corners[j]);
                    }
                }                
            }
        }

        // select the closest path
        for (int i = 0; i < productionLines.Length; ++i)
        {
            // A line whose path failed keeps float.MaxValue, which never beats the starting
            // shortDist.
            if (paths[i] != null && distances[i] < shortDist)
            {
                shortDist = distances[i];
                objPos = productionLines[i].transform.position;
            }
        }
        
        return objPos;
    }

    //event calls
    void HandlePreShowPath()
    {
        if (!m_active)
        {
            return;
        }
        
        // Runs before the objective icon shows its path, moving this objective's transform to the
        // nearest line found.
        transform.position = FindObjectivePosition();
    }
}
