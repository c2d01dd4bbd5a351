// The bosses: each built from the game's real classes with the parts, clips and links its scripts read. The levels call these.
using UnityEngine;

public static partial class Scenes
{
	static Transform Part(string name, Transform parent, Vector3 localPosition)
	{
		Transform t = Obj(name, parent).transform;
		t.localPosition = localPosition;
		return t;
	}

	static ParticleSystem Particles(string name, Transform parent)
	{
		return Obj(name, parent).AddComponent<ParticleSystem>();
	}

	static AudioClip[] Clips(params string[] names)
	{
		AudioClip[] clips = new AudioClip[names.Length];
		for(int i = 0; i < names.Length; i++)
		{
			clips[i] = new AudioClip { name = names[i] };
		}
		return clips;
	}

	// A human enemy of controller C and health H (hit box, agent, legacy animations, voice and ragdoll), as a prefab or in the scene.
	public static C HumanEnemy<C, H>(string name, bool prefab, Vector3 position = default(Vector3)) where C : Enemy_Controller_Base where H : Enemy_Health_Base
	{
		GameObject enemy = prefab ? Engine.CreatePrefab(name) : Obj(name, null, position);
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
		//in the order of Enemy_Animator_Human.AnimationState
		string[] clips = { "idle", "walkForward", "runForward", "walkBackward", "runBackward", "strafeLeft", "strafeRight",
			"strafeLeftForward", "strafeRightForward" };
		Animation animation = Animation(mesh, clips);
		foreach(string clip in new[] { "fireOneHand", "aimOneHand", "melee1", "hit1", "cheer1" })
		{
			animation.AddClip(Clip(clip), clip);
		}
		Enemy_Animator_Human animator = enemy.AddComponent<Enemy_Animator_Human>();
		animator.enemyMeshTransform = mesh.transform;
		animator.enemyMixingSpine = Obj("Spine", mesh.transform, new Vector3(0f, 1.2f, 0f)).transform;
		animator.moveAnimations = new Enemy_Animator_Human.MoveAnimation[clips.Length];
		for(int i = 0; i < clips.Length; i++)
		{
			animator.moveAnimations[i] = new Enemy_Animator_Human.MoveAnimation();
			animator.moveAnimations[i].direction = (Enemy_Animator_Human.AnimationState)i;
			animator.moveAnimations[i].animClip = mesh.animation.GetClip(clips[i]);
		}
		animator.weaponAnimations = new Enemy_Animator_Human.WeaponAnimation[1];
		animator.weaponAnimations[0] = new Enemy_Animator_Human.WeaponAnimation();
		animator.weaponAnimations[0].type = Enemy_Animator_Base.FireAnimationType.OneHand;
		animator.weaponAnimations[0].fireAnimation = mesh.animation.GetClip("fireOneHand");
		animator.weaponAnimations[0].aimAnimation = mesh.animation.GetClip("aimOneHand");
		animator.meleeAnimations = new AnimationClip[] { mesh.animation.GetClip("melee1") };
		animator.hitAnimations = new AnimationClip[] { mesh.animation.GetClip("hit1") };
		animator.cheerAnimations = new AnimationClip[] { mesh.animation.GetClip("cheer1") };

		GameObject ragdollObject = Obj(name + "Ragdoll", enemy.transform);
		ragdollObject.layer = ragdollLayer;
		Enemy_Ragdoll ragdoll = ragdollObject.AddComponent<Enemy_Ragdoll>();
		ragdoll.ownerMesh = mesh.transform;
		ragdoll.modelMesh = Obj(name + "Mesh", ragdollObject.transform).transform;
		ragdoll.modelMesh.gameObject.AddComponent<Rigidbody>().useGravity = false;
		ragdoll.dieSoundClips = Clips("die");
		Audio(ragdollObject);

		H health = enemy.AddComponent<H>();
		health.hitBox = hitBox;
		health.ragdoll = ragdoll;
		C controller = enemy.AddComponent<C>();
		controller.animationScript = animator;
		controller.healthScript = health;
		controller.speechAudio = Audio(Obj("Speech", enemy.transform));
		controller.visibilityLayers = ~(1 << playerLayer | 1 << enemyLayer | 1 << ragdollLayer | 1 << 2);
		animator.enemyController = controller;
		animator.agent = agent;
		return controller;
	}

	// ---- B1 the turret boss (Lobby) ----

	// The turret on its mount at position, its pooled explosive shells, a generator at each of generatorPositions (with its
	// death trigger) and two repairmen who come out of the spawner at repairmanSpawn. Build the room first: the turret's Start uses its lists.
	public static Enemy_Boss_Turret_Controller TurretBoss(Level_Room room, Vector3 position, Vector3[] generatorPositions, Vector3 repairmanSpawn)
	{
		GameObject go = Obj("TurretBoss", null, position);
		Enemy_Boss_Turret_Controller turret = go.AddComponent<Enemy_Boss_Turret_Controller>();
		turret.room = room;
		turret.horizontalRotationTransform = Part("Horizontal", go.transform, Vector3.zero);
		turret.verticalRotationTransform = Part("Vertical", turret.horizontalRotationTransform, Vector3.zero);
		turret.muzzle = Part("Muzzle", turret.verticalRotationTransform, new Vector3(0f, 0f, 1.5f));
		turret.fireAudio = Audio(turret.muzzle.gameObject, 0.5f);
		turret.turretPoweredParticles = Particles("Powered", go.transform);

		turret.projectiles = new Enemy_Boss_Turret_Projectile[4];
		for(int i = 0; i < turret.projectiles.Length; i++)
		{
			GameObject shell = Obj("TurretShell" + i, go.transform);
			shell.AddComponent<Rigidbody>().useGravity = false;
			Enemy_Boss_Turret_Projectile projectile = shell.AddComponent<Enemy_Boss_Turret_Projectile>();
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

		turret.generators = new Enemy_Boss_Turret_Generator[generatorPositions.Length];
		for(int i = 0; i < generatorPositions.Length; i++)
		{
			BoxCollider hitBox = Box("Generator" + i, generatorPositions[i] + Vector3.up, new Vector3(2f, 2f, 2f));
			Enemy_Boss_Turret_Generator generator = hitBox.gameObject.AddComponent<Enemy_Boss_Turret_Generator>();
			generator.hitBox = hitBox;
			generator.healthBar = Part("HealthBar", hitBox.transform, new Vector3(0f, 1.5f, 0f));
			generator.healthBarRenderer = generator.healthBar.gameObject.AddComponent<MeshRenderer>();
			generator.minHealthColor = Color.red;
			generator.maxHealthColor = Color.green;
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
		spawner.enemyPrefabs = new GameObject[0];
		turret.repairmen = new Enemy_Boss_Turret_RepairmanController[2];
		for(int i = 0; i < turret.repairmen.Length; i++)
		{
			Enemy_Boss_Turret_RepairmanController repairman = HumanEnemy<Enemy_Boss_Turret_RepairmanController, Enemy_Boss_Turret_RepairmanHealth>("Repairman" + i, false, repairmanSpawn);
			repairman.spawner = spawner;
			repairman.meleeHitAudio = Audio(Obj("Wrench", repairman.transform));
			repairman.hitClips = Clips("wrenchHit");
			repairman.hitVoiceClips = Clips("ouch");
			repairman.healthScript.maxHealth = 60;
			turret.repairmen[i] = repairman;
		}
		return turret;
	}
}
