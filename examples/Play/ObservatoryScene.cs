// The Observatory level's scenes, built in code from its own scripts as its scene files would hold them: the chopper
// ride (minigun, enemy choppers and their gunners, the chopper's death and retry, the landing), the passing chopper,
// the balance platforms with their barrels, the petrol tank and the last room with the end cutscene.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds every scripted piece that Observatory builds, so ObservatoryInput and callers can read
/// their state.
/// </summary>
public class ObservatoryScene
{
	public LevelScene level;
	public Level_Observatory_ChopperSceneController chopperScene;
	public Level_Observatory_ChopperController chopperController;
	public Level_Observatory_ChopperHealth chopperHealth;
	public Level_Observatory_ChopperMinigun minigun;
	public Level_Observatory_EnemyChopper_Health[] enemyChoppers;
	public Level_Observatory_ChopperGunner[] gunners;
	public Level_Observatory_PassChopperController passChopper;
	public Level_Observatory_PassChopperTrigger[] passTriggers;
	public Level_Observatory_PlatformController[] platforms;
	public Level_Observatory_PlatformBarrel[] barrels;
	public Level_Observatory_PlatformGateTrigger gateTrigger;
	public Level_Observatory_PetrolTank petrolTank;
	public Level_Observatory_EndCutscene endCutscene;
}

public static partial class Scenes
{
	/// <summary>
	/// Set by Observatory and read by ObservatoryInput; it refers to the most recently built
	/// Observatory scene.
	/// </summary>
	public static ObservatoryScene observatory;

	/// <summary>
	/// One scene, so the Observatory has a single build index.
	/// </summary>
	public static Action[] ObservatoryScenes()
	{
		return new Action[] { () => Observatory() };
	}

	static ParticleSystem Particles(string name, Transform parent, Vector3 position)
	{
		return Obj(name, parent, position).AddComponent<ParticleSystem>();
	}

	static MeshRenderer Renderer(string name, Transform parent, Vector3 position = default(Vector3))
	{
		return Obj(name, parent, position).AddComponent<MeshRenderer>();
	}

	// a petrol tank (its box, mesh, wreck, smoke and fire) that blows up once shot
	public static Level_Observatory_PetrolTank PetrolTank(Vector3 position, Vector3 size, int maxHealth)
	{
		// The tank script sits on the box itself, and the mesh, wreck and particles are children
		// of it.
		BoxCollider tankBox = Box("PetrolTank", position, size);
		Level_Observatory_PetrolTank tank = tankBox.gameObject.AddComponent<Level_Observatory_PetrolTank>();
		tank.tankCollider = tankBox;
		tank.tankObject = Obj("TankMesh", tankBox.transform, position);
		tank.destroyedObject = Obj("TankDestroyed", tankBox.transform, position);
		tank.damagedParticles = Particles("TankSmoke", tankBox.transform);
		tank.burningParticles = Particles("TankFire", tankBox.transform);
		tank.maxHealth = maxHealth;
		return tank;
	}

	// a chopper's health (Skytek's and the Observatory's) on its rigidbody: hull, flight path, mesh, its camera and the death camera
	// that looks at it from deathCamOffset, low-health light and sound, hit and smoke effects, and its health bar on canvas
	public static T ChopperHealth<T>(Rigidbody body, Collider hull, Animation path, Camera camera, Vector3 deathCamOffset, Transform canvas, Text wastedText) where T : Chopper_Health
	{
		// The health component goes on the rigidbody's object, and its effects are children of it.
		Transform chopper = body.transform;
		T health = body.gameObject.AddComponent<T>();
		health.chopperBody = body;
		health.chopperbodyCollider = hull;
		health.chopperPath = path;
		health.chopperRenderer = Renderer("ChopperMesh", chopper);
		// A new material with Unity's built-in Diffuse shader, named for the destroyed look.
		health.destroyedChopperMat = new Material(Shader.Find("Diffuse")) { name = "ChopperDestroyed" };
		health.chopperCamera = camera;
		// The death camera has no parent, so it stays where the chopper was at build time; its
		// target is a child of the chopper, offset by deathCamOffset, so it moves with the
		// chopper.
		GameObject deathCam = Obj("ChopperDeathCamera", null, chopper.position);
		health.chopperDeathCam = deathCam.AddComponent<Camera>();
		deathCam.AddComponent<AudioListener>();
		deathCam.AddComponent<FX_Saturation>();
		health.deathCamTarget = Obj("DeathCamTarget", chopper, chopper.position + deathCamOffset).transform;
		health.lowHealthLight = Obj("LowHealthLight", chopper).AddComponent<Light>();
		health.lowHealthAudio = Audio(Obj("LowHealthAudio", chopper));
		health.hitParticles = new ParticleSystem[] { Particles("HitParticles", chopper) };
		health.hitClips = new AudioClip[] { new AudioClip { name = "chopperHit" } };
		health.hitAudio = Audio(Obj("HitAudio", chopper));
		health.healthBarObjects = new GameObject[] { Obj("ChopperHealthFrame", canvas) };
		// The bar and the text are children of the single frame object in healthBarObjects.
		health.healthBar = Image("ChopperHealthBar", health.healthBarObjects[0].transform);
		health.curHealthText = Text("ChopperHealthText", health.healthBarObjects[0].transform);
		health.smokeParticles = new ParticleSystem[] { Particles("Smoke", chopper) };
		health.explosionParticles = new ParticleSystem[] { Particles("Explosion", chopper) };
		health.wastedText = wastedText;
		return health;
	}

	public static ObservatoryScene Observatory()
	{
		// Stored in the static field as well, which is how ObservatoryInput finds this scene.
		ObservatoryScene s = observatory = new ObservatoryScene();
		Transform fadeCanvas = Obj("ChopperCanvas").transform;

		//the player's chopper: its path, body, camera, minigun and health; built before the level manager, whose Awake starts the ride
		GameObject chopper = Obj("PlayerChopper", null, new Vector3(0f, 40f, -60f));
		Animation path = chopper.AddComponent<Animation>();
		path.playAutomatically = false;
		// The 30-second ride clip is set but not played automatically, so the ride starts only
		// when a script plays it.
		path.clip = Clip("chopperRide", 30f);
		GameObject body = Obj("ChopperBody", chopper.transform, chopper.transform.position);
		Rigidbody chopperBody = body.AddComponent<Rigidbody>();
		// Kinematic with no gravity: physics does not move the body, and it follows its parent
		// along the path animation.
		chopperBody.isKinematic = true;
		chopperBody.useGravity = false;
		BoxCollider bodyCollider = body.AddComponent<BoxCollider>();
		bodyCollider.size = new Vector3(3f, 3f, 8f);
		MeshCollider chopperCollider = Obj("ChopperCollider", body.transform, body.transform.position).AddComponent<MeshCollider>();
		// The chopper camera is a child of the body, offset by (1, 0, 1), so it rides along with
		// it.
		GameObject camObj = Obj("ChopperCamera", body.transform, body.transform.position + new Vector3(1f, 0f, 1f));
		Camera chopperCamera = camObj.AddComponent<Camera>();
		camObj.AddComponent<AudioListener>();
		Chopper_Camera chopperLook = camObj.AddComponent<Chopper_Camera>();

		// The death camera's target sits at (-10, 5, -10) from the chopper; the health bar and the
		// wasted text go on the chopper canvas.
		s.chopperHealth = ChopperHealth<Level_Observatory_ChopperHealth>(chopperBody, bodyCollider, path, chopperCamera, new Vector3(-10f, 5f, -10f),
			fadeCanvas, Text("ChopperWasted", fadeCanvas));
		Level_Observatory_ChopperHealth health = s.chopperHealth;

		GameObject gun = Obj("ChopperMinigun", body.transform, body.transform.position + new Vector3(1.5f, -1f, 2f));
		s.minigun = ChopperMinigun<Level_Observatory_ChopperMinigun>(gun, chopperCamera, Image("ChopperFadePlane", fadeCanvas),
			Image("ChopperCrosshair", fadeCanvas), Image("ChopperEnemyHealthBar", fadeCanvas));
		Level_Observatory_ChopperMinigun minigun = s.minigun;

		// The controller goes on the chopper root, next to the path animation, and is linked to
		// the minigun, camera, health and mesh collider.
		s.chopperController = chopper.AddComponent<Level_Observatory_ChopperController>();
		s.chopperController.minigun = minigun;
		s.chopperController.cameras = new Chopper_Camera[] { chopperLook };
		s.chopperController.chopperCamera = chopperCamera;
		s.chopperController.healthScript = health;
		s.chopperController.chopperCollider = chopperCollider;

		//the enemy choppers on their paths ahead, each with a gunner aiming at the player's chopper
		Vector3[] enemyPositions = { new Vector3(-12f, 42f, -28f), new Vector3(14f, 38f, -22f) };
		s.enemyChoppers = new Level_Observatory_EnemyChopper_Health[2];
		s.gunners = new Level_Observatory_ChopperGunner[2];
		Animation[] enemyPaths = new Animation[2];
		// Each enemy is a child of its own path object, so playing the path's 30-second clip moves
		// the enemy with it.
		for(int i = 0; i < 2; i++)
		{
			GameObject enemyPath = Obj("EnemyChopperPath" + i, null, enemyPositions[i]);
			enemyPaths[i] = enemyPath.AddComponent<Animation>();
			enemyPaths[i].clip = Clip("enemyChopperPath" + i, 30f);
			GameObject enemy = Obj("EnemyChopper" + i, enemyPath.transform, enemyPositions[i]);
			enemy.tag = "Enemy";
			enemy.layer = enemyLayer;
			// Each enemy is turned toward the player's chopper body as it stands at build time.
			enemy.transform.LookAt(body.transform);
			Rigidbody enemyBody = enemy.AddComponent<Rigidbody>();
			enemyBody.isKinematic = true;
			enemyBody.useGravity = false;
			BoxCollider hitBox = enemy.AddComponent<BoxCollider>();
			hitBox.size = new Vector3(4f, 3f, 8f);
			// The gunner is placed 2 units ahead of the enemy along its forward direction and
			// shares its rotation.
			GameObject gunner = Obj("Gunner", enemy.transform, enemyPositions[i] + enemy.transform.forward * 2f);
			gunner.transform.rotation = enemy.transform.rotation;
			GameObject gunnerMesh = Obj("GunnerMesh", gunner.transform, gunner.transform.position);
			GameObject ragdollObject = Obj("GunnerRagdoll", enemy.transform);
			// The ragdoll is a child of the enemy on the ragdoll layer, with its own copy of the
			// gunner mesh; killTimer and disableOnTimer are set to 3 and true.
			ragdollObject.layer = ragdollLayer;
			Enemy_Ragdoll ragdoll = ragdollObject.AddComponent<Enemy_Ragdoll>();
			ragdoll.ownerMesh = gunnerMesh.transform;
			ragdoll.modelMesh = Obj("GunnerMesh", ragdollObject.transform).transform;
			ragdoll.dieSoundClips = new AudioClip[] { new AudioClip { name = "gunnerDie" } };
			ragdoll.killTimer = 3f;
			ragdoll.disableOnTimer = true;

			Level_Observatory_EnemyChopper_Health enemyHealth = enemy.AddComponent<Level_Observatory_EnemyChopper_Health>();
			// With 300 health, the single smoke entry at 150 corresponds to half health.
			enemyHealth.maxHealth = 300;
			enemyHealth.hitBox = hitBox;
			enemyHealth.ragdoll = ragdoll;
			enemyHealth.gunner = gunner;
			enemyHealth.damageParticles = new Level_Observatory_EnemyChopper_Health.DamageParticles[] {
				new Level_Observatory_EnemyChopper_Health.DamageParticles { health = 150, particles = Particles("DamageSmoke", enemy.transform) } };
			enemyHealth.killedExplosionParicles = Particles("KilledExplosion", enemy.transform);
			enemyHealth.destroyedExplosionParticles = new ParticleSystem[] { Particles("DestroyedExplosion", enemy.transform) };
			enemyHealth.destroyedExplosionAudio = Audio(Obj("DestroyedAudio", enemy.transform));
			s.enemyChoppers[i] = enemyHealth;

			// The gunner aims at the player's chopper body, reads its own chopper's health and
			// deals damage to the player chopper's health.
			Level_Observatory_ChopperGunner shooter = gunner.AddComponent<Level_Observatory_ChopperGunner>();
			shooter.minigun = Obj("GunnerMinigun", gunner.transform, gunner.transform.position).transform;
			shooter.muzzle = Obj("Muzzle", shooter.minigun, gunner.transform.position).transform;
			shooter.tracerParticles = Particles("Tracers", shooter.muzzle);
			shooter.shellParticles = Particles("Shells", shooter.minigun);
			shooter.rotateMuzzleFlash = Renderer("MuzzleFlashRotate", shooter.muzzle).transform;
			shooter.scaleMuzzleFlash = Renderer("MuzzleFlashScale", shooter.muzzle).transform;
			shooter.playerTransform = body.transform;
			shooter.healthScript = enemyHealth;
			shooter.playerHealth = health;
			shooter.fireAudio = Audio(gunner);
			s.gunners[i] = shooter;
		}

		GameObject sceneObj = Obj("ChopperScene");
		s.chopperScene = sceneObj.AddComponent<Level_Observatory_ChopperSceneController>();
		// The scene controller gets both enemy healths and their path animations in matching
		// order, plus the player's chopper controller, health, path and camera.
		s.chopperScene.chopperHealthList = s.enemyChoppers;
		s.chopperScene.playerController = s.chopperController;
		s.chopperScene.enemyAnimators = enemyPaths;
		s.chopperScene.chopperHealth = health;
		s.chopperScene.playerAnimator = path;
		s.chopperScene.chopperCamera = chopperCamera;
		s.chopperScene.playerChopperRotor = Obj("Rotor", body.transform).AddComponent<RoatateMe_Euler>();
		s.chopperScene.playerChopperAudio = Audio(Obj("RotorAudio", body.transform));
		s.chopperScene.playerLandedPos = Obj("PlayerLandedPos", null, new Vector3(0f, 0f, 4f)).transform;
		// Back-reference, so the minigun can reach the scene controller that was built after it.
		minigun.chopperSceneController = s.chopperScene;

		//the objectives: land, follow the road past the chopper, cross the balance platforms, go through the gate, clear the observatory
		Level_Observatory_ChopperObjective land = Obj("Objective: Land").AddComponent<Level_Observatory_ChopperObjective>();
		land.objectiveText = "Fly to the observatory";
		land.chopperSceneController = s.chopperScene;
		land.saveOnCompleted = true;
		// The landing objective and the scene controller each hold the other.
		s.chopperScene.landChopperObjective = land;
		Level_Objective_Trigger road = ObjectiveTrigger("Follow the road", new Vector3(0f, 1f, 62f), new Vector3(8f, 2f, 2f));
		Level_Objective_Trigger platform = ObjectiveTrigger("Ride the balance platform", new Vector3(0f, 1f, 80f), new Vector3(2f, 2f, 2f));
		Level_Objective_Trigger gate = ObjectiveTrigger("Go through the gate", new Vector3(0f, 1f, 102f), new Vector3(8f, 2f, 2f));
		s.endCutscene = Objective<Level_Observatory_EndCutscene>("Clear the observatory", new Vector3(0f, 1f, 128f));
		// Road and gate save on completion, like the landing objective; the platform and the end
		// cutscene do not.
		road.saveOnCompleted = gate.saveOnCompleted = true;

		//the chopper that passes over the road and strafes the street beside it
		GameObject passRoot = Obj("PassChopper", null, new Vector3(30f, 15f, 30f));
		s.passChopper = passRoot.AddComponent<Level_Observatory_PassChopperController>();
		s.passChopper.chopperPathAnimator = passRoot.AddComponent<Animation>();
		s.passChopper.chopperPathAnimator.playAutomatically = false;
		// Three waypoint clips and two hover clips, each 2 and 1 seconds long.
		s.passChopper.waypointClips = new AnimationClip[] { Clip("passArrive", 2f), Clip("passMove", 2f), Clip("passLeave", 2f) };
		s.passChopper.hoverClips = new AnimationClip[] { Clip("passHover0", 1f), Clip("passHover1", 1f) };
		// Each clip is added under its own name, so the controller can play it by that name.
		foreach(AnimationClip clip in s.passChopper.waypointClips) s.passChopper.chopperPathAnimator.AddClip(clip, clip.name);
		foreach(AnimationClip clip in s.passChopper.hoverClips) s.passChopper.chopperPathAnimator.AddClip(clip, clip.name);
		s.passChopper.chopperTransform = Obj("PassChopperBody", passRoot.transform, passRoot.transform.position).transform;
		s.passChopper.attackPoints = new Level_Observatory_PassChopperController.AttackPoints[2];
		for(int i = 0; i < 2; i++)
		{
			// Attack point 0 runs from z = 20 to z = 40 and attack point 1 from z = 40 to z = 60,
			// both at x = 20, and each takes 3 seconds.
			s.passChopper.attackPoints[i] = new Level_Observatory_PassChopperController.AttackPoints {
				from = Obj("AttackFrom" + i, null, new Vector3(20f, 0f, 20f + 20f * i)).transform,
				to = Obj("AttackTo" + i, null, new Vector3(20f, 0f, 40f + 20f * i)).transform, time = 3f };
		}
		s.passChopper.hitParticles = new ParticleSystem[] { Particles("BulletHits", passRoot.transform) };
		s.passChopper.hitFromPos = Obj("HitFrom", s.passChopper.chopperTransform, passRoot.transform.position).transform;
		s.passChopper.muzzleFlashes = new MeshRenderer[] { Renderer("MuzzleFlash", s.passChopper.chopperTransform) };
		s.passChopper.tracerParticles = Particles("Tracers", s.passChopper.chopperTransform);
		// Every layer except layer 2, Unity's Ignore Raycast layer, which the pickup and death
		// triggers also use.
		s.passChopper.hitLayers = ~(1 << 2);
		s.passChopper.fireAudio = Audio(passRoot);
		s.passChopper.fireMainClip = new AudioClip { name = "passFire", length = 1f };
		s.passChopper.fireEndClip = new AudioClip { name = "passFireEnd", length = 1f };
		s.passTriggers = new Level_Observatory_PassChopperTrigger[3];
		for(int i = 0; i < 3; i++)
		{
			// Three triggers across the road at z = 16, 36 and 56, each telling the same passing
			// chopper.
			s.passTriggers[i] = Trigger<Level_Observatory_PassChopperTrigger>("PassChopperTrigger" + i, new Vector3(0f, 1f, 16f + 20f * i), new Vector3(10f, 2f, 1f));
			s.passTriggers[i].chopperController = s.passChopper;
		}

		//the balance platforms: the player's one (one barrel) is up while the other (two barrels) is down
		s.platforms = new Level_Observatory_PlatformController[2];
		s.barrels = new Level_Observatory_PlatformBarrel[3];
		for(int i = 0; i < 2; i++)
		{
			// Platform 0 is at x = 0 and platform 1 at x = 12, both at z = 80; each has its own
			// up/down clips and a gate at z = 84.
			s.platforms[i] = Trigger<Level_Observatory_PlatformController>("BalancePlatform" + i, new Vector3(12f * i, 1f, 80f), new Vector3(6f, 2f, 6f));
			s.platforms[i].platformAnimator = Animation(s.platforms[i].gameObject, "platformUp", "platformDown");
			s.platforms[i].upClip = s.platforms[i].platformAnimator.GetClip("platformUp");
			s.platforms[i].downClip = s.platforms[i].platformAnimator.GetClip("platformDown");
			s.platforms[i].gateAnimator = Animation(Obj("PlatformGate" + i, s.platforms[i].transform, new Vector3(12f * i, 0f, 84f)), "gateUp", "gateDown");
			s.platforms[i].gateUpClip = s.platforms[i].gateAnimator.GetClip("gateUp");
			s.platforms[i].gateDownClip = s.platforms[i].gateAnimator.GetClip("gateDown");
		}
		for(int i = 0; i < 3; i++)
		{
			// Barrel 0 stands at x = -2.5 beside platform 0, and barrels 1 and 2 stand at x = 10
			// and x = 14 beside platform 1, all at z = 82.5.
			Vector3 at = i == 0 ? new Vector3(-2.5f, 1.5f, 82.5f) : new Vector3(12f + (i == 1 ? -2f : 2f), 1.5f, 82.5f);
			BoxCollider barrelBox = Box("Barrel" + i, at, new Vector3(1.5f, 4f, 1.5f));
			s.barrels[i] = barrelBox.gameObject.AddComponent<Level_Observatory_PlatformBarrel>();
			s.barrels[i].barrelCollider = barrelBox;
			s.barrels[i].barrelObject = Obj("BarrelMesh", barrelBox.transform, at);
			s.barrels[i].explosionParticles = new ParticleSystem[] { Particles("BarrelExplosion", barrelBox.transform, at) };
			s.barrels[i].burningParticles = Particles("BarrelFire", barrelBox.transform, at);
		}
		// Platform 0 carries one barrel and platform 1 carries two, and each platform holds a link
		// to the other.
		s.platforms[0].barrels = new Level_Observatory_PlatformBarrel[] { s.barrels[0] };
		s.platforms[1].barrels = new Level_Observatory_PlatformBarrel[] { s.barrels[1], s.barrels[2] };
		s.platforms[0].otherPlatform = s.platforms[1];
		s.platforms[1].otherPlatform = s.platforms[0];
		// A trigger at z = 94 drives the exit gate at z = 98.
		s.gateTrigger = Trigger<Level_Observatory_PlatformGateTrigger>("PlatformGateTrigger", new Vector3(0f, 1f, 94f), new Vector3(8f, 2f, 1f));
		s.gateTrigger.gateAnimator = Animation(Obj("ExitGate", null, new Vector3(0f, 0f, 98f)), "exitGateUp", "exitGateDown");
		s.gateTrigger.gateUpClip = s.gateTrigger.gateAnimator.GetClip("exitGateUp");
		s.gateTrigger.gateDownClip = s.gateTrigger.gateAnimator.GetClip("exitGateDown");

		//the observatory: a room of guards who take cover by the petrol tank
		Level_Room room = Room("Observatory", new Vector3(0f, 1f, 125f), new Vector3(30f, 2f, 30f),
			EnemySpawner(new Vector3(8f, 0f, 136f), new Vector3(7f, 0f, 128f), GuardPrefab()),
			EnemySpawner(new Vector3(-8f, 0f, 136f), new Vector3(5f, 0f, 132f), GuardPrefab()));
		// The tank has 30 health and stands at x = 8 inside the observatory room, near the first
		// spawner's second position (7, 0, 128).
		s.petrolTank = PetrolTank(new Vector3(8f, 1.5f, 130f), new Vector3(2f, 4f, 2f), 30);

		// Spawn points at z = 4, 64 and 104; the road and gate objectives below use the second and
		// third.
		s.level = Level(new Level_Objective[] { land, road, platform, gate, s.endCutscene }, new Level_Room[] { room },
			new Vector3(0f, 0f, 4f), new Vector3(0f, 0f, 64f), new Vector3(0f, 0f, 104f));
		// These links run only after Level has returned, because the spawners, the HUD and the
		// player belong to the LevelScene it builds.
		road.playerSpawner = s.level.spawners[1];
		gate.playerSpawner = s.level.spawners[2];
		s.chopperController.fireButton = s.level.hud.fireButton.gameObject;
		s.chopperScene.mainCam = s.level.player.camera;
		s.chopperScene.playerTransform = s.level.player.root.transform;

		//the end cutscene: the player walks out of the observatory while the cutscene camera watches
		Level_CutsceneCamera cutsceneCamera = CutsceneCamera("EndCutsceneCamera", new Vector3(6f, 4f, 120f));
		GameObject cutCam = cutsceneCamera.gameObject;
		Level_Observatory_EndCutscene end = s.endCutscene;
		end.cutsceneCamera = cutsceneCamera;
		end.cutsceneCameraListener = cutCam.GetComponent<AudioListener>();
		// A new audio listener is added to the player's camera and given to the cutscene as the
		// main listener.
		end.mainCameraListener = s.level.player.camera.gameObject.AddComponent<AudioListener>();
		end.room = room;
		end.playerStartPos = Obj("EndPlayerStart", null, new Vector3(0f, 0f, 125f)).transform;
		end.playerEndPos = Obj("EndPlayerEnd", null, new Vector3(0f, 0f, 140f)).transform;
		end.playerAnimator = s.level.player.animator;
		end.playerMotor = s.level.player.motor;
		end.cameraPosition = cutCam.transform;
		end.cameraLookTarget = s.level.player.root.transform;
		end.mainCam = s.level.player.camera;
		end.playerController = s.level.player.controller;
		// The skip fill and text go under the parent of the HUD's fade plane.
		end.skipFillImage = Image("SkipFill", s.level.hud.fadePlane.transform.parent);
		end.skipText = Text("SkipText", s.level.hud.fadePlane.transform.parent);
		return s;
	}

	// ---- the input that this level's scripts read beside the scripted player's touches ----

	static string g_observatoryStatus;
	static bool g_observatoryFire;
	static float g_observatoryFireTimer;
	static Vector2 g_observatoryDragPos;
	static bool g_observatoryDragging;

	// In the chopper: drag the chopper camera onto the nearest enemy chopper and fire the minigun in bursts short of
	// overheating. On foot: stand on the balance platform and shoot a barrel of the heavier one.
	public static void ObservatoryInput(ScriptedPlayer player)
	{
		// Does nothing unless the running level manager belongs to the scene stored in
		// observatory.
		Level_Manager manager = Level_Manager.Instance;
		ObservatoryScene s = observatory;
		if(manager == null || s == null || s.level.manager != manager)
		{
			return;
		}
		//the balconies are narrow: the player fights at closer range than in the open
		player.reach = 12f;
		// Status line covering the player chopper, the enemy choppers, the passing chopper, the
		// platform weights and the tank.
		string status = "chopper health " + s.chopperHealth.CurHealth / 10 * 10 + (s.chopperHealth.Dead ? " (shot down)" : "") + ", enemy choppers "
			+ Array.FindAll(s.enemyChoppers, e => e.CurHealth > 0).Length + " flying, passing chopper " + (s.passChopper.chopperTransform.gameObject.activeSelf ? "in sight" : "away")
			+ ", platform weights " + s.platforms[0].CurWeight + "/" + s.platforms[1].CurWeight + (s.platforms[0].PlayerInTrigger ? " (player on)" : "")
			+ ", petrol tank " + (s.petrolTank.tankObject.activeSelf ? s.petrolTank.GetCurHealth().ToString() : "blown up");
		// Prints only when the status text changes, and not during the first tenth of a second
		// after the level loads.
		if(status != g_observatoryStatus && Time.timeSinceLevelLoad > 0.1f)
		{
			player.print(g_observatoryStatus = status);
		}
		if(manager.gameState == Level_Manager.GameState.Chopper && !s.chopperHealth.Dead)
		{
			Level_Observatory_EnemyChopper_Health target = null;
			// The target stays null until the first active enemy with health above zero in array
			// order; later ones never replace it.
			foreach(Level_Observatory_EnemyChopper_Health enemy in s.enemyChoppers)
			{
				if(enemy.gameObject.activeInHierarchy && enemy.CurHealth > 0 && target == null)
				{
					target = enemy;
				}
			}
			Transform view = s.minigun.chopperCamera.transform;
			Chopper_Camera look = view.GetComponent<Chopper_Camera>();
			// With no target, the camera's own forward is used, so yaw and pitch are 0, the drag
			// is zero and aimed is false.
			Vector3 toTarget = target != null ? target.transform.position - view.position : view.forward;
			// The direction is turned into the camera's local frame: for example, local (1, 0, 1)
			// gives a yaw of 45 degrees and a pitch of 0, and a target above the camera gives a
			// negative pitch.
			Vector3 local = Quaternion.Inverse(view.rotation) * toTarget;
			float yaw = Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg;
			float pitch = -Mathf.Atan2(local.y, new Vector2(local.x, local.z).magnitude) * Mathf.Rad2Deg;
			// The angle is turned into screen pixels through the camera's lookSpeed, and the drag
			// starts at 75% of the width and half the height.
			Drag(new Vector2(yaw / look.lookSpeed * Screen.width, -pitch / look.lookSpeed * Screen.height), new Vector2(0.75f, 0.5f));
			// Fires only when the target is within 3 degrees on both axes, in bursts of up to 1.2
			// seconds with rests of 1.8 seconds.
			Burst(target != null && Mathf.Abs(yaw) < 3f && Mathf.Abs(pitch) < 3f, 1.2f, 1.8f);
			return;
		}
		if(manager.gameState != Level_Manager.GameState.Play || TP_Camera.Instance == null)
		{
			// Any state other than Play with a third-person camera lets go of the drag and the
			// fire button.
			Release();
			return;
		}
		Transform playerTransform = s.level.player.root.transform;
		Transform shoot = null;
		// Only while the player stands on platform 0 and it is the lighter one; the target is then
		// the first active barrel of platform 1.
		if(s.platforms[0].PlayerInTrigger && s.platforms[0].CurWeight < s.platforms[1].CurWeight)
		{
			foreach(Level_Observatory_PlatformBarrel barrel in s.platforms[1].barrels)
			{
				shoot = shoot == null && barrel.gameObject.activeInHierarchy ? barrel.transform : shoot;
			}
		}
		if(shoot == null)
		{
			Release();
			return;
		}
		//turn the view (and so the player) to the object, standing still, and fire
		Vector3 to = shoot.position - playerTransform.position;
		// DeltaAngle gives the signed shortest turn: for example, a camera yaw of 350 and a target
		// yaw of 10 give 20, not -340.
		float turn = Mathf.DeltaAngle(TP_Camera.Instance.transform.eulerAngles.y, Quaternion.LookRotation(new Vector3(to.x, 0f, to.z)).eulerAngles.y);
		Drag(new Vector2(turn / (TP_Camera.Instance.orbitSpeed * TP_Camera.Instance.touchSensitivity) * Screen.width, 0f), new Vector2(0.75f, 0.6f));
		// Fire is held for up to 10 seconds once facing within 3 degrees, with no rest in between.
		Burst(Mathf.Abs(turn) < 3f, 10f, 0f);
	}

	// finger 3 drags on the right half of the screen by delta this frame, lifted and put down again near the edge
	static void Drag(Vector2 delta, Vector2 start)
	{
		// The step is capped at 5% of the screen height per frame: for example, 54 pixels on a
		// screen 1080 pixels high.
		delta = Vector2.ClampMagnitude(delta, Screen.height * 0.05f);
		Vector2 next = g_observatoryDragPos + delta;
		if(!g_observatoryDragging)
		{
			g_observatoryDragPos = new Vector2(start.x * Screen.width, start.y * Screen.height);
			// Starting a drag also ends finger 1's touch and puts finger 3 down at the start
			// fraction of the screen.
			Input.SetTouches(new Touch { fingerId = 1, phase = TouchPhase.Ended }, new Touch { fingerId = 3, position = g_observatoryDragPos, phase = TouchPhase.Began });
			g_observatoryDragging = true;
		}
		else if(next.x < Screen.width * 0.55f || next.x > Screen.width * 0.95f || next.y < Screen.height * 0.1f || next.y > Screen.height * 0.9f)
		{
			Input.SetTouches(new Touch { fingerId = 3, position = g_observatoryDragPos, phase = TouchPhase.Ended });
			g_observatoryDragging = false;
		}
		else
		{
			g_observatoryDragPos = next;
			Input.SetTouches(new Touch { fingerId = 3, position = next, phase = TouchPhase.Moved });
		}
	}

	// holds the fire button while aimed, for at most fireTime, then lets go for restTime
	static void Burst(bool aimed, float fireTime, float restTime)
	{
		g_observatoryFireTimer += Time.deltaTime;
		// While firing, fire holds until the timer reaches fireTime; while resting, it starts
		// again once aimed and the timer is at least restTime.
		bool fire = g_observatoryFire ? g_observatoryFireTimer < fireTime : aimed && g_observatoryFireTimer >= restTime;
		if(fire != g_observatoryFire)
		{
			// The timer restarts at each switch, and the fire button is only told when the state
			// changes, not every frame.
			g_observatoryFireTimer = 0f;
			g_observatoryFire = fire;
			if(fire) GUI_Ingame_FireButton.Instance.OnPointerDown();
			else GUI_Ingame_FireButton.Instance.OnPointerUp();
		}
	}

	static void Release()
	{
		if(g_observatoryDragging)
		{
			// The lift is added to this frame's existing touches instead of replacing them, so
			// other fingers' touches are kept.
			System.Collections.Generic.List<Touch> touches = new System.Collections.Generic.List<Touch>(Input.touches);
			touches.Add(new Touch { fingerId = 3, position = g_observatoryDragPos, phase = TouchPhase.Ended });
			Input.SetTouches(touches.ToArray());
			g_observatoryDragging = false;
		}
		if(g_observatoryFire)
		{
			GUI_Ingame_FireButton.Instance.OnPointerUp();
			g_observatoryFire = false;
		}
	}
}
