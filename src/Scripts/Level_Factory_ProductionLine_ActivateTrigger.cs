/*
 * Passes the player's entry into this collider to the production line objective, but only while
 * that objective is active; the objective then starts its lines and raises the platforms if they
 * are down.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class Level_Factory_ProductionLine_ActivateTrigger : MonoBehaviour 
{
    public Level_Factory_ProductionLineObjective productionLineObjective;

    // Unity callbacks
    void Awake()
    {
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    void OnDestroy()
    {    
    }

    void Start()
    {
    }

    void Update()
    {
    }

    void OnTriggerEnter(Collider other)
    {
        if (productionLineObjective.Active && other.CompareTag("Player"))
        {
            productionLineObjective.HandleTriggerEnter();
        }
    }
}
