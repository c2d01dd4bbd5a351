/*
 * Holds only a reference to a drone waypoint path and has no behaviour.
 */
using UnityEngine;

public class Level_EnemySpawner_Drone : MonoBehaviour {

	//PUBLIC MEMBERS ----------------------
	public Level_DroneWaypointPath waypointPath;
}
