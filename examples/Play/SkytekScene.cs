// The Skytek level's scenes, built in code from its own scripts as its scene files would hold them. Skytek is played in
// three scenes in build order: the chopper ride over the base, its entrance, then the base itself (each of the first two
// loads loadedLevel + 1 at its end).
using System;
using UnityEngine;
using UnityEngine.UI;

public class SkytekChopperScene
{
	public LevelScene level;
	public Level_Skytek_ChopperSceneController controller;
	public Chopper_Health health;
	public Enemy_ChopperScene_Health[] enemies;
}

public class SkytekEntranceScene
{
	public LevelScene level;
	public Level_Room room;
	public Level_Skytek_EntranceEndCutscene endCutscene;
}

public static partial class Scenes
{
	public static Action[] SkytekScenes()
	{
		return new Action[] { () => SkytekChopper(), () => SkytekEntrance() };
	}

	static Level_Skytek_ChopperSceneController s_watched;

	// the extra input that this level's scripts read, beside the scripted player's touches
	public static void SkytekInput(ScriptedPlayer player)
	{
		ChopperInput(player);
		Level_Skytek_ChopperSceneController chopper = Level_Skytek_ChopperSceneController.Instance;
		if(chopper != null)
		{
			if(s_watched != chopper)
			{
				s_watched = chopper;
				foreach(Enemy_Health_Base enemy in chopper.enemyHealthList)
				{
					enemy.onKilled += killed => player.print(killed.name + " killed from the chopper");
				}
			}
			Report(player, "chopper", chopper.AnimState + ", health " + chopper.playerHealth.CurHealth / 10 * 10 + "+");
		}
	}

	// ---- Sk1 the chopper scene: the player's chopper flies in over the base and he holds off the soldiers below with
	// its minigun until enough are killed or the chopper is hurt enough, then it flies out to the next scene ----
	public static SkytekChopperScene SkytekChopper()
	{
		SkytekChopperScene s = new SkytekChopperScene();
		s.level = Level(new Level_Objective[] { ObjectiveTrigger("Clear the landing zone", new Vector3(0f, 1f, 30f), new Vector3(4f, 2f, 4f)) },
			new Level_Room[0], new Vector3(0f, 0f, -30f));
		Hud hud = s.level.hud;
		Transform canvas = hud.manager.transform;

		//the chopper hovering over the landing zone: its flight clips, hull, camera, death camera, minigun and health
		GameObject chopper = Obj("PlayerChopper", null, new Vector3(0f, 15f, 0f));
		chopper.layer = 2;
		Animation path = ArenaAnim(chopper, 3f, "flyIn", "hover");
		path.AddClip(Clip("flyOut", 6f), "flyOut");
		path["hover"].wrapMode = WrapMode.Loop;
		Rigidbody body = chopper.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
		MeshCollider hull = chopper.AddComponent<MeshCollider>();
		GameObject cameraObject = Obj("ChopperCamera", chopper.transform);
		cameraObject.transform.localPosition = new Vector3(0f, 0f, 1f);
		cameraObject.transform.localRotation = Quaternion.Euler(35f, 0f, 0f);
		Camera camera = cameraObject.AddComponent<Camera>();
		cameraObject.AddComponent<AudioListener>();
		Chopper_Camera look = cameraObject.AddComponent<Chopper_Camera>();
		Level_CutsceneCamera cameraFade = cameraObject.AddComponent<Level_CutsceneCamera>();
		cameraFade.fadePlane = Image("ChopperFade", canvas);
		Level_Skytek_ChopperMinigun minigun = ArenaMinigun<Level_Skytek_ChopperMinigun>(chopper.transform, camera, hud);

		s.health = chopper.AddComponent<Chopper_Health>();
		s.health.chopperBody = body;
		s.health.chopperbodyCollider = Box("ChopperBody", chopper.transform.position, new Vector3(3f, 2f, 6f), false, chopper.transform);
		s.health.chopperPath = path;
		s.health.chopperRenderer = Obj("ChopperMesh", chopper.transform).AddComponent<MeshRenderer>();
		s.health.destroyedChopperMat = new Material(Shader.Find("Diffuse")) { name = "ChopperDestroyed" };
		s.health.chopperCamera = camera;
		GameObject deathCam = Obj("ChopperDeathCamera", null, chopper.transform.position);
		s.health.chopperDeathCam = deathCam.AddComponent<Camera>();
		deathCam.AddComponent<AudioListener>();
		deathCam.AddComponent<FX_Saturation>();
		s.health.deathCamTarget = Obj("DeathCamTarget", chopper.transform, chopper.transform.position + new Vector3(10f, 5f, -10f)).transform;
		s.health.lowHealthLight = Obj("LowHealthLight", chopper.transform).AddComponent<Light>();
		s.health.lowHealthAudio = Audio(Obj("LowHealthAudio", chopper.transform));
		s.health.hitParticles = new ParticleSystem[] { ArenaFx("HitParticles", chopper.transform) };
		s.health.hitClips = new AudioClip[] { new AudioClip { name = "chopperHit" } };
		s.health.hitAudio = Audio(Obj("HitAudio", chopper.transform));
		s.health.healthBarObjects = new GameObject[] { Obj("ChopperHealthFrame", canvas) };
		s.health.healthBar = Image("ChopperHealthBar", s.health.healthBarObjects[0].transform);
		s.health.curHealthText = Text("ChopperHealthText", s.health.healthBarObjects[0].transform);
		s.health.smokeParticles = new ParticleSystem[] { ArenaFx("Smoke", chopper.transform) };
		s.health.explosionParticles = new ParticleSystem[] { ArenaFx("Explosion", chopper.transform) };
		s.health.wastedText = hud.wastedText;

		Level_Skytek_ChopperController chopperController = chopper.AddComponent<Level_Skytek_ChopperController>();
		chopperController.minigun = minigun;
		chopperController.cameras = new Chopper_Camera[] { look };
		chopperController.chopperCamera = camera;
		chopperController.fireButton = hud.fireButton.gameObject;
		chopperController.healthScript = s.health;
		chopperController.chopperCollider = hull;

		//the soldiers on the ground, who walk up under the chopper and fire at it, and where they come back after a kill
		Vector3[] spawnPoints = { new Vector3(-12f, 0f, 25f), new Vector3(0f, 0f, 30f), new Vector3(12f, 0f, 25f) };
		s.enemies = new Enemy_ChopperScene_Health[spawnPoints.Length];
		Enemy_ChopperScene_Controller[] controllers = new Enemy_ChopperScene_Controller[spawnPoints.Length];
		Transform[] spawns = new Transform[spawnPoints.Length];
		Transform wander = Obj("WanderTarget", null, new Vector3(0f, 0f, 22f)).transform;
		for(int i = 0; i < spawnPoints.Length; i++)
		{
			spawns[i] = Obj("EnemySpawnPoint" + i, null, spawnPoints[i]).transform;
			controllers[i] = ChopperSceneEnemy("Soldier" + i, spawnPoints[i], new Vector3(-6f + 6f * i, 0f, 10f), wander, chopper.transform);
			s.enemies[i] = (Enemy_ChopperScene_Health)controllers[i].GetComponent<Enemy_ChopperScene_Health>();
		}

		//the fly-in shot, then the chopper's own view
		Level_CutsceneCamera flyIn = ArenaCam("FlyInCamera", canvas, new Vector3(25f, 10f, -25f), 3f, "flyInCamera");
		s.controller = Obj("ChopperScene").AddComponent<Level_Skytek_ChopperSceneController>();
		s.controller.chopperController = chopperController;
		s.controller.chopperAnimator = path;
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
		s.controller.killsToFlyOut = 8;
		minigun.sceneController = s.controller;
		return s;
	}

	// a soldier of the chopper scene: hit box, agent, legacy clips, rifle and ragdoll
	static Enemy_ChopperScene_Controller ChopperSceneEnemy(string name, Vector3 position, Vector3 moveTarget, Transform wander, Transform chopper)
	{
		GameObject enemy = Obj(name, null, position);
		enemy.tag = "Enemy";
		enemy.layer = enemyLayer;
		CapsuleCollider hitBox = enemy.AddComponent<CapsuleCollider>();
		hitBox.center = new Vector3(0f, 1f, 0f);
		hitBox.radius = 0.4f;
		hitBox.height = 2f;
		Rigidbody body = enemy.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
		NavMeshAgent agent = enemy.AddComponent<NavMeshAgent>();
		agent.speed = 3.5f;
		agent.stoppingDistance = 1f;
		GameObject mesh = Obj(name + "Mesh", enemy.transform);
		string[] states = Enum.GetNames(typeof(Enemy_ChopperScene_Controller.AnimationState));
		Animation animation = ArenaAnim(mesh, 1f, states);
		animation.AddClip(Clip("fire"), "fire");
		animation.AddClip(Clip("aim"), "aim");

		Enemy_ChopperScene_WeaponBase weapon = Obj("Rifle", enemy.transform, position + new Vector3(0.3f, 1.4f, 0.4f)).AddComponent<Enemy_ChopperScene_WeaponBase>();
		weapon.rotateMuzzleFlash = Obj("MuzzleFlashRotate", weapon.transform).transform;
		weapon.rotateMuzzleFlash.gameObject.AddComponent<MeshRenderer>();
		weapon.scaleMuzzleFlash = Obj("MuzzleFlashScale", weapon.transform).transform;
		weapon.scaleMuzzleFlash.gameObject.AddComponent<MeshRenderer>();
		weapon.tracerParticles = ArenaFx("Tracer", weapon.transform);
		weapon.fireAudio = Audio(weapon.gameObject, 0.2f);
		weapon.fireRatePerMinute = 60;

		GameObject ragdollObject = Obj(name + "Ragdoll", enemy.transform);
		ragdollObject.layer = ragdollLayer;
		Enemy_Ragdoll ragdoll = ragdollObject.AddComponent<Enemy_Ragdoll>();
		ragdoll.ownerMesh = mesh.transform;
		ragdoll.modelMesh = Obj(name + "Mesh", ragdollObject.transform).transform;
		ragdoll.modelMesh.gameObject.AddComponent<Rigidbody>().useGravity = false;
		ragdoll.dieSoundClips = new AudioClip[] { new AudioClip { name = "die" } };
		Audio(ragdollObject);

		Enemy_ChopperScene_Health health = enemy.AddComponent<Enemy_ChopperScene_Health>();
		health.hitBox = hitBox;
		health.ragdoll = ragdoll;
		Enemy_ChopperScene_Controller controller = enemy.AddComponent<Enemy_ChopperScene_Controller>();
		controller.agent = agent;
		controller.moveTarget = Obj(name + "MoveTarget", null, moveTarget).transform;
		controller.wanderTarget = wander;
		controller.playerTransform = chopper;
		controller.enemyMeshTransform = mesh.transform;
		controller.enemyMixingSpine = Obj("Spine", mesh.transform, position + new Vector3(0f, 1.2f, 0f)).transform;
		controller.fireAnimClip = animation.GetClip("fire");
		controller.aimAnimClip = animation.GetClip("aim");
		controller.weapon = weapon;
		controller.moveAnimations = new Enemy_ChopperScene_Controller.MoveAnimation[states.Length];
		for(int i = 0; i < states.Length; i++)
		{
			controller.moveAnimations[i] = new Enemy_ChopperScene_Controller.MoveAnimation();
			controller.moveAnimations[i].direction = (Enemy_ChopperScene_Controller.AnimationState)i;
			controller.moveAnimations[i].animClip = animation.GetClip(states[i]);
		}
		return controller;
	}

	// ---- Sk2 the entrance: the soldiers at the gate are defeated, then the doors open and the player walks in ----
	public static SkytekEntranceScene SkytekEntrance()
	{
		SkytekEntranceScene s = new SkytekEntranceScene();
		s.room = Room("Entrance", new Vector3(0f, 1f, 20f), new Vector3(16f, 2f, 20f),
			EnemySpawner(new Vector3(0f, 0f, 28f), new Vector3(0f, 0f, 24f), GuardPrefab()));
		s.level = Level(new Level_Objective[0], new Level_Room[] { s.room }, new Vector3(0f, 0f, 2f));
		Level_Skytek_EntranceDefeatEnemies defeat = Objective<Level_Skytek_EntranceDefeatEnemies>("Defeat the enemies", new Vector3(0f, 1f, 20f), new Vector3(2f, 2f, 2f));
		defeat.room = s.room;
		s.level.manager.objectiveList = s.level.objectives = new Level_Objective[] { defeat };
		Transform canvas = s.level.hud.manager.transform;
		PlayerRig player = s.level.player;

		//the doors that open, and the shot of the player walking in through them
		Animation door = ArenaAnim(Obj("EntranceDoor", null, new Vector3(0f, 0f, 36f)), 2f, "open");
		door.clip = door.GetClip("open");
		Level_CutsceneCamera cam = ArenaCam("EntranceCamera", canvas, new Vector3(6f, 3f, 30f));
		s.endCutscene = Obj("EntranceEndCutscene").AddComponent<Level_Skytek_EntranceEndCutscene>();
		s.endCutscene.cutsceneCamera = cam;
		s.endCutscene.room = s.room;
		s.endCutscene.doorAnimator = door;
		s.endCutscene.playerStartPos = Obj("PlayerStart", null, new Vector3(0f, 0f, 30f)).transform;
		s.endCutscene.playerEndPos = Obj("PlayerEnd", null, new Vector3(0f, 0f, 40f)).transform;
		s.endCutscene.mainCam = player.camera;
		s.endCutscene.playerAnimator = player.animator;
		s.endCutscene.playerMotor = player.motor;
		s.endCutscene.cameraPosition = cam.transform;
		s.endCutscene.cameraLookTarget = door.transform;
		s.endCutscene.playerController = player.controller;
		s.endCutscene.cutsceneCameraListener = cam.GetComponent<AudioListener>();
		s.endCutscene.mainCamListener = player.root.GetComponent<AudioListener>();
		s.endCutscene.skipFillImage = Image("SkipFill", canvas);
		s.endCutscene.skipText = Text("SkipText", canvas);
		return s;
	}
}
