// The game's scenes, built in code from its real classes: the part of the game that Unity keeps in its scene
// files (which objects exist, their components, inspector values and links). Used by the start and the tests.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the player's components as Player builds them, so Level and the level builders can link
/// them into other objects (the Trip end cutscene takes its animator, motor, controller, camera and
/// the root's AudioListener from here).
/// </summary>
public class PlayerRig
{
	public GameObject root;
	public TP_Controller controller;
	public TP_Motor motor;
	public TP_Animator animator;
	public Player_Health health;
	public Player_WeaponController weapons;
	public Player_Targeting targeting;
	public TP_Camera camera;
	public Player_DeathCamera deathCamera;
	public Player_Ragdoll ragdoll;
}

/// <summary>
/// Holds the HUD parts that Hud creates; menus stays null there and is filled in afterwards by
/// Level, because HudMenus needs both the HUD and the player.
/// </summary>
public class Hud
{
	public GUI_Ingame_Manager manager;
	public GUI_Ingame_FireButton fireButton;
	public GUI_Ingame_ActionButton actionButton;
	public GUI_Ingame_ObjectiveText objectiveText;
	public GUI_Ingame_ObjectiveIcon objectiveIcon;
	public Button objectiveButton;
	public GUI_Ingame_SectorClearMessage sectorClear;
	public GUI_Ingame_HitIndicator hitIndicator;
	public Image healthBar, damageBar, lowHealth, crosshair, enemyHealthBar, fadePlane;
	public Text healthText, wastedText;
	public HudMenus menus;
}

/// <summary>
/// What Level returns; objectives and rooms are the very arrays passed to Level, and the same
/// arrays are handed to the Level_Manager.
/// </summary>
public class LevelScene
{
	public SaveGame_Serializer serializer;
	public Hud hud;
	public PlayerRig player;
	public Player_Spawner[] spawners;
	public Level_Objective[] objectives;
	public Level_Room[] rooms;
	public Level_Manager manager;
}

public static partial class Scenes
{
	/// <summary>
	/// Both layers are looked up by name once, when Scenes is first used, and are only used as bit
	/// positions in masks such as 1 &lt;&lt; playerLayer.
	/// </summary>
	public static int playerLayer = LayerMask.NameToLayer("Player");
	public static int enemyLayer = LayerMask.NameToLayer("Enemy");

	// ---- small builders ----

	public static GameObject Obj(string name, Transform parent = null, Vector3 position = default(Vector3))
	{
		GameObject go = new GameObject(name);
		if(parent != null)
		{
			go.transform.parent = parent;
		}
		// Position is set after parenting, so it is a world position: the pistol's Muzzle at (0,
		// 0, 0.3) lands at that point in the world, not 0.3 ahead of its parent.
		go.transform.position = position;
		return go;
	}

	/// <summary>
	/// Clips carry only a name and a length, 1 second unless given.
	/// </summary>
	public static AnimationClip Clip(string name, float length = 1f)
	{
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		clip.length = length;
		return clip;
	}

	/// <summary>
	/// Each clip is registered under its own name, which is what lets Player fetch them back with
	/// GetClip("fireOneHand") and the like.
	/// </summary>
	public static Animation Animation(GameObject go, params string[] clips)
	{
		Animation animation = go.AddComponent<Animation>();
		foreach(string name in clips)
		{
			animation.AddClip(Clip(name), name);
		}
		return animation;
	}

	public static AudioSource Audio(GameObject go, float length = 1f)
	{
		AudioSource source = go.AddComponent<AudioSource>();
		// Nothing sounds until a game script plays the source; its clip is named after the object
		// it sits on.
		source.playOnAwake = false;
		source.clip = new AudioClip { name = go.name, length = length };
		return source;
	}

	public static Image Image(string name, Transform parent)
	{
		return Obj(name, parent).AddComponent<Image>();
	}

	public static Text Text(string name, Transform parent)
	{
		return Obj(name, parent).AddComponent<Text>();
	}

	public static BoxCollider Box(string name, Vector3 position, Vector3 size, bool trigger = false, Transform parent = null)
	{
		BoxCollider box = Obj(name, parent, position).AddComponent<BoxCollider>();
		box.size = size;
		// Solid by default; Room and Trigger pass true for boxes that are walked into.
		box.isTrigger = trigger;
		return box;
	}

	// ---- the level ----

	public static GameObject Floor()
	{
		// A 400 by 400 slab one unit thick, centred at y -0.5, so its top is at y 0, where the
		// player, spawners and objectives are placed.
		GameObject floor = Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(400f, 1f, 400f)).gameObject;
		floor.layer = LayerMask.NameToLayer("Floor");
		return floor;
	}

	public static SaveGame_Serializer Serializer()
	{
		return Obj("SaveGame").AddComponent<SaveGame_Serializer>();
	}

	public static Hud Hud()
	{
		Hud hud = new Hud();
		// The canvas holds everything; only the children of IngameGUI are listed in guiElements
		// for the manager, while the fire button, icon, sector-clear message, low-health image,
		// fade plane and wasted text sit directly under the canvas outside that group.
		Transform canvas = Obj("Canvas").transform;
		GameObject ingame = Obj("IngameGUI", canvas);
		hud.manager = canvas.gameObject.AddComponent<GUI_Ingame_Manager>();
		hud.manager.guiElements = new GameObject[] { ingame };
		hud.fireButton = Obj("FireButton", canvas).AddComponent<GUI_Ingame_FireButton>();
		hud.actionButton = Obj("ActionButton", canvas).AddComponent<GUI_Ingame_ActionButton>();
		// The action button's Button forwards each click to the component's OnClick.
		hud.actionButton.button = Obj("Button", hud.actionButton.transform).AddComponent<Button>();
		hud.actionButton.button.onClick.AddListener(hud.actionButton.OnClick);
		hud.objectiveText = Obj("ObjectiveText", ingame.transform).AddComponent<GUI_Ingame_ObjectiveText>();
		hud.objectiveText.objectiveText = Text("Text", hud.objectiveText.transform);
		hud.objectiveIcon = Obj("ObjectiveIcon", canvas).AddComponent<GUI_Ingame_ObjectiveIcon>();
		hud.objectiveIcon.icon = Image("Icon", hud.objectiveIcon.transform);
		//tapping the objective text shows the way to it again
		hud.objectiveButton = hud.objectiveText.gameObject.AddComponent<Button>();
		hud.objectiveButton.onClick.AddListener(hud.objectiveIcon.ShowIcon);
		hud.sectorClear = Obj("SectorClear", canvas).AddComponent<GUI_Ingame_SectorClearMessage>();
		hud.sectorClear.messageText = Text("Text", hud.sectorClear.transform);
		hud.hitIndicator = Obj("HitIndicator", canvas).AddComponent<GUI_Ingame_HitIndicator>();
		hud.hitIndicator.indicator = Image("Arrow", hud.hitIndicator.transform);
		hud.healthBar = Image("HealthBar", ingame.transform);
		hud.damageBar = Image("DamageBar", ingame.transform);
		hud.healthText = Text("HealthText", ingame.transform);
		hud.lowHealth = Image("LowHealth", canvas);
		hud.crosshair = Image("Crosshair", ingame.transform);
		hud.enemyHealthBar = Image("EnemyHealthBar", ingame.transform);
		hud.fadePlane = Image("FadePlane", canvas);
		hud.wastedText = Text("Wasted", canvas);
		return hud;
	}

	public static GameObject PistolPrefab()
	{
		// The bullet is built first because the weapon below keeps it as its projectile prefab.
		GameObject bullet = Engine.CreatePrefab("PistolBullet");
		bullet.AddComponent<Rigidbody>().useGravity = false;
		Player_Projectile_Pistol projectile = bullet.AddComponent<Player_Projectile_Pistol>();
		// Every layer but the player's and Ignore Raycast (2), so the player's shots pass through
		// the player and through trigger boxes.
		projectile.collisionLayers = ~(1 << playerLayer | 1 << 2);
		projectile.speed = 60f;
		projectile.distance = 40f;

		GameObject pistol = Engine.CreatePrefab("Pistol");
		Player_Weapon_Pistol weapon = pistol.AddComponent<Player_Weapon_Pistol>();
		weapon.animationType = TP_Animator.FireAnimationType.OneHand;
		// 300 shots a minute is one every 0.2 seconds, the same length as the fire sound made
		// below.
		weapon.fireRatePerMinute = 300;
		weapon.maxProjectileDistance = 30f;
		weapon.projectilePrefab = bullet;
		weapon.muzzle = Obj("Muzzle", pistol.transform, new Vector3(0f, 0f, 0.3f)).transform;
		weapon.rotateMuzzleFlash = Obj("MuzzleFlashRotate", weapon.muzzle).transform;
		weapon.rotateMuzzleFlash.gameObject.AddComponent<MeshRenderer>();
		weapon.scaleMuzzleFlash = Obj("MuzzleFlashScale", weapon.muzzle).transform;
		weapon.scaleMuzzleFlash.gameObject.AddComponent<MeshRenderer>();
		weapon.fireAudio = Audio(pistol, 0.2f);
		return pistol;
	}

	public static PlayerRig Player(Hud hud, GameObject[] weaponPrefabs)
	{
		// The order of steps matters: each component is created before another one stores a
		// reference to it (animator before weapons, ragdoll before the death camera, controller,
		// death camera and ragdoll before health); built the other way round those fields would
		// hold null.
		PlayerRig rig = new PlayerRig();
		rig.root = Obj("Player", null, new Vector3(0f, 0f, 0f));
		rig.root.tag = "Player";
		rig.root.layer = playerLayer;
		CharacterController characterController = rig.root.AddComponent<CharacterController>();
		// The capsule's centre is raised one unit so that it rests on the floor at the root's
		// position instead of half sunk into it.
		characterController.center = new Vector3(0f, 1f, 0f);
		rig.root.AddComponent<AudioListener>();
		rig.root.AddComponent<HeadLookController>();

		//the model with its legacy animations
		GameObject mesh = Obj("PlayerMesh", rig.root.transform);
		// These names must match the GetClip lookups below: "fire" or "aim" followed by a weapon
		// type, plus melee1 and switchWeapon.
		Animation(mesh, "idle", "idle2", "idle3", "walkForward", "runForward", "walkBackward", "runBackward", "strafeLeft",
			"strafeRight", "strafeLeftForward", "strafeRightForward", "fireOneHand", "aimOneHand", "fireHip", "aimHip",
			"fireShoulder", "aimShoulder", "melee1", "switchWeapon");
		Transform rightShoulder = Obj("RightShoulder", mesh.transform, new Vector3(0.2f, 1.5f, 0f)).transform;
		Transform leftShoulder = Obj("LeftShoulder", mesh.transform, new Vector3(-0.2f, 1.5f, 0f)).transform;
		// The weapon holder hangs under the right shoulder, so weapons follow that shoulder.
		Transform hand = Obj("WeaponHolder", rightShoulder, new Vector3(0.3f, 1.3f, 0.4f)).transform;

		rig.motor = rig.root.AddComponent<TP_Motor>();
		rig.targeting = rig.root.AddComponent<Player_Targeting>();
		rig.targeting.crosshair = hud.crosshair;
		rig.targeting.enemyHealthBar = hud.enemyHealthBar;
		// The targeting view ignores the player, enemies and Ignore Raycast triggers.
		rig.targeting.visibilityLayers = ~(1 << playerLayer | 1 << enemyLayer | 1 << 2);
		rig.animator = rig.root.AddComponent<TP_Animator>();
		rig.animator.playerMeshTransform = mesh.transform;
		rig.animator.playerRightShoulder = rightShoulder;
		rig.animator.playerLeftShoulder = leftShoulder;
		rig.animator.weaponAnimations = new TP_Animator.WeaponAnimation[3];
		string[] types = { "OneHand", "Hip", "Shoulder" };
		// Entry i gets enum value i and the clips for types[i]: for i = 1 it gets Hip with fireHip
		// and aimHip, so the enum's first three values must follow the order OneHand, Hip,
		// Shoulder.
		for(int i = 0; i < 3; i++)
		{
			rig.animator.weaponAnimations[i] = new TP_Animator.WeaponAnimation();
			rig.animator.weaponAnimations[i].type = (TP_Animator.FireAnimationType)i;
			rig.animator.weaponAnimations[i].fireAnimation = mesh.animation.GetClip("fire" + types[i]);
			rig.animator.weaponAnimations[i].aimAnimation = mesh.animation.GetClip("aim" + types[i]);
		}
		rig.animator.meleeAnimations = new AnimationClip[] { mesh.animation.GetClip("melee1") };
		rig.animator.switchWeaponClip = mesh.animation.GetClip("switchWeapon");
		rig.weapons = rig.root.AddComponent<Player_WeaponController>();
		rig.weapons.weaponPrefabs = weaponPrefabs;
		rig.weapons.handWeaponHolder = hand;
		rig.weapons.playerAnimator = rig.animator;
		rig.controller = rig.root.AddComponent<TP_Controller>();

		//the ragdoll left behind on death
		GameObject ragdoll = Obj("PlayerRagdoll", rig.root.transform);
		rig.ragdoll = ragdoll.AddComponent<Player_Ragdoll>();
		rig.ragdoll.ownerMesh = mesh.transform;
		rig.ragdoll.modelMesh = Obj("RagdollMesh", ragdoll.transform).transform;
		rig.ragdoll.followBody = rig.ragdoll.modelMesh.gameObject.AddComponent<Rigidbody>();
		rig.ragdoll.dieSoundClips = new AudioClip[] { new AudioClip { name = "die" } };
		// Gives the ragdoll object an AudioSource; the ragdoll's die sound clip is set above.
		Audio(ragdoll);

		//the camera that follows him, and the one that watches him die
		GameObject camera = Obj("MainCamera", null, new Vector3(0f, 2f, -4f));
		// Tagged MainCamera, so Camera.main finds this one and not the death camera.
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		rig.camera = camera.AddComponent<TP_Camera>();
		rig.camera.fadePlane = hud.fadePlane;
		rig.targeting.cameraScript = rig.camera;

		// The death camera has its own Camera, AudioListener and saturation effect, and it gets
		// the wasted text and the ragdoll.
		GameObject deathCamera = Obj("DeathCamera");
		Camera deathCam = deathCamera.AddComponent<Camera>();
		deathCamera.AddComponent<AudioListener>();
		deathCamera.AddComponent<FX_Saturation>();
		rig.deathCamera = deathCamera.AddComponent<Player_DeathCamera>();
		rig.deathCamera.deathCamera = deathCam;
		rig.deathCamera.wastedText = hud.wastedText;
		rig.deathCamera.ragdoll = rig.ragdoll;

		// Health is wired to the ragdoll, controller, death camera and the HUD's bars, text,
		// low-health image and hit indicator, which is why it is created after all of them.
		rig.health = rig.root.AddComponent<Player_Health>();
		rig.health.ragdoll = rig.ragdoll;
		rig.health.controller = rig.controller;
		rig.health.deathCamera = rig.deathCamera;
		rig.health.healthBar = hud.healthBar;
		rig.health.damageBar = hud.damageBar;
		rig.health.curHealthText = hud.healthText;
		rig.health.lowHealthSprite = hud.lowHealth;
		rig.health.lowHealthAudio = Audio(Obj("LowHealthAudio", rig.root.transform));
		rig.health.hitIndicator = hud.hitIndicator;

		// Each taunt set has one placeholder clip, so any pick from a set returns that clip.
		Audio_PlayerTauntController taunts = Obj("PlayerTaunts", rig.root.transform).AddComponent<Audio_PlayerTauntController>();
		taunts.tauntAudio = Audio(taunts.gameObject);
		taunts.fartAudio = Audio(Obj("Fart", taunts.transform));
		taunts.fartParticles = Obj("FartParticles", taunts.transform).AddComponent<ParticleSystem>();
		taunts.betterRunClips = new AudioClip[] { new AudioClip { name = "betterRun" } };
		taunts.fartClips = new AudioClip[] { new AudioClip { name = "fart" } };
		taunts.fartVoiceClips = new AudioClip[] { new AudioClip { name = "fartVoice" } };
		taunts.hitClips = new AudioClip[] { new AudioClip { name = "hit" } };
		taunts.enemySightedClips = new AudioClip[] { new AudioClip { name = "enemySighted" } };
		taunts.enemyKilledClips = new AudioClip[] { new AudioClip { name = "enemyKilled" } };
		taunts.respawnClips = new AudioClip[] { new AudioClip { name = "respawn" } };
		taunts.healthPickupClips = new AudioClip[] { new AudioClip { name = "healthPickup" } };
		Melee(rig);
		Audio_FootstepPlayer footsteps = rig.root.AddComponent<Audio_FootstepPlayer>();
		footsteps.footstepAudio = Audio(Obj("Footsteps", rig.root.transform), 0.2f);
		// Two 0.2 second steps, matching the length of the footstep source's own clip.
		footsteps.footstepClips = new AudioClip[] { new AudioClip { name = "step1", length = 0.2f }, new AudioClip { name = "step2", length = 0.2f } };
		return rig;
	}

	public static Player_Spawner Spawner(string name, Vector3 position)
	{
		// A bare marker; Level names them PlayerSpawner0, PlayerSpawner1 and so on in the order of
		// the points given.
		return Obj(name, null, position).AddComponent<Player_Spawner>();
	}

	public static Level_Objective_Trigger ObjectiveTrigger(string text, Vector3 position, Vector3 size)
	{
		// Shorthand for the boxed Objective overload with Level_Objective_Trigger.
		return Objective<Level_Objective_Trigger>(text, position, size);
	}

	//a component on a trigger box in the Ignore Raycast layer (2), so that shots pass through it
	public static T Trigger<T>(string name, Vector3 position, Vector3 size) where T : Component
	{
		BoxCollider box = Box(name, position, size, true);
		box.gameObject.layer = 2;
		return box.gameObject.AddComponent<T>();
	}

	//an objective with no trigger box of its own, its marker at position
	public static T Objective<T>(string text, Vector3 position) where T : Level_Objective
	{
		// Both overloads name the object "Objective: " plus its text and store the text on the
		// objective.
		T objective = Obj("Objective: " + text, null, position).AddComponent<T>();
		objective.objectiveText = text;
		return objective;
	}

	//an objective reached by walking into its trigger box
	public static T Objective<T>(string text, Vector3 position, Vector3 size) where T : Level_Objective
	{
		T objective = Trigger<T>("Objective: " + text, position, size);
		objective.objectiveText = text;
		return objective;
	}

	public static GameObject ExplosionPrefab()
	{
		GameObject explosion = Engine.CreatePrefab("Explosion");
		Explosion(explosion);
		return explosion;
	}

	// Builds a level the way its scene file would: save controller, HUD, player, spawners, the given rooms and
	// objectives, then the Level_Manager that starts it. Call inside Engine.LoadScene.
	public static LevelScene Level(Level_Objective[] objectives, Level_Room[] rooms, params Vector3[] spawnPoints)
	{
		LevelScene level = new LevelScene();
		Floor();
		// An existing SaveGame_Serializer.Instance is reused, so loading a level when one already
		// exists adds no second one; only when there is none is a new one made.
		level.serializer = SaveGame_Serializer.Instance != null ? SaveGame_Serializer.Instance : Serializer();
		level.hud = Hud();
		// The HUD is built before the player because Player wires HUD images and texts into the
		// player's targeting, health and cameras.
		level.player = Player(level.hud, WeaponPrefabs());
		level.hud.menus = HudMenus(level.hud, level.player);
		// One spawner per spawn point; with no points the manager gets an empty array.
		level.spawners = new Player_Spawner[spawnPoints.Length];
		for(int i = 0; i < spawnPoints.Length; i++)
		{
			level.spawners[i] = Spawner("PlayerSpawner" + i, spawnPoints[i]);
		}
		level.objectives = objectives;
		level.rooms = rooms;

		// The manager comes last, so each field it is given already refers to a built object: the
		// player's weapons, the spawners, rooms, objectives, HUD objective text and icon, and a
		// fresh explosion prefab.
		level.manager = Obj("LevelManager").AddComponent<Level_Manager>();
		level.manager.weaponController = level.player.weapons;
		level.manager.playerSpawnPoints = level.spawners;
		level.manager.roomList = rooms;
		level.manager.objectiveList = objectives;
		level.manager.objectiveGUI = level.hud.objectiveText;
		level.manager.objectiveIcon = level.hud.objectiveIcon;
		level.manager.explosionPrefab = ExplosionPrefab();
		return level;
	}
}
