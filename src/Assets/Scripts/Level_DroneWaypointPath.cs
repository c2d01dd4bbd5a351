/*
 * Holds an Inspector-set list of waypoints, each paired with a target transform.
 */
using UnityEngine;

public class Level_DroneWaypointPath : MonoBehaviour {

	//NESTED CLASSES --------------------------
	[System.Serializable]
	public class DroneWaypoint
	{
		public Transform waypoint;
		public Transform targetWaypoint;
	}

	//PUBLIC MEMBERS ----------------------
	public DroneWaypoint[] waypoints;
}
