// A room fight: the Level_Room the player walks into, its doors and enemy spawners, and the plain guard that they release.
using UnityEngine;

public static partial class Scenes
{
	public static int ragdollLayer = LayerMask.NameToLayer("Ragdoll");

	// The guard's pooled pistol bullet.
	public static GameObject EnemyBulletPrefab()
	{
		GameObject bullet = Engine.CreatePrefab("EnemyPistolBullet");
		bullet.AddComponent<Rigidbody>().useGravity = false;
		Enemy_Projectile_Pistol projectile = bullet.AddComponent<Enemy_Projectile_Pistol>();
		projectile.collisionLayers = ~(1 << enemyLayer | 1 << ragdollLayer | 1 << 2);
		projectile.speed = 40f;
		projectile.damage = 5;
		projectile.distance = 30f;
		return bullet;
	}

	// The plain guard (Enemy_Controller_Guard) with his legacy animations, hit box, pistol, voice and ragdoll.
	public static GameObject GuardPrefab()
	{
		GameObject guard = Engine.CreatePrefab("Guard");
		guard.tag = "Enemy";
		guard.layer = enemyLayer;
		CapsuleCollider hitBox = guard.AddComponent<CapsuleCollider>();
		hitBox.center = new Vector3(0f, 1f, 0f);
		hitBox.radius = 0.4f;
		hitBox.height = 2f;
		Rigidbody body = guard.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
		NavMeshAgent agent = guard.AddComponent<NavMeshAgent>();
		agent.speed = 3.5f;
		agent.stoppingDistance = 1f;

		//the model with its legacy animations
		GameObject mesh = Obj("GuardMesh", guard.transform);
		Animation(mesh, "idle", "walkForward", "runForward", "walkBackward", "runBackward", "strafeLeft", "strafeRight",
			"strafeLeftForward", "strafeRightForward", "fireOneHand", "aimOneHand", "hit1", "cheer1");
		Transform spine = Obj("Spine", mesh.transform, new Vector3(0f, 1.2f, 0f)).transform;

		Enemy_Animator_Human animator = guard.AddComponent<Enemy_Animator_Human>();
		animator.enemyMeshTransform = mesh.transform;
		animator.enemyMixingSpine = spine;
		Enemy_Animator_Human.AnimationState[] states = {
			Enemy_Animator_Human.AnimationState.Idle, Enemy_Animator_Human.AnimationState.WalkForward,
			Enemy_Animator_Human.AnimationState.RunForward, Enemy_Animator_Human.AnimationState.WalkBackward,
			Enemy_Animator_Human.AnimationState.RunBackward, Enemy_Animator_Human.AnimationState.WalkLeft,
			Enemy_Animator_Human.AnimationState.WalkRight, Enemy_Animator_Human.AnimationState.WalkLeftForward,
			Enemy_Animator_Human.AnimationState.WalkRightForward
		};
		string[] clips = { "idle", "walkForward", "runForward", "walkBackward", "runBackward", "strafeLeft", "strafeRight",
			"strafeLeftForward", "strafeRightForward" };
		animator.moveAnimations = new Enemy_Animator_Human.MoveAnimation[states.Length];
		for(int i = 0; i < states.Length; i++)
		{
			animator.moveAnimations[i] = new Enemy_Animator_Human.MoveAnimation();
			animator.moveAnimations[i].direction = states[i];
			animator.moveAnimations[i].animClip = mesh.animation.GetClip(clips[i]);
		}
		animator.weaponAnimations = new Enemy_Animator_Human.WeaponAnimation[1];
		animator.weaponAnimations[0] = new Enemy_Animator_Human.WeaponAnimation();
		animator.weaponAnimations[0].type = Enemy_Animator_Base.FireAnimationType.OneHand;
		animator.weaponAnimations[0].fireAnimation = mesh.animation.GetClip("fireOneHand");
		animator.weaponAnimations[0].aimAnimation = mesh.animation.GetClip("aimOneHand");
		animator.meleeAnimations = new AnimationClip[0];
		animator.hitAnimations = new AnimationClip[] { mesh.animation.GetClip("hit1") };
		animator.cheerAnimations = new AnimationClip[] { mesh.animation.GetClip("cheer1") };

		//the pistol in his hand
		GameObject pistol = Obj("GuardPistol", spine, new Vector3(0.3f, 1.4f, 0.5f));
		Enemy_Weapon_Pistol weapon = pistol.AddComponent<Enemy_Weapon_Pistol>();
		weapon.animationType = Enemy_Animator_Base.FireAnimationType.OneHand;
		weapon.fireRatePerMinute = 60;
		weapon.projectilePrefab = EnemyBulletPrefab();
		weapon.muzzle = Obj("Muzzle", pistol.transform, new Vector3(0.3f, 1.4f, 0.7f)).transform;
		weapon.rotateMuzzleFlash = Obj("MuzzleFlashRotate", weapon.muzzle).transform;
		weapon.rotateMuzzleFlash.gameObject.AddComponent<MeshRenderer>();
		weapon.scaleMuzzleFlash = Obj("MuzzleFlashScale", weapon.muzzle).transform;
		weapon.scaleMuzzleFlash.gameObject.AddComponent<MeshRenderer>();
		Audio(pistol, 0.2f);

		//the ragdoll left behind when he dies
		GameObject ragdollObject = Obj("GuardRagdoll", guard.transform);
		ragdollObject.layer = ragdollLayer;
		Enemy_Ragdoll ragdoll = ragdollObject.AddComponent<Enemy_Ragdoll>();
		ragdoll.ownerMesh = mesh.transform;
		ragdoll.modelMesh = Obj("GuardMesh", ragdollObject.transform).transform;
		ragdoll.modelMesh.gameObject.AddComponent<Rigidbody>().useGravity = false;
		ragdoll.dieSoundClips = new AudioClip[] { new AudioClip { name = "guardDie" } };
		Audio(ragdollObject);

		Enemy_Health_Base health = guard.AddComponent<Enemy_Health_Base>();
		health.hitBox = hitBox;
		health.ragdoll = ragdoll;
		health.maxHealth = 100;

		Enemy_Controller_Guard controller = guard.AddComponent<Enemy_Controller_Guard>();
		controller.animationScript = animator;
		controller.healthScript = health;
		controller.weapon = weapon;
		controller.speechAudio = Audio(Obj("Speech", guard.transform));
		controller.visibilityLayers = ~(1 << playerLayer | 1 << enemyLayer | 1 << ragdollLayer | 1 << 2);
		controller.cheerVoiceClips = new AudioClip[] { new AudioClip { name = "cheer" } };
		controller.panicVoiceClips = new AudioClip[] { new AudioClip { name = "panic" } };
		controller.hitVoiceClips = new AudioClip[] { new AudioClip { name = "hit" } };
		controller.playerSpottedClips = new AudioClip[] { new AudioClip { name = "spotted" } };
		animator.enemyController = controller;
		animator.agent = agent;
		return guard;
	}

	// A spawner at position whose enemies walk out to moveTarget, in the order of the prefabs given.
	public static Enemy_Spawner EnemySpawner(Vector3 position, Vector3 moveTarget, params GameObject[] enemyPrefabs)
	{
		GameObject go = Obj("EnemySpawner", null, position);
		Enemy_Spawner spawner = go.AddComponent<Enemy_Spawner>();
		spawner.enemyPrefabs = enemyPrefabs;
		spawner.spawnPosition = go.transform;
		spawner.moveTaget = Obj("MoveTarget", go.transform, moveTarget).transform;
		return spawner;
	}

	// A room: a trigger box the player walks into, a door at each end along z, and its spawners. Call inside Engine.LoadScene.
	public static Level_Room Room(string name, Vector3 center, Vector3 size, params Enemy_Spawner[] spawners)
	{
		BoxCollider box = Box(name, center, size, true);
		box.gameObject.layer = 2;
		Level_Room room = box.gameObject.AddComponent<Level_Room>();
		room.enemySpawners = spawners;
		room.chopperSpawners = new Level_EnemySpawner_Chopper[0];
		room.busSpawners = new Level_EnemySpawner_Bus[0];
		room.nonSpawnableEnemies = new Enemy_Controller_Base[0];
		room.doorOpenClips = new AudioClip[] { new AudioClip { name = "doorOpen" } };
		room.doorCloseClips = new AudioClip[] { new AudioClip { name = "doorClose" } };
		room.doors = new Level_Room.Door[2];
		for(int i = 0; i < 2; i++)
		{
			GameObject door = Obj(name + " Door" + i, null, center + new Vector3(0f, 0f, (i == 0 ? -0.5f : 0.5f) * size.z));
			room.doors[i] = new Level_Room.Door();
			room.doors[i].gameObject = door;
			room.doors[i].doorAnimator = door.AddComponent<Animator>();
			room.doors[i].doorAudio = Audio(door);
		}
		return room;
	}
}
