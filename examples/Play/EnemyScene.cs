// The enemies of the game as their prefabs hold them (each kind from its real controller, animator, health, weapon,
// status effects and ragdoll), the spawner kinds that release them into a room, the explosions and the turret.
using UnityEngine;

// The gun a human enemy carries in his hand.
public enum EnemyGun
{
	/// <summary>
	/// None gives a human enemy no weapon at all: HumanEnemy leaves controller.weapon null and
	/// never calls EnemyWeapon with it.
	/// </summary>
	None,
	Pistol,
	AR,
	SMG,
	RPG
}

public static partial class Scenes
{
	// Walls that stop explosions go on this layer (the explosions' obstacleLayers).
	public static int obstacleLayer = LayerMask.NameToLayer("Obstacle");

	/// <summary>
	/// A prefab holding nothing but a ParticleSystem, used for the particlePrefabs of the frozen
	/// and shocked effects.
	/// </summary>
	public static GameObject ParticlePrefab(string name)
	{
		GameObject particles = Engine.CreatePrefab(name);
		particles.AddComponent<ParticleSystem>();
		return particles;
	}

	// ---- human enemies ----

	// The plain guard: guards and fires, flees, panics, follows, wanders, staggers and cheers.
	public static GameObject GuardPrefab()
	{
		// Without a gun given, the guard carries a pistol.
		return GuardPrefab(EnemyGun.Pistol);
	}

	public static GameObject GuardPrefab(EnemyGun gun)
	{
		Enemy_Controller_Guard guard = HumanEnemy<Enemy_Controller_Guard, Enemy_Health_Base>("Guard", gun);
		guard.cheerVoiceClips = Clips("cheer");
		guard.panicVoiceClips = Clips("panic");
		guard.hitVoiceClips = Clips("hit");
		guard.playerSpottedClips = Clips("spotted");
		return guard.gameObject;
	}

	// The melee guard: follows the player and hits him once a swing.
	public static GameObject MeleeGuardPrefab()
	{
		// No gun, so the controller's weapon stays null and the fight is all melee.
		Enemy_Controller_Guard_Melee guard = HumanEnemy<Enemy_Controller_Guard_Melee, Enemy_Health_Base>("MeleeGuard", EnemyGun.None);
		// The hit sound gets its own source, apart from the Speech source HumanEnemy adds, so the
		// two do not share an AudioSource.
		guard.meleeHitAudio = Audio(Obj("MeleeHit", guard.transform));
		guard.hitClips = Clips("punch");
		guard.hitVoiceClips = Clips("hit");
		guard.playerSpottedClips = Clips("spotted");
		// This is larger than the agent's stoppingDistance of 1 set in EnemyBody.
		guard.attackDistance = 1.5f;
		return guard.gameObject;
	}

	// The officer: strafes while he fires, his head turned to the player.
	public static GameObject OfficerPrefab()
	{
		return OfficerPrefab(EnemyGun.Pistol);
	}

	public static GameObject OfficerPrefab(EnemyGun gun)
	{
		Enemy_Controller_Officer officer = HumanEnemy<Enemy_Controller_Officer, Enemy_Health_Base>("Officer", gun);
		// Only the officer and the swat get a HeadLookController; HumanEnemy adds none.
		officer.headLook = officer.gameObject.AddComponent<HeadLookController>();
		officer.cheerVoiceClips = Clips("cheer");
		officer.hitVoiceClips = Clips("hit");
		return officer.gameObject;
	}

	// The swat: fire bursts and reloads.
	public static GameObject SwatPrefab()
	{
		return SwatPrefab(EnemyGun.AR);
	}

	public static GameObject SwatPrefab(EnemyGun gun)
	{
		// This gives 150 health against the default of 100 for the guard, officer and repairman.
		Enemy_Controller_Swat swat = HumanEnemy<Enemy_Controller_Swat, Enemy_Health_Base>("Swat", gun, 150);
		swat.headLook = swat.gameObject.AddComponent<HeadLookController>();
		swat.cheerVoiceClips = Clips("cheer");
		swat.hitVoiceClips = Clips("hit");
		return swat.gameObject;
	}

	// The swat with a shield held before him, which stops the player's bullets; he turns only between bursts.
	public static GameObject SwatShieldPrefab()
	{
		return SwatShieldPrefab(EnemyGun.SMG);
	}

	public static GameObject SwatShieldPrefab(EnemyGun gun)
	{
		Enemy_Controller_SwatShield swat = HumanEnemy<Enemy_Controller_SwatShield, Enemy_Health_Base>("SwatShield", gun, 150);
		// The shield box sits 0.6 ahead of the body and spans 1 by 1.6, covering the capsule's 0.8
		// width.
		BoxCollider shield = Box("Shield", new Vector3(0f, 1.1f, 0.6f), new Vector3(1f, 1.6f, 0.1f), false, swat.transform);
		// It goes on the Enemy layer like the body, which the visibilityLayers mask from
		// HumanEnemy leaves out.
		shield.gameObject.layer = enemyLayer;
		swat.cheerVoiceClips = Clips("cheer");
		swat.hitVoiceClips = Clips("hit");
		return swat.gameObject;
	}

	// The repairman: walks to the production line given him, repairs it, walks home.
	public static GameObject RepairmanPrefab()
	{
		// The repairman is the only human enemy built with a health type other than
		// Enemy_Health_Base.
		Enemy_Repairman_Controller repairman = HumanEnemy<Enemy_Repairman_Controller, Enemy_Repairman_Health>("Repairman", EnemyGun.None);
		repairman.meleeHitAudio = Audio(Obj("WrenchHit", repairman.transform));
		repairman.hitClips = Clips("wrench");
		repairman.hitVoiceClips = Clips("hit");
		return repairman.gameObject;
	}

	// An enemy standing in the scene from the start (for a room's nonSpawnableEnemies): idle until he sees the player.
	public static Enemy_Controller_Base PlaceEnemy(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		// Instantiate returns an Object, hence the cast; GetComponent gives null if the prefab
		// carries no Enemy_Controller_Base.
		return ((GameObject)Object.Instantiate(prefab, position, rotation)).GetComponent<Enemy_Controller_Base>();
	}

	// The body all human enemies share: hit box, kinematic rigidbody, agent, the model with its legacy clips and
	// the human animator, the gun in his hand, health, ragdoll and status effects. Returns the controller of type T.
	public static T HumanEnemy<T, THealth>(string name, EnemyGun gun, int maxHealth = 100) where T : Enemy_Controller_Base where THealth : Enemy_Health_Base
	{
		GameObject enemy = Engine.CreatePrefab(name);
		CapsuleCollider hitBox;
		NavMeshAgent agent = EnemyBody(enemy, out hitBox);

		//the model with its legacy animations
		GameObject mesh = Obj(name + "Mesh", enemy.transform);
		// Each clip's index becomes its Enemy_Animator_Human.AnimationState below, so this order
		// must follow that enum: idle is state 0, strafeRightForward state 8.
		string[] clips = { "idle", "walkForward", "runForward", "walkBackward", "runBackward", "strafeLeft", "strafeRight",
			"strafeLeftForward", "strafeRightForward" };
		Animation animation = Animation(mesh, clips);
		// These names must match the GetClip calls below; "fire" + "OneHand" must find
		// "fireOneHand", for one.
		foreach(string clip in new string[] { "fireOneHand", "aimOneHand", "fireTwoHand", "aimTwoHand", "melee1", "hit1", "cheer1", "reload", "jumpFence" })
		{
			animation.AddClip(Clip(clip), clip);
		}
		// This renderer is the one the frozen, corroded and shocked effects are given.
		SkinnedMeshRenderer skin = mesh.AddComponent<SkinnedMeshRenderer>();
		// The spine carries the gun, so the weapon follows the animator's mixing transform.
		Transform spine = Obj("Spine", mesh.transform, new Vector3(0f, 1.2f, 0f)).transform;

		Enemy_Animator_Human animator = enemy.AddComponent<Enemy_Animator_Human>();
		animator.enemyMeshTransform = mesh.transform;
		animator.enemyMixingSpine = spine;
		animator.agent = agent;
		animator.moveAnimations = new Enemy_Animator_Human.MoveAnimation[clips.Length];
		for(int i = 0; i < clips.Length; i++)
		{
			animator.moveAnimations[i] = new Enemy_Animator_Human.MoveAnimation();
			animator.moveAnimations[i].direction = (Enemy_Animator_Human.AnimationState)i;
			animator.moveAnimations[i].animClip = animation.GetClip(clips[i]);
		}
		// Index 0 is the OneHand pair and index 1 the TwoHand pair; EnemyWeapon makes only the
		// pistol OneHand.
		animator.weaponAnimations = new Enemy_Animator_Human.WeaponAnimation[2];
		string[] hands = { "OneHand", "TwoHand" };
		for(int i = 0; i < 2; i++)
		{
			animator.weaponAnimations[i] = new Enemy_Animator_Human.WeaponAnimation();
			animator.weaponAnimations[i].type = i == 0 ? Enemy_Animator_Base.FireAnimationType.OneHand : Enemy_Animator_Base.FireAnimationType.TwoHand;
			animator.weaponAnimations[i].fireAnimation = animation.GetClip("fire" + hands[i]);
			animator.weaponAnimations[i].aimAnimation = animation.GetClip("aim" + hands[i]);
		}
		animator.meleeAnimations = new AnimationClip[] { animation.GetClip("melee1") };
		animator.hitAnimations = new AnimationClip[] { animation.GetClip("hit1") };
		animator.cheerAnimations = new AnimationClip[] { animation.GetClip("cheer1") };
		animator.reloadAnimation = animation.GetClip("reload");
		animator.jumpFenceAnimation = animation.GetClip("jumpFence");

		// Health and animator must exist before the controller so both can be handed to it.
		THealth health = enemy.AddComponent<THealth>();
		health.hitBox = hitBox;
		health.ragdoll = Ragdoll<Enemy_Ragdoll>(enemy.transform, mesh.transform);
		health.maxHealth = maxHealth;

		T controller = enemy.AddComponent<T>();
		controller.animationScript = animator;
		controller.healthScript = health;
		// The gun sits at (0.3, 1.4, 0.5) under the spine; with no gun the controller keeps a null
		// weapon.
		controller.weapon = gun == EnemyGun.None ? null : EnemyWeapon(gun, spine, new Vector3(0.3f, 1.4f, 0.5f));
		controller.speechAudio = Audio(Obj("Speech", enemy.transform));
		// Every layer except Player, Enemy, Ragdoll and layer 2 (Unity's Ignore Raycast) stays in
		// this mask.
		controller.visibilityLayers = ~(1 << playerLayer | 1 << enemyLayer | 1 << ragdollLayer | 1 << 2);
		// This back reference can only be set now that the controller exists.
		animator.enemyController = controller;
		// This must come last: StatusEffects reads controller.animationScript and
		// controller.healthScript.
		StatusEffects(controller, skin);
		return controller;
	}

	// An enemy's body on the Enemy layer, sized for a man: its capsule hit box, kinematic rigidbody and agent.
	public static NavMeshAgent EnemyBody(GameObject enemy, out CapsuleCollider hitBox)
	{
		enemy.tag = "Enemy";
		enemy.layer = enemyLayer;
		hitBox = enemy.AddComponent<CapsuleCollider>();
		// With center 1 and height 2 the capsule spans from the feet up to 2 units; the droid
		// widens the radius to 0.5.
		hitBox.center = new Vector3(0f, 1f, 0f);
		hitBox.radius = 0.4f;
		hitBox.height = 2f;
		Rigidbody body = enemy.AddComponent<Rigidbody>();
		// The body is kinematic without gravity, so physics never pushes it.
		body.isKinematic = true;
		body.useGravity = false;
		NavMeshAgent agent = enemy.AddComponent<NavMeshAgent>();
		agent.speed = 3.5f;
		// The droid lowers this to 0.5 and its speed to 2.
		agent.stoppingDistance = 1f;
		return agent;
	}

	// The ragdoll (or wreck) left behind when an enemy dies: a copy of its model with a body on the Ragdoll layer.
	public static T Ragdoll<T>(Transform enemy, Transform mesh) where T : Enemy_Ragdoll
	{
		// The ragdoll is a child of the enemy, named after it, so a "Guard" gets "GuardRagdoll".
		GameObject go = Obj(enemy.name + "Ragdoll", enemy);
		go.layer = ragdollLayer;
		T ragdoll = go.AddComponent<T>();
		ragdoll.ownerMesh = mesh;
		// The copy of the model takes the same name as the owner's mesh.
		ragdoll.modelMesh = Obj(mesh.name, go.transform).transform;
		ragdoll.modelMesh.gameObject.layer = ragdollLayer;
		CapsuleCollider limb = ragdoll.modelMesh.gameObject.AddComponent<CapsuleCollider>();
		limb.center = new Vector3(0f, 0.5f, 0f);
		limb.radius = 0.3f;
		ragdoll.modelMesh.gameObject.AddComponent<Rigidbody>().useGravity = false;
		// The clip key comes from the enemy's name: an enemy named Drone looks up "DroneDie".
		ragdoll.dieSoundClips = Clips(enemy.name + "Die");
		Audio(go);
		return ragdoll;
	}

	// Frozen (with its icedoll), corroded and shocked: the effects that the ice, acid and electro guns put on an enemy.
	// Frozen and shocked stop the controller while they last.
	public static void StatusEffects(Enemy_Controller_Base controller, SkinnedMeshRenderer skin)
	{
		GameObject enemy = controller.gameObject;
		Enemy_StatusEffect_Frozen frozen = enemy.AddComponent<Enemy_StatusEffect_Frozen>();
		frozen.maxEffectAmount = 100;
		frozen.enemyAnimator = controller.animationScript;
		frozen.meshRenderer = skin;
		frozen.frozenColor = Color.cyan;
		frozen.frozenMaterial = new Material(Shader.Find("Frozen")) { name = "Frozen" };
		frozen.healthScript = controller.healthScript;
		frozen.particlePrefabs = new GameObject[] { ParticlePrefab("IceShatter") };
		frozen.iceDoll = Obj("Icedoll", enemy.transform).AddComponent<Enemy_Icedoll>();
		frozen.iceDoll.explosionForce = 5f;
		frozen.iceDoll.iceCubeParent = Obj("IceCubes", frozen.iceDoll.transform).transform;
		// Four ice cubes are stacked 0.5 apart, at heights 0, 0.5, 1 and 1.5.
		for(int i = 0; i < 4; i++)
		{
			Obj("IceCube" + i, frozen.iceDoll.iceCubeParent, new Vector3(0f, 0.5f * i, 0f)).AddComponent<Rigidbody>();
		}

		// Corroded gets no animator, unlike frozen and shocked.
		Enemy_StatusEffect_Corroded corroded = enemy.AddComponent<Enemy_StatusEffect_Corroded>();
		corroded.maxEffectAmount = 100;
		corroded.meshRenderer = skin;
		corroded.healthScript = controller.healthScript;

		Enemy_StatusEffect_Shocked shocked = enemy.AddComponent<Enemy_StatusEffect_Shocked>();
		shocked.maxEffectAmount = 100;
		shocked.enemyAnimator = controller.animationScript;
		shocked.healthScript = controller.healthScript;
		shocked.meshRenderer = skin;
		shocked.hitAudio = Audio(Obj("ShockAudio", enemy.transform));
		shocked.hitClips = Clips("zap");
		shocked.particlePrefabs = new GameObject[] { ParticlePrefab("Sparks") };

		// All three effects are reachable through the health script, whatever the controller's
		// list holds.
		controller.healthScript.frozenStatusEffect = frozen;
		controller.healthScript.corrodedStatusEffect = corroded;
		controller.healthScript.shockedStatusEffect = shocked;
		// Corroded stays out of this list and is reachable only through healthScript.
		controller.statusEffects = new Enemy_StatusEffect_Base[] { frozen, shocked };
	}

	// ---- enemy weapons ----

	// The gun in an enemy's hand at position: its muzzle, muzzle flashes, fire sound and pooled projectiles.
	public static Enemy_Weapon_Base EnemyWeapon(EnemyGun gun, Transform hand, Vector3 position)
	{
		// The object's name comes from the enum, so EnemyGun.SMG gives "EnemySMG".
		GameObject go = Obj("Enemy" + gun, hand, position);
		Audio(go, 0.2f);
		// The muzzle sits 0.3 further forward than the gun; for a human's gun at (0.3, 1.4, 0.5)
		// that is (0.3, 1.4, 0.8).
		Transform muzzle = Obj("Muzzle", go.transform, position + new Vector3(0f, 0f, 0.3f)).transform;
		Transform rotateFlash = MuzzleFlash("MuzzleFlashRotate", muzzle, muzzle.position);
		Transform scaleFlash = MuzzleFlash("MuzzleFlashScale", muzzle, muzzle.position);
		Enemy_Weapon_Base weapon;
		if(gun == EnemyGun.Pistol)
		{
			Enemy_Weapon_Pistol pistol = go.AddComponent<Enemy_Weapon_Pistol>();
			pistol.projectilePrefab = EnemyBulletPrefab();
			pistol.rotateMuzzleFlash = rotateFlash;
			pistol.scaleMuzzleFlash = scaleFlash;
			// 60 shots a minute is one a second; the AR's 300 is one every 0.2 s and the SMG's 600
			// one every 0.1 s.
			pistol.fireRatePerMinute = 60;
			weapon = pistol;
		}
		else if(gun == EnemyGun.AR)
		{
			Enemy_Weapon_AR ar = go.AddComponent<Enemy_Weapon_AR>();
			ar.projectilePrefab = EnemyBulletPrefab();
			ar.rotateMuzzleFlash = rotateFlash;
			ar.scaleMuzzleFlash = scaleFlash;
			ar.fireRatePerMinute = 300;
			weapon = ar;
		}
		else if(gun == EnemyGun.SMG)
		{
			Enemy_Weapon_SMG smg = go.AddComponent<Enemy_Weapon_SMG>();
			smg.projectilePrefab = EnemyBulletPrefab();
			smg.rotateMuzzleFlash = rotateFlash;
			smg.scaleMuzzleFlash = scaleFlash;
			smg.fireRatePerMinute = 600;
			weapon = smg;
		}
		else
		{
			Enemy_Weapon_RPG rpg = go.AddComponent<Enemy_Weapon_RPG>();
			rpg.projectilePrefab = EnemyRocketPrefab();
			// 20 a minute is one rocket every 3 seconds; the RPG is given no muzzle flashes.
			rpg.fireRatePerMinute = 20;
			weapon = rpg;
		}
		// Only the pistol is one-handed; AR, SMG and RPG use the TwoHand fire and aim clips.
		weapon.animationType = gun == EnemyGun.Pistol ? Enemy_Animator_Base.FireAnimationType.OneHand : Enemy_Animator_Base.FireAnimationType.TwoHand;
		weapon.muzzle = muzzle;
		return weapon;
	}

	// The RPG's rocket: it flies straight and explodes where it hits or at the end of its range, hurting the player too.
	public static GameObject EnemyRocketPrefab()
	{
		GameObject rocket = Engine.CreatePrefab("EnemyRocket");
		rocket.AddComponent<Rigidbody>().useGravity = false;
		Enemy_Projectile_RPG projectile = rocket.AddComponent<Enemy_Projectile_RPG>();
		// The player and level geometry stay in this mask, while enemies, ragdolls and Ignore
		// Raycast objects are left out.
		projectile.collisionLayers = ~(1 << enemyLayer | 1 << ragdollLayer | 1 << 2);
		projectile.speed = 20f;
		projectile.damage = 10;
		// At speed 20 a range of 30 is 1.5 seconds of flight.
		projectile.distance = 30f;
		GameObject explosion = Obj("RocketExplosion", rocket.transform);
		// The explosion waits inactive under the rocket until it is used.
		explosion.SetActive(false);
		// Passing true here lets the explosion hurt the player; it deals 20 within radius 3 on top
		// of the rocket's own 10.
		projectile.explosion = Explosion(explosion, true);
		projectile.explosion.damage = 20;
		projectile.explosion.radius = 3f;
		return rocket;
	}

	// The grenade a droid lobs (and the bomb a drone drops): it falls and bursts into gas where it lands.
	public static GameObject GasGrenadePrefab()
	{
		GameObject grenade = Engine.CreatePrefab("GasGrenade");
		// The grenade goes on layer 2 (Ignore Raycast), which every visibility and collision mask
		// in this file leaves out.
		grenade.layer = 2;
		grenade.AddComponent<SphereCollider>().radius = 0.15f;
		// This rigidbody keeps the default gravity, unlike the rocket's, so the grenade falls.
		grenade.AddComponent<Rigidbody>();
		Enemy_Projectile_Droid projectile = grenade.AddComponent<Enemy_Projectile_Droid>();
		projectile.collisionLayers = ~(1 << enemyLayer | 1 << ragdollLayer | 1 << 2);
		projectile.damage = 10;
		projectile.meshTransform = Obj("GrenadeMesh", grenade.transform).transform;
		GameObject gas = Obj("GasExplosion", grenade.transform);
		gas.SetActive(false);
		projectile.explosion = GasExplosion(gas);
		return grenade;
	}

	// ---- the droid and the drone ----

	// The shield droid: lobs gas grenades, raises its shield for a while when hit; the shield can be shot apart.
	public static GameObject DroidPrefab()
	{
		GameObject droid = Engine.CreatePrefab("Droid");
		CapsuleCollider hitBox;
		NavMeshAgent agent = EnemyBody(droid, out hitBox);
		// These override the man-sized values from EnemyBody: radius 0.4, speed 3.5 and stopping
		// distance 1.
		hitBox.radius = 0.5f;
		agent.speed = 2f;
		agent.stoppingDistance = 0.5f;

		GameObject mesh = Obj("DroidMesh", droid.transform);
		Animation animation = Animation(mesh, "idle", "move", "fireDroid", "aimDroid", "hit1", "hitShield1", "shieldUp", "shieldDown");
		SkinnedMeshRenderer skin = mesh.AddComponent<SkinnedMeshRenderer>();
		Transform spine = Obj("Spine", mesh.transform, new Vector3(0f, 1.2f, 0f)).transform;
		// The shield hand sits left of center at -0.3, and 0.7 forward.
		Transform shieldHand = Obj("ShieldHand", mesh.transform, new Vector3(-0.3f, 1f, 0.7f)).transform;

		Enemy_Animator_Droid animator = droid.AddComponent<Enemy_Animator_Droid>();
		animator.agent = agent;
		animator.enemyMeshTransform = mesh.transform;
		animator.enemyMixingSpine = spine;
		animator.enemyShieldHand = shieldHand;
		animator.idleAnimation = animation.GetClip("idle");
		animator.moveAnimation = animation.GetClip("move");
		animator.weaponAnimations = new Enemy_Animator_Droid.WeaponAnimation[] { new Enemy_Animator_Droid.WeaponAnimation() };
		animator.weaponAnimations[0].type = Enemy_Animator_Base.FireAnimationType.Droid;
		animator.weaponAnimations[0].fireAnimation = animation.GetClip("fireDroid");
		animator.weaponAnimations[0].aimAnimation = animation.GetClip("aimDroid");
		animator.hitAnimations = new AnimationClip[] { animation.GetClip("hit1") };
		animator.hitShieldAnimations = new AnimationClip[] { animation.GetClip("hitShield1") };
		animator.shieldUpAnimation = animation.GetClip("shieldUp");
		animator.shieldDownAnimation = animation.GetClip("shieldDown");

		//the grenade launcher on its arm
		GameObject launcher = Obj("GrenadeLauncher", spine, new Vector3(0.4f, 1.5f, 0.3f));
		Enemy_Weapon_Droid weapon = launcher.AddComponent<Enemy_Weapon_Droid>();
		weapon.animationType = Enemy_Animator_Base.FireAnimationType.Droid;
		// 30 a minute is one grenade every 2 seconds.
		weapon.fireRatePerMinute = 30;
		weapon.projectilePrefab = GasGrenadePrefab();
		weapon.fireAudio = Audio(launcher);
		weapon.muzzle = Obj("Muzzle", launcher.transform, new Vector3(0.4f, 1.6f, 0.9f)).transform;	//ahead of the shield: its grenades clear it

		//the shield in its other hand: three meshes from whole to broken
		BoxCollider shieldBox = Box("Shield", shieldHand.position, new Vector3(1.2f, 1.6f, 0.1f), false, droid.transform);
		shieldBox.gameObject.layer = enemyLayer;
		// The shield has its own kinematic rigidbody, so its collider is not folded into the droid
		// body's compound collider.
		shieldBox.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		Enemy_Shield shield = shieldBox.gameObject.AddComponent<Enemy_Shield>();
		shield.shieldCollider = shieldBox;
		shield.handTransform = shieldHand;
		shield.maxHealth = 100;
		shield.hitParticles = Particles("ShieldHit", shieldBox.transform);
		shield.damagedStates = new Enemy_Shield.ShieldState[3];
		for(int i = 0; i < 3; i++)
		{
			shield.damagedStates[i] = new Enemy_Shield.ShieldState();
			shield.damagedStates[i].shield = Obj("ShieldMesh" + i, shieldBox.transform);
			// The mesh thresholds come out as 66, 33 and 0 for i = 0, 1 and 2, out of maxHealth
			// 100.
			shield.damagedStates[i].health = 66 - 33 * i;
		}

		Enemy_Health_Droid health = droid.AddComponent<Enemy_Health_Droid>();
		health.hitBox = hitBox;
		health.shield = shield;
		health.ragdoll = Ragdoll<Enemy_Ragdoll>(droid.transform, mesh.transform);
		health.maxHealth = 120;

		Enemy_Controller_Droid controller = droid.AddComponent<Enemy_Controller_Droid>();
		controller.animationScript = animator;
		controller.healthScript = health;
		controller.weapon = weapon;
		controller.shield = shield;
		controller.speechAudio = Audio(Obj("Speech", droid.transform));
		controller.visibilityLayers = ~(1 << playerLayer | 1 << enemyLayer | 1 << ragdollLayer | 1 << 2);
		animator.enemyController = controller;
		StatusEffects(controller, skin);
		return droid;
	}

	// The drone: flies its spawner's waypoint path and makes attack runs dropping gas bombs; shot down, its wreck
	// falls smoking and explodes.
	public static GameObject DronePrefab()
	{
		GameObject drone = Engine.CreatePrefab("Drone");
		drone.tag = "Enemy";
		drone.layer = enemyLayer;
		SphereCollider hitBox = drone.AddComponent<SphereCollider>();
		hitBox.radius = 0.6f;
		// This body is not kinematic, unlike EnemyBody's, and has no gravity.
		drone.AddComponent<Rigidbody>().useGravity = false;
		NavMeshAgent agent = drone.AddComponent<NavMeshAgent>();
		agent.speed = 8f;
		// The agent starts disabled; the drone's speeds are set on its controller below.
		agent.enabled = false;
		GameObject mesh = Obj("DroneMesh", drone.transform);
		Animation(mesh, "fly");

		// The bay is 0.8 below center, past the 0.6 hit sphere, so a 0.15 grenade spawned there
		// starts 0.05 clear of it.
		GameObject bombBay = Obj("BombBay", drone.transform, new Vector3(0f, -0.8f, 0f));
		Enemy_Weapon_Drone weapon = bombBay.AddComponent<Enemy_Weapon_Drone>();
		weapon.fireRatePerMinute = 60;
		weapon.projectilePrefab = GasGrenadePrefab();
		weapon.muzzle = bombBay.transform;

		Enemy_Ragdoll_Drone wreck = Ragdoll<Enemy_Ragdoll_Drone>(drone.transform, mesh.transform);
		// This second rigidbody, on the wreck itself, keeps gravity, unlike the model's.
		wreck.gameObject.AddComponent<Rigidbody>();
		wreck.smokeTrailParticles = Particles("SmokeTrail", wreck.transform);
		wreck.fireParticles = Particles("Fire", wreck.transform);
		wreck.disableOnTimer = true;
		// The wreck is disabled 2 seconds after it drops.
		wreck.killTimer = 2f;

		Enemy_Health_Base health = drone.AddComponent<Enemy_Health_Base>();
		health.hitBox = hitBox;
		health.ragdoll = wreck;
		health.maxHealth = 60;

		// No animator and no StatusEffects call here, so the drone's health has no frozen,
		// corroded or shocked effect set.
		Enemy_Controller_Drone controller = drone.AddComponent<Enemy_Controller_Drone>();
		controller.healthScript = health;
		controller.weapon = weapon;
		controller.speechAudio = Audio(Obj("Speech", drone.transform));
		controller.visibilityLayers = ~(1 << playerLayer | 1 << enemyLayer | 1 << ragdollLayer | 1 << 2);
		controller.moveSpeed = 10f;
		controller.attackSpeed = 8f;
		return drone;
	}

	// ---- spawner kinds ----

	// A fence the enemies come over: each one that lands lets the next one out at once.
	public static Enemy_Spawner FenceSpawner(Vector3 position, Vector3 moveTarget, params GameObject[] enemyPrefabs)
	{
		// The fence component shares the spawner's own GameObject.
		Enemy_Spawner spawner = EnemySpawner(position, moveTarget, enemyPrefabs);
		spawner.gameObject.AddComponent<Level_EnemySpawner_Fence>().enemySpawner = spawner;
		return spawner;
	}

	// A bus that pulls up when the room starts and lets its passengers off one by one (the room's busSpawners).
	public static Level_EnemySpawner_Bus BusSpawner(Vector3 position, Vector3 moveTarget, params GameObject[] enemyPrefabs)
	{
		// The bus is a scene root at the spawner's position; its spawner is a separate object at
		// the same point.
		Level_EnemySpawner_Bus bus = Obj("Bus", null, position).AddComponent<Level_EnemySpawner_Bus>();
		bus.enemySpawner = EnemySpawner(position, moveTarget, enemyPrefabs);
		return bus;
	}

	// A chopper that flies in and drops one enemy from each of its spawners a wave (the room's chopperSpawners).
	public static Level_EnemySpawner_Chopper ChopperSpawner(Vector3 position, float flyInTime, params Enemy_Spawner[] spawners)
	{
		Level_EnemySpawner_Chopper chopper = Obj("Chopper", null, position).AddComponent<Level_EnemySpawner_Chopper>();
		chopper.enemySpawners = spawners;
		chopper.flyInTime = flyInTime;
		return chopper;
	}

	// A drone spawner with its waypoint path (a loop; each point's attack run crosses to the opposite one).
	public static Enemy_Spawner DroneSpawner(Vector3 position, Vector3 moveTarget, Vector3[] waypoints, params GameObject[] dronePrefabs)
	{
		Enemy_Spawner spawner = EnemySpawner(position, moveTarget, dronePrefabs);
		Level_DroneWaypointPath path = Obj("DroneWaypointPath", spawner.transform).AddComponent<Level_DroneWaypointPath>();
		path.waypoints = new Level_DroneWaypointPath.DroneWaypoint[waypoints.Length];
		for(int i = 0; i < waypoints.Length; i++)
		{
			path.waypoints[i] = new Level_DroneWaypointPath.DroneWaypoint();
			path.waypoints[i].waypoint = Obj("Waypoint" + i, path.transform, waypoints[i]).transform;
		}
		// This second pass is needed because a target can be a waypoint created later in the first
		// loop.
		for(int i = 0; i < waypoints.Length; i++)
		{
			// Each point targets the one half the loop ahead: with 4 points 0→2, 1→3, 2→0 and 3→1.
			// With 5 points 0→2 and 4→1, not exactly opposite. A single point targets itself, and
			// with none the path stays empty.
			path.waypoints[i].targetWaypoint = path.waypoints[(i + waypoints.Length / 2) % waypoints.Length].waypoint;
		}
		spawner.gameObject.AddComponent<Level_EnemySpawner_Drone>().waypointPath = path;
		return spawner;
	}

	// A production line (a destructible): the repairmen stand at its repair positions.
	public static Level_Factory_ProductionLine ProductionLine(Vector3 position)
	{
		// The box's center is raised 1, so the 2-high line stands on the floor from position up.
		BoxCollider box = Box("ProductionLine", position + new Vector3(0f, 1f, 0f), new Vector3(4f, 2f, 1f));
		Level_Factory_ProductionLine line = box.gameObject.AddComponent<Level_Factory_ProductionLine>();
		line.hitBox = box;
		line.enabledAudio = Audio(box.gameObject);
		line.enabledAudio.loop = true;
		line.normalMesh = Obj("Mesh", box.transform).AddComponent<MeshRenderer>();
		line.destroyedMesh = Obj("DestroyedMesh", box.transform).AddComponent<MeshRenderer>();
		line.enabledParticles = new ParticleSystem[] { Particles("Steam", box.transform) };
		line.disabledParticles = new ParticleSystem[] { Particles("Smoke", box.transform) };
		// The repair position is 1.5 behind the line's center, 1 clear of the box's 0.5 half
		// depth.
		line.repairPositions = new Transform[] { Obj("RepairPosition", box.transform, position + new Vector3(0f, 0f, -1.5f)).transform };
		line.explosionPosition = box.transform;
		line.animator = Animation(Obj("Belt", box.transform), "run");
		// The run clip is set as the default and loops.
		line.animator.clip = line.animator.GetClip("run");
		line.animator.wrapMode = WrapMode.Loop;
		return line;
	}

	// ---- explosions and the turret ----

	// Level_Explosion on go: damages enemies, destructibles and (if canDamagePlayer) the player within its radius
	// unless an Obstacle-layer collider stands between, and pushes ragdolls.
	public static Level_Explosion Explosion(GameObject go, bool canDamagePlayer = false)
	{
		Level_Explosion explosion = go.AddComponent<Level_Explosion>();
		// Layer 0 is Unity's Default layer. The player layer is always in the mask;
		// canDamagePlayer decides whether he is hurt.
		explosion.damageLayers = 1 << enemyLayer | 1 << playerLayer | 1 << 0;
		explosion.ragdollLayers = 1 << ragdollLayer;
		explosion.obstacleLayers = 1 << obstacleLayer;
		explosion.canDamagePlayer = canDamagePlayer;
		explosion.explosionAudio = Audio(go);
		explosion.particles = new ParticleSystem[] { Particles("ExplosionParticles", go.transform) };
		return explosion;
	}

	// Level_GasExplosion on go: a gas cloud that ticks damage on the player within its radius.
	public static Level_GasExplosion GasExplosion(GameObject go)
	{
		Level_GasExplosion gas = go.AddComponent<Level_GasExplosion>();
		// The gas cloud's radius of 4 is wider than the rocket blast's 3.
		gas.radius = 4f;
		gas.damageLayers = 1 << playerLayer;
		gas.obstacleLayers = 1 << obstacleLayer;
		gas.explosionAudio = Audio(go);
		gas.particles = new ParticleSystem[] { Particles("GasParticles", go.transform) };
		return gas;
	}

	// A turret at position facing rotation: it sweeps its laser to either side and fires at the player it finds.
	public static Level_Turret Turret(Vector3 position, Quaternion rotation)
	{
		GameObject go = Obj("Turret", null, position);
		go.AddComponent<LineRenderer>();
		Level_Turret turret = go.AddComponent<Level_Turret>();
		turret.rotationRoot = Obj("RotationRoot", go.transform, position).transform;
		turret.laserTransform = Obj("Laser", turret.rotationRoot, position + new Vector3(0f, 1f, 0.5f)).transform;
		// The muzzle sits 0.1 ahead of the laser at the same height.
		turret.muzzle = Obj("Muzzle", turret.rotationRoot, position + new Vector3(0f, 1f, 0.6f)).transform;
		turret.horizontalMuzzleFlash = MuzzleFlash("MuzzleFlashH", turret.muzzle, turret.muzzle.position);
		turret.verticalMuzzleFlash = MuzzleFlash("MuzzleFlashV", turret.muzzle, turret.muzzle.position);
		turret.tracerParticles = Obj("Tracers", turret.muzzle, turret.muzzle.position).AddComponent<ParticleSystem>();
		// The player stays in this mask, while enemies, ragdolls and Ignore Raycast objects are
		// left out.
		turret.visibilityLayers = ~(1 << enemyLayer | 1 << ragdollLayer | 1 << 2);
		turret.spread = 0.01f;
		// The sweep reaches 45 degrees to either side of the facing.
		turret.angle = 45f;
		// The root is turned only after its children exist, and they turn with it.
		go.transform.rotation = rotation;
		return turret;
	}

	// The turret's switch: standing in its box shows the action button, which turns the turret off.
	public static Level_TurretSwitch TurretSwitch(Level_Turret turret, Vector3 position, GUI_Ingame_ActionButton actionButton)
	{
		BoxCollider box = Box("TurretSwitch", position, new Vector3(2f, 2f, 2f), true);
		// Layer 2 keeps the switch box out of the turret's visibility mask.
		box.gameObject.layer = 2;
		Level_TurretSwitch turretSwitch = box.gameObject.AddComponent<Level_TurretSwitch>();
		turretSwitch.turret = turret;
		turretSwitch.actionButton = actionButton;
		turretSwitch.switchAnimator = Animation(Obj("Lever", box.transform, position), "switchOn", "switchOff");
		turretSwitch.onAnimationClip = turretSwitch.switchAnimator.GetClip("switchOn");
		turretSwitch.offAnimationClip = turretSwitch.switchAnimator.GetClip("switchOff");
		turretSwitch.maxHealth = 50;
		return turretSwitch;
	}
}
