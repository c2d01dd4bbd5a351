// The Skytek level's scenes, built in code from its own scripts as its scene files would hold them. Skytek is played in
// three scenes in build order: the chopper ride over the base, its entrance, then the base itself (each of the first two
// loads loadedLevel + 1 at its end).
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds what SkytekChopper builds: the level and the chopper-scene components it wires together.
/// Each field is set before that method returns.
/// </summary>
public class SkytekChopperScene
{
	public LevelScene level;
	public Level_Observatory_PetrolTank tank;
	public Level_Skytek_ChopperSceneController controller;
	public Chopper_Health health;
	/// <summary>
	/// Holds one health component per spawn point, in the same order as the spawn points in
	/// SkytekChopper.
	/// </summary>
	public Enemy_ChopperScene_Health[] enemies;
}

public class SkytekEntranceScene
{
	public LevelScene level;
	public Level_Room room;
	public Level_Skytek_EntranceEndCutscene endCutscene;
}

/// <summary>
/// Holds what SkytekBase builds. The boss, the skydive and the Granzilla parts are all reached
/// through these fields, so their wiring can be checked after the scene is built.
/// </summary>
public class SkytekBaseScene
{
	public LevelScene level;
	public Level_Skytek_DefeatBossObjective bossObjective;
	public Level_Skytek_BossEntranceCutscene entranceCutscene;
	public Enemy_Boss_BigBoss_Controller boss;
	public Level_Skytek_JumpDownObjective jumpObjective;
	public Level_Skytek_JumpDownCutscene jumpCutscene;
	public Level_Skytek_PlayerFallController fall;
	public Level_Skytek_Parachute parachute;
	public Level_Skytek_FallDeathTrigger fallDeath;
	public Level_Skytek_FallExplosionTrigger fallExplosion;
	public Level_Skytek_GranzillaSpawner granzillaSpawner;
	public Level_Skytek_DefeatGranzillaObjective granzillaObjective;
}

public static partial class Scenes
{
	/// <summary>
	/// Each entry builds one scene and discards the object it returns. The array's order is the
	/// order the three scenes are played in.
	/// </summary>
	public static Action[] SkytekScenes()
	{
		return new Action[] { () => SkytekChopper(), () => SkytekEntrance(), () => SkytekBase() };
	}

	/// <summary>
	/// Holds the chopper scene controller whose soldiers already have a kill message attached.
	/// SkytekInput compares the current controller against it so each controller's soldiers are
	/// hooked only once.
	/// </summary>
	static Level_Skytek_ChopperSceneController s_watched;

	// the extra input that this level's scripts read, beside the scripted player's touches: the chopper's minigun and,
	// in the skydive, a finger on the left or right half of the screen that turns the diver about the fall toward the bag
	public static void SkytekInput(ScriptedPlayer player)
	{
		ChopperInput(player);
		// Each section below looks up its objects afresh on every call and skips itself when they
		// are absent. FindObjectOfType returns null when there is none, so this method can run
		// unchanged in any of the three scenes.
		Level_Skytek_PlayerFallController fall = UnityEngine.Object.FindObjectOfType<Level_Skytek_PlayerFallController>();
		// Steering applies only while all four hold: the fall controller exists, its camera is on,
		// the parachute GUI is showing, and the manager is in its Cutscene state. Before and after
		// the skydive, no touch is faked.
		if(fall != null && fall.fallCamera.enabled && fall.paraGuiParent.activeInHierarchy && Level_Manager.Instance.gameState == Level_Manager.GameState.Cutscene)
		{
			// These are the horizontal offsets of the diver and of the bag from the pivot. Only x
			// and z feed the angles below, so height differences are ignored.
			Vector3 diver = fall.playerObject.transform.position - fall.pivotPoint.position, bag = fall.paraBag.position - fall.pivotPoint.position;
			// This is the signed shortest angle from the diver's bearing to the bag's bearing
			// about the pivot. As built, the diver starts at (0,0,-10) from the pivot, a bearing
			// of 180 degrees, and the bag is at (10,-100,0), a bearing of 90. DeltaAngle(180, 90)
			// gives -90.
			float turn = Mathf.DeltaAngle(Mathf.Atan2(diver.x, diver.z) * Mathf.Rad2Deg, Mathf.Atan2(bag.x, bag.z) * Mathf.Rad2Deg);
			// Within 2 degrees of the bag, no touch is made, so the diver is left to fall without
			// being turned either way.
			if(Mathf.Abs(turn) > 2f)
			{
				// A positive turn puts a stationary finger at a quarter of the screen's width (the
				// left half). A negative turn puts it at three quarters (the right half). The turn
				// of -90 from the start therefore touches the right half.
				Input.SetTouches(new Touch { fingerId = 7, position = new Vector2(Screen.width * (turn > 0f ? 0.25f : 0.75f), Screen.height * 0.5f), phase = TouchPhase.Stationary });
			}
			// The angle is truncated toward zero to a multiple of 30 before being reported. For
			// example, -90 reads as -90, and 45 reads as 30.
			Report(player, "skydive", "the bag is " + (int)(turn / 30f) * 30 + " degrees round");
		}
		Enemy_Boss_BigBoss_Controller boss = UnityEngine.Object.FindObjectOfType<Enemy_Boss_BigBoss_Controller>();
		// The boss != null test sits in the loop condition, so the lasers are never read when no
		// boss exists.
		for(int i = 0; boss != null && i < boss.lasers.Length; i++)
		{
			// A laser that can be hit shows its health divided and multiplied by 50. For
			// whole-number health, this rounds down to a multiple of 50, so 137 reads as "health
			// 100+". Otherwise it reads "on" while it still has health and "down" once it has
			// none.
			Report(player, boss.lasers[i].name, boss.lasers[i].GetIsTargetable() ? "health " + boss.lasers[i].CurHealth / 50 * 50 + "+" : boss.lasers[i].CurHealth > 0 ? "on" : "down");
		}
		if(boss != null)
		{
			Report(player, "big boss", boss.healthScript.GetIsTargetable() ? "health " + boss.healthScript.CurHealth / 50 * 50 + "+" : "out of reach");
		}
		Enemy_Boss_Granzilla_Controller granzilla = UnityEngine.Object.FindObjectOfType<Enemy_Boss_Granzilla_Controller>();
		if(granzilla != null)
		{
			int parts = 0;
			foreach(Enemy_Boss_Granzilla_Controller.AttackState part in granzilla.attackStates)
			{
				// Counts the attack states whose targetable part still has health above zero.
				// Parts at zero or below are not counted.
				parts += part.targetable.CurHealth > 0 ? 1 : 0;
			}
			Report(player, "Granzilla", parts + " body parts left");
		}
		Level_Skytek_ChopperSceneController chopper = Level_Skytek_ChopperSceneController.Instance;
		if(chopper != null)
		{
			// Without this check, every call would attach another onKilled handler to the same
			// soldiers, and one kill would print once for every earlier call. A new controller, as
			// after a reload, is hooked again.
			if(s_watched != chopper)
			{
				s_watched = chopper;
				foreach(Enemy_Health_Base enemy in chopper.enemyHealthList)
				{
					enemy.onKilled += killed => player.print(killed.name + " killed from the chopper");
				}
			}
			// Chopper health is reported in steps of 10, so 57 reads as "health 50+" for
			// whole-number health.
			Report(player, "chopper", chopper.AnimState + ", health " + chopper.playerHealth.CurHealth / 10 * 10 + "+");
		}
	}

	// ---- the chopper scene: the player's chopper flies in over the base and he holds off the soldiers below with
	// its minigun until enough are killed or the chopper is hurt enough, then it flies out to the next scene ----
	public static SkytekChopperScene SkytekChopper()
	{
		SkytekChopperScene s = new SkytekChopperScene();
		// The only objective is a 4 by 2 by 4 trigger over the landing zone, and no rooms are
		// passed.
		s.level = Level(new Level_Objective[] { ObjectiveTrigger("Clear the landing zone", new Vector3(0f, 1f, 30f), new Vector3(4f, 2f, 4f)) },
			new Level_Room[0], new Vector3(0f, 0f, -30f));
		Hud hud = s.level.hud;
		Transform canvas = hud.manager.transform;

		//the chopper hovering over the landing zone: its flight clips, hull, camera, death camera, minigun and health
		GameObject chopper = Obj("PlayerChopper", null, new Vector3(0f, 15f, 0f));
		chopper.layer = 2;
		// The flyIn and hover clips come from ArenaAnim. flyOut is added separately with its own
		// 6-second length.
		Animation path = ArenaAnim(chopper, 3f, "flyIn", "hover");
		path.AddClip(Clip("flyOut", 6f), "flyOut");
		// hover loops, so the chopper keeps hovering until something plays another clip on this
		// Animation.
		path["hover"].wrapMode = WrapMode.Loop;
		Rigidbody body = chopper.AddComponent<Rigidbody>();
		// A kinematic body is not moved by forces or gravity, so the chopper's position comes from
		// its animation alone.
		body.isKinematic = true;
		body.useGravity = false;
		MeshCollider hull = chopper.AddComponent<MeshCollider>();
		GameObject cameraObject = Obj("ChopperCamera", chopper.transform);
		cameraObject.transform.localPosition = new Vector3(0f, 0f, 1f);
		cameraObject.transform.localRotation = Quaternion.Euler(35f, 0f, 0f);
		Camera camera = cameraObject.AddComponent<Camera>();
		// The chopper camera starts off. The fly-in camera and this camera's fade are both handed
		// to the scene controller below.
		camera.enabled = false;
		cameraObject.AddComponent<AudioListener>();
		Chopper_Camera look = cameraObject.AddComponent<Chopper_Camera>();
		Level_CutsceneCamera cameraFade = cameraObject.AddComponent<Level_CutsceneCamera>();
		cameraFade.fadePlane = Image("ChopperFade", canvas);
		Level_Skytek_ChopperMinigun minigun = ChopperMinigun<Level_Skytek_ChopperMinigun>(Part("Minigun", chopper.transform, new Vector3(0.6f, -0.6f, 1.5f)).gameObject,
			camera, Image("MinigunFade", canvas), hud.crosshair, hud.enemyHealthBar);

		// The chopper's health is given its body, a 3 by 2 by 6 box parented to the chopper, the
		// flight Animation and the chopper camera.
		s.health = ChopperHealth<Chopper_Health>(body, Box("ChopperBody", chopper.transform.position, new Vector3(3f, 2f, 6f), false, chopper.transform), path, camera,
			new Vector3(10f, 5f, -10f), canvas, hud.wastedText);

		Level_Skytek_ChopperController chopperController = chopper.AddComponent<Level_Skytek_ChopperController>();
		chopperController.minigun = minigun;
		chopperController.cameras = new Chopper_Camera[] { look };
		chopperController.chopperCamera = camera;
		chopperController.fireButton = hud.fireButton.gameObject;
		chopperController.healthScript = s.health;
		chopperController.chopperCollider = hull;

		//the soldiers on the ground, who walk up under the chopper and fire at it, and where they come back after a kill
		Vector3[] spawnPoints = { new Vector3(-12f, 0f, 25f), new Vector3(0f, 0f, 30f), new Vector3(12f, 0f, 25f) };
		// These three arrays are filled by the same loop index, so entry i of each refers to the
		// same soldier and the same spawn point.
		s.enemies = new Enemy_ChopperScene_Health[spawnPoints.Length];
		Enemy_ChopperScene_Controller[] controllers = new Enemy_ChopperScene_Controller[spawnPoints.Length];
		Transform[] spawns = new Transform[spawnPoints.Length];
		// One wander target at (0,0,22) is shared by all the soldiers.
		Transform wander = Obj("WanderTarget", null, new Vector3(0f, 0f, 22f)).transform;
		for(int i = 0; i < spawnPoints.Length; i++)
		{
			spawns[i] = Obj("EnemySpawnPoint" + i, null, spawnPoints[i]).transform;
			// Each soldier's own move target is at x = -6 + 6i, z = 10. For i = 0, 1 and 2, that
			// gives x = -6, 0 and 6, lined up under the approach at z 10.
			controllers[i] = ChopperSceneEnemy("Soldier" + i, spawnPoints[i], new Vector3(-6f + 6f * i, 0f, 10f), wander, chopper.transform);
			s.enemies[i] = (Enemy_ChopperScene_Health)controllers[i].GetComponent<Enemy_ChopperScene_Health>();
		}

		//a petrol tank among them: shot, it blows up from the level's pool of blasts, which hurt the soldiers around it
		s.tank = PetrolTank(new Vector3(3f, 1.5f, 12f), new Vector3(2f, 3f, 2f), 40);
		GameObject blast = Engine.CreatePrefab("ChopperSceneExplosion");
		Level_Skytek_ChopperScene_Explosion explosion = blast.AddComponent<Level_Skytek_ChopperScene_Explosion>();
		// Each 1 << n sets bit n, so blasts damage the enemy layer, the player layer and layer 0.
		// Ragdolls and obstacles each get their own single-layer masks.
		explosion.damageLayers = 1 << enemyLayer | 1 << playerLayer | 1 << 0;
		explosion.ragdollLayers = 1 << ragdollLayer;
		explosion.obstacleLayers = 1 << obstacleLayer;
		explosion.explosionAudio = Audio(blast);
		explosion.particles = new ParticleSystem[] { Particles("BlastParticles", blast.transform) };
		explosion.radius = 9f;
		// The manager holds this prefab for the level. It is a plain prefab object, not placed in
		// the scene.
		s.level.manager.explosionPrefab = blast;

		//the fly-in shot, then the chopper's own view
		Level_CutsceneCamera flyIn = ArenaCam("FlyInCamera", canvas, new Vector3(25f, 10f, -25f), 3f, "flyInCamera");
		s.controller = Obj("ChopperScene").AddComponent<Level_Skytek_ChopperSceneController>();
		s.controller.chopperController = chopperController;
		s.controller.chopperAnimator = path;
		// GetClip returns null for a name that was never added, so these three names must match
		// the clips added to the path Animation above.
		s.controller.flyInClip = path.GetClip("flyIn");
		s.controller.hoverClip = path.GetClip("hover");
		s.controller.flyOutClip = path.GetClip("flyOut");
		s.controller.playerHealth = s.health;
		s.controller.enemyHealthList = s.enemies;
		s.controller.enemyControllers = controllers;
		s.controller.enemySpawnPoints = spawns;
		s.controller.flyInCamera = flyIn;
		s.controller.chopperCameraFade = cameraFade;
		s.controller.flyInAnimator = flyIn.animation;
		s.controller.flyInCameraClip = flyIn.animation.GetClip("flyInCamera");
		// Eight kills is more than the three soldiers placed here, so reaching it depends on
		// soldiers coming back at enemySpawnPoints after they die.
		s.controller.killsToFlyOut = 8;
		// The minigun and the scene controller refer to each other. This link can only be made
		// here, once both exist.
		minigun.sceneController = s.controller;
		return s;
	}

	// a soldier of the chopper scene: hit box, agent, legacy clips, rifle and ragdoll
	static Enemy_ChopperScene_Controller ChopperSceneEnemy(string name, Vector3 position, Vector3 moveTarget, Transform wander, Transform chopper)
	{
		GameObject enemy = Obj(name, null, position);
		CapsuleCollider hitBox;
		NavMeshAgent agent = EnemyBody(enemy, out hitBox);
		GameObject mesh = Obj(name + "Mesh", enemy.transform);
		// Enum.GetNames lists the names in order of their values. The loop below casts the index i
		// back to AnimationState, so states[i] and the direction it is given match only when the
		// enum's values run 0, 1, 2 and so on in declaration order.
		string[] states = Enum.GetNames(typeof(Enemy_ChopperScene_Controller.AnimationState));
		Animation animation = ArenaAnim(mesh, 1f, states);
		// fire and aim are added alongside the movement clips but are kept out of moveAnimations.
		// The controller gets them through its own fields.
		animation.AddClip(Clip("fire"), "fire");
		animation.AddClip(Clip("aim"), "aim");

		// The rifle is placed relative to the soldier's spawn position, 1.4 up and slightly to the
		// right and forward.
		Enemy_ChopperScene_WeaponBase weapon = Obj("Rifle", enemy.transform, position + new Vector3(0.3f, 1.4f, 0.4f)).AddComponent<Enemy_ChopperScene_WeaponBase>();
		weapon.rotateMuzzleFlash = MuzzleFlash("MuzzleFlashRotate", weapon.transform);
		weapon.scaleMuzzleFlash = MuzzleFlash("MuzzleFlashScale", weapon.transform);
		weapon.tracerParticles = Particles("Tracer", weapon.transform);
		weapon.fireAudio = Audio(weapon.gameObject, 0.2f);
		// Sixty a minute is one shot per second.
		weapon.fireRatePerMinute = 60;

		Enemy_ChopperScene_Health health = enemy.AddComponent<Enemy_ChopperScene_Health>();
		health.hitBox = hitBox;
		health.ragdoll = Ragdoll<Enemy_Ragdoll>(enemy.transform, mesh.transform);
		Enemy_ChopperScene_Controller controller = enemy.AddComponent<Enemy_ChopperScene_Controller>();
		controller.agent = agent;
		controller.moveTarget = Obj(name + "MoveTarget", null, moveTarget).transform;
		controller.wanderTarget = wander;
		// The soldiers treat the chopper as the player, so they face it and fire at it.
		controller.playerTransform = chopper;
		controller.enemyMeshTransform = mesh.transform;
		controller.enemyMixingSpine = Obj("Spine", mesh.transform, position + new Vector3(0f, 1.2f, 0f)).transform;
		controller.fireAnimClip = animation.GetClip("fire");
		controller.aimAnimClip = animation.GetClip("aim");
		controller.weapon = weapon;
		// Each move animation pairs one enum value with the clip of the same name, one entry per
		// name in AnimationState.
		controller.moveAnimations = new Enemy_ChopperScene_Controller.MoveAnimation[states.Length];
		for(int i = 0; i < states.Length; i++)
		{
			controller.moveAnimations[i] = new Enemy_ChopperScene_Controller.MoveAnimation();
			controller.moveAnimations[i].direction = (Enemy_ChopperScene_Controller.AnimationState)i;
			controller.moveAnimations[i].animClip = animation.GetClip(states[i]);
		}
		return controller;
	}

	// ---- the entrance: the soldiers at the gate are defeated, then the doors open and the player walks in ----
	public static SkytekEntranceScene SkytekEntrance()
	{
		SkytekEntranceScene s = new SkytekEntranceScene();
		// The entrance room has one spawner, at (0,0,28), with a second point at (0,0,24) and a
		// single guard.
		s.room = Room("Entrance", new Vector3(0f, 1f, 20f), new Vector3(16f, 2f, 20f),
			EnemySpawner(new Vector3(0f, 0f, 28f), new Vector3(0f, 0f, 24f), GuardPrefab()));
		// The level starts with no objectives. The defeat objective is built after it and set on
		// both the manager and the level, as one shared array.
		s.level = Level(new Level_Objective[0], new Level_Room[] { s.room }, new Vector3(0f, 0f, 2f));
		Level_Skytek_EntranceDefeatEnemies defeat = Objective<Level_Skytek_EntranceDefeatEnemies>("Defeat the enemies", new Vector3(0f, 1f, 20f), new Vector3(2f, 2f, 2f));
		defeat.room = s.room;
		s.level.manager.objectiveList = s.level.objectives = new Level_Objective[] { defeat };
		Transform canvas = s.level.hud.manager.transform;
		PlayerRig player = s.level.player;

		//the doors that open, and the shot of the player walking in through them
		Animation door = ArenaAnim(Obj("EntranceDoor", null, new Vector3(0f, 0f, 36f)), 2f, "open");
		// With the default clip set to "open", playing the door's Animation without a clip name
		// opens it.
		door.clip = door.GetClip("open");
		Level_CutsceneCamera cam = ArenaCam("EntranceCamera", canvas, new Vector3(6f, 3f, 30f));
		s.endCutscene = Obj("EntranceEndCutscene").AddComponent<Level_Skytek_EntranceEndCutscene>();
		s.endCutscene.cutsceneCamera = cam;
		s.endCutscene.room = s.room;
		s.endCutscene.doorAnimator = door;
		// The player is walked from z 30 to z 40, through the door at z 36.
		s.endCutscene.playerStartPos = Obj("PlayerStart", null, new Vector3(0f, 0f, 30f)).transform;
		s.endCutscene.playerEndPos = Obj("PlayerEnd", null, new Vector3(0f, 0f, 40f)).transform;
		s.endCutscene.mainCam = player.camera;
		s.endCutscene.playerAnimator = player.animator;
		s.endCutscene.playerMotor = player.motor;
		// The camera stays where the cutscene camera was placed and looks at the door.
		s.endCutscene.cameraPosition = cam.transform;
		s.endCutscene.cameraLookTarget = door.transform;
		s.endCutscene.playerController = player.controller;
		// The cutscene camera and the player's root each carry an AudioListener. Both are handed
		// over so the cutscene can switch between them.
		s.endCutscene.cutsceneCameraListener = cam.GetComponent<AudioListener>();
		s.endCutscene.mainCamListener = player.root.GetComponent<AudioListener>();
		// SkipImage writes the skip text straight into the cutscene's field through out.
		s.endCutscene.skipFillImage = SkipImage(s.level.hud, out s.endCutscene.skipText);
		return s;
	}

	// ---- the base: the big boss walks in and his death rays come on (the player shoots out each ray's emitter from
	// inside its zone, the boss repairs between them, then jumps down and fights with rockets); beaten, he kicks the
	// parachute bag off the edge and jetpacks away as the player runs and jumps after it; the skydive, steered left
	// and right onto the bag; Granzilla is powered up and grabs the boss; Granzilla beaten, the end cutscene
	// loads loadedLevel + 1: Skytek is the last level, so that is past the build order (the game's end) ----
	public static SkytekBaseScene SkytekBase()
	{
		SkytekBaseScene s = new SkytekBaseScene();
		// The boss hall and Granzilla's arena are 100 apart on x.
		Level_Room hall = Room("BossHall", new Vector3(0f, 1f, 35f), new Vector3(40f, 2f, 50f));
		Level_Room arena = Room("GranzillaArena", new Vector3(100f, 1f, 30f), new Vector3(40f, 2f, 40f));
		// The level gets two spawn positions. The second, (100,0,15), is the same point used below
		// for PlayerAtGranzilla and DiveEnd.
		s.level = Level(new Level_Objective[0], new Level_Room[] { hall, arena }, new Vector3(0f, 0f, 2f), new Vector3(100f, 0f, 15f));
		PlayerRig player = s.level.player;
		Hud hud = s.level.hud;
		Transform canvas = hud.manager.transform;
		AudioListener playerListener = player.root.GetComponent<AudioListener>();
		Text skipText;
		// One skip fill and text are shared by the jump-down cutscene and the Granzilla cutscene.
		Image skipFill = SkipImage(hud, out skipText);

		//the big boss at his post, his death rays and his entrance cutscene (the bosses' builder), laid out in the hall: each
		//ray's emitter out of the player's reach from the other ray's zone, and the triggers that tell the boss which zone he is in
		s.bossObjective = BigBoss(s.level, hall, new Vector3(0f, 0f, 50f), -Vector3.forward);
		s.entranceCutscene = s.bossObjective.entranceCutscene;
		s.boss = s.entranceCutscene.bossController;
		// The entrance cutscene's camera starts off, so the player's camera is what shows when the
		// scene comes up.
		s.entranceCutscene.cutsceneCamera.cam.enabled = false;
		s.entranceCutscene.bossStartPos.position = new Vector3(0f, 0f, 60f);
		// The boss jumps from z 52 down to z 40, in front of his post at z 50 and his start at z
		// 60.
		s.boss.jumpFromPos.position = new Vector3(0f, 0f, 52f);
		s.boss.jumpPosition.position = new Vector3(0f, 0f, 40f);
		s.boss.generator.position = new Vector3(18f, 0f, 58f);
		// With 300 health, the boss's report in SkytekInput steps through 300+, 250+, and on down
		// to 0+.
		s.boss.healthScript.maxHealth = 300;
		s.boss.minigun.damage = 1;
		s.boss.minigun.attackRadius = 1f;
		s.boss.minigun.attackDistance = 8f;
		Vector3[] emitters = { new Vector3(-20f, 1.5f, 2f), new Vector3(8f, 1.5f, 52f) };
		// The loop is fixed at two, so it needs at least two lasers on the boss and reads both
		// emitter positions.
		for(int i = 0; i < 2; i++)
		{
			Level_Skytek_DeathRay ray = s.boss.lasers[i];
			ray.transform.position = emitters[i];
			// Ray 0, at (-20,1.5,2) on the hall's side, faces +z. Ray 1, at (8,1.5,52) near the
			// boss, faces +x.
			ray.transform.rotation = Quaternion.LookRotation(i == 0 ? Vector3.forward : Vector3.right);
			ray.maxHealth = 100;
			ray.activationTrigger.transform.position = new Vector3(0f, 1f, i == 0 ? 4.5f : 42.5f);
			((BoxCollider)ray.activationTrigger).size = new Vector3(60f, 4f, i == 0 ? 39f : 35f);
			// Each set trigger is a 2-deep strip across the hall. Ray 0's covers z -6 to -4, and
			// ray 1's covers z 25 to 27, at the near edge of its zone.
			Level_Skytek_SetDeathRayTrigger set = Trigger<Level_Skytek_SetDeathRayTrigger>("SetDeathRay" + i, new Vector3(0f, 1f, i == 0 ? -5f : 26f), new Vector3(60f, 4f, 2f));
			set.deathRay = ray;
			set.bossController = s.boss;
		}

		//the skydive: the falling player turns about the pivot falling with him; the bag waits lower down, fixed in the
		//world as Oldtown's is (a retry starts at the top again), and turns about the pivot's vertical axis
		Transform pivot = Obj("FallPivot", null, new Vector3(0f, 300f, 200f)).transform;
		// The diver starts at (0,300,190), 10 behind the pivot. From there, the bag's bearing is
		// 90 degrees round from his.
		GameObject diver = Obj("Skydiver", null, pivot.position + new Vector3(0f, 0f, -10f));
		diver.tag = "Player";
		CapsuleCollider diverBox = diver.AddComponent<CapsuleCollider>();
		diverBox.center = new Vector3(0f, 1f, 0f);
		diverBox.height = 2f;
		// A kinematic body is not moved by physics, so the diver's position comes from the fall
		// controller and the pivot.
		diver.AddComponent<Rigidbody>().isKinematic = true;
		Level_CutsceneCamera fallFade = ArenaCam("FallCamera", canvas, pivot.position + new Vector3(0f, 8f, -22f));
		// Parented to the pivot, the fall camera keeps its offset of (0,8,-22) as the pivot moves.
		// Its LookAt is aimed 5 below the pivot.
		fallFade.transform.parent = pivot;
		fallFade.transform.LookAt(pivot.position + new Vector3(0f, -5f, 0f));
		// The bag is at (10,200,200): 100 below the pivot and 10 to its side.
		GameObject bag = Obj("ParachuteBag", null, pivot.position + new Vector3(10f, -100f, 0f));
		bag.AddComponent<SphereCollider>().isTrigger = true;
		s.parachute = bag.AddComponent<Level_Skytek_Parachute>();
		s.parachute.rotationSpeed = 5f;
		s.fall = Obj("FallController").AddComponent<Level_Skytek_PlayerFallController>();
		s.parachute.fallController = s.fall;
		s.fall.playerObject = diver;
		s.fall.fallCamera = fallFade.cam;
		s.fall.cameraFade = fallFade;
		s.fall.pivotPoint = pivot;
		s.fall.fallSource = Audio(Obj("Wind", diver.transform));
		s.fall.windClip = new AudioClip { name = "wind", length = 2f };
		s.fall.paraOpenClip = new AudioClip { name = "paraOpen", length = 1f };
		s.fall.deathAudio = Audio(Obj("FallDeathAudio", diver.transform));
		s.fall.fallParticles = Particles("FallParticles", diver.transform);
		s.fall.playerAnimator = ArenaAnim(diver, 1f, "skydive", "parachute");
		s.fall.fallAnimation = diver.animation.GetClip("skydive");
		s.fall.paraAnimation = diver.animation.GetClip("parachute");
		s.fall.paraObject = Obj("Parachute", diver.transform, diver.transform.position + Vector3.up * 3f);
		s.fall.paraCamPosition = Obj("ParaCamPosition", diver.transform, diver.transform.position + new Vector3(4f, 4f, -6f)).transform;
		// The marker and the distance text are children of this object, so they show and hide with
		// it. SkytekInput tests this object's activeInHierarchy.
		s.fall.paraGuiParent = Obj("ParaGUI", canvas);
		s.fall.followMarker = Image("BagMarker", s.fall.paraGuiParent.transform);
		s.fall.distanceText = Text("BagDistance", s.fall.paraGuiParent.transform);
		s.fall.paraBag = bag.transform;
		s.fall.fallSpeed = 8f;
		s.fall.rotationSpeed = 30f;
		s.fall.openLerpTime = 2f;
		s.fall.bloom = fallFade.gameObject.AddComponent<UnityStandardAssets.ImageEffects.BloomOptimized>();
		// The ragdoll is its own object, not a child of the diver, and it points back at the diver
		// through ownerMesh.
		GameObject diverRagdoll = Obj("SkydiverRagdoll", null, diver.transform.position);
		s.fall.ragdoll = diverRagdoll.AddComponent<Player_Ragdoll>();
		s.fall.ragdoll.ownerMesh = diver.transform;
		s.fall.ragdoll.modelMesh = Obj("RagdollMesh", diverRagdoll.transform, diver.transform.position).transform;
		s.fall.ragdoll.followBody = s.fall.ragdoll.modelMesh.gameObject.AddComponent<Rigidbody>();
		s.fall.ragdoll.dieSoundClips = new AudioClip[] { new AudioClip { name = "die" } };
		Audio(diverRagdoll);
		// The death camera has its own Camera and AudioListener, separate from the fall camera.
		GameObject fallDeathCam = Obj("FallDeathCamera");
		fallDeathCam.AddComponent<AudioListener>();
		s.fall.deathCamera = fallDeathCam.AddComponent<Player_DeathCamera>();
		s.fall.deathCamera.deathCamera = fallDeathCam.AddComponent<Camera>();
		s.fall.deathCamera.wastedText = hud.wastedText;
		s.fall.deathCamera.ragdoll = s.fall.ragdoll;

		//what the diver falls past: the burning tower that kills him (straight below where he jumps), the blast that throws bodies
		GameObject tower = Obj("BurningTower", null, pivot.position + new Vector3(0f, -60f, -10f));
		s.fallDeath = Box("TowerHitBox", tower.transform.position, new Vector3(4f, 6f, 4f), true, tower.transform).gameObject.AddComponent<Level_Skytek_FallDeathTrigger>();
		s.fallDeath.fallController = s.fall;
		s.fallDeath.rotationTransform = tower.transform;
		s.fallDeath.hitParticles = Particles("TowerHit", tower.transform);
		GameObject blast = Obj("Blast", null, pivot.position + new Vector3(0f, -10f, 0f));
		// The 40 by 2 by 40 trigger is centred 10 below the pivot, covering x -20 to 20 and z 180
		// to 220. The diver at z 190 passes through it well before reaching the tower.
		s.fallExplosion = Box("BlastTrigger", blast.transform.position, new Vector3(40f, 2f, 40f), true, blast.transform).gameObject.AddComponent<Level_Skytek_FallExplosionTrigger>();
		s.fallExplosion.explosionParticles = new ParticleSystem[] { Particles("BlastParticles", blast.transform) };
		s.fallExplosion.explosionPosition = blast.transform;
		s.fallExplosion.explosionSource = Audio(blast);
		// The guard is a child of the blast, 5 to its side, on the ragdoll layer. The same object
		// is listed both as one of the blast's ragdolls and as the fall controller's thrown body.
		GameObject body = Obj("FallingGuard", blast.transform, blast.transform.position + new Vector3(5f, 0f, 0f));
		body.layer = ragdollLayer;
		Level_Skytek_FallRagdollAddForce thrown = body.AddComponent<Level_Skytek_FallRagdollAddForce>();
		thrown.body = body.AddComponent<Rigidbody>();
		body.AddComponent<SphereCollider>();
		s.fallExplosion.ragdolls = new GameObject[] { body };
		s.fall.explosionTriggers = new Level_Skytek_FallExplosionTrigger[] { s.fallExplosion };
		s.fall.ragdolls = new Level_Skytek_FallRagdollAddForce[] { thrown };
		s.fall.fallObjects = new GameObject[] { tower, blast };
		s.fall.deathTriggers = new Level_Fall_DeathTrigger[] { s.fallDeath };

		//the jump down: the boss kicks the bag off the edge (clip events), jetpacks off, the player runs and jumps after it
		Level_CutsceneCamera jumpCam = ArenaCam("JumpDownCamera", canvas, new Vector3(10f, 5f, 70f), 6f, "jumpDown");
		s.jumpCutscene = jumpCam.gameObject.AddComponent<Level_Skytek_JumpDownCutscene>();
		AnimationClip jumpClip = jumpCam.animation.GetClip("jumpDown");
		string[] events = { "MoveToKick", "PlayKick", "SetPlayerMoving", "FlyOut", "StartExplosions" };
		for(int i = 0; i < events.Length; i++)
		{
			// Events fire at 0.5, 1.5, 2.5, 3.5 and 4.5 seconds, all inside the 6-second clip.
			// Unity calls each function by name on the scripts of the Animation's GameObject, and
			// the jump-down cutscene is added to that same object.
			jumpClip.AddEvent(new AnimationEvent { functionName = events[i], time = 0.5f + i });
		}
		s.jumpCutscene.cutsceneAnimator = jumpCam.animation;
		s.jumpCutscene.cutsceneCameraClip = jumpClip;
		s.jumpCutscene.cutsceneCamera = jumpCam;
		s.jumpCutscene.fallCamera = fallFade;
		s.jumpCutscene.cutsceneCamListener = jumpCam.GetComponent<AudioListener>();
		s.jumpCutscene.mainCamera = player.camera;
		s.jumpCutscene.mainCamListener = playerListener;
		s.jumpCutscene.skipFillImage = skipFill;
		s.jumpCutscene.skipText = skipText;
		s.jumpCutscene.playerController = player.controller;
		s.jumpCutscene.playerMotor = player.motor;
		s.jumpCutscene.playerAnimator = player.animator;
		s.jumpCutscene.playerStartPos = Obj("JumpRunStart", null, new Vector3(0f, 0f, 62f)).transform;
		// The player runs from z 62 to z 75, past the bag at z 70. The roof-edge death trigger
		// sits at z 80, one below the floor.
		s.jumpCutscene.playerEndPos = Obj("JumpRunEnd", null, new Vector3(0f, 0f, 75f)).transform;
		GameObject paraBag = Obj("ParachuteBagOnTheRoof", null, new Vector3(2f, 0.5f, 70f));
		s.jumpCutscene.paraBagBody = paraBag.AddComponent<Rigidbody>();
		// The bag starts kinematic and without gravity, so it stays on the roof until it is set
		// moving.
		s.jumpCutscene.paraBagBody.isKinematic = true;
		s.jumpCutscene.paraBagBody.useGravity = false;
		s.jumpCutscene.playerDeathTrigger = Box("RoofEdge", new Vector3(0f, -1f, 80f), new Vector3(40f, 1f, 4f), true).gameObject.AddComponent<Level_PlayerDeathTrigger>();
		s.jumpCutscene.fallController = s.fall;
		s.jumpCutscene.explosionParticles = new ParticleSystem[] { Particles("RoofExplosion", paraBag.transform) };
		s.jumpCutscene.explosionAudio = new AudioSource[] { Audio(Obj("RoofExplosionAudio", paraBag.transform)) };
		// GetComponent returns null if the boss builder gave the boss no NavMeshAgent.
		s.jumpCutscene.bossAgent = s.boss.GetComponent<NavMeshAgent>();
		s.jumpCutscene.bossController = s.boss;
		s.jumpCutscene.bossAnimator = s.boss.bossAnimator;
		s.jumpCutscene.kickPosition = Obj("KickPosition", null, new Vector3(0f, 0f, 69f)).transform;
		s.jumpCutscene.flyTarget = Obj("BossFlyTarget", null, new Vector3(0f, 20f, 120f)).transform;
		s.jumpCutscene.bloom = jumpCam.gameObject.AddComponent<UnityStandardAssets.ImageEffects.BloomOptimized>();
		s.jumpObjective = Objective<Level_Skytek_JumpDownObjective>("Catch the parachute", Vector3.zero);
		s.jumpObjective.jumpCutscene = s.jumpCutscene;
		s.jumpObjective.parachute = s.parachute;
		// The second of the level's spawners is used here.
		s.jumpObjective.playerSpawner = s.level.spawners[1];
		// The fall controller and the jump objective refer to each other. This link is made only
		// after both exist.
		s.fall.jumpObjective = s.jumpObjective;

		//Granzilla and the cutscene that powers him up: the hatch opens, he grabs the boss, cheers
		s.granzillaObjective = Granzilla(s.level, arena, new Vector3(100f, 0f, 40f), new Vector3(0f, 0f, -1f));
		// Granzilla's end cutscene camera starts off, like the boss entrance camera.
		s.granzillaObjective.endCutscene.cutsceneCamera.cam.enabled = false;
		Level_CutsceneCamera granzillaCam = ArenaCam("GranzillaCamera", canvas, new Vector3(90f, 8f, 15f));
		GameObject spawnerObject = Obj("GranzillaSpawner");
		Animation cutscene = ArenaAnim(spawnerObject, 8f, "granzillaPowerUp");
		string[] steps = { "OnOpenHatch", "PlayHatchOpenParticles", "OnPowerRobot", "PlayGrabBoss", "GrabBoss", "StopGrabBoss", "PlayCheer", "EnableGUI", "StopCheer" };
		for(int i = 0; i < steps.Length; i++)
		{
			// Nine events run from 0.5 seconds in steps of 0.8, so the last one, at i = 8, fires
			// at 6.9 seconds, inside the 8-second clip. They call methods by name on the Granzilla
			// spawner, which is added to the same object as this Animation.
			cutscene.GetClip("granzillaPowerUp").AddEvent(new AnimationEvent { functionName = steps[i], time = 0.5f + 0.8f * i });
		}
		s.granzillaSpawner = spawnerObject.AddComponent<Level_Skytek_GranzillaSpawner>();
		s.granzillaSpawner.granzillaController = s.granzillaObjective.granzillaTransform.GetComponent<Enemy_Boss_Granzilla_Controller>();
		foreach(Enemy_Boss_Granzilla_Controller.AttackState part in s.granzillaSpawner.granzillaController.attackStates)
		{
			// Every part gets 80 health. SkytekInput counts the parts still above zero.
			part.targetable.maxHealth = 80;
		}
		// The cutscene robot is a separate object at the spot where Granzilla stands, with the
		// hatch 5 behind it at z 45.
		s.granzillaSpawner.cutsceneRobotObject = Obj("CutsceneGranzilla", null, new Vector3(100f, 0f, 40f));
		StateAnimator(s.granzillaSpawner.cutsceneRobotObject, "idle", "pickup", "cheer");
		s.granzillaSpawner.cutsceneClip = cutscene.GetClip("granzillaPowerUp");
		GameObject hatch = Obj("Hatch", null, new Vector3(100f, 0f, 45f));
		s.granzillaSpawner.hatchAnimator = ArenaAnim(hatch, 1f, "closed", "open");
		// The hatch's default clip is "open", so playing its Animation without a name opens it.
		s.granzillaSpawner.hatchAnimator.clip = hatch.animation.GetClip("open");
		s.granzillaSpawner.bossTauntController = BossTaunts(canvas);
		s.granzillaSpawner.guiObject = Obj("GranzillaNameCard", canvas);
		s.granzillaSpawner.playerPosition = Obj("PlayerAtGranzilla", null, new Vector3(100f, 0f, 15f)).transform;
		// The hand is a child of the cutscene robot at (101,4,40), the same point as the seated
		// boss below.
		s.granzillaSpawner.bossGrabParent = Obj("GranzillaHand", s.granzillaSpawner.cutsceneRobotObject.transform, new Vector3(101f, 4f, 40f)).transform;
		s.granzillaSpawner.bossGrabPosition = Obj("BossGrabPosition", null, new Vector3(101f, 0f, 38f)).transform;
		GameObject cutsceneBoss = Obj("CutsceneBigBoss", null, new Vector3(95f, 0f, 30f));
		s.granzillaSpawner.bossAgent = cutsceneBoss.AddComponent<NavMeshAgent>();
		s.granzillaSpawner.bossSeatedObject = Obj("BigBossSeated", null, new Vector3(101f, 4f, 40f));
		s.granzillaSpawner.eyeRenderers = new MeshRenderer[] { Obj("GranzillaEye", s.granzillaSpawner.cutsceneRobotObject.transform).AddComponent<MeshRenderer>() };
		s.granzillaSpawner.hatchOpenParticles = Particles("HatchSteam", hatch.transform);
		s.granzillaSpawner.hatchAudio = Audio(hatch);
		s.granzillaSpawner.cheerAudio = Audio(Obj("Cheer", spawnerObject.transform));
		s.granzillaSpawner.mainCam = player.camera;
		s.granzillaSpawner.cutsceneCamera = granzillaCam;
		s.granzillaSpawner.cutsceneAnimator = cutscene;
		s.granzillaSpawner.skipFillImage = skipFill;
		s.granzillaSpawner.skipText = skipText;
		// The cutscene skydiver starts 40 up at (100,40,10) and ends at (100,0,15), the second
		// spawn position given to the level.
		s.granzillaSpawner.startDivePos = Obj("DiveStart", null, new Vector3(100f, 40f, 10f)).transform;
		s.granzillaSpawner.endDivePos = Obj("DiveEnd", null, new Vector3(100f, 0f, 15f)).transform;
		s.granzillaSpawner.skydiverObject = Obj("CutsceneSkydiver", null, new Vector3(100f, 40f, 10f));
		s.granzillaObjective.granzillaCutscene = s.granzillaSpawner;

		//the way into the hall first: the boss's cutscene starts as the player walks in, once the scene is up
		Level_Objective hallway = ObjectiveTrigger("Enter the hall", new Vector3(0f, 1f, 8f), new Vector3(60f, 2f, 2f));
		// The objectives are set here, not passed to Level, because the boss and Granzilla
		// builders needed s.level first. Their order is hall, boss, jump, then Granzilla. The same
		// array is shared by the manager and the level.
		s.level.manager.objectiveList = s.level.objectives = new Level_Objective[] { hallway, s.bossObjective, s.jumpObjective, s.granzillaObjective };
		return s;
	}
}
