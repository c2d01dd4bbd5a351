// The Factory level's scenes, built in code from its own scripts as its scene files would hold them.
using System;
using UnityEngine;

/// <summary>
/// Builds the Factory level in code and returns a FactoryScene holding references to its main
/// parts. Factory creates the rooms and the level, then the objectives, cutscenes and props, and
/// wires each one to the player, HUD and other pieces. It fills the objectives array in a fixed
/// order at the end. CutsceneBigBoss, PumpStation and Sprinkler build repeated parts. FactoryScenes
/// exposes Factory as the level's only scene action.
/// </summary>
public class FactoryScene
{
	/// <summary>
	/// The LevelScene from Level, which gives the player, HUD and spawners that the objectives and
	/// cutscenes are wired to.
	/// </summary>
	public LevelScene level;
	public Level_Factory_StartCutscene startCutscene;
	public Level_Factory_CollectAcidJars jars;
	public Level_Factory_ActivatePumpStations pumps;
	public Level_Factory_BotStorageObjective botStorage;
	/// <summary>
	/// The two rooms that get guard spawners; the boss arena is a third room that is not kept here.
	/// </summary>
	public Level_Room botStorageRoom, productionHall;
	public Level_Factory_ProductionLineObjective productionLines;
	public Level_Factory_DefeatBossObjective defeatBoss;
	public Level_Factory_FollowBossObjective followBoss;
	public Level_Factory_BossRunCutscene bossRun;
	public Level_Factory_EndCutscene endCutscene;
}

public static partial class Scenes
{
	/// <summary>
	/// One entry per scene. The lambda throws away the FactoryScene that Factory returns, so
	/// running the action only builds the scene.
	/// </summary>
	public static Action[] FactoryScenes()
	{
		return new Action[] { () => Factory() };
	}

	// The big boss as the cutscenes show him: his model's walk clips (and the drone's grab) and the animator that plays them by his rigidbody's velocity.
	public static Enemy_Boss_BigBoss_CutsceneAnimator CutsceneBigBoss(GameObject boss)
	{
		GameObject mesh = Obj("BigBossMesh", boss.transform, boss.transform.position);
		string[] clips = { "idle", "walkForward", "runForward", "walkBackward", "runBackward", "strafeLeft", "strafeRight", "strafeLeftForward", "strafeRightForward" };
		// grab is added beside the move clips but sits outside the loop's nine entries, so it is
		// not a move animation. The arrive cutscene's grab controller later fetches it by name.
		Animation(mesh, clips).AddClip(Clip("grab"), "grab");
		Enemy_Boss_BigBoss_CutsceneAnimator animator = boss.AddComponent<Enemy_Boss_BigBoss_CutsceneAnimator>();
		animator.enemyMeshTransform = mesh.transform;
		animator.moveAnimations = new Enemy_Boss_BigBoss_CutsceneAnimator.MoveAnimation[clips.Length];
		for(int i = 0; i < clips.Length; i++)
		{
			animator.moveAnimations[i] = new Enemy_Boss_BigBoss_CutsceneAnimator.MoveAnimation();
			animator.moveAnimations[i].direction = (Enemy_Boss_BigBoss_CutsceneAnimator.AnimationState)i;
			animator.moveAnimations[i].animClip = mesh.animation.GetClip(clips[i]);
		}
		return animator;
	}

	/// <summary>
	/// A pump station trigger at position with the given reach, plus a FullJar object at the same
	/// position.
	/// </summary>
	static Level_Factory_PumpStation PumpStation(Vector3 position, Vector3 reach)
	{
		Level_Factory_PumpStation pump = Trigger<Level_Factory_PumpStation>("PumpStation", position, reach);
		// With a null parent, FullJar sits at the scene root instead of under the trigger.
		pump.fullJar = Obj("FullJar", null, position);
		return pump;
	}

	// A sprinkler over its bots, set off by burning down its barrel.
	static Level_Factory_AcidSprinkler Sprinkler(Vector3 position, Vector3 barrelPosition)
	{
		Level_Factory_AcidSprinkler sprinkler = Obj("AcidSprinkler", null, position).AddComponent<Level_Factory_AcidSprinkler>();
		ParticleSystem spray = Particles("Spray", sprinkler.transform);
		Audio(spray.gameObject).loop = true;
		sprinkler.sprinklerParticles = new ParticleSystem[] { spray };
		sprinkler.bots = new GameObject[2];
		for(int i = 0; i < 2; i++)
		{
			// With i = 0 and 1, the x offset i * 2 - 1 gives -1 and +1, so the two bots stand side
			// by side 2 units ahead of the sprinkler.
			sprinkler.bots[i] = Obj("Bot", sprinkler.transform, position + new Vector3(i * 2f - 1f, 0f, 2f));
			sprinkler.bots[i].AddComponent<MeshRenderer>();
		}
		BoxCollider box = Box("AcidBarrel", barrelPosition, new Vector3(1f, 1.5f, 1f));
		Level_Factory_AcidSprinklerBarrel barrel = box.gameObject.AddComponent<Level_Factory_AcidSprinklerBarrel>();
		barrel.barrelCollider = box;
		barrel.barrelObject = Obj("BarrelMesh", box.transform, barrelPosition);
		barrel.burningParticles = Particles("Fire", box.transform);
		// Each sprinkler gets exactly one barrel, the one built just above.
		sprinkler.barrels = new Level_Factory_AcidSprinklerBarrel[] { barrel };
		return sprinkler;
	}

	// The factory, along z: the elevator ride in and the acid jars, two pump stations, the bot storage with its sprinklers
	// and guards, the production hall with its lines and repairmen, the lift the boss arrives on, his run to the bunker
	// and the end cutscene at its door that loads the next level.
	public static FactoryScene Factory()
	{
		FactoryScene f = new FactoryScene();
		// Six spawn points along z. The objectives loop at the end picks their spawners by index.
		Vector3[] spawnPoints = { new Vector3(0f, 0f, 4f), new Vector3(0f, 0f, 18f), new Vector3(0f, 0f, 32f), new Vector3(0f, 0f, 57f),
			new Vector3(0f, 0f, 78f), new Vector3(0f, 0f, 110f) };

		//the elevator ride in and the pump stations' objective wake before the manager, whose objective SetActive needs them awake
		f.pumps = Objective<Level_Factory_ActivatePumpStations>("Activate the pump stations", new Vector3(0f, 0f, 24f));
		Level_Factory_StartCutscene start = f.startCutscene = Obj("StartCutscene").AddComponent<Level_Factory_StartCutscene>();
		start.cutsceneCamera = CutsceneCamera("StartCutsceneCamera", new Vector3(2f, 2.5f, 0f));
		start.cameraPosition = start.cutsceneCamera.transform;
		start.cameraLookTarget = Obj("StartCameraLookTarget", null, new Vector3(0f, 1f, 4f)).transform;
		// The camera can only be aimed once the look target on the line above exists.
		start.cutsceneCamera.transform.LookAt(start.cameraLookTarget);
		GameObject elevator = Obj("Elevator", null, new Vector3(0f, 0f, 4f));
		start.elevatorAudio = Audio(elevator, 2f);
		// Each clip is only a named AudioClip with its length set. Move, stop and door last 2, 1
		// and 1.
		start.elevatorMoveClip = new AudioClip { name = "elevatorMove", length = 2f };
		start.elevatorStopClip = new AudioClip { name = "elevatorStop", length = 1f };
		start.elevatorDoorClip = new AudioClip { name = "elevatorDoor", length = 1f };
		start.doorAnimator = Animation(Obj("ElevatorDoor", elevator.transform, new Vector3(0f, 1f, 6f)), "doorOpen");
		start.doorOpenClip = start.doorAnimator.GetClip("doorOpen");
		start.fakePlayer = Obj("FakePlayer", elevator.transform, new Vector3(0f, 0f, 4f));
		start.gasParticles = Particles("Gas", elevator.transform);

		// Each of the two rooms gets a single spawner that releases one plain guard toward its
		// move target.
		f.botStorageRoom = Room("BotStorage", new Vector3(0f, 1f, 45f), new Vector3(20f, 2f, 20f),
			EnemySpawner(new Vector3(6f, 0f, 54f), new Vector3(3f, 0f, 50f), GuardPrefab()));
		f.productionHall = Room("ProductionHall", new Vector3(0f, 1f, 66f), new Vector3(24f, 2f, 20f),
			EnemySpawner(new Vector3(-8f, 0f, 62f), new Vector3(-4f, 0f, 61f), GuardPrefab()));
		Level_Room bossArena = Room("BossArena", new Vector3(0f, 1f, 95f), new Vector3(30f, 2f, 30f));
		// Six empty slots. The loop at the end fills them once every objective exists.
		Level_Objective[] objectives = new Level_Objective[6];
		LevelScene level = f.level = Level(objectives, new Level_Room[] { f.botStorageRoom, f.productionHall, bossArena }, spawnPoints);
		// These fields need the player and HUD that Level creates, so they are set only after the
		// Level call.
		start.playerController = level.player.controller;
		start.mainCam = level.player.camera;
		// The skip image and text are made once here. The boss run and end cutscenes reuse them.
		start.skipFillImage = Image("SkipFill", level.hud.manager.transform);
		start.skipText = Text("SkipText", level.hud.manager.transform);

		//the acid jars at the elevator's door, taken with the action button
		f.jars = Objective<Level_Factory_CollectAcidJars>("Collect the acid jars", new Vector3(0f, 1f, 14f), new Vector3(4f, 2f, 4f));
		f.jars.actionButton = level.hud.actionButton;
		f.jars.startCutscene = start;
		f.jars.jarObjects = new GameObject[] { Obj("AcidJar", f.jars.transform, new Vector3(-1f, 1f, 14f)), Obj("AcidJar", f.jars.transform, new Vector3(1f, 1f, 14f)) };
		f.jars.collectAudio = Audio(Obj("CollectAudio", f.jars.transform));

		//two pump stations, the second one's reach spanning the way to the first
		f.pumps.pumpStations = new Level_Factory_PumpStation[] { PumpStation(new Vector3(0f, 1f, 24f), new Vector3(1.5f, 2f, 1.5f)),
			PumpStation(new Vector3(3f, 1f, 26f), new Vector3(8f, 2f, 10f)) };
		// Both stations share the HUD's single action button.
		foreach(Level_Factory_PumpStation pump in f.pumps.pumpStations)
		{
			pump.actionButton = level.hud.actionButton;
		}

		//the production lines, their repairmen (scene enemies, sent out through the hall's side door) and the trigger that starts them
		f.productionLines = Objective<Level_Factory_ProductionLineObjective>("Destroy the production lines", new Vector3(0f, 0f, 70f));
		Level_Factory_ProductionLineObjective lines = f.productionLines;
		lines.productionLines = new Level_Factory_ProductionLine[] { ProductionLine(new Vector3(-4f, 0f, 70f)), ProductionLine(new Vector3(4f, 0f, 70f)) };
		// The door spawner gets no prefabs. The repairmen below are instantiated directly at its
		// position instead.
		Enemy_Spawner repairDoor = EnemySpawner(new Vector3(10f, 0f, 76f), new Vector3(8f, 0f, 73f));
		GameObject repairmanPrefab = RepairmanPrefab();
		lines.repairmen = new Enemy_Repairman_Controller[2];
		for(int i = 0; i < 2; i++)
		{
			// Both repairmen exist from the start at the door. Setting spawner on each tells them
			// which door they belong to.
			lines.repairmen[i] = ((GameObject)UnityEngine.Object.Instantiate(repairmanPrefab, repairDoor.transform.position, Quaternion.identity)).GetComponent<Enemy_Repairman_Controller>();
			lines.repairmen[i].spawner = repairDoor;
		}
		lines.room = f.productionHall;
		lines.spawnerDoorAnimator = Obj("RepairmenDoor", repairDoor.transform).AddComponent<Animator>();
		// The trigger is 24 wide, as wide as the production hall, and it is 1 deep.
		Level_Factory_ProductionLine_ActivateTrigger trigger = Trigger<Level_Factory_ProductionLine_ActivateTrigger>("ProductionLineTrigger", new Vector3(0f, 1f, 63f), new Vector3(24f, 2f, 1f));
		trigger.productionLineObjective = lines;
		// The objective holds only the trigger's collider, not the trigger component.
		lines.objectiveTrigger = trigger.collider;

		//the boss arrives on the lift (his prefab brings the cutscene and the objective), his cutscene drone grabs him
		f.defeatBoss = FlyingBigBoss(level, bossArena, new Vector3(0f, 4f, 100f), new Vector3(0f, 0f, 128f));
		Level_Factory_BossArriveCutscene arrive = f.defeatBoss.arriveCutscene;
		arrive.cutsceneCamera.transform.LookAt(arrive.bossMoveTarget);
		Enemy_Boss_BigBoss_CutsceneAnimator arriveBoss = CutsceneBigBoss(arrive.cutsceneBossObject);
		Animation(arrive.droneObject, "droneGrab").clip = arrive.droneObject.animation.GetClip("droneGrab");
		Level_Factory_BossArriveCutscene_DroneAnimationController grab = arrive.droneObject.AddComponent<Level_Factory_BossArriveCutscene_DroneAnimationController>();
		grab.droneClip = grab.animation.clip;
		grab.time = 0.5f;
		// This is the boss mesh's Animation from CutsceneBigBoss, which holds the grab clip
		// fetched on the next line.
		grab.bossAnimator = arriveBoss.enemyMeshTransform.animation;
		grab.bossGrabClip = grab.bossAnimator.GetClip("grab");
		grab.bossMixingTransform = Obj("Spine", arriveBoss.enemyMeshTransform, arriveBoss.transform.position + Vector3.up).transform;
		// The hook hangs 2 units under the drone, where the grabbed boss is parented.
		grab.bossDroneParent = Obj("BossHook", arrive.droneObject.transform, arrive.droneObject.transform.position - Vector3.up * 2f).transform;
		grab.bossCutsceneAnimator = arriveBoss;

		//the boss runs: his drone drops him and he runs for the bunker, followed to its door
		f.followBoss = Objective<Level_Factory_FollowBossObjective>("Follow the boss", new Vector3(0f, 0f, 110f));
		f.followBoss.bossController = f.defeatBoss.bossController;
		f.followBoss.runController = f.defeatBoss.runController;
		f.followBoss.platformController = arrive.movingPlatformController;
		// A single component is stored three ways: in the holder, in the cutscene's variable and
		// on the follow objective.
		Level_Factory_BossRunCutscene run = f.bossRun = f.followBoss.bossRunCutscene = Obj("BossRunCutscene").AddComponent<Level_Factory_BossRunCutscene>();
		GameObject runCamera = Obj("BossRunCamera", null, new Vector3(8f, 3f, 104f));
		run.cutsceneCamera = runCamera.AddComponent<Camera>();
		run.cutsceneCamListener = runCamera.AddComponent<AudioListener>();
		// The cutscene switches between its own listener on the run camera and the player's
		// listener.
		run.mainCamListener = level.player.root.GetComponent<AudioListener>();
		run.mainCam = level.player.camera;
		run.bossMoveTarget = Obj("BossRunTarget", null, new Vector3(0f, 0f, 120f)).transform;
		runCamera.transform.LookAt(run.bossMoveTarget);
		run.droneObject = Obj("BossRunDrone", null, new Vector3(0f, 6f, 104f));
		run.droneAnimator = Animation(run.droneObject, "droneDrop");
		run.droneClip = run.droneAnimator.GetClip("droneDrop");
		// The cutscene boss is a child of the drone. It gets a rigidbody without gravity, and
		// CutsceneBigBoss animates it from that rigidbody's velocity.
		run.cutsceneBossObject = Obj("BossRunBigBoss", run.droneObject.transform, new Vector3(0f, 0f, 104f));
		run.cutsceneBossObject.AddComponent<Rigidbody>().useGravity = false;
		Level_Factory_BossRunCutscene_DroneAnimationController drop = run.droneObject.AddComponent<Level_Factory_BossRunCutscene_DroneAnimationController>();
		drop.droneClip = run.droneClip;
		drop.time = 0.5f;
		drop.bossRunCutscene = run;
		drop.bossCutsceneAnimator = CutsceneBigBoss(run.cutsceneBossObject);
		// The drop animator starts disabled, and the boss and drone start inactive. They stay
		// hidden until the run cutscene plays.
		drop.bossCutsceneAnimator.enabled = false;
		drop.bossMixingTransform = drop.bossCutsceneAnimator.enemyMeshTransform;
		run.cutsceneBossObject.SetActive(false);
		run.droneObject.SetActive(false);
		run.skipFillImage = start.skipFillImage;
		run.skipText = start.skipText;

		//the bunker's door where the boss ran: walking into it plays the end cutscene
		f.endCutscene = f.followBoss.endCutscene = Trigger<Level_Factory_EndCutscene>("EndCutscene", new Vector3(0f, 1f, 128f), new Vector3(8f, 2f, 6f));
		Level_Factory_EndCutscene end = f.endCutscene;
		end.cutsceneCamera = CutsceneCamera("EndCutsceneCamera", new Vector3(5f, 3f, 124f));
		end.cutsceneCameraListener = end.cutsceneCamera.GetComponent<AudioListener>();
		end.mainCamera = level.player.camera;
		// The end cutscene gets the player's CharacterController, its start and end positions,
		// animator, motor and controller.
		end.playerCollider = level.player.root.GetComponent<CharacterController>();
		end.doorAnimator = Obj("BunkerDoor", null, new Vector3(0f, 1f, 136f)).AddComponent<Animator>();
		end.playerStartPos = Obj("PlayerStartPos", null, new Vector3(0f, 0f, 129f)).transform;
		end.playerEndPos = Obj("PlayerEndPos", null, new Vector3(0f, 0f, 140f)).transform;
		end.playerAnimator = level.player.animator;
		end.playerMotor = level.player.motor;
		end.playerController = level.player.controller;
		end.playerListener = level.player.root.GetComponent<AudioListener>();
		end.cameraPosition = end.cutsceneCamera.transform;
		// The end camera is aimed at the bunker door.
		end.cameraLookTarget = end.doorAnimator.transform;
		end.skipFillImage = start.skipFillImage;
		end.skipText = start.skipText;

		//the bot storage: its sprinklers set off and its room cleared raise the lift
		f.botStorage = Objective<Level_Factory_BotStorageObjective>("Clear the bot storage", new Vector3(0f, 0f, 46f));
		f.botStorage.sprinklers = new Level_Factory_AcidSprinkler[] { Sprinkler(new Vector3(0f, 3f, 46f), new Vector3(-1.5f, 0.75f, 42f)),
			Sprinkler(new Vector3(5f, 3f, 47f), new Vector3(4f, 0.75f, 43f)) };
		f.botStorage.rooms = new Level_Room[] { f.botStorageRoom };
		f.botStorage.movingPlatforms = arrive.movingPlatformController;
		// The bot storage, production lines and follow objectives all drive the same moving
		// platform controller.
		lines.platformController = arrive.movingPlatformController;

		Level_Objective[] order = { f.jars, f.pumps, f.botStorage, lines, f.defeatBoss, f.followBoss };
		for(int i = 0; i < order.Length; i++)
		{
			objectives[i] = order[i];
			// Every objective saves the game when it is completed.
			objectives[i].saveOnCompleted = true;
			objectives[i].playerSpawner = level.spawners[i < 5 ? i + 1 : 5];
		}
		return f;
	}
}
