// The bosses: each built from the game's real classes with the parts, clips and links its scripts read. The levels call these.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Makes a named child of parent and sets its position relative to that parent.
	/// </summary>
	static Transform Part(string name, Transform parent, Vector3 localPosition)
	{
		Transform t = Obj(name, parent).transform;
		t.localPosition = localPosition;
		return t;
	}

	/// <summary>
	/// A named child carrying a new ParticleSystem, returned for wiring.
	/// </summary>
	static ParticleSystem Particles(string name, Transform parent)
	{
		return Obj(name, parent).AddComponent<ParticleSystem>();
	}

	/// <summary>
	/// One empty AudioClip for each name, in the order given; no names gives an empty array.
	/// </summary>
	static AudioClip[] Clips(params string[] names)
	{
		AudioClip[] clips = new AudioClip[names.Length];
		for(int i = 0; i < names.Length; i++)
		{
			clips[i] = new AudioClip { name = names[i] };
		}
		return clips;
	}

	// ---- the turret boss (Lobby) ----

	// The turret on its mount at position, its pooled explosive shells, a generator at each of generatorPositions (with its
	// death trigger) and two repairmen who come out of the spawner at repairmanSpawn. Build the room first: the turret's Start uses its lists.
	public static Enemy_Boss_Turret_Controller TurretBoss(Level_Room room, Vector3 position, Vector3[] generatorPositions, Vector3 repairmanSpawn)
	{
		GameObject go = Obj("TurretBoss", null, position);
		Enemy_Boss_Turret_Controller turret = go.AddComponent<Enemy_Boss_Turret_Controller>();
		turret.room = room;
		turret.horizontalRotationTransform = Part("Horizontal", go.transform, Vector3.zero);
		// Vertical is a child of horizontal, and the muzzle, 1.5 ahead, is a child of vertical, so
		// the muzzle follows both rotations.
		turret.verticalRotationTransform = Part("Vertical", turret.horizontalRotationTransform, Vector3.zero);
		turret.muzzle = Part("Muzzle", turret.verticalRotationTransform, new Vector3(0f, 0f, 1.5f));
		turret.fireAudio = Audio(turret.muzzle.gameObject, 0.5f);
		turret.turretPoweredParticles = Particles("Powered", go.transform);

		// Four shells are built up front as children of the turret; the turret is given exactly
		// this set.
		turret.projectiles = new Enemy_Boss_Turret_Projectile[4];
		for(int i = 0; i < turret.projectiles.Length; i++)
		{
			GameObject shell = Obj("TurretShell" + i, go.transform);
			// Gravity is off, so a shell only moves as its script drives it.
			shell.AddComponent<Rigidbody>().useGravity = false;
			Enemy_Boss_Turret_Projectile projectile = shell.AddComponent<Enemy_Boss_Turret_Projectile>();
			// Shells pass through the enemy layer, the ragdoll layer and layer 2, and can hit
			// anything else.
			projectile.collisionLayers = ~(1 << enemyLayer | 1 << ragdollLayer | 1 << 2);
			projectile.speed = 20f;
			projectile.damage = 10;
			projectile.distance = 30f;
			projectile.explosion = Obj("ShellExplosion", shell.transform).AddComponent<Enemy_Boss_Turret_ProjectileExplosion>();
			projectile.explosion.explosionParticles = Particles("Blast", projectile.explosion.transform);
			projectile.explosion.particles = Particles("Fire", projectile.explosion.transform);
			projectile.explosion.particleAudio = Audio(projectile.explosion.gameObject);
			turret.projectiles[i] = projectile;
		}

		// One generator for each position given; an empty array gives none.
		turret.generators = new Enemy_Boss_Turret_Generator[generatorPositions.Length];
		for(int i = 0; i < generatorPositions.Length; i++)
		{
			// The hit box is centred one unit above the given point, 2 units on each side.
			BoxCollider hitBox = Box("Generator" + i, generatorPositions[i] + Vector3.up, new Vector3(2f, 2f, 2f));
			Enemy_Boss_Turret_Generator generator = hitBox.gameObject.AddComponent<Enemy_Boss_Turret_Generator>();
			generator.hitBox = hitBox;
			generator.healthBar = Part("HealthBar", hitBox.transform, new Vector3(0f, 1.5f, 0f));
			generator.healthBarRenderer = generator.healthBar.gameObject.AddComponent<MeshRenderer>();
			generator.minHealthColor = Color.red;
			generator.maxHealthColor = Color.green;
			// The death trigger, 2.2 on each side around the same centre, encloses the 2 by 2 by 2
			// hit box. It is on layer 2 so raycasts pass it.
			BoxCollider death = Box("DeathTrigger", generatorPositions[i] + Vector3.up, new Vector3(2.2f, 2.2f, 2.2f), true, hitBox.transform);
			death.gameObject.layer = 2;
			generator.deathTrigger = death.gameObject.AddComponent<Level_PlayerDeathTrigger>();
			generator.generatorAudio = Audio(hitBox.gameObject);
			generator.enabledClip = new AudioClip { name = "generatorOn", length = 2f };
			generator.disableClip = new AudioClip { name = "generatorOff", length = 2f };
			generator.damagedSmokeParticles = Particles("Smoke", hitBox.transform);
			generator.destroyedExplosionParticles = Particles("Explosion", hitBox.transform);
			generator.electricityParticles = new ParticleSystem[] { Particles("Electricity", hitBox.transform) };
			turret.generators[i] = generator;
		}

		Enemy_Spawner spawner = EnemySpawner(repairmanSpawn, repairmanSpawn + new Vector3(0f, 0f, 2f));
		// The spawner has no prefabs of its own; the two repairmen below are assigned to it
		// directly.
		spawner.enemyPrefabs = new GameObject[0];
		// Built once as a template, which the loop below copies twice.
		Enemy_Boss_Turret_RepairmanController prefab = HumanEnemy<Enemy_Boss_Turret_RepairmanController, Enemy_Boss_Turret_RepairmanHealth>("TurretRepairman", EnemyGun.None, 60);
		prefab.meleeHitAudio = Audio(Obj("Wrench", prefab.transform));
		prefab.hitClips = Clips("wrenchHit");
		prefab.hitVoiceClips = Clips("ouch");
		turret.repairmen = new Enemy_Boss_Turret_RepairmanController[2];
		for(int i = 0; i < turret.repairmen.Length; i++)
		{
			// Each copy is placed at the spawn point with no rotation, and its spawner is set
			// after instantiation.
			turret.repairmen[i] = (Enemy_Boss_Turret_RepairmanController)Object.Instantiate(prefab, repairmanSpawn, Quaternion.identity);
			turret.repairmen[i].spawner = spawner;
		}
		return turret;
	}

	// ---- the flying big boss (Factory) ----

	// A cutscene camera with its fade plane and (disabled) audio listener.
	public static Level_CutsceneCamera CutsceneCamera(string name, Vector3 position)
	{
		// Unlike ArenaCam, this camera stays enabled and the listener is the part switched off.
		// The fade plane sits under the camera rather than under a canvas.
		GameObject go = Obj(name, null, position);
		Level_CutsceneCamera camera = go.AddComponent<Level_CutsceneCamera>();
		camera.cam = go.AddComponent<Camera>();
		camera.fadePlane = Image("FadePlane", go.transform);
		go.AddComponent<AudioListener>().enabled = false;
		return camera;
	}

	// The boss on his drone above position, hovering along two clip waypoints, his burst gun, his health in room, the run
	// controller he lands as when beaten (it walks off to runTarget), his arrival cutscene on a lift, and the defeat objective that joins them.
	// Scenes.Level may be built first with an objective array that is filled after (the manager reads it on Awake).
	public static Level_Factory_DefeatBossObjective FlyingBigBoss(LevelScene level, Level_Room room, Vector3 position, Vector3 runTarget)
	{
		GameObject go = Obj("FlyingBigBoss", null, position);
		go.transform.LookAt(new Vector3(room.transform.position.x, position.y, room.transform.position.z));	//facing his arena
		Enemy_Boss_FlyingBigBoss_Controller boss = go.AddComponent<Enemy_Boss_FlyingBigBoss_Controller>();
		boss.headlook = go.AddComponent<HeadLookController>();
		// The sight mask clears the player, enemy and Ignore Raycast layers.
		boss.visibilityLayers = ~(1 << playerLayer | 1 << enemyLayer | 1 << 2);
		boss.healthBar = Image("BossHealth", level.hud.manager.transform);
		boss.healthFrame = Image("BossHealthFrame", level.hud.manager.transform);
		boss.tauntController = BossTaunts(level.hud.manager.transform);
		GameObject drone = Obj("Drone", go.transform, position);
		// The four clips are made here and read back by name for the two waypoints below.
		boss.droneAnimator = Animation(drone, "hover0", "move0", "hover1", "move1");
		boss.droneClips = new Enemy_Boss_FlyingBigBoss_Controller.AnimationWaypoint[2];
		// Two waypoints: index 0 pairs hover0 with move0, and index 1 pairs hover1 with move1.
		for(int i = 0; i < 2; i++)
		{
			boss.droneClips[i] = new Enemy_Boss_FlyingBigBoss_Controller.AnimationWaypoint();
			boss.droneClips[i].hoverClip = drone.animation.GetClip("hover" + i);
			// Only the hover clips are set to loop; the move clips keep their default wrap mode.
			boss.droneClips[i].hoverClip.wrapMode = WrapMode.Loop;
			boss.droneClips[i].nextMoveClip = drone.animation.GetClip("move" + i);
			boss.droneClips[i].hoverTime = 4f;
		}
		// An origin child of the drone; the hit box, health and gun are placed on it or under it,
		// so they turn with it.
		boss.lookRotationTransform = Part("Body", drone.transform, Vector3.zero);

		BoxCollider hitBox = boss.lookRotationTransform.gameObject.AddComponent<BoxCollider>();
		hitBox.size = new Vector3(1.5f, 2f, 1.5f);
		hitBox.gameObject.layer = enemyLayer;
		// The hit box is on the enemy layer and tagged Enemy, and the health component sits on the
		// same object.
		hitBox.gameObject.tag = "Enemy";
		boss.healthScript = hitBox.gameObject.AddComponent<Enemy_Boss_FlyingBigBoss_Health>();
		boss.healthScript.hitBox = hitBox;
		boss.healthScript.maxHealth = 300;
		boss.healthScript.room = room;
		// The health shares the boss's taunt controller.
		boss.healthScript.tauntController = boss.tauntController;

		GameObject gun = Obj("BossGun", boss.lookRotationTransform, position + new Vector3(0.5f, 0f, 0.5f));
		boss.weapon = gun.AddComponent<Enemy_Boss_FlyingBigBoss_Weapon>();
		// 600 shots a minute is one shot every 0.1 s, with bursts of 15 and a 1 s delay.
		boss.weapon.fireRatePerMinute = 600;
		boss.weapon.burstCount = 15;
		boss.weapon.burstDelay = 1f;
		boss.weapon.projectilePrefab = EnemyBulletPrefab();
		boss.weapon.muzzle = Obj("Muzzle", gun.transform, gun.transform.position + Vector3.forward * 0.5f).transform;
		boss.weapon.rotateMuzzleFlash = MuzzleFlash("MuzzleFlashRotate", boss.weapon.muzzle);
		boss.weapon.scaleMuzzleFlash = MuzzleFlash("MuzzleFlashScale", boss.weapon.muzzle);
		boss.weapon.fireAudio = Audio(gun, 0.1f);
		boss.weapon.casingParticles = Particles("Casings", gun.transform);

		//the boss on foot, left behind when he runs
		GameObject runner = Obj("BigBossRunning", null, position);
		CapsuleCollider body = runner.AddComponent<CapsuleCollider>();
		// With its centre 1 up and height 2, the capsule spans from the feet to 2 units up.
		body.center = Vector3.up;
		body.height = 2f;
		runner.AddComponent<Rigidbody>();
		runner.AddComponent<NavMeshAgent>().speed = 5f;
		Enemy_Boss_FlyingBigBoss_RunController run = runner.AddComponent<Enemy_Boss_FlyingBigBoss_RunController>();
		run.target = Obj("RunTarget", null, runTarget).transform;
		// Deactivated after its parts are added, so it does not update until it is switched on.
		runner.SetActive(false);

		//his arrival: the lift brings him up, his drone picks him up
		Level_Factory_DefeatBossObjective objective = Objective<Level_Factory_DefeatBossObjective>("Defeat the boss", position, new Vector3(1f, 1f, 1f));
		objective.bossController = boss;
		objective.runController = run;
		// A back link so the health can reach the objective that joins the boss to his run
		// controller.
		boss.healthScript.bossObjective = objective;
		Level_Factory_BossArriveCutscene cutscene = Obj("BossArriveCutscene").AddComponent<Level_Factory_BossArriveCutscene>();
		objective.arriveCutscene = cutscene;
		cutscene.bossController = boss;
		cutscene.mainCam = level.player.camera;
		cutscene.mainCamListener = level.player.root.GetComponent<AudioListener>();
		cutscene.cutsceneCamera = CutsceneCamera("BossArriveCamera", position + new Vector3(6f, 2f, -6f));
		cutscene.cutsceneCamListener = cutscene.cutsceneCamera.GetComponent<AudioListener>();
		// The lift stands on the ground below the boss (his height is removed) and 4 units back in
		// z.
		GameObject lift = Obj("BossLift", null, position - new Vector3(0f, position.y, 4f));
		cutscene.platformAnimator = Animation(lift, "liftUp", "liftDown");
		cutscene.platformClip = lift.animation.GetClip("liftUp");
		cutscene.movingPlatformController = lift.AddComponent<Level_Factory_MovingPlatform>();
		// The moving platform drives just this one lift, with liftUp as its up clip and liftDown
		// as its down clip.
		cutscene.movingPlatformController.platformAnimators = new Animation[] { cutscene.platformAnimator };
		cutscene.movingPlatformController.upClips = new AnimationClip[] { cutscene.platformClip };
		cutscene.movingPlatformController.downClips = new AnimationClip[] { lift.animation.GetClip("liftDown") };
		// The cutscene boss is a child of the lift, so it rides up with it.
		cutscene.cutsceneBossObject = Obj("CutsceneBigBoss", lift.transform, lift.transform.position);
		// Gravity is off, so the body does not fall while it is parented to the rising lift.
		cutscene.cutsceneBossObject.AddComponent<Rigidbody>().useGravity = false;
		// The move target is the boss position brought down to ground level.
		cutscene.bossMoveTarget = Obj("BossMoveTarget", null, position - new Vector3(0f, position.y, 0f)).transform;
		cutscene.droneObject = Obj("CutsceneDrone", null, position);
		cutscene.guiObject = Obj("CutsceneGUI", level.hud.manager.transform);
		// SkipImage fills the cutscene's skipText through the out argument and returns the fill
		// image.
		cutscene.skipFillImage = SkipImage(level.hud, out cutscene.skipText);
		return objective;
	}

	// ---- Granzilla (Skytek) ----

	// An Animator whose states play these clips (the first is the default state's), each clip with its events: "state:clip event@time,...".
	public static Animator StateAnimator(GameObject go, params string[] states)
	{
		Animator animator = go.AddComponent<Animator>();
		AnimationClip[] clips = new AnimationClip[states.Length];
		for(int i = 0; i < states.Length; i++)
		{
			string[] parts = states[i].Split(':');
			// Every state's clip is 1.5 s long, so an event time above 1.5 would lie past the
			// clip's end.
			clips[i] = Clip(parts[0], 1.5f);
			for(int j = 1; j < parts.Length; j++)
			{
				string[] ev = parts[j].Split('@');
				// Each event part needs an "@" followed by a time. The time is parsed with the
				// invariant culture, so "0.4" reads as 0.4 under any locale.
				clips[i].AddEvent(new AnimationEvent { functionName = ev[0], time = float.Parse(ev[1], System.Globalization.CultureInfo.InvariantCulture) });
			}
		}
		animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips };
		return animator;
	}

	// A death ray: its beam (lightning), hit box and the death trigger along it.
	public static Level_Skytek_DeathRay DeathRay(string name, Vector3 from, Vector3 to)
	{
		// A one-unit hit box at the ray's start, placed on the enemy layer.
		BoxCollider hitBox = Box(name, from, Vector3.one);
		hitBox.gameObject.layer = enemyLayer;
		Level_Skytek_DeathRay ray = hitBox.gameObject.AddComponent<Level_Skytek_DeathRay>();
		ray.hitBox = hitBox;
		GameObject bolt = Obj("Beam", hitBox.transform, from);
		// The beam's LineRenderer starts switched off.
		bolt.AddComponent<LineRenderer>().enabled = false;
		ray.particles = bolt.AddComponent<FX_LightningBolt>();
		ray.particelTarget = Obj("BeamTarget", hitBox.transform, to).transform;
		// The trigger is centred halfway between the ends, as long as their distance, then turned
		// to point from one end to the other. For example, ends at -8 and +8 along x give a box 16
		// long at the midpoint, lying along x.
		BoxCollider beam = Box("BeamTrigger", (from + to) * 0.5f, new Vector3(0.6f, 0.6f, Vector3.Distance(from, to)), true, hitBox.transform);
		beam.transform.rotation = Quaternion.LookRotation(to - from);
		// On layer 2, with the death trigger starting disabled.
		beam.gameObject.layer = 2;
		ray.deathTrigger = beam.gameObject.AddComponent<Level_PlayerDeathTrigger>();
		ray.deathTrigger.enabled = false;
		ray.particleAudio = Audio(hitBox.gameObject);
		ray.enabledClip = new AudioClip { name = "rayOn", length = 1f };
		ray.explosionClip = new AudioClip { name = "rayBlast", length = 1f };
		ray.laserExplosionParticles = new ParticleSystem[] { Particles("Blast", hitBox.transform) };
		return ray;
	}

	// Granzilla at position with a body part a phase (0 stone throw on patrol, 1 jump while following, 2 laser from his guard
	// post, 3 one-handed melee after he grabs his left arm back), his stone, ragdoll, HUD bar and end cutscene; returns the
	// defeat objective (its intro, granzillaCutscene, is the level's). He faces along facing (the stand-in has no root motion to turn
	// him far), with his patrol, stone piles, guard post and fallen arm laid out ahead of him.
	public static Level_Skytek_DefeatGranzillaObjective Granzilla(LevelScene level, Level_Room room, Vector3 position, Vector3 facing)
	{
		GameObject go = Obj("Granzilla", null, position);
		go.transform.rotation = Quaternion.LookRotation(facing);
		go.layer = enemyLayer;
		NavMeshAgent agent = go.AddComponent<NavMeshAgent>();
		agent.speed = 3f;
		agent.radius = 1f;
		agent.stoppingDistance = 1f;
		// Each event calls the method of that name on this object's components. In the dead state,
		// EnableBossRagdoll fires at 1 s and PlayEndCutscene 0.2 s later; the last six states have
		// no events.
		StateAnimator(go, "idle:PlayLeftFootParticles@0.4:PlayRightFootParticles@1.1", "pickUpStone:OnPickupComplete@1", "throwStone:OnThrowComplete@0.6",
			"pickUpArm:OnArmPickup@1", "dead:EnableBossRagdoll@1:PlayEndCutscene@1.2", "laser", "jump", "meleeTwoHand", "meleeOneHand", "meleeKick", "cheer");
		Enemy_Boss_Granzilla_Animator animator = go.AddComponent<Enemy_Boss_Granzilla_Animator>();
		animator.footSource = Audio(Obj("Feet", go.transform));
		animator.walkClips = Clips("stomp");
		animator.leftFootParticles = Particles("LeftFoot", go.transform);
		animator.rightFootParticles = Particles("RightFoot", go.transform);

		Enemy_Boss_Granzilla_Controller boss = go.AddComponent<Enemy_Boss_Granzilla_Controller>();
		boss.animationScript = animator;
		boss.room = room;
		boss.bossObject = Obj("GranzillaModel", go.transform, position);
		// The ragdoll is made at the top level of the scene, not under Granzilla, and it is placed
		// by his transform.
		boss.bossRagdoll = Obj("GranzillaRagdoll", null, position);
		Obj("RagdollBody", boss.bossRagdoll.transform, position).AddComponent<Rigidbody>();
		boss.bossRagdollPoition = go.transform;
		boss.healthBar = Image("GranzillaHealth", level.hud.manager.transform);
		boss.healthFrame = Image("GranzillaHealthFrame", level.hud.manager.transform);
		boss.handExplosionParticles = new ParticleSystem[] { Particles("HandBlast", go.transform) };
		boss.cheerAudio = Audio(go, 2.5f);
		// The guard post is 14 units along facing.
		boss.guardPosition = Obj("GuardPosition", null, position + facing.normalized * 14f).transform;
		boss.waypoints = new Enemy_Boss_Granzilla_Controller.PatrolPoint[2];
		for(int i = 0; i < 2; i++)
		{
			boss.waypoints[i] = new Enemy_Boss_Granzilla_Controller.PatrolPoint();
			// Waypoints at 4 and 8 along facing, each with a stone pile 2 further on, parented to
			// its waypoint.
			boss.waypoints[i].waypoint = Obj("Waypoint" + i, null, position + facing.normalized * (4f + 4f * i)).transform;
			boss.waypoints[i].rangedAttack = true;
			boss.waypoints[i].stonePickupPos = Obj("StonePile", boss.waypoints[i].waypoint, boss.waypoints[i].waypoint.position + facing.normalized * 2f).transform;
		}
		Transform leftShoulder = Part("LeftShoulder", boss.bossObject.transform, new Vector3(-1.5f, 4f, 0f));
		boss.leftArmHolder = Part("LeftArmHolder", leftShoulder, Vector3.zero);
		// The fallen left arm lies 16 along facing and half a unit up, past the guard post at 14.
		// Gravity is off, so it stays where it is placed.
		boss.leftArm = Obj("LeftArm", null, position + facing.normalized * 16f + new Vector3(0f, 0.5f, 0f)).transform;
		boss.leftArm.gameObject.AddComponent<Rigidbody>().useGravity = false;
		boss.grabHandCollisionLayers = ~(1 << playerLayer | 1 << enemyLayer | 1 << 2);

		//the stone he throws, and the pieces it breaks into
		GameObject stoneObject = Obj("Stone", null, position);
		stoneObject.AddComponent<SphereCollider>().radius = 0.5f;
		stoneObject.AddComponent<Rigidbody>();
		stoneObject.AddComponent<MeshRenderer>();
		boss.stonePickup = stoneObject.AddComponent<Enemy_Boss_Granzilla_Stone>();
		boss.stonePickup.explosionRadius = 4f;
		boss.stonePickup.explosionParticles = new ParticleSystem[] { Particles("StoneBurst", stoneObject.transform) };
		// The stone's pieces: one piece with a Rigidbody under a parent held by the stone.
		boss.stonePickup.stoneRagdollParent = Obj("StonePieces", stoneObject.transform, position).transform;
		Obj("Piece", boss.stonePickup.stoneRagdollParent, position).AddComponent<Rigidbody>();
		boss.stonePickup.rockBreakAudio = Audio(stoneObject);

		Enemy_Boss_Granzilla_RangedThrow stoneThrow = go.AddComponent<Enemy_Boss_Granzilla_RangedThrow>();
		stoneThrow.animationScript = animator;
		stoneThrow.stone = boss.stonePickup;
		stoneThrow.stoneHolder = Part("RightHand", boss.bossObject.transform, new Vector3(1.5f, 4f, 0.5f));
		Enemy_Boss_Granzilla_RangedJump jump = go.AddComponent<Enemy_Boss_Granzilla_RangedJump>();
		jump.animationScript = animator;
		jump.landParticles = new ParticleSystem[] { Particles("Landing", go.transform) };
		Enemy_Boss_Granzilla_RangedLaser laser = go.AddComponent<Enemy_Boss_Granzilla_RangedLaser>();
		laser.laser = DeathRay("GranzillaEyeLaser", position + Vector3.up * 5f + facing.normalized, position + facing.normalized * 6f);
		// Setting parent keeps the world positions the laser was given above, and it then moves
		// with the model.
		laser.laser.transform.parent = boss.bossObject.transform;

		//a body part a phase
		string[] partNames = { "RightArm", "Head", "Chest", "Belly" };
		Enemy_Boss_Granzilla_Animator.RangedAnimationType[] ranged = { Enemy_Boss_Granzilla_Animator.RangedAnimationType.Throw,
			Enemy_Boss_Granzilla_Animator.RangedAnimationType.Jump, Enemy_Boss_Granzilla_Animator.RangedAnimationType.Laser, Enemy_Boss_Granzilla_Animator.RangedAnimationType.Jump };
		// The same jump component serves phases 1 and 3.
		Enemy_Boss_Granzilla_RangedBase[] rangedAttacks = { stoneThrow, jump, laser, jump };
		Enemy_Boss_Granzilla_Animator.MeleeAnimationType[] melee = { Enemy_Boss_Granzilla_Animator.MeleeAnimationType.TwoHand,
			Enemy_Boss_Granzilla_Animator.MeleeAnimationType.Kick, Enemy_Boss_Granzilla_Animator.MeleeAnimationType.Kick, Enemy_Boss_Granzilla_Animator.MeleeAnimationType.OneHand };
		Enemy_Boss_Granzilla_Controller.MovementType[] moves = { Enemy_Boss_Granzilla_Controller.MovementType.Patrol,
			Enemy_Boss_Granzilla_Controller.MovementType.Follow, Enemy_Boss_Granzilla_Controller.MovementType.Guard, Enemy_Boss_Granzilla_Controller.MovementType.Follow };
		boss.attackStates = new Enemy_Boss_Granzilla_Controller.AttackState[4];
		for(int i = 0; i < 4; i++)
		{
			Enemy_Boss_Granzilla_Controller.AttackState state = new Enemy_Boss_Granzilla_Controller.AttackState();
			// Each part's hit box is one unit higher than the last, at 1.5, 2.5, 3.5 and 4.5 above
			// position, under the model.
			BoxCollider hitBox = Box(partNames[i], position + new Vector3(0f, 1.5f + i, 0f), new Vector3(1.5f, 1f, 1.5f), false, boss.bossObject.transform);
			hitBox.gameObject.layer = enemyLayer;
			hitBox.gameObject.tag = "Enemy";
			state.targetable = hitBox.gameObject.AddComponent<Enemy_Boss_Granzilla_Health>();
			state.targetable.hitBox = hitBox;
			// Each of the four parts has 200 health.
			state.targetable.maxHealth = 200;
			state.rangedType = ranged[i];
			state.rangedAttack = rangedAttacks[i];
			state.meleeType = melee[i];
			// A new melee component for each phase, all added to Granzilla's root object.
			state.meleeAttack = go.AddComponent<Enemy_Boss_Granzilla_MeleeBase>();
			state.meleeAnimLength = 1.5f;
			state.moveType = moves[i];
			boss.attackStates[i] = state;
		}
		// Only phase 0 gets a hand: the right hand that holds the stone, plus a separate falling
		// arm with a Rigidbody made at its position.
		boss.attackStates[0].handBone = stoneThrow.stoneHolder;
		boss.attackStates[0].hand = Obj("RightArmFalling", null, stoneThrow.stoneHolder.position);
		boss.attackStates[0].hand.AddComponent<Rigidbody>();

		//his defeat and the end cutscene it plays
		Level_Skytek_DefeatGranzillaObjective objective = Objective<Level_Skytek_DefeatGranzillaObjective>("Defeat Granzilla", position, Vector3.one);
		objective.granzillaTransform = go.transform;
		// A back link so the controller can reach the objective.
		boss.granzillaObjective = objective;
		Level_Skytek_EndCutscene end = Obj("GranzillaEndCutscene").AddComponent<Level_Skytek_EndCutscene>();
		objective.endCutscene = end;
		end.mainCam = level.player.camera;
		end.playerListener = level.player.root.GetComponent<AudioListener>();
		end.cutsceneCamera = CutsceneCamera("EndCutsceneCamera", position + new Vector3(10f, 3f, 10f));
		end.cutsceneCameraListener = end.cutsceneCamera.GetComponent<AudioListener>();
		end.cutsceneGranzillaObject = Obj("CutsceneGranzilla", null, position);
		// A single clip, which is then made the cutscene animation's default.
		end.cutsceneAnimator = Animation(end.cutsceneGranzillaObject, "granzillaFalls");
		end.cutsceneAnimator.clip = end.cutsceneAnimator.GetClip("granzillaFalls");
		end.granzillaObject = go;
		return objective;
	}

	// ---- Granny (Tutorial) and the ally guard ----

	// Granny, a non-spawnable enemy of room at position facing facing, with her pistol (her bullets hurt the player, or the allies
	// given) and melee; each ally guard given fights her (Scenes.TutorialGuard). Build the allies first.
	public static Enemy_Tutorial_GrannyController Granny(Level_Room room, Vector3 position, Vector3 facing, params Player_Tutorial_GuardController[] allies)
	{
		// Built once as a template and copied by Instantiate below, after the ally wiring is in
		// place.
		Enemy_Tutorial_GrannyController prefab = HumanEnemy<Enemy_Tutorial_GrannyController, Enemy_Health_Base>("Granny", EnemyGun.None, 300);
		prefab.headLook = prefab.gameObject.AddComponent<HeadLookController>();
		prefab.meleeHitAudio = Audio(Obj("Slap", prefab.transform));
		prefab.meleeHitClips = Clips("slap");
		prefab.cheerVoiceClips = Clips("hehe");
		prefab.hitVoiceClips = Clips("ouch");
		// Sized to the number of allies and filled in the loop below.
		prefab.enemyList = new Enemy_Health_Base[allies.Length];
		// Transform.Find with a path; the template must have a child at GrannyMesh/Spine.
		GameObject gun = Obj("GrannyPistol", prefab.transform.Find("GrannyMesh/Spine"), new Vector3(0.3f, 1.4f, 0.5f));
		Audio(gun, 0.2f);
		Enemy_Tutorial_GrannyWeaponPistol pistol = gun.AddComponent<Enemy_Tutorial_GrannyWeaponPistol>();
		pistol.animationType = Enemy_Animator_Base.FireAnimationType.OneHand;
		pistol.fireRatePerMinute = 60;
		pistol.muzzle = Obj("Muzzle", gun.transform, new Vector3(0.3f, 1.4f, 0.8f)).transform;
		pistol.rotateMuzzleFlash = MuzzleFlash("MuzzleFlashRotate", pistol.muzzle, pistol.muzzle.position);
		pistol.scaleMuzzleFlash = MuzzleFlash("MuzzleFlashScale", pistol.muzzle, pistol.muzzle.position);
		pistol.projectilePrefab = Engine.CreatePrefab("GrannyBullet");
		pistol.projectilePrefab.AddComponent<Rigidbody>().useGravity = false;
		Enemy_Tutorial_GrannyPistolProjectile bullet = pistol.projectilePrefab.AddComponent<Enemy_Tutorial_GrannyPistolProjectile>();
		// Her bullets pass through the enemy layer, the ragdoll layer and layer 2, so they can hit
		// the player's layer, where the ally guards also sit.
		bullet.collisionLayers = ~(1 << enemyLayer | 1 << ragdollLayer | 1 << 2);
		bullet.speed = 30f;
		bullet.damage = 5;
		// Each ally's health goes into both the controller's list and the pistol's list, in the
		// same order.
		pistol.enemyHealthList = new System.Collections.Generic.List<Enemy_Health_Base>();
		for(int i = 0; i < allies.Length; i++)
		{
			prefab.enemyList[i] = allies[i].healthScript;
			pistol.enemyHealthList.Add(allies[i].healthScript);
		}
		prefab.weapon = pistol;

		// The copy keeps the template's lists and weapon wiring and faces along facing.
		Enemy_Tutorial_GrannyController granny = (Enemy_Tutorial_GrannyController)Object.Instantiate(prefab, position, Quaternion.LookRotation(facing));
		if(room != null)	//the Tutorial's Granny is in no room: her cutscene brings her
		{
			// Replaces any earlier nonSpawnableEnemies array on the room with one holding only
			// this Granny.
			room.nonSpawnableEnemies = new Enemy_Controller_Base[] { granny };
		}
		foreach(Player_Tutorial_GuardController ally in allies)
		{
			// Each ally points at the instantiated Granny, not at the template.
			ally.grannyTransform = granny.transform;
		}
		return granny;
	}

	// A guard on the player's side at position: he follows the player and shoots at Granny; her bullets tell him from the player by his hit box.
	public static Player_Tutorial_GuardController TutorialGuard(PlayerRig player, Audio_BigBoss_TauntController bossSpeech, Vector3 position)
	{
		Player_Tutorial_GuardController prefab = HumanEnemy<Player_Tutorial_GuardController, Enemy_Health_Base>("AllyGuard", EnemyGun.Pistol);
		prefab.tag = "Player";
		// Tagged Player and placed on the player's layer, which Granny's bullet mask does not
		// clear.
		prefab.gameObject.layer = playerLayer;
		prefab.cheerVoiceClips = Clips("cheer");
		prefab.panicVoiceClips = Clips("panic");
		prefab.hitVoiceClips = Clips("hit");
		prefab.playerSpottedClips = Clips("spotted");
		prefab.playerTransform = player.root.transform;
		prefab.bossSpeech = bossSpeech;
		prefab.statusEffects = null;	//the player's shots pass him by: no ice, shocks or acid
		prefab.healthScript.frozenStatusEffect = null;
		prefab.healthScript.shockedStatusEffect = null;
		prefab.healthScript.corrodedStatusEffect = null;
		((Enemy_Weapon_Pistol)prefab.weapon).projectilePrefab.GetComponent<Enemy_Projectile_Base>().collisionLayers = ~(1 << playerLayer | 1 << ragdollLayer | 1 << 2);
		// Each guard is a copy of a fresh template, with no rotation.
		return (Player_Tutorial_GuardController)Object.Instantiate(prefab, position, Quaternion.identity);
	}

	// ---- the chopper boss (Oldtown) ----

	// The boss chopper: the player walking into the trigger at triggerPosition starts its fly-in cutscene; then it hovers at
	// hoverPosition while its gunners (one a hover state, two of them) strafe the ground in turn, and swoops at the player when he
	// comes near. Its controller, chopper and cutscene sit under the returned trigger's chopperParent, inactive until then.
	public static Enemy_Boss_Chopper_FlyInTrigger ChopperBoss(LevelScene level, Level_Room room, Vector3 triggerPosition, Vector3 hoverPosition)
	{
		GameObject parent = Obj("BossChopper", null, hoverPosition);
		Enemy_Boss_Chopper_Controller boss = parent.AddComponent<Enemy_Boss_Chopper_Controller>();
		boss.room = room;
		boss.playerTransform = level.player.root.transform;
		boss.healthBar = Image("ChopperHealth", level.hud.manager.transform);
		boss.healthFrame = Image("ChopperHealthFrame", level.hud.manager.transform);
		boss.hoverPosition = Obj("HoverPosition", parent.transform, hoverPosition).transform;
		boss.dustParticles = Particles("Dust", parent.transform);

		// The chopper starts 20 above and 40 along z from the hover point.
		GameObject chopper = Obj("Chopper", parent.transform, hoverPosition + new Vector3(0f, 20f, 40f));
		boss.chopperTransform = chopper.transform;
		boss.explosionPosition = chopper.transform;
		// Eight clips: the fly-in, hover, move and melee for each of the two states, and the
		// crash.
		Animation clips = Animation(chopper, "flyIn", "hover0", "move0", "melee0", "hover1", "move1", "melee1", "crash");
		boss.chopperAnimator = chopper.AddComponent<Enemy_Boss_Chopper_Animator>();
		boss.chopperAnimator.chopperAnimator = clips;
		boss.chopperAnimator.killedAnimation = clips.GetClip("crash");
		boss.chopperAnimator.rotors = new Transform[] { Part("Rotor", chopper.transform, new Vector3(0f, 2f, 0f)) };
		boss.hoverStates = new Enemy_Boss_Chopper_Controller.HoverState[2];
		// Two hover states, each with its own gunner and its own set of clips.
		for(int i = 0; i < 2; i++)
		{
			Enemy_Boss_Chopper_Controller.HoverState state = new Enemy_Boss_Chopper_Controller.HoverState();
			state.hoverClip = clips.GetClip("hover" + i);
			state.moveClip = clips.GetClip("move" + i);
			state.meleeClip = clips.GetClip("melee" + i);
			BoxCollider gunner = Box("Gunner" + i, Vector3.zero, new Vector3(0.8f, 1.6f, 0.8f), false, chopper.transform);
			// The gunner boxes are mirrored: local x is 1.2 for state 0 and -1.2 for state 1.
			gunner.transform.localPosition = new Vector3(i == 0 ? 1.2f : -1.2f, -0.5f, 0.5f);
			gunner.gameObject.layer = enemyLayer;
			gunner.gameObject.tag = "Enemy";
			state.targetable = gunner.gameObject.AddComponent<Enemy_Boss_Chopper_GunnerHealth>();
			state.targetable.hitBox = gunner;
			// Each gunner has 100 health on the enemy layer, tagged Enemy, with its own ragdoll.
			state.targetable.maxHealth = 100;
			state.targetable.ragdoll = Ragdoll<Enemy_Ragdoll>(gunner.transform, gunner.transform);
			// Created with new rather than added to an object, and held by the hover state.
			Enemy_Boss_Chopper_GunnerController gun = new Enemy_Boss_Chopper_GunnerController();
			gun.muzzle = Part("Muzzle", gunner.transform, new Vector3(0f, 0.5f, 0.8f));
			gun.playerHealth = level.player.health;
			gun.hitParticles = new Enemy_Boss_Chopper_GunnerController.HitParticles[] { new Enemy_Boss_Chopper_GunnerController.HitParticles() };
			gun.hitParticles[0].particles = new ParticleSystem[] { Particles("Hits", gunner.transform) };
			gun.tracerParticles = Particles("Tracers", gun.muzzle);
			gun.horizontalMuzzleFlash = MuzzleFlash("FlashH", gun.muzzle);
			gun.verticalMuzzleFlash = MuzzleFlash("FlashV", gun.muzzle);
			gun.fireAudio = Audio(gunner.gameObject);
			gun.fireMainClip = new AudioClip { name = "gunLoop", length = 1f };
			gun.fireEndClip = new AudioClip { name = "gunEnd", length = 0.5f };
			gun.rotateTowardsPlayer = true;
			gun.damage = 2;
			// The sight mask clears the player, enemy, ragdoll and Ignore Raycast layers.
			gun.visibilityLayers = ~(1 << playerLayer | 1 << enemyLayer | 1 << ragdollLayer | 1 << 2);
			state.controller = gun;
			boss.hoverStates[i] = state;
		}

		//its fly-in, and the trigger that starts it
		Enemy_Boss_Chopper_FlyInCutscene cutscene = parent.AddComponent<Enemy_Boss_Chopper_FlyInCutscene>();
		boss.flyInCutscene = cutscene;
		cutscene.chopperObject = chopper;
		cutscene.chopperAnimation = clips;
		cutscene.flyInAnimation = clips.GetClip("flyIn");
		cutscene.chopperToLookAt = chopper.transform;
		// The cutscene camera is 2 up and 4 back from the trigger, with the camera's start point 3
		// up and 6 back, and its move target 2 up and 10 back from the hover point.
		cutscene.cutsceneCamera = CutsceneCamera("ChopperCutsceneCamera", triggerPosition + new Vector3(0f, 2f, -4f));
		cutscene.cutsceneCamPos = Obj("CutsceneCamPos", parent.transform, triggerPosition + new Vector3(0f, 3f, -6f)).transform;
		cutscene.cameraMoveTarget = Obj("CameraMoveTarget", parent.transform, hoverPosition + new Vector3(0f, 2f, -10f)).transform;
		cutscene.guiObject = Obj("CutsceneGUI", level.hud.manager.transform);
		cutscene.skipFillImage = SkipImage(level.hud, out cutscene.skipText);
		// Deactivated only after all its parts are wired; the cutscene camera and GUI, made
		// outside this parent, stay active.
		parent.SetActive(false);

		// A 6 by 2 by 2 trigger, whose fields link it to the inactive parent and to the cutscene.
		Enemy_Boss_Chopper_FlyInTrigger trigger = Trigger<Enemy_Boss_Chopper_FlyInTrigger>("ChopperFlyInTrigger", triggerPosition, new Vector3(6f, 2f, 2f));
		trigger.chopperParent = parent;
		trigger.flyInCutscene = cutscene;
		return trigger;
	}

	// ---- Goliswath (Arena) ----

	// Goliswath at position facing facing, enemy of room: he guards firing homing rockets (which can be shot down), then patrols
	// his waypoints; a destructible wall stands at wallPosition across his way to the first of them.
	public static Enemy_Boss_Goliswath_Controller Goliswath(LevelScene level, Level_Room room, Vector3 position, Vector3 facing, Vector3[] waypoints, Vector3 wallPosition)
	{
		GameObject go = Obj("Goliswath", null, position);
		go.transform.rotation = Quaternion.LookRotation(facing);
		CapsuleCollider hitBox;
		// EnemyBody returns the agent and, through the out argument, the capsule hit box.
		NavMeshAgent agent = EnemyBody(go, out hitBox);
		hitBox.center = new Vector3(0f, 2f, 0f);
		hitBox.radius = 1.2f;
		// With centre 2 and height 4, the capsule spans from the ground to 4 units up, with radius
		// 1.2.
		hitBox.height = 4f;
		agent.speed = 3f;
		agent.stoppingDistance = 0f;	//he patrols on when the agent drops its path at a waypoint

		GameObject mesh = Obj("GoliswathMesh", go.transform, position);
		// The order of these names must match the AnimationState enum, because index i is cast to
		// it below.
		string[] clips = { "idle", "walkForward", "runForward", "walkBackward", "runBackward", "strafeLeft", "strafeRight", "strafeLeftForward", "strafeRightForward" };
		Animation(mesh, clips);
		Enemy_Boss_Goliswath_Animator animator = go.AddComponent<Enemy_Boss_Goliswath_Animator>();
		animator.enemyMeshTransform = mesh.transform;
		animator.agent = agent;
		animator.moveAnimations = new Enemy_Boss_Goliswath_Animator.MoveAnimation[clips.Length];
		for(int i = 0; i < clips.Length; i++)
		{
			animator.moveAnimations[i] = new Enemy_Boss_Goliswath_Animator.MoveAnimation();
			animator.moveAnimations[i].direction = (Enemy_Boss_Goliswath_Animator.AnimationState)i;
			animator.moveAnimations[i].animClip = mesh.animation.GetClip(clips[i]);
		}

		Enemy_Health_Base health = go.AddComponent<Enemy_Health_Base>();
		health.hitBox = hitBox;
		health.maxHealth = 2000;
		// Health 2000, which Arena overrides.
		health.maxImpactThreshold = 10000;
		health.ragdoll = Ragdoll<Enemy_Ragdoll>(go.transform, mesh.transform);

		//his rocket launcher and its homing rockets
		GameObject launcher = Obj("RocketLauncher", go.transform, position + new Vector3(0f, 3.5f, 0f) + facing.normalized * 1.5f);
		Audio(launcher, 0.5f);
		Enemy_Boss_Goliswath_Weapon weapon = launcher.AddComponent<Enemy_Boss_Goliswath_Weapon>();
		weapon.muzzle = Obj("Muzzle", launcher.transform, launcher.transform.position + facing.normalized * 0.5f).transform;
		// At least 30 a minute, which is one rocket every 2 s.
		weapon.minFireRatePerMinute = 30;
		GameObject rocket = Engine.CreatePrefab("GoliswathRocket");
		// Rockets are on the enemy layer, with their own sphere hit box and 10 health.
		rocket.layer = enemyLayer;
		rocket.AddComponent<Rigidbody>().useGravity = false;
		Enemy_Boss_Goliswath_Projectile projectile = rocket.AddComponent<Enemy_Boss_Goliswath_Projectile>();
		SphereCollider rocketBox = rocket.AddComponent<SphereCollider>();
		rocketBox.radius = 0.3f;
		projectile.hitBox = rocketBox;
		// Rockets pass through the enemy layer, the ragdoll layer and layer 2.
		projectile.collisionLayers = ~(1 << enemyLayer | 1 << ragdollLayer | 1 << 2);
		projectile.maxHealth = 10;
		projectile.speed = 12f;
		projectile.distance = 40f;
		projectile.explodeDistanceFromPlayer = 1f;
		projectile.explosion = Explosion(Obj("RocketExplosion", rocket.transform), true);
		projectile.explosion.damage = 15;
		projectile.explosion.radius = 3f;
		projectile.trailParticles = Particles("Trail", rocket.transform);
		projectile.flameParticles = Particles("Flame", rocket.transform);
		weapon.projectilePrefab = rocket;

		Enemy_Boss_Goliswath_Controller boss = go.AddComponent<Enemy_Boss_Goliswath_Controller>();
		boss.healthScript = health;
		boss.bossWeapon = weapon;
		boss.currentRoom = room;
		boss.speechAudio = Audio(Obj("Voice", go.transform));
		boss.visibilityLayers = ~(1 << playerLayer | 1 << enemyLayer | 1 << ragdollLayer | 1 << 2);
		boss.hitVoiceClips = Clips("grunt");
		boss.attackVoiceClips = Clips("roar");
		boss.healthBar = Image("GoliswathHealth", level.hud.manager.transform);
		boss.healthFrame = Image("GoliswathHealthFrame", level.hud.manager.transform);
		// Made at his spawn point; Arena moves it.
		boss.engineFallPosition = Obj("EngineFallPosition", null, position).transform;
		boss.waypoints = new Transform[waypoints.Length];
		for(int i = 0; i < waypoints.Length; i++)
		{
			boss.waypoints[i] = Obj("GoliswathWaypoint" + i, null, waypoints[i]).transform;
		}
		// Set only now, because the controller is added after the animator.
		animator.enemyController = boss;

		//the wall he smashes through, and its pieces
		Enemy_Boss_Goliswath_DestructibleWallTrigger wall = Trigger<Enemy_Boss_Goliswath_DestructibleWallTrigger>("DestructibleWall", wallPosition + Vector3.up * 2f, new Vector3(4f, 4f, 1f));
		// Turned to face from Goliswath toward the first waypoint, so waypoints needs at least one
		// entry.
		wall.transform.rotation = Quaternion.LookRotation(waypoints[0] - position);
		wall.bossHitBox = hitBox;
		// The solid wall box sits inside the trigger and is thinner, 0.5 deep against 1.
		wall.wallParent = Box("Wall", wallPosition + Vector3.up * 2f, new Vector3(4f, 4f, 0.5f), false, wall.transform).gameObject;
		wall.ragdollParent = Obj("WallPieces", wall.transform, wallPosition);
		// Three one-unit pieces with Rigidbodies, stacked at 1, 2 and 3 up.
		for(int i = 0; i < 3; i++)
		{
			Box("WallPiece" + i, wallPosition + new Vector3(0f, 1f + i, 0f), Vector3.one, false, wall.ragdollParent.transform).gameObject.AddComponent<Rigidbody>();
		}
		wall.particles = new ParticleSystem[] { Particles("Dust", wall.transform) };
		wall.destroyAudio = Audio(wall.gameObject);
		return boss;
	}

	// ---- the big boss (Skytek) ----

	// A homing rocket like Goliswath's and the big boss's RPG fire: its hit box can be shot down, its explosion hurts the player.
	static GameObject BigBossRocketPrefab()
	{
		GameObject rocket = Engine.CreatePrefab("BigBossRocket");
		rocket.layer = enemyLayer;
		rocket.AddComponent<Rigidbody>().useGravity = false;
		// The same setup as Goliswath's rocket, with the big boss's projectile class in place of
		// his.
		Enemy_Boss_BigBoss_RPGProjectile projectile = rocket.AddComponent<Enemy_Boss_BigBoss_RPGProjectile>();
		SphereCollider box = rocket.AddComponent<SphereCollider>();
		box.radius = 0.3f;
		projectile.hitBox = box;
		projectile.collisionLayers = ~(1 << enemyLayer | 1 << ragdollLayer | 1 << 2);
		projectile.maxHealth = 10;
		projectile.speed = 12f;
		projectile.distance = 40f;
		projectile.explodeDistanceFromPlayer = 1f;
		projectile.explosion = Explosion(Obj("RocketExplosion", rocket.transform), true);
		projectile.explosion.damage = 15;
		projectile.explosion.radius = 3f;
		projectile.trailParticles = Particles("Trail", rocket.transform);
		projectile.flameParticles = Particles("Flame", rocket.transform);
		return rocket;
	}

	// The big boss on guard at position facing facing, his minigun and RPG, the generator he repairs beside him and two death rays
	// behind him (the first the current one, the second current while the player stands in the arena before him), the jump
	// from behind his post down into the arena, his entrance cutscene, and the defeat objective that starts it.
	public static Level_Skytek_DefeatBossObjective BigBoss(LevelScene level, Level_Room room, Vector3 position, Vector3 facing)
	{
		// r is the side to the right of facing, given by Cross(up, f); for example, facing +z
		// gives r = +x.
		Vector3 f = facing.normalized, r = Vector3.Cross(Vector3.up, f);
		GameObject go = Obj("BigBoss", null, position);
		go.tag = "Enemy";
		go.layer = enemyLayer;
		CapsuleCollider hitBox = go.AddComponent<CapsuleCollider>();
		hitBox.center = Vector3.up;
		hitBox.height = 2f;
		go.AddComponent<Rigidbody>();
		NavMeshAgent agent = go.AddComponent<NavMeshAgent>();
		agent.speed = 4f;
		agent.stoppingDistance = 0f;
		GameObject mesh = Obj("BigBossMesh", go.transform, position);
		// The order of these names must match the AnimationState enum, because index i is cast to
		// it below.
		string[] clips = { "idle", "walkForward", "runForward", "walkBackward", "runBackward", "strafeLeft", "strafeRight", "strafeLeftForward", "strafeRightForward" };
		Animation animation = Animation(mesh, clips);
		// The six action clips are added by name with Clip's one-argument form.
		foreach(string clip in new[] { "fireMinigun", "repair", "jump", "fly", "land", "kick" })
		{
			animation.AddClip(Clip(clip), clip);
		}
		Enemy_Boss_BigBoss_Animator animator = go.AddComponent<Enemy_Boss_BigBoss_Animator>();
		animator.agent = agent;
		animator.enemyMeshTransform = mesh.transform;
		// The spine is 1.2 up in the mesh, and the right arm 0.3 to its right; the weapons below
		// hang from the spine.
		animator.enemyMixingSpine = Part("Spine", mesh.transform, Vector3.up * 1.2f);
		animator.wrenchMixingTransform = Part("RightArm", animator.enemyMixingSpine, Vector3.right * 0.3f);
		animator.moveAnimations = new Enemy_Boss_BigBoss_Animator.MoveAnimation[clips.Length];
		for(int i = 0; i < clips.Length; i++)
		{
			animator.moveAnimations[i] = new Enemy_Boss_BigBoss_Animator.MoveAnimation();
			animator.moveAnimations[i].direction = (Enemy_Boss_BigBoss_Animator.AnimationState)i;
			animator.moveAnimations[i].animClip = animation.GetClip(clips[i]);
		}
		animator.minigunFireAnimation = animation.GetClip("fireMinigun");
		animator.repairAnimations = new AnimationClip[] { animation.GetClip("repair") };
		animator.jumpAnimation = animation.GetClip("jump");
		animator.flyAnimation = animation.GetClip("fly");
		animator.landAnimation = animation.GetClip("land");
		animator.kickAnimation = animation.GetClip("kick");

		Enemy_Boss_BigBoss_Controller boss = go.AddComponent<Enemy_Boss_BigBoss_Controller>();
		boss.enabled = false;	//his entrance cutscene's end starts him
		boss.bossAnimator = animator;
		boss.headlook = go.AddComponent<HeadLookController>();
		boss.healthScript = go.AddComponent<Enemy_Boss_BigBoss_Health>();
		boss.healthScript.hitBox = hitBox;
		boss.healthScript.maxHealth = 500;
		boss.healthScript.room = room;
		boss.healthBar = Image("BigBossHealth", level.hud.manager.transform);
		boss.healthFrame = Image("BigBossHealthFrame", level.hud.manager.transform);
		boss.repairAudio = Audio(Obj("Wrench", go.transform));
		boss.tauntController = BossTaunts(level.hud.manager.transform);
		boss.visibilityLayers = ~(1 << playerLayer | 1 << enemyLayer | 1 << ragdollLayer | 1 << 2);
		boss.guardPosition = Obj("BossGuardPosition", null, position).transform;
		// The guard post faces along facing.
		boss.guardPosition.rotation = Quaternion.LookRotation(f);
		// The generator stands 6 units to his right.
		boss.generator = Obj("BossGenerator", null, position + r * 6f).transform;
		boss.generatorExplosionParticles = new ParticleSystem[] { Particles("GeneratorSparks", boss.generator) };
		// The jump goes from 2 units behind his post to 10 units ahead of it.
		boss.jumpFromPos = Obj("JumpFrom", null, position - f * 2f).transform;
		boss.jumpPosition = Obj("JumpTo", null, position + f * 10f).transform;
		boss.jetpackParticles = new ParticleSystem[] { Particles("Jetpack", go.transform) };
		boss.jetpackAudio = Audio(Obj("JetpackAudio", go.transform));
		boss.lasers = new Level_Skytek_DeathRay[2];
		for(int i = 0; i < 2; i++)
		{
			// The two death rays are 6 and 9 units behind him and 1 up, each running 8 units to
			// either side along r, 16 in all.
			Vector3 middle = position - f * (6f + 3f * i) + Vector3.up;
			boss.lasers[i] = DeathRay("DeathRay" + i, middle - r * 8f, middle + r * 8f);
			// Each ray has 200 health.
			boss.lasers[i].maxHealth = 200;
			// Activation areas of 40 by 6 by 40: the first centred 20 behind him, the second 12
			// ahead, on layer 2.
			BoxCollider area = Box("DeathRayArea" + i, i == 0 ? position - f * 20f : position + f * 12f, new Vector3(40f, 6f, 40f), true);
			area.gameObject.layer = 2;
			boss.lasers[i].activationTrigger = area;
		}

		//his minigun and RPG
		GameObject minigun = Obj("BossMinigun", animator.enemyMixingSpine, position + Vector3.up * 1.3f + f * 0.6f);
		boss.minigun = minigun.AddComponent<Enemy_Boss_BigBoss_WeaponMinigun>();
		boss.minigun.muzzle = Obj("Muzzle", minigun.transform, minigun.transform.position + f * 0.5f).transform;
		boss.minigun.damage = 2;
		boss.minigun.fireAudio = Audio(minigun);
		boss.minigun.mainClip = new AudioClip { name = "minigunLoop", length = 1f };
		boss.minigun.endClip = new AudioClip { name = "minigunEnd", length = 0.5f };
		boss.minigun.rotateMuzzleFlash = MuzzleFlash("FlashRotate", boss.minigun.muzzle);
		boss.minigun.scaleMuzzleFlash = MuzzleFlash("FlashScale", boss.minigun.muzzle);
		boss.minigun.hitParticles = new Enemy_Boss_BigBoss_WeaponMinigun.HitParticles[] { new Enemy_Boss_BigBoss_WeaponMinigun.HitParticles() };
		boss.minigun.hitParticles[0].particles = new ParticleSystem[] { Particles("Hits", minigun.transform) };
		boss.minigun.tracerParticles = Particles("Tracers", boss.minigun.muzzle);
		boss.minigun.casingParticles = Particles("Casings", minigun.transform);
		// Unlike the sight mask, this clears only the enemy layer and layer 2, so it keeps both
		// the player and ragdoll layers.
		boss.minigun.layersChecked = ~(1 << enemyLayer | 1 << 2);
		// The RPG is 0.3 above the minigun, also under the spine.
		GameObject rpg = Obj("BossRPG", animator.enemyMixingSpine, position + Vector3.up * 1.6f + f * 0.6f);
		Audio(rpg, 0.5f);
		boss.rpg = rpg.AddComponent<Enemy_Boss_BigBoss_WeaponRPG>();
		boss.rpg.muzzle = Obj("Muzzle", rpg.transform, rpg.transform.position + f * 0.5f).transform;
		boss.rpg.minFireRatePerMinute = 30;
		// A new rocket prefab is made on each BigBoss call.
		boss.rpg.projectilePrefab = BigBossRocketPrefab();

		//his entrance: he walks up to his post while the camera watches
		Level_Skytek_DefeatBossObjective objective = Objective<Level_Skytek_DefeatBossObjective>("Defeat the boss", position, Vector3.one);
		// A back link so the health can reach the objective that starts the entrance.
		boss.healthScript.bossObjective = objective;
		// The entrance camera is 8 ahead and 3 up.
		Level_CutsceneCamera camera = CutsceneCamera("BossEntranceCamera", position + f * 8f + Vector3.up * 3f);
		Level_Skytek_BossEntranceCutscene cutscene = camera.gameObject.AddComponent<Level_Skytek_BossEntranceCutscene>();
		objective.entranceCutscene = cutscene;
		cutscene.bossController = boss;
		cutscene.bossAgent = agent;
		// He starts 4 behind the post and walks to it, since the target is the guard position
		// itself.
		cutscene.bossStartPos = Obj("BossStart", null, position - f * 4f).transform;
		cutscene.bossTargetPos = boss.guardPosition;
		cutscene.mainCamera = level.player.camera;
		cutscene.mainCamListener = level.player.root.GetComponent<AudioListener>();
		cutscene.cutsceneCamera = camera;
		cutscene.cutsceneCamListener = camera.GetComponent<AudioListener>();
		cutscene.cutsceneCameraClip = Clip("bossEntrance", 4f);
		// Events at 1 s and 2 s into the 4-second clip.
		for(int i = 0; i < 2; i++)
		{
			cutscene.cutsceneCameraClip.AddEvent(new AnimationEvent { functionName = "EnableLaserParticles", time = 1f + i });	//each death ray lights up
		}
		// The Animation is on the camera's object, so the clip's events call methods on the
		// cutscene component there.
		cutscene.cutsceneAnimator = camera.gameObject.AddComponent<Animation>();
		cutscene.cutsceneAnimator.AddClip(cutscene.cutsceneCameraClip, "bossEntrance");
		// SkipImage fills skipText through the out argument and returns the fill image.
		cutscene.skipFillImage = SkipImage(level.hud, out cutscene.skipText);
		return objective;
	}
}
