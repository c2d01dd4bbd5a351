// The player's weapons: every weapon prefab beside the pistol (Scenes.PistolPrefab), with its pooled projectiles,
// muzzle, effects and sounds, the whole list in the game's weapon order, and the melee attack on the player's model.
using UnityEngine;

public static partial class Scenes
{
	//what the player's shots and rays can hit: all but himself and Ignore Raycast
	static int PlayerShotLayers
	{
		// The shifts bind tighter than the OR, so this sets the bits for the player's layer and
		// layer 2, then inverts them. For example, with playerLayer at 9 that is 512 | 4 = 516,
		// and ~516 keeps every other layer's bit set.
		get { return ~(1 << playerLayer | 1 << 2); }
	}

	// The weapons in the game's order (Player_WeaponController.weaponPrefabs: unlock IDs, weapon menu slots):
	// pistol, SMG, explosive shotgun, minigun, acidgun, icegun, electrogun. Test_AddAllWeapons unlocks them all.
	public static GameObject[] WeaponPrefabs()
	{
		// Each prefab's place in this array is its ID. Appending a weapon leaves the existing IDs
		// alone, but inserting or reordering shifts every later one.
		return new GameObject[] { PistolPrefab(), SMGPrefab(), ExplosiveShotgunPrefab(), MinigunPrefab(), AcidgunPrefab(),
			IcegunPrefab(), ElectrogunPrefab() };
	}

	/// <summary>
	/// Each call adds a separate "Muzzle" child at (0, 0, 0.5) under the given weapon. Every weapon
	/// below assigns the returned transform to its muzzle field.
	/// </summary>
	static Transform Muzzle(GameObject weapon)
	{
		return Obj("Muzzle", weapon.transform, new Vector3(0f, 0f, 0.5f)).transform;
	}

	/// <summary>
	/// The flash is a child of the muzzle carrying only a MeshRenderer. Its position defaults to
	/// the zero vector, so it sits at the muzzle unless a position is passed.
	/// </summary>
	static Transform MuzzleFlash(string name, Transform muzzle, Vector3 position = default(Vector3))
	{
		GameObject flash = Obj(name, muzzle, position);
		flash.AddComponent<MeshRenderer>();
		return flash.transform;
	}

	/// <summary>
	/// The clip holds only a name and a length, which is 1 when the caller gives none.
	/// </summary>
	static AudioClip Sound(string name, float length = 1f)
	{
		return new AudioClip { name = name, length = length };
	}

	/// <summary>
	/// The Rigidbody's gravity is off, so the projectile is not pulled down in flight. The
	/// collision layers come from PlayerShotLayers, so shots pass through the player. Callers set
	/// distance and any other fields on the returned component afterwards.
	/// </summary>
	static T Bullet<T>(string name, float speed, int damage) where T : Player_Projectile_Base
	{
		GameObject bullet = Engine.CreatePrefab(name);
		bullet.AddComponent<Rigidbody>().useGravity = false;
		T projectile = bullet.AddComponent<T>();
		projectile.collisionLayers = PlayerShotLayers;
		projectile.speed = speed;
		projectile.damage = damage;
		return projectile;
	}

	public static GameObject SMGPrefab()
	{
		Player_Projectile_SMG bullet = Bullet<Player_Projectile_SMG>("SMGBullet", 60f, 6);
		bullet.distance = 40f;

		GameObject smg = Engine.CreatePrefab("SMG");
		Player_Weapon_SMG weapon = smg.AddComponent<Player_Weapon_SMG>();
		weapon.animationType = TP_Animator.FireAnimationType.Hip;
		weapon.fireRateType = Player_Weapon_Base.FireRateType.Auto;
		// 600 a minute is 10 shots a second, one every 0.1 seconds, while the trigger is held in
		// Auto mode.
		weapon.fireRatePerMinute = 600;
		weapon.maxProjectileDistance = 25f;
		weapon.startAmmo = 120;
		weapon.maxAmmo = 240;
		// These are the spread bounds, 1 to 8, with 1.5 set as spreadGrowTime.
		weapon.minSpread = 1f;
		weapon.maxSpread = 8f;
		weapon.spreadGrowTime = 1.5f;
		weapon.projectilePrefab = bullet.gameObject;
		weapon.muzzle = Muzzle(smg);
		weapon.rotateMuzzleFlash = MuzzleFlash("MuzzleFlashRotate", weapon.muzzle);
		weapon.scaleMuzzleFlash = MuzzleFlash("MuzzleFlashScale", weapon.muzzle);
		weapon.casingParticles = Particles("Casings", smg.transform);
		Audio(smg, 0.1f);
		return smg;
	}

	public static GameObject ExplosiveShotgunPrefab()
	{
		Player_Projectile_ExplosiveShotgun pellet = Bullet<Player_Projectile_ExplosiveShotgun>("ShotgunPellet", 40f, 15);
		// The pellet's distance, 20, matches the weapon's maxProjectileDistance below.
		pellet.distance = 20f;

		GameObject shotgun = Engine.CreatePrefab("ExplosiveShotgun");
		Player_Weapon_ExplosiveShotgun weapon = shotgun.AddComponent<Player_Weapon_ExplosiveShotgun>();
		weapon.animationType = TP_Animator.FireAnimationType.Shoulder;
		weapon.fireRateType = Player_Weapon_Base.FireRateType.Single;
		// 60 a minute is one shot a second, fired in Single mode.
		weapon.fireRatePerMinute = 60;
		weapon.maxProjectileDistance = 20f;
		weapon.startAmmo = 12;
		weapon.maxAmmo = 24;
		weapon.spread = new Vector2(0.1f, 0.05f);
		weapon.projectilePrefab = pellet.gameObject;
		weapon.muzzle = Muzzle(shotgun);
		weapon.fireAudio = Audio(shotgun, 0.5f);
		// Hit sounds get their own AudioSource on a "HitAudio" child, so they do not share the
		// source that plays the firing sound.
		weapon.hitAudioSource = Audio(Obj("HitAudio", shotgun.transform));
		weapon.hitClips = new AudioClip[] { Sound("shotgunHit") };
		return shotgun;
	}

	public static GameObject MinigunPrefab()
	{
		// No projectile prefab is built here. Damage, distance and layersChecked are set on the
		// weapon itself.
		GameObject minigun = Engine.CreatePrefab("Minigun");
		Player_Weapon_Minigun weapon = minigun.AddComponent<Player_Weapon_Minigun>();
		weapon.animationType = TP_Animator.FireAnimationType.Hip;
		weapon.fireRateType = Player_Weapon_Base.FireRateType.Auto;
		weapon.fireRatePerMinute = 1200;
		// The fire rate ranges from 1200 a minute (20 a second) down to minFireRate, 400 a minute
		// (about 6.7 a second).
		weapon.minFireRate = 400;
		weapon.maxProjectileDistance = 25f;
		weapon.startAmmo = 300;
		weapon.maxAmmo = 600;
		weapon.damage = 4;
		weapon.distance = 30f;
		weapon.spread = new Vector2(0.03f, 0.03f);
		weapon.layersChecked = PlayerShotLayers;
		weapon.overheatDelay = 2f;
		weapon.overheatTime = 3f;
		weapon.overheatColor = Color.red;
		weapon.muzzle = Muzzle(minigun);
		weapon.rotateMuzzleFlash = MuzzleFlash("MuzzleFlashRotate", weapon.muzzle);
		weapon.scaleMuzzleFlash = MuzzleFlash("MuzzleFlashScale", weapon.muzzle);
		weapon.barrelRenderer = Obj("Barrel", minigun.transform).AddComponent<MeshRenderer>();
		weapon.overheatParticles = Particles("OverheatSmoke", minigun.transform);
		weapon.casingParticles = Particles("Casings", minigun.transform);
		// The hit particles are an empty array rather than null, so the weapon gets no hit effects
		// from this list.
		weapon.hitParticles = new Player_Weapon_Minigun.HitParticles[0];
		weapon.fireAudio = Audio(minigun);
		weapon.mainClip = Sound("minigunLoop");
		weapon.endClip = Sound("minigunEnd");
		weapon.overheatClip = Sound("minigunOverheat");
		return minigun;
	}

	// The acid blob with its splash: child blobs that scatter where it bursts, each with its own burst particles.
	static Player_Projectile_Acidgun AcidBlob(string name, Transform parent, int children)
	{
		// With no parent, the blob becomes its own prefab. Otherwise it is built as a named child
		// of the parent blob.
		GameObject blob = parent == null ? Engine.CreatePrefab(name) : Obj(name, parent);
		blob.AddComponent<Rigidbody>().useGravity = false;
		Player_Projectile_Acidgun projectile = blob.AddComponent<Player_Projectile_Acidgun>();
		projectile.collisionLayers = PlayerShotLayers;
		projectile.hitParticles = new Player_Projectile_Base.HitParticles[0];
		projectile.destroyParticles = Particles("Burst", blob.transform);
		// For example, AcidgunPrefab passes 4, which gives one root blob with children Splash0 to
		// Splash3. Each child comes from a recursive call with 0, so its own array is empty and
		// the recursion stops after one level.
		projectile.childProjectiles = new Player_Projectile_Acidgun[children];
		for(int i = 0; i < children; i++)
		{
			projectile.childProjectiles[i] = AcidBlob("Splash" + i, blob.transform, 0);
			// These values are fixed for every splash. The splashes get no radius, unlike the root
			// blob, whose speed, damage and radius AcidgunPrefab sets afterwards.
			projectile.childProjectiles[i].speed = 8f;
			projectile.childProjectiles[i].distance = 3f;
			projectile.childProjectiles[i].damage = 2;
			projectile.childProjectiles[i].corrosionDamage = 2;
		}
		return projectile;
	}

	public static GameObject AcidgunPrefab()
	{
		Player_Projectile_Acidgun blob = AcidBlob("AcidBlob", null, 4);
		blob.speed = 30f;
		blob.distance = 25f;
		blob.damage = 10;
		blob.corrosionDamage = 20;
		blob.radius = 2f;

		GameObject acidgun = Engine.CreatePrefab("Acidgun");
		Player_Weapon_Acidgun weapon = acidgun.AddComponent<Player_Weapon_Acidgun>();
		weapon.animationType = TP_Animator.FireAnimationType.Shoulder;
		weapon.fireRateType = Player_Weapon_Base.FireRateType.Semi;
		// In Semi mode this is 2 shots a second at most.
		weapon.fireRatePerMinute = 120;
		weapon.maxProjectileDistance = 20f;
		weapon.startAmmo = 30;
		weapon.maxAmmo = 60;
		weapon.projectilePrefab = blob.gameObject;
		weapon.muzzle = Muzzle(acidgun);
		weapon.rotateMuzzleFlash = MuzzleFlash("MuzzleFlashRotate", weapon.muzzle);
		weapon.scaleMuzzleFlash = MuzzleFlash("MuzzleFlashScale", weapon.muzzle);
		weapon.fireAudio = Audio(acidgun, 0.3f);
		return acidgun;
	}

	public static GameObject IcegunPrefab()
	{
		GameObject icegun = Engine.CreatePrefab("Icegun");
		Player_Weapon_Icegun weapon = icegun.AddComponent<Player_Weapon_Icegun>();
		weapon.animationType = TP_Animator.FireAnimationType.Hip;
		weapon.fireRateType = Player_Weapon_Base.FireRateType.Auto;
		weapon.fireRatePerMinute = 600;
		weapon.maxProjectileDistance = 15f;
		weapon.startAmmo = 200;
		weapon.maxAmmo = 400;
		// Each shot carries two damage values: 4 cold and 1 physical. The fire distance equals
		// maxProjectileDistance, 15.
		weapon.coldDamage = 4;
		weapon.physDamage = 1;
		weapon.fireDistance = 15f;
		weapon.layersChecked = PlayerShotLayers;
		weapon.muzzle = Muzzle(icegun);
		// Both particle systems are children of the muzzle, so they follow it.
		weapon.tracerParticles = Particles("IceTracer", weapon.muzzle);
		weapon.muzzleParticles = Particles("IceMuzzle", weapon.muzzle);
		weapon.fireAudio = Audio(icegun);
		weapon.mainClip = Sound("iceLoop");
		weapon.endClip = Sound("iceEnd");
		return icegun;
	}

	// The lightning bolt that the electrogun draws from its muzzle to the target and on to each chained enemy.
	public static GameObject LightningBoltPrefab()
	{
		// Each call builds a new prefab. The "Sparks" particles hang under the bolt, and their
		// returned component is not kept.
		GameObject bolt = Engine.CreatePrefab("LightningBolt");
		bolt.AddComponent<LineRenderer>();
		bolt.AddComponent<FX_LightningBolt>();
		Particles("Sparks", bolt.transform);
		return bolt;
	}

	public static GameObject ElectrogunPrefab()
	{
		GameObject electrogun = Engine.CreatePrefab("Electrogun");
		Player_Weapon_Electrogun weapon = electrogun.AddComponent<Player_Weapon_Electrogun>();
		weapon.animationType = TP_Animator.FireAnimationType.Hip;
		weapon.fireRateType = Player_Weapon_Base.FireRateType.Auto;
		weapon.fireRatePerMinute = 300;
		weapon.maxProjectileDistance = 15f;
		weapon.startAmmo = 150;
		weapon.maxAmmo = 300;
		weapon.fireDistance = 15f;
		// Chaining uses a radius of 5 units, and fireDistance stays at 15 like
		// maxProjectileDistance.
		weapon.chainRadius = 5f;
		weapon.layersChecked = PlayerShotLayers;
		weapon.tracerPrefab = LightningBoltPrefab();
		weapon.muzzle = Muzzle(electrogun);
		weapon.fireAudio = Audio(electrogun);
		weapon.mainClip = Sound("electroLoop");
		weapon.endClip = Sound("electroEnd");
		return electrogun;
	}

	// The melee attack: Player_Weapon_Melee on the player's model, struck by the "Attack" event of each of
	// TP_Animator's melee clips as the swing begins (the weapon's own transform is the event's object).
	public static Player_Weapon_Melee Melee(PlayerRig rig)
	{
		// The component goes on the player's mesh object, the same object the animation events
		// reach. Calling this twice on one rig adds a second component and a second event to each
		// clip.
		Player_Weapon_Melee melee = rig.animator.playerMeshTransform.gameObject.AddComponent<Player_Weapon_Melee>();
		melee.attackAudio = Audio(Obj("MeleeAudio", rig.animator.playerMeshTransform));
		melee.attackClips = new AudioClip[] { Sound("punch") };
		foreach(AnimationClip clip in rig.animator.meleeAnimations)
		{
			AnimationEvent attack = new AnimationEvent();
			attack.functionName = "Attack";
			// The event fires 0.05 seconds into each melee clip. It passes the melee transform as
			// its object parameter.
			attack.time = 0.05f;
			attack.objectReferenceParameter = melee.transform;
			clip.AddEvent(attack);
		}
		return melee;
	}

	// A practice target's board at position: its hit box, and the animation that raises and lowers it.
	static BoxCollider TargetBoard(Vector3 position, Transform parent)
	{
		// The board is 1 by 1 by 0.2 units. Its two clips are named "targetUp" and "targetDown",
		// and both target builders below fetch them by those names, so the names must match on
		// both sides.
		BoxCollider board = Box("TargetBoard", position, new Vector3(1f, 1f, 0.2f), false, parent);
		Animation(board.gameObject, "targetUp", "targetDown");
		Audio(board.gameObject);
		return board;
	}

	// A practice target that rises when the player walks into the trigger box around triggerCenter.
	public static Level_PracticeTargetTrigger PracticeTargetTrigger(Vector3 position, Vector3 triggerCenter, Vector3 triggerSize)
	{
		BoxCollider trigger = Box("PracticeTargetTrigger", triggerCenter, triggerSize, true);
		// Layer 2 is left out of PlayerShotLayers, so the player's shots pass through this large
		// trigger box and reach the board inside it.
		trigger.gameObject.layer = 2;
		Level_PracticeTargetTrigger target = trigger.gameObject.AddComponent<Level_PracticeTargetTrigger>();
		// The board is parented under the trigger. Its animation, audio and hit box are all read
		// back from that one board object.
		target.hitBox = TargetBoard(position, trigger.transform);
		target.targetAnimator = target.hitBox.animation;
		target.upClip = target.targetAnimator.GetClip("targetUp");
		target.downClip = target.targetAnimator.GetClip("targetDown");
		target.hitAudio = target.hitBox.audio;
		target.hitClips = new AudioClip[] { Sound("targetHit") };
		target.spawnClip = Sound("targetSpawn");
		return target;
	}

	// The arena's practice target: up from the start.
	public static Level_Arena_PracticeTarget ArenaPracticeTarget(Vector3 position)
	{
		// With no parent there is no trigger volume here, and unlike PracticeTargetTrigger no
		// spawn clip is set.
		BoxCollider board = TargetBoard(position, null);
		Level_Arena_PracticeTarget target = board.gameObject.AddComponent<Level_Arena_PracticeTarget>();
		target.hitBox = board;
		target.targetAnimator = board.animation;
		target.upClip = board.animation.GetClip("targetUp");
		target.downClip = board.animation.GetClip("targetDown");
		target.hitAudio = board.audio;
		target.hitClips = new AudioClip[] { Sound("targetHit") };
		return target;
	}
}
