// The Oldtown level's scenes, built in code from its own scripts as its scene files would hold them: the seagull crash
// cutscene, the skydive with its steering, seagulls and parachute, the landing cutscene, the crashed chopper and its
// out-of-gas cutscene, the jerry cans, the cart and the keys cutscene, the ghost house keys and the hot ride, the boss
// chopper, and boarding the chopper for the end cutscene.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the Oldtown level entirely in code and keeps every piece it builds in one OldtownScene,
/// which the static oldtown field holds for later input calls. Oldtown() creates the rooms and the
/// jerry can objective, then the level, then each stage in play order, putting its objectives into
/// a seven-slot array by index. Each scripted cutscene component is added to the same object as the
/// Animation whose clip events call it. One skip image and text, the HUD action button and the
/// player's audio listener are shared by several stages. OldtownInput reads the same scene object
/// to print the level's progress when it changes and to hold a touch that steers the skydiver
/// toward the parachute bag.
/// </summary>
public class OldtownScene
{
	/// <summary>
	/// The LevelScene returned by Level; OldtownInput compares its manager with
	/// Level_Manager.Instance to tell whether this scene is the one running.
	/// </summary>
	public LevelScene level;
	public Level_Oldtown_ChopperFallCutscene crashCutscene;
	public Level_Oldtown_FallChopper fallChopper;
	public Level_Oldtown_FallController fall;
	public Level_Fall_DeathTrigger seagull;
	public Level_Fall_OpenParaTrigger paraBag;
	public Level_Oldtown_StartCutscene landingCutscene;
	public Level_Seagull_Audio[] seagulls;
	/// <summary>
	/// One objective type used twice: reachChopper, at the crash site, plays the out-of-gas
	/// cutscene, and boardChopper, marked as the last objective, plays the end cutscene.
	/// </summary>
	public Level_Oldtown_EnterChopper reachChopper, boardChopper;
	public Level_Oldtown_CollectJerryCansCutscene outOfGasCutscene;
	public Level_Oldtown_CollectJerryCans jerryCans;
	public Level_Oldtown_PushCart cart;
	public Level_Oldtown_CollectKeysCutscene keysCutscene;
	public Level_Oldtown_CollectKeysObjective keys;
	public Level_Oldtown_HotRide hotRide;
	/// <summary>
	/// Two ghosts, each with its own pair of waypoints inside the ghost house.
	/// </summary>
	public Level_Oldtown_GhostController[] ghosts;
	public Player_Follower_Controller follower;
	public Level_Oldtown_DroneCutscene droneCutscene;
	public Enemy_Boss_Chopper_Controller boss;
	public Level_Oldtown_KillBossObjective killBoss;
	public Level_Oldtown_KillBossCutscene killBossCutscene;
	public Level_Oldtown_EndCutscene endCutscene;
}

public static partial class Scenes
{
	/// <summary>
	/// The most recent OldtownScene, set on the first line of Oldtown; it stays set after the level
	/// unloads, which is why OldtownInput checks its manager before using it.
	/// </summary>
	public static OldtownScene oldtown;

	public static Action[] OldtownScenes()
	{
		// Oldtown is a single scene, so RegisterLevels gives it one build index, and its first and
		// last index are the same.
		return new Action[] { () => Oldtown() };
	}

	// a player ragdoll for the cutscenes and the fall, copying the given model
	static Player_Ragdoll PlayerRagdoll(string name, Transform owner)
	{
		// The ragdoll object is a child of its owner, so it is placed and moved with the model it
		// copies.
		GameObject go = Obj(name, owner);
		Player_Ragdoll ragdoll = go.AddComponent<Player_Ragdoll>();
		ragdoll.ownerMesh = owner;
		ragdoll.modelMesh = Obj("RagdollMesh", go.transform).transform;
		// The mesh's follow body has gravity turned off, so it only moves when its script moves
		// it.
		ragdoll.followBody = ragdoll.modelMesh.gameObject.AddComponent<Rigidbody>();
		ragdoll.followBody.useGravity = false;
		ragdoll.dieSoundClips = new AudioClip[] { new AudioClip { name = "die" } };
		// Adds the audio source for the die clips; the returned source is not kept.
		Audio(go);
		return ragdoll;
	}

	// gives the clip a length and adds its events (time, function name) that SendMessage to the animation's object
	static Animation ClipEvents(Animation animation, string clip, float length, params object[] timesAndFunctions)
	{
		// Precondition: the clip must already be on the animation, and the extra arguments must
		// come in pairs of a boxed float and a string. A bare int such as 2 fails the float cast,
		// and an odd count leaves the last time without a name at i + 1.
		animation.GetClip(clip).length = length;
		// Steps two at a time: with (0.3f, "PlayNotEnoughAudio", 1.5f, "CloseContainerDoor") the
		// loop runs for i = 0 and i = 2 and adds two events.
		for(int i = 0; i < timesAndFunctions.Length; i += 2)
		{
			animation.GetClip(clip).AddEvent(new AnimationEvent { time = (float)timesAndFunctions[i], functionName = (string)timesAndFunctions[i + 1] });
		}
		return animation;
	}

	public static OldtownScene Oldtown()
	{
		OldtownScene s = oldtown = new OldtownScene();
		// Slots by play order: 0 the fall, 1 reach the chopper, 2 the jerry cans, 3 the cart, 4
		// the keys, 5 the boss, 6 boarding.
		Level_Objective[] objectives = new Level_Objective[7];
		Level_Room crashSite = Room("CrashSite", new Vector3(0f, 1f, 45f), new Vector3(24f, 2f, 30f),
			EnemySpawner(new Vector3(8f, 0f, 56f), new Vector3(5f, 0f, 50f), GuardPrefab()));
		Level_Room gasStation = Room("GasStation", new Vector3(0f, 1f, 112f), new Vector3(24f, 2f, 20f),
			EnemySpawner(new Vector3(-8f, 0f, 120f), new Vector3(-4f, 0f, 116f), GuardPrefab()));
		Level_Room ghostHouse = Room("GhostHouse", new Vector3(0f, 1f, 145f), new Vector3(24f, 2f, 20f),
			EnemySpawner(new Vector3(8f, 0f, 152f), new Vector3(4f, 0f, 148f), GuardPrefab()));
		// The square is the only room built without an enemy spawner; the boss chopper is placed
		// in it.
		Level_Room square = Room("Square", new Vector3(0f, 1f, 78f), new Vector3(24f, 2f, 12f));
		//the jerry cans, each picked up with the action button; built before the level manager, whose Awake shows them on a resumed save
		s.jerryCans = Objective<Level_Oldtown_CollectJerryCans>("Collect the jerry cans", new Vector3(0f, 1f, 70f));
		s.jerryCans.collectAudio = Audio(Obj("CanCollectAudio", s.jerryCans.transform));
		// Three cans, so the array and the input's progress line count 0/3 to 3/3.
		Vector3[] canPositions = { new Vector3(10f, 1f, 70f), new Vector3(-10f, 1f, 80f), new Vector3(0f, 1f, 92f) };
		s.jerryCans.jerryCans = new Level_Oldtown_JerryCan[canPositions.Length];
		for(int i = 0; i < canPositions.Length; i++)
		{
			s.jerryCans.jerryCans[i] = Trigger<Level_Oldtown_JerryCan>("JerryCan" + i, canPositions[i], new Vector3(2f, 2f, 2f));
		}
		// The jerry cans and the keys are the two objectives that save when they are completed.
		s.jerryCans.saveOnCompleted = true;
		objectives[2] = s.jerryCans;

		s.level = Level(objectives, new Level_Room[] { crashSite, gasStation, ghostHouse, square }, Vector3.zero, new Vector3(0f, 0f, 62f), new Vector3(0f, 0f, 100f), new Vector3(0f, 0f, 132f));
		LevelScene level = s.level;
		// The canvas is the fade plane's parent, so the skip UI, the fall GUI and the fade images
		// below sit on the HUD canvas.
		Transform canvas = level.hud.fadePlane.transform.parent;
		// One skip fill image and text shared by the crash, landing, out-of-gas, keys, kill-boss
		// and end cutscenes; the drone cutscene takes only the fill.
		Image skipFill = Image("SkipFill", canvas);
		Text skipText = Text("SkipText", canvas);
		// The player's listener is handed to the out-of-gas cutscene and the hot ride as their
		// main camera listener, beside the listeners of their own cameras.
		AudioListener playerListener = level.player.root.GetComponent<AudioListener>();
		GUI_Ingame_ActionButton action = level.hud.actionButton;
		foreach(Level_Oldtown_JerryCan can in s.jerryCans.jerryCans)
		{
			can.actionButton = action;
		}
		// The cans' player spawner is level.spawners[2], the third of the level's spawners.
		s.jerryCans.playerSpawner = level.spawners[2];

		//the skydive. The player falls around a pivot and steers round it to the parachute bag, past a seagull
		Vector3 sky = new Vector3(0f, 400f, -60f);
		// The fall camera, the clouds and the wind particles are children of the pivot, so they
		// move with it.
		GameObject pivot = Obj("FallPivot", null, sky);
		GameObject fallCamObj = Obj("FallCamera", pivot.transform, sky + new Vector3(0f, 6f, -3f));
		fallCamObj.transform.LookAt(sky);
		Level_CutsceneCamera fallFade = fallCamObj.AddComponent<Level_CutsceneCamera>();
		fallFade.cam = fallCamObj.AddComponent<Camera>();
		fallFade.fadePlane = Image("FallFade", canvas);
		fallCamObj.AddComponent<AudioListener>();
		// The skydiver starts 6 units along +z from the pivot, on the same vertical line as the
		// seagull and opposite the parachute bag.
		GameObject diver = Obj("Skydiver", null, sky + new Vector3(0f, 0f, 6f));
		// Trigger callbacks need a rigidbody on one of the two colliders; a kinematic one without
		// gravity lets the diver's capsule hit the seagull and bag triggers while only scripts
		// move it.
		diver.tag = "Player";
		Rigidbody diverBody = diver.AddComponent<Rigidbody>();
		diverBody.isKinematic = true;
		diverBody.useGravity = false;
		diver.AddComponent<CapsuleCollider>();
		GameObject fallObj = Obj("FallController");
		s.fall = fallObj.AddComponent<Level_Oldtown_FallController>();
		Level_Oldtown_FallController fall = s.fall;
		fall.playerObject = diver;
		fall.fallCamera = fallFade.cam;
		fall.cameraFade = fallFade;
		fall.pivotPoint = pivot.transform;
		fall.fallSource = Audio(fallObj);
		fall.windClip = new AudioClip { name = "wind", length = 3f };
		fall.paraOpenClip = new AudioClip { name = "paraOpen", length = 1f };
		fall.deathAudio = Audio(Obj("FallDeathAudio", fallObj.transform));
		fall.fallObjects = new GameObject[] { Obj("Clouds", pivot.transform) };
		fall.fallParticles = Particles("FallWind", pivot.transform);
		fall.playerAnimator = Animation(diver, "fall", "parachute");
		fall.fallAnimation = fall.playerAnimator.GetClip("fall");
		fall.paraAnimation = fall.playerAnimator.GetClip("parachute");
		fall.paraObject = Obj("Parachute", diver.transform, diver.transform.position + Vector3.up * 3f);
		fall.paraCamPosition = Obj("ParaCamPosition", diver.transform, diver.transform.position + new Vector3(0f, 4f, -8f)).transform;
		fall.paraGuiParent = Obj("ParaGUI", canvas);
		fall.followMarker = Image("ParaMarker", fall.paraGuiParent.transform);
		fall.distanceText = Text("ParaDistance", fall.paraGuiParent.transform);
		// Falls at 25 units a second and turns at 40 degrees a second; from 400 down to the bag at
		// 200 takes 8 seconds, time for a 180 degree turn at 4.5 seconds.
		fall.fallSpeed = 25f;
		fall.rotationSpeed = 40f;
		fall.openLerpTime = 3f;
		GameObject fallDeathCam = Obj("FallDeathCamera");
		fall.deathCamera = fallDeathCam.AddComponent<Player_DeathCamera>();
		fall.deathCamera.deathCamera = fallDeathCam.AddComponent<Camera>();
		fallDeathCam.AddComponent<AudioListener>();
		fall.deathCamera.wastedText = level.hud.wastedText;
		// A single ragdoll is shared by the fall controller and the fall's death camera.
		fall.ragdoll = fall.deathCamera.ragdoll = PlayerRagdoll("SkydiverRagdoll", diver.transform);
		//the bag hangs half way round the pivot, lower down; a seagull flies where the player falls if he does not steer
		s.paraBag = Trigger<Level_Fall_OpenParaTrigger>("ParachuteBag", sky + new Vector3(0f, -200f, -6f), new Vector3(3f, 6f, 3f));
		s.paraBag.fallController = fall;
		fall.paraBag = s.paraBag.transform;
		s.seagull = Trigger<Level_Fall_DeathTrigger>("Seagull", sky + new Vector3(0f, -100f, 6f), new Vector3(3f, 3f, 3f));
		s.seagull.fallController = fall;
		s.seagull.hitParticles = Particles("Feathers", s.seagull.transform);
		s.seagull.rotationTransform = s.seagull.transform;
		s.seagull.destroyOnHit = true;
		s.seagull.flyAudio = Audio(s.seagull.gameObject);
		s.seagull.flyClips = new AudioClip[] { new AudioClip { name = "seagullCry" } };
		fall.deathTriggers = new Level_Fall_DeathTrigger[] { s.seagull };

		//the chopper that runs out of gas and goes down once the seagull hits it
		GameObject fallingChopper = Obj("FallingChopper", null, sky + new Vector3(10f, 5f, 0f));
		// The falling chopper starts at sky + (10, 5, 0), the same point as the crash cutscene's
		// PlayerChopper, and aims at the crash site at z 52.
		s.fallChopper = fallingChopper.AddComponent<Level_Oldtown_FallChopper>();
		// No gravity on the falling chopper's body, so it only goes down when its script moves it.
		fallingChopper.AddComponent<Rigidbody>().useGravity = false;
		s.fallChopper.lookTarget = Obj("ChopperCrashSite", null, new Vector3(0f, 0f, 52f)).transform;
		s.fallChopper.trailParticles = Particles("Smoke", fallingChopper.transform);
		s.fallChopper.lowHealthLight = Obj("AlarmLight", fallingChopper.transform).AddComponent<Light>();
		s.fallChopper.lowHealthAudio = Audio(Obj("Alarm", fallingChopper.transform));
		fall.fallChopper = s.fallChopper;

		//the seagull crash cutscene that opens the level, its clip's event crashing the seagull into the chopper
		Level_CutsceneCamera crashCam = CutsceneCamera("SeagullCutsceneCamera", sky + new Vector3(-15f, 5f, -10f));
		s.crashCutscene = crashCam.gameObject.AddComponent<Level_Oldtown_ChopperFallCutscene>();
		Level_Oldtown_ChopperFallCutscene crash = s.crashCutscene;
		crash.fallController = fall;
		crash.fallChopper = s.fallChopper;
		crash.cutsceneCamera = crashCam;
		crash.fallCameraFade = fallFade;
		// The cutscene sits on the camera object that carries its Animation, so the event 2 s into
		// the 4 s seagullCrash clip calls its OnSeagullCrash.
		crash.cutsceneCameraAnimator = ClipEvents(Animation(crashCam.gameObject, "seagullCrash"), "seagullCrash", 4f, 2f, "OnSeagullCrash");
		// Not played on its own; the cutscene starts the clip when it runs.
		crash.cutsceneCameraAnimator.playAutomatically = false;
		crash.cutsceneCameraClip = crash.cutsceneCameraAnimator.GetClip("seagullCrash");
		crash.seagullObject = Obj("CrashSeagull", null, sky + new Vector3(12f, 5f, 0f));
		crash.chopperObject = Obj("PlayerChopper", null, sky + new Vector3(10f, 5f, 0f));
		crash.playerObject = Obj("ChopperPassenger", crash.chopperObject.transform, sky + new Vector3(10f, 5f, 1f));
		crash.playerRagdoll = PlayerRagdoll("PassengerRagdoll", crash.playerObject.transform);
		crash.ragdollAddForcePos = Obj("RagdollForcePos", crash.playerObject.transform).AddComponent<Rigidbody>();
		crash.ragdollAddForcePos.useGravity = false;
		s.seagulls = new Level_Seagull_Audio[2];
		crash.backgroundSeagulls = new GameObject[2];
		// Two background seagulls, 10 units up and 20 ahead of the sky point: i = 0 at x -20, i =
		// 1 at x +20.
		for(int i = 0; i < 2; i++)
		{
			s.seagulls[i] = Obj("BackgroundSeagull" + i, null, sky + new Vector3(-20f + 40f * i, 10f, 20f)).AddComponent<Level_Seagull_Audio>();
			s.seagulls[i].flyAudio = Audio(s.seagulls[i].gameObject);
			s.seagulls[i].flyClips = new AudioClip[] { new AudioClip { name = "seagullFly" } };
			crash.backgroundSeagulls[i] = s.seagulls[i].gameObject;
		}
		crash.seagullAudio = Audio(crash.seagullObject);
		crash.seagullClips = new AudioClip[] { new AudioClip { name = "seagullCry" } };
		crash.seagullKillParticles = Particles("SeagullFeathers", crash.seagullObject.transform);
		crash.skipFillImage = skipFill;
		crash.skipText = skipText;
		crash.mainCam = level.player.camera;
		crash.lowHealthLight = Obj("CockpitAlarm", crash.chopperObject.transform).AddComponent<Light>();
		crash.lowHealthAudio = Audio(Obj("CockpitAlarmAudio", crash.chopperObject.transform));

		//the landing cutscene: the parachutist glides down to where the player stands
		Level_CutsceneCamera landCam = CutsceneCamera("LandingCutsceneCamera", new Vector3(10f, 8f, -15f));
		s.landingCutscene = landCam.gameObject.AddComponent<Level_Oldtown_StartCutscene>();
		Level_Oldtown_StartCutscene land = s.landingCutscene;
		land.cutsceneCamera = landCam;
		// The parachutist starts at (0, 40, -30) and ends at the origin, where the fall objective
		// below is also placed.
		land.cameraPosition = Obj("LandingCamEnd", null, new Vector3(4f, 3f, -6f)).transform;
		land.startDivePos = Obj("DiveStart", null, new Vector3(0f, 40f, -30f)).transform;
		land.endDivePos = Obj("DiveEnd", null, new Vector3(0f, 0f, 0f)).transform;
		land.skydiverObject = Obj("Parachutist", null, land.startDivePos.position);
		land.cameraLookTarget = land.skydiverObject.transform;
		land.skydiverCamera = fallFade;
		land.skipFillImage = skipFill;
		land.skipText = skipText;
		land.mainCam = level.player.camera;
		// Links the fall to the landing cutscene, which uses the fall camera's fade as its
		// skydiver camera.
		fall.startCutscene = land;
		Level_Oldtown_FallObjective fallObjective = Objective<Level_Oldtown_FallObjective>("Catch the parachute", land.endDivePos.position);
		fall.fallObjective = fallObjective;
		objectives[0] = fallObjective;

		//reach the crashed chopper past its guards; the out-of-gas cutscene, its clip's event the pilot's line
		s.reachChopper = Objective<Level_Oldtown_EnterChopper>("Reach the chopper", new Vector3(0f, 1f, 50f), new Vector3(4f, 2f, 4f));
		s.reachChopper.room = crashSite;
		Level_CutsceneCamera gasCam = CutsceneCamera("OutOfGasCutsceneCamera", new Vector3(6f, 4f, 44f));
		s.outOfGasCutscene = gasCam.gameObject.AddComponent<Level_Oldtown_CollectJerryCansCutscene>();
		Level_Oldtown_CollectJerryCansCutscene gas = s.outOfGasCutscene;
		gas.cutsceneCamera = gasCam;
		gas.cutsceneCamListener = gasCam.GetComponent<AudioListener>();
		gas.mainCamListener = playerListener;
		// Same pattern on the gas cutscene's camera: PlayVoiceAudio fires 0.5 s into the 2 s
		// chopperGauge clip; the gasStation clip gets no events and keeps its length.
		gas.chopperCamAnimator = ClipEvents(Animation(gasCam.gameObject, "chopperGauge", "gasStation"), "chopperGauge", 2f, 0.5f, "PlayVoiceAudio");
		gas.chopperCamAnimator.playAutomatically = false;
		gas.chopperClip = gas.chopperCamAnimator.GetClip("chopperGauge");
		gas.gasStationClip = gas.chopperCamAnimator.GetClip("gasStation");
		gas.voiceAudio = Audio(Obj("PilotVoice", gasCam.transform));
		gas.outOfGasClip = new AudioClip { name = "outOfGas", length = 1f };
		gas.skipFillImage = skipFill;
		gas.skipText = skipText;
		s.reachChopper.collectCutscene = gas;
		objectives[1] = s.reachChopper;

		//push the cart of cans to the chopper through the gas station's guards; the keys cutscene and its clip events
		s.cart = Trigger<Level_Oldtown_PushCart>("Objective: Push the cart", new Vector3(0f, 1f, 108f), new Vector3(3f, 2f, 3f));
		// The cart and the keys are made with Trigger rather than Objective, so their objective
		// text is set by hand here.
		s.cart.objectiveText = "Push the cart to the chopper";
		s.cart.enemySpawnRoom = gasStation;
		s.cart.cartAnimator = s.cart.gameObject.AddComponent<Animator>();
		// The cart's chopper is the falling chopper's crash-site target at (0, 0, 52).
		s.cart.chopperObject = s.fallChopper.lookTarget.gameObject;
		s.cart.eyeObjects = new GameObject[] { Obj("GhostHouseEyes", null, new Vector3(0f, 4f, 155f)) };
		GameObject ghostDoor = Obj("GhostHouseDoor", null, new Vector3(0f, 0f, 135f));
		s.cart.ghostHouseDoorAnimator = ghostDoor.AddComponent<Animator>();
		s.cart.ghostHouseDoorParticles = Particles("DoorDust", ghostDoor.transform);
		s.cart.ghostHouseOpenAudio = Audio(ghostDoor);
		// Two cans ride on the cart as its children, placed at the cart's own position.
		s.cart.jerryCans = new GameObject[] { Obj("CartCan0", s.cart.transform, s.cart.transform.position), Obj("CartCan1", s.cart.transform, s.cart.transform.position) };
		s.cart.playerTransform = level.player.root.transform;
		Level_CutsceneCamera keysCam = CutsceneCamera("KeysCutsceneCamera", new Vector3(6f, 5f, 100f));
		s.keysCutscene = keysCam.gameObject.AddComponent<Level_Oldtown_CollectKeysCutscene>();
		Level_Oldtown_CollectKeysCutscene keysCut = s.keysCutscene;
		keysCut.cutsceneCamera = keysCam;
		keysCut.cartObjective = s.cart;
		keysCut.cameraAnimator = Animation(keysCam.gameObject, "jerryCans", "chopperKeys", "mouthOpen");
		keysCut.cameraAnimator.playAutomatically = false;
		// Each keys cutscene clip lasts 2 s; chopperKeys carries two events, its voice line at 0.3
		// s and the container closing at 1.5 s.
		ClipEvents(keysCut.cameraAnimator, "jerryCans", 2f, 0.2f, "MoveJerryCans");
		ClipEvents(keysCut.cameraAnimator, "chopperKeys", 2f, 0.3f, "PlayNotEnoughAudio", 1.5f, "CloseContainerDoor");
		ClipEvents(keysCut.cameraAnimator, "mouthOpen", 2f, 0.3f, "OpenMouth");
		keysCut.jerryCansClip = keysCut.cameraAnimator.GetClip("jerryCans");
		keysCut.chopperKeysClip = keysCut.cameraAnimator.GetClip("chopperKeys");
		keysCut.mouthOpenClip = keysCut.cameraAnimator.GetClip("mouthOpen");
		keysCut.voiceAudio = Audio(Obj("KeysVoice", keysCam.transform));
		keysCut.enoughClip = new AudioClip { name = "notEnough", length = 1f };
		keysCut.skipFillImage = skipFill;
		keysCut.skipText = skipText;
		s.cart.keysCutscene = keysCut;
		objectives[3] = s.cart;

		//the keys in the ghost house's container, open once its guards are down; the ghosts that haunt it
		s.keys = Trigger<Level_Oldtown_CollectKeysObjective>("Objective: Get the keys", new Vector3(0f, 1f, 154f), new Vector3(3f, 2f, 3f));
		s.keys.objectiveText = "Get the chopper keys";
		s.keys.actionButton = action;
		s.keys.room = ghostHouse;
		s.keys.containerDoorAnimator = Animation(Obj("Container", s.keys.transform, new Vector3(0f, 0f, 156f)), "containerOpen", "containerClose");
		s.keys.containerOpenClip = s.keys.containerDoorAnimator.GetClip("containerOpen");
		s.keys.containerCloseClip = s.keys.containerDoorAnimator.GetClip("containerClose");
		// The keys cutscene shares the container's animator and close clip with the keys
		// objective.
		keysCut.containerDoorAnimator = s.keys.containerDoorAnimator;
		keysCut.containerCloseClip = s.keys.containerCloseClip;
		s.keys.keyObject = Obj("ChopperKeys", s.keys.transform, new Vector3(0f, 1f, 156f));

		//the player's follower, and the drone that carries it off when the container opens (the open clip's event)
		s.follower = Obj("Follower", null, new Vector3(2f, 0f, -2f)).AddComponent<Player_Follower_Controller>();
		s.follower.GetComponent<NavMeshAgent>().speed = 6f;
		// Event 0.5 s into the 1 s containerOpen clip; the drone cutscene is added on the
		// container's own object, so PlayCutscene reaches it.
		ClipEvents(s.keys.containerDoorAnimator, "containerOpen", 1f, 0.5f, "PlayCutscene");
		s.droneCutscene = s.keys.containerDoorAnimator.gameObject.AddComponent<Level_Oldtown_DroneCutscene>();
		Level_Oldtown_DroneCutscene drone = s.droneCutscene;
		drone.cutsceneCamera = Obj("DroneCutsceneCamera", null, new Vector3(0f, 4f, 140f)).AddComponent<Camera>();
		drone.cameraPosition = Obj("DroneCamEnd", null, new Vector3(6f, 6f, 146f)).transform;
		drone.skipFillImage = skipFill;
		drone.drone = Obj("Drone", null, new Vector3(0f, 20f, 170f));
		drone.droneAnimator = Animation(drone.drone, "droneFlyIn", "droneFlyOut");
		drone.droneAnimator.playAutomatically = false;
		drone.droneFlyInClip = drone.droneAnimator.GetClip("droneFlyIn");
		// The 3 s fly-in and 3 s fly-out add up to the 6 s cutsceneTime set below.
		drone.droneFlyInClip.length = 3f;
		drone.droneFlyOutClip = drone.droneAnimator.GetClip("droneFlyOut");
		drone.droneFlyOutClip.length = 3f;
		drone.droneArm = Obj("DroneArm", drone.drone.transform, new Vector3(0f, 19f, 170f)).transform;
		drone.cameraLookTarget = drone.drone.transform;
		drone.cutsceneTime = 6f;
		drone.playerFollower = s.follower;
		drone.playerFollowerCutscene = Obj("FollowerCutscene", null, new Vector3(0f, 0f, 152f));
		s.keys.collectAudio = Audio(Obj("KeysCollectAudio", s.keys.transform));
		s.keys.saveOnCompleted = true;
		objectives[4] = s.keys;
		s.ghosts = new Level_Oldtown_GhostController[2];
		for(int i = 0; i < 2; i++)
		{
			// Ghost 0 at x -8 patrols (-8, 2, 150) and (-4, 3, 145); ghost 1 at x +8 patrols (8,
			// 2, 150) and (4, 3, 145).
			s.ghosts[i] = Obj("Ghost" + i, null, new Vector3(-8f + 16f * i, 2f, 140f)).AddComponent<Level_Oldtown_GhostController>();
			s.ghosts[i].meshRenderer = s.ghosts[i].gameObject.AddComponent<MeshRenderer>();
			s.ghosts[i].waypoints = new Transform[] { Obj("GhostWaypoint", null, new Vector3(-8f + 16f * i, 2f, 150f)).transform,
				Obj("GhostWaypoint", null, new Vector3(-4f + 8f * i, 3f, 145f)).transform };
		}

		//the hot ride: the mine cart out of the ghost house, taken with the action button once the house is cleared
		s.hotRide = Trigger<Level_Oldtown_HotRide>("HotRide", new Vector3(0f, 1f, 128f), new Vector3(4f, 2f, 2f));
		s.hotRide.actionButton = action;
		s.hotRide.fireButton = level.hud.fireButton;
		s.hotRide.cartAnimator = Animation(Obj("HotRideCart", null, new Vector3(2f, 0f, 128f)), "hotRide");
		// The hot ride clip becomes the cart animation's default clip, 6 s long, and only plays
		// when started.
		s.hotRide.cartAnimator.clip = s.hotRide.cartAnimator.GetClip("hotRide");
		s.hotRide.cartAnimator.clip.length = 6f;
		s.hotRide.cartAnimator.playAutomatically = false;
		s.hotRide.mainCam = level.player.camera;
		// The ride's camera and player object are children of the cart, so they move along with
		// its clip.
		GameObject cartCam = Obj("HotRideCamera", s.hotRide.cartAnimator.transform, new Vector3(2f, 2f, 126f));
		s.hotRide.cartCam = cartCam.AddComponent<Camera>();
		s.hotRide.cartCamListener = cartCam.AddComponent<AudioListener>();
		s.hotRide.cartPlayerObject = Obj("HotRidePlayer", s.hotRide.cartAnimator.transform, new Vector3(2f, 1f, 128f));
		s.hotRide.room = ghostHouse;
		s.hotRide.mainCamListener = playerListener;
		s.hotRide.cartAudio = Audio(s.hotRide.cartAnimator.gameObject);
		s.hotRide.accelerateTime = 2f;

		//the boss chopper, in the scene from the start; its fly-in is started by the objective, its clip's event
		//shows the boss's name frozen on screen; both its gunners shot down play the kill cutscene
		Enemy_Boss_Chopper_FlyInTrigger flyIn = ChopperBoss(level, square, new Vector3(0f, 1f, 84f), new Vector3(8f, 5f, 70f));
		// The fly-in trigger object is turned off so walking into it does nothing, while the
		// chopper under chopperParent is turned on and stays in the scene from the start.
		flyIn.gameObject.SetActive(false);
		flyIn.chopperParent.SetActive(true);
		s.boss = flyIn.chopperParent.GetComponent<Enemy_Boss_Chopper_Controller>();
		GameObject bossChopper = s.boss.flyInCutscene.chopperObject;
		// The fly-in clip gets a 3 s length and an EnableGUI event at 1.5 s.
		ClipEvents(s.boss.flyInCutscene.chopperAnimation, "flyIn", 3f, 1.5f, "EnableGUI");
		// Both boss GUI components sit on the boss chopper object and are given the same fly-in
		// cutscene.
		bossChopper.AddComponent<Level_Oldtown_EnableBossGUI>().flyInCutscene = s.boss.flyInCutscene;
		bossChopper.AddComponent<Level_Oldtown_ShowBossGUI>().flyInCutscene = s.boss.flyInCutscene;
		Level_CutsceneCamera killCam = CutsceneCamera("KillBossCutsceneCamera", new Vector3(-6f, 4f, 84f));
		s.killBossCutscene = killCam.gameObject.AddComponent<Level_Oldtown_KillBossCutscene>();
		s.killBossCutscene.cutsceneCamera = killCam;
		s.killBossCutscene.cameraEndPosition = Obj("KillCamEnd", null, new Vector3(-2f, 3f, 80f)).transform;
		s.killBossCutscene.cameraLookTarget = bossChopper.transform;
		s.killBossCutscene.skipFillImage = skipFill;
		s.killBossCutscene.skipText = skipText;
		s.killBossCutscene.mainCam = level.player.camera;
		s.killBoss = Objective<Level_Oldtown_KillBossObjective>("Shoot down the chopper", new Vector3(0f, 1f, 82f));
		s.killBoss.chopperController = s.boss;
		s.killBoss.chopperCutscene = s.boss.flyInCutscene;
		s.killBoss.killBossCutscene = s.killBossCutscene;
		objectives[5] = s.killBoss;

		//board the chopper: the end cutscene flies it out and loads the next level
		s.boardChopper = Objective<Level_Oldtown_EnterChopper>("Board the chopper", new Vector3(0f, 1f, 53f), new Vector3(4f, 2f, 4f));
		// Marks boarding as the level's last objective; its end cutscene flies the chopper out.
		s.boardChopper.lastObjective = true;
		Level_CutsceneCamera endCam = CutsceneCamera("EndCutsceneCamera", new Vector3(10f, 4f, 40f));
		s.endCutscene = endCam.gameObject.AddComponent<Level_Oldtown_EndCutscene>();
		Level_Oldtown_EndCutscene end = s.endCutscene;
		end.cutsceneCamera = endCam;
		end.cameraStartPos = Obj("EndCamStart", null, new Vector3(10f, 4f, 40f)).transform;
		end.cameraPosition = Obj("EndCamEnd", null, new Vector3(15f, 10f, 30f)).transform;
		end.chopper = Obj("EscapeChopper", null, new Vector3(0f, 0f, 54f)).transform;
		end.cameraLookTarget = end.chopper;
		end.chopperAnimator = Animation(end.chopper.gameObject, "flyOut");
		end.chopperAnimator.playAutomatically = false;
		end.flyOutClip = end.chopperAnimator.GetClip("flyOut");
		end.playerGunnerObject = Obj("ChopperGunner", end.chopper, end.chopper.position);
		end.playerController = level.player.controller;
		end.cutsceneCameraListener = endCam.GetComponent<AudioListener>();
		end.skipFillImage = skipFill;
		end.skipText = skipText;
		// One rotor object under the escape chopper, handed to the end cutscene in an array.
		end.rotors = new RoatateMe_Euler[] { Obj("Rotor", end.chopper).AddComponent<RoatateMe_Euler>() };
		end.chopperFlyAudio = Audio(end.chopper.gameObject);
		s.boardChopper.endLevelCutscene = end;
		objectives[6] = s.boardChopper;
		return s;
	}

	// ---- the input that this level's scripts read beside the scripted player's touches ----

	static string g_oldtownStatus;

	// During the skydive: hold a finger on the side of the screen that turns the player round the pivot toward the
	// parachute bag, and print the level's own progress.
	public static void OldtownInput(ScriptedPlayer player)
	{
		OldtownScene s = oldtown;
		Level_Manager manager = Level_Manager.Instance;
		// Does nothing when no level is running, when Oldtown was never built, or when the stored
		// scene belongs to another level's manager.
		if(manager == null || s == null || s.level.manager != manager)
		{
			return;
		}
		// Before the landing cutscene finishes, the line reports the skydive; afterwards, the
		// cans, keys, hot ride and the count of boss gunners still above zero health. Height
		// rounds down to a multiple of 50: y = 387.6 gives 387 / 50 = 7, then 350.
		string status = !s.landingCutscene.CutsceneFinished ? "skydiver " + (s.fall.playerObject.activeSelf ? "at height " + ((int)s.fall.playerObject.transform.position.y / 50 * 50) : "in the chopper")
			+ ", seagull " + (s.seagull.gameObject.activeSelf ? "flying" : "hit") + ", parachute " + (s.fall.paraObject.activeSelf ? "open" : "packed")
			: "jerry cans " + Array.FindAll(s.jerryCans.jerryCans, c => c.Collected).Length + "/" + s.jerryCans.jerryCans.Length + ", keys " + (s.keys.Complete ? "taken" : "in the container")
			+ ", hot ride " + (s.hotRide.cartPlayerObject.activeSelf ? "riding" : "waiting") + ", boss gunners " + Array.FindAll(s.boss.hoverStates, h => h.targetable.CurHealth > 0).Length;
		// Names the first playing cutscene in this order, else "none", and adds a note while the
		// boss fly-in's GUI object is active.
		status += ", cutscene: " + (s.crashCutscene.IsPlaying ? "seagull crash" : s.landingCutscene.IsPlaying ? "landing" : s.outOfGasCutscene.IsPlaying ? "out of gas"
			: s.keysCutscene.IsPlaying ? "keys" : s.droneCutscene.IsPlaying ? "drone takes the follower" : s.boss.flyInCutscene.IsPlaying ? "boss fly-in"
			: s.killBossCutscene.IsPlaying ? "boss killed" : s.endCutscene.IsPlaying ? "end" : "none") + (s.boss.flyInCutscene.guiObject.activeSelf ? ", boss GUI shown" : "");
		// The first 0.1 s after load prints nothing, so the first line comes once the scene has
		// settled.
		if(status != g_oldtownStatus && Time.timeSinceLevelLoad > 0.1f)
		{
			player.print(g_oldtownStatus = status);
		}
		Transform diver = s.fall.playerObject.transform;
		// Steers only during the skydive: the diver is active, the manager is in its cutscene
		// state and the bag is still there.
		if(s.fall.playerObject.activeInHierarchy && manager.gameState == Level_Manager.GameState.Cutscene && s.paraBag.gameObject.activeSelf)
		{
			//the player turns round the pivot by -x degrees a second for a finger at x on the right (+1) or left (-1)
			Vector3 pivot = s.fall.pivotPoint.position;
			// Compares only the horizontal offsets from the pivot, so the 200 unit drop does not
			// count; at the start the angle is 180 degrees.
			float angle = Vector3.Angle(new Vector3(diver.position.x - pivot.x, 0f, diver.position.z - pivot.z), new Vector3(s.paraBag.transform.position.x - pivot.x, 0f, s.paraBag.transform.position.z - pivot.z));
			// Within 3 degrees of the bag no touch is set, so the diver stops turning; otherwise a
			// stationary finger at 90 percent of the screen width, half way up, keeps him turning.
			if(angle > 3f)
			{
				Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(Screen.width * 0.9f, Screen.height * 0.5f), phase = TouchPhase.Stationary });
			}
			// Returns either way during the skydive.
			return;
		}
	}
}
