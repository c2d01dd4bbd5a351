// The Trip level's scenes, built in code from its own scripts as its scene files would hold them.
using System;
using UnityEngine;

public class TripScene
{
	public LevelScene level;
	public Level_Trip_SetGravity gravity;
	public Level_Room room;
	public Level_Trip_EndCutscene endCutscene;
}

public static partial class Scenes
{
	public static Action[] TripScenes()
	{
		return new Action[] { () => Trip() };
	}

	// Zero gravity in one room of guards; clearing it fades into the end cutscene that walks the player out and
	// loads the next level. Its only objective is the end cutscene: nothing completes Level_Trip_GetToExitObjective.
	public static TripScene Trip()
	{
		TripScene trip = new TripScene();
		trip.gravity = Obj("ZeroGravity").AddComponent<Level_Trip_SetGravity>();
		trip.room = Room("Room", new Vector3(0f, 1f, 24f), new Vector3(16f, 2f, 24f),
			EnemySpawner(new Vector3(-5f, 0f, 34f), new Vector3(-3f, 0f, 28f), GuardPrefab()),
			EnemySpawner(new Vector3(5f, 0f, 34f), new Vector3(3f, 0f, 28f), GuardPrefab(), GuardPrefab()));
		trip.endCutscene = Objective<Level_Trip_EndCutscene>("Clear the room and get to the exit", new Vector3(0f, 0f, 44f));
		trip.level = Level(new Level_Objective[] { trip.endCutscene }, new Level_Room[] { trip.room }, new Vector3(0f, 0f, 2f));

		Level_Trip_EndCutscene end = trip.endCutscene;
		end.room = trip.room;
		end.cutsceneCamera = CutsceneCamera("EndCutsceneCamera", new Vector3(6f, 2f, 38f));
		end.cutsceneCameraListener = end.cutsceneCamera.GetComponent<AudioListener>();
		end.cameraPosition = end.cutsceneCamera.transform;
		end.cameraLookTarget = Obj("CameraLookTarget", null, new Vector3(0f, 1f, 46f)).transform;
		end.cutsceneCamera.transform.LookAt(end.cameraLookTarget);
		end.playerStartPos = Obj("PlayerStartPos", null, new Vector3(0f, 0f, 38f)).transform;
		end.playerEndPos = Obj("PlayerEndPos", null, new Vector3(0f, 0f, 50f)).transform;
		end.playerAnimator = trip.level.player.animator;
		end.playerMotor = trip.level.player.motor;
		end.playerController = trip.level.player.controller;
		end.mainCam = trip.level.player.camera;
		end.mainCameraListener = trip.level.player.root.GetComponent<AudioListener>();
		end.skipFillImage = Image("SkipFill", trip.level.hud.manager.transform);
		end.skipText = Text("SkipText", trip.level.hud.manager.transform);
		return trip;
	}
}
