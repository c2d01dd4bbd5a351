// The Lobby level's scenes, built in code from its own scripts as its scene files would hold them.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the lobby's level and the scripted pieces that Lobby wires together, so a caller can reach
/// them once the scene is built.
/// </summary>
public class LobbyScene
{
	public LevelScene level;
	public Level_Lobby_CollectKeycardsObjective keycards;
	public Level_Lobby_TurretObjective turretObjective;
	public Level_Lobby_TurretCutscene turretCutscene;
	public Level_Lobby_GasCutscene gasCutscene;
}

public static partial class Scenes
{
	/// <summary>
	/// A single scene, so RegisterLevels gives the Lobby one build index and its first and last
	/// index are the same.
	/// </summary>
	public static Action[] LobbyScenes()
	{
		return new Action[] { () => Lobby() };
	}

	// The hold-to-skip fill and text a cutscene shows.
	public static Image SkipImage(Hud hud, out Text skipText)
	{
		// Both objects go under the HUD manager's transform; the text comes back through the out
		// parameter so one call gives a cutscene its fill image and its text together.
		skipText = Text("SkipText", hud.manager.transform);
		return Image("SkipFill", hud.manager.transform);
	}

	// The lobby: its guards drop the keycards, the turret hall's generators are destroyed, and the elevator is taken.
	public static LobbyScene Lobby()
	{
		// The guard prefab is made once and instantiated three times below.
		LobbyScene lobby = new LobbyScene();
		GameObject guard = GuardPrefab();
		Level_Room hall = Room("Lobby", new Vector3(0f, 1f, 24f), new Vector3(24f, 2f, 16f));
		Level_Room turretHall = Room("TurretHall", new Vector3(0f, 1f, 52f), new Vector3(30f, 2f, 14f));
		Enemy_Controller_Base[] guards = new Enemy_Controller_Base[3];
		lobby.keycards = Objective<Level_Lobby_CollectKeycardsObjective>("Collect the keycards", new Vector3(0f, 1f, 24f));
		lobby.keycards.saveOnCompleted = true;
		// Sized from guards.Length so that index i of keycards, enemies and guards all refer to
		// the same guard.
		lobby.keycards.keycards = new Level_Lobby_Keycard[guards.Length];
		lobby.keycards.enemies = new Enemy_Health_Base[guards.Length];
		for(int i = 0; i < guards.Length; i++)
		{
			// Guard i stands at x = -6 + 6i (so -6, 0, 6) at z = 28, turned 180 degrees about Y so
			// he faces toward smaller z, where the player spawns at z = 2.
			guards[i] = ((GameObject)UnityEngine.Object.Instantiate(guard, new Vector3(-6f + 6f * i, 0f, 28f), Quaternion.Euler(0f, 180f, 0f))).GetComponent<Enemy_Controller_Base>();
			lobby.keycards.enemies[i] = guards[i].healthScript;
			// The keycard trigger sits where guard i stands at build time; it is not parented to
			// him, so it does not follow him.
			Level_Lobby_Keycard keycard = Trigger<Level_Lobby_Keycard>("Keycard" + i, guards[i].transform.position, new Vector3(1f, 1f, 1f));
			keycard.pickupAudio = Audio(Obj("PickupAudio", keycard.transform));
			lobby.keycards.keycards[i] = keycard;
		}
		// The hall is given the three placed guards directly; its spawner list stays empty.
		hall.nonSpawnableEnemies = guards;

		//the turret hall: the turret rises out of its box in the cutscene; the elevator door opens when its generators are down
		Enemy_Boss_Turret_Controller turret = TurretBoss(turretHall, new Vector3(0f, 6f, 64f), new[] { new Vector3(-8f, 0f, 58f), new Vector3(8f, 0f, 58f) }, new Vector3(12f, 0f, 66f));
		// Every generator that TurretBoss created gets 50 health.
		foreach(Enemy_Boss_Turret_Generator generator in turret.generators)
		{
			generator.maxHealth = 50;
		}
		lobby.turretObjective = Objective<Level_Lobby_TurretObjective>("Destroy the generators", new Vector3(0f, 1f, 48f));
		lobby.turretObjective.turretController = turret;
		// The same animator is passed to the gas cutscene later, so both scripts drive one
		// elevator door.
		lobby.turretObjective.elevatorDoorAnimator = Obj("ElevatorDoor", null, new Vector3(0f, 0f, 76f)).AddComponent<Animator>();
		Level_Objective elevator = ObjectiveTrigger("Take the elevator", new Vector3(0f, 1f, 74f), new Vector3(4f, 2f, 2f));
		// Level receives the objectives in this array order: enter the lobby, keycards,
		// generators, elevator.
		Level_Objective[] objectives = { ObjectiveTrigger("Enter the lobby", new Vector3(0f, 1f, 12f), new Vector3(8f, 2f, 2f)), lobby.keycards, lobby.turretObjective, elevator };

		// The two positions are the level's spawn points; the second, at z = 40, lies between the
		// keycard hall and the turret hall.
		lobby.level = Level(objectives, new[] { hall, turretHall }, new Vector3(0f, 0f, 2f), new Vector3(0f, 0f, 40f));
		LevelScene level = lobby.level;
		// This can only run after Level has returned, because the spawners belong to the
		// LevelScene it builds.
		lobby.keycards.playerSpawner = level.spawners[1];
		// Shared by both SkipImage calls; each call overwrites it, so each cutscene copies it
		// straight after its own call.
		Text skipText;

		lobby.turretCutscene = Obj("TurretCutscene").AddComponent<Level_Lobby_TurretCutscene>();
		lobby.turretObjective.turretCutscene = lobby.turretCutscene;
		lobby.turretCutscene.turretController = turret;
		lobby.turretCutscene.cutsceneCamera = CutsceneCamera("TurretCutsceneCamera", new Vector3(0f, 3f, 50f));
		lobby.turretCutscene.cutsceneCamListener = lobby.turretCutscene.cutsceneCamera.GetComponent<AudioListener>();
		lobby.turretCutscene.mainCam = level.player.camera;
		// The cutscene gets both cameras and both audio listeners, its own and the player's.
		lobby.turretCutscene.mainCamListener = level.player.root.GetComponent<AudioListener>();
		lobby.turretCutscene.boxParent = Obj("TurretBox", null, new Vector3(0f, 5f, 64f));
		lobby.turretCutscene.boxOpenClip = Clip("boxOpen", 1.5f);
		lobby.turretCutscene.boxAnimation = lobby.turretCutscene.boxParent.AddComponent<Animation>();
		// The clip is added under the same name it was created with, "boxOpen".
		lobby.turretCutscene.boxAnimation.AddClip(lobby.turretCutscene.boxOpenClip, "boxOpen");
		lobby.turretCutscene.guiObject = Obj("TurretHint", level.hud.manager.transform);
		lobby.turretCutscene.skipFillImage = SkipImage(level.hud, out skipText);
		lobby.turretCutscene.skipText = skipText;

		//the gas elevator: the droids walk up, face the player and fire a gas grenade into the elevator
		lobby.gasCutscene = Trigger<Level_Lobby_GasCutscene>("GasCutscene", new Vector3(0f, 1f, 74f), new Vector3(4f, 2f, 2f));
		// Short alias for the gas cutscene, which is filled in field by field below.
		Level_Lobby_GasCutscene gas = lobby.gasCutscene;
		gas.cutsceneCamera = CutsceneCamera("GasCutsceneCamera", new Vector3(0f, 3f, 70f));
		gas.cutsceneCameraListener = gas.cutsceneCamera.GetComponent<AudioListener>();
		gas.mainCam = level.player.camera;
		gas.mainCamListener = level.player.root.GetComponent<AudioListener>();
		gas.playerController = level.player.controller;
		gas.playerMotor = level.player.motor;
		gas.playerAnimator = level.player.animator;
		gas.playerEndPos = Obj("PlayerEndPos", null, new Vector3(0f, 0f, 78f)).transform;
		gas.playerLookPos = Obj("PlayerLookPos", null, new Vector3(0f, 1.5f, 70f)).transform;
		// Reuses the door animator created for the turret objective.
		gas.elevatorDoorAnimator = lobby.turretObjective.elevatorDoorAnimator;
		gas.gasParticles = Obj("ElevatorGas", null, new Vector3(0f, 1f, 78f)).AddComponent<ParticleSystem>();
		gas.playerTauntClip = new AudioClip { name = "gasTaunt", length = 2f };
		gas.skipFillImage = SkipImage(level.hud, out skipText);
		gas.skipText = skipText;
		gas.droids = new Level_Lobby_AndroidController[2];
		for(int i = 0; i < gas.droids.Length; i++)
		{
			// Droid 0 starts at x = -6 and droid 1 at x = 6, both at z = 66; their move targets
			// below are at x = -2 and x = 2 at z = 72, just short of the elevator trigger at z =
			// 74.
			GameObject droid = Obj("Android" + i, null, new Vector3(i == 0 ? -6f : 6f, 0f, 66f));
			droid.AddComponent<NavMeshAgent>().speed = 3f;
			Level_Lobby_AndroidController android = droid.AddComponent<Level_Lobby_AndroidController>();
			android.moveTarget = Obj("MoveTarget", null, new Vector3(i == 0 ? -2f : 2f, 0f, 72f)).transform;
			android.player = level.player.root.transform;
			android.aimClip = Clip("aim", 1f);
			android.droidAnimator = droid.AddComponent<Animation>();
			android.droidAnimator.AddClip(android.aimClip, "aim");
			// The muzzle is placed 1.5 up and 0.5 along +z from the droid's world position; the
			// grenade starts at the muzzle and is a child of the droid.
			android.muzzle = Obj("Muzzle", droid.transform, droid.transform.position + new Vector3(0f, 1.5f, 0.5f)).transform;
			android.gasGrenade = Obj("GasGrenade", droid.transform, android.muzzle.position).transform;
			android.gasGrenade.gameObject.AddComponent<Rigidbody>();
			// The grenade is aimed at the player's end position (z = 78), where the elevator gas
			// particles also sit.
			android.grenadeTarget = gas.playerEndPos;
			android.grenadeParticles = Obj("GrenadeGas", android.gasGrenade).AddComponent<ParticleSystem>();
			gas.droids[i] = android;
		}
		// Five states, so five camera points are built below, one per state, in this order.
		Level_Lobby_GasCutscene.DroidState[] states = { Level_Lobby_GasCutscene.DroidState.None, Level_Lobby_GasCutscene.DroidState.Move,
			Level_Lobby_GasCutscene.DroidState.FacePlayer, Level_Lobby_GasCutscene.DroidState.Fire, Level_Lobby_GasCutscene.DroidState.None };
		gas.camPoints = new Level_Lobby_GasCutscene.CameraPoint[states.Length];
		for(int i = 0; i < states.Length; i++)
		{
			gas.camPoints[i] = new Level_Lobby_GasCutscene.CameraPoint();
			// Even points sit at x = 3 and odd points at x = -3; z steps down by one from 80,
			// giving 80, 79, 78, 77 and 76, all at height 2.5.
			gas.camPoints[i].targetPos = Obj("CamPoint" + i, null, new Vector3(i % 2 == 0 ? 3f : -3f, 2.5f, 80f - i)).transform;
			// Points 1 and 3 (the Move and Fire states) look at droid 0; the others look at the
			// player's end position.
			gas.camPoints[i].lookAtPoint = i == 1 || i == 3 ? gas.droids[0].transform : gas.playerEndPos;
			gas.camPoints[i].moveTime = 1f;
			gas.camPoints[i].totalTime = 2f;
			gas.camPoints[i].droidState = states[i];
		}
		return lobby;
	}
}
