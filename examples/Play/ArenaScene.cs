// The Arena level's scenes, built in code from its own scripts as its scene files would hold them.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the Arena level in code and drives the scripted player through it. Arena creates the
/// room, player rig and HUD, then each scripted part in story order: the intro cutscene, two
/// generators with their switch objective, Goliswath, the radar cutscene, two boardable choppers,
/// and the engine and kill cutscenes. Each component's fields are wired to objects made before it,
/// and everything is returned gathered in an ArenaScene. ArenaInput and ChopperInput run beside a
/// ScriptedPlayer: they set its target and reach from the current objective, and they add touches
/// that aim and fire the chopper minigun. Report logs a key's value only when it changes, and
/// static fields carry the aiming finger from one call to the next.
/// </summary>
public class ArenaScene
{
	/// <summary>
	/// The level that Scenes.Level returns; Arena reaches the player rig, HUD and manager through
	/// it.
	/// </summary>
	public LevelScene level;
	public Level_Arena_StartCutscene startCutscene;
	/// <summary>
	/// Two practice targets, one on each side of the intro area.
	/// </summary>
	public Level_Arena_PracticeTarget[] targets;
	/// <summary>
	/// Index 0 is the generator at x = -7 and index 1 the one at x = 7; the generators objective is
	/// handed this same array.
	/// </summary>
	public Level_Arena_GeneratorFrozenEffect[] generators;
	public Level_Arena_DisableGeneratorsObjective generatorsObjective;
	public Level_Arena_DisableRadarCutscene radarCutscene;
	public Enemy_Boss_Goliswath_Controller boss;
	public Level_Arena_ChopperSceneController choppers;
	/// <summary>
	/// Sized for two choppers and filled by ArenaChopper at each index; Arena reads takeOff[0] to
	/// place and link the engine objective.
	/// </summary>
	public Level_Arena_PlayerChopperTakeOff[] takeOff = new Level_Arena_PlayerChopperTakeOff[2];
	/// <summary>
	/// Filled by ArenaChopper at each index; the engine cutscene takes index 0's camera and that
	/// camera's listener.
	/// </summary>
	public Level_Arena_PlayerChopperHealth[] chopperHealth = new Level_Arena_PlayerChopperHealth[2];
	public Level_Arena_GoliswathEngineCutscene engineCutscene;
	/// <summary>
	/// The second objective unless Arena is called with killGoliswathEnding.
	/// </summary>
	public Level_Arena_GoliswathEngineObjective engine;
	public Level_Arena_GoliswathKillCutscene engineKillCutscene;
	/// <summary>
	/// Always built, but it only enters the objective list when killGoliswathEnding is true.
	/// </summary>
	public Level_Arena_KillGoliswathObjective killObjective;
	public Level_Arena_KillGoliswathCutscene killCutscene;
}

public static partial class Scenes
{
	/// <summary>
	/// Holds one entry, which builds the Arena with the default engine ending and discards the
	/// ArenaScene it returns.
	/// </summary>
	public static Action[] ArenaScenes()
	{
		return new Action[] { () => Arena() };
	}

	// the extra input that this level's scripts read, beside the scripted player's touches: the icegun held on each
	// generator that is not frozen yet (what Level_Arena_GeneratorFrozenEffect reads), and the chopper's minigun
	public static void ArenaInput(ScriptedPlayer player)
	{
		// Cleared on each call, so the target is kept only while a generator still qualifies on
		// this call.
		player.target = null;
		// Null when there is no manager or when the current objective is of another type, and then
		// the loop below does not run.
		Level_Arena_DisableGeneratorsObjective objective = Level_Manager.Instance != null ? Level_Manager.Instance.CurObjective as Level_Arena_DisableGeneratorsObjective : null;
		// The condition also requires a player health instance, because the distance test measures
		// from it.
		for(int i = 0; objective != null && Player_Health.Instance != null && i < objective.generators.Length; i++)
		{
			// A generator qualifies when its status effect is off and it is within 12 units of the
			// player. When several qualify, the last one in the array wins, because each later
			// pass overwrites the target.
			if(!objective.generators[i].StatusEffectActive && Vector3.Distance(objective.generators[i].transform.position, Player_Health.Instance.transform.position) < 12f)
			{
				player.target = objective.generators[i].transform;
			}
			// Every generator is reported, near or not, and Report prints again only when it flips
			// between frozen and running.
			Report(player, objective.generators[i].name, objective.generators[i].StatusEffectActive ? "frozen" : "running");
		}
		// Logs cameras and objectives and adds the minigun touches on every call, whatever the
		// objective.
		ChopperInput(player);
		//until the engine sends Goliswath chasing and the chopper lands, the player runs for the chopper rather than fight on foot
		Level_Arena_GoliswathEngineObjective engineObjective = Level_Manager.Instance != null ? Level_Manager.Instance.CurObjective as Level_Arena_GoliswathEngineObjective : null;
		// Reach is 3 while the engine objective is current and its health is above the chase
		// threshold (200 as Arena sets it), and 25 otherwise. For example, engine health 250 gives
		// 3, engine health 200 gives 25, and any other objective gives 25.
		player.reach = engineObjective != null && engineObjective.CurHealth > engineObjective.goliswathChaseHealthThreshold ? 3f : 25f;
		// FindObjectsOfType returns only active objects, so a chopper whose object is inactive
		// goes unreported.
		foreach(Level_Arena_PlayerChopperHealth chopper in UnityEngine.Object.FindObjectsOfType<Level_Arena_PlayerChopperHealth>())
		{
			// If health is an integer, dividing and then multiplying by 10 rounds it down to tens,
			// so 87 reports as "health 80+". Report therefore prints only when a boundary of ten
			// is crossed or the aboard flag changes.
			Report(player, chopper.name, (chopper.Dead ? "destroyed" : "health " + chopper.CurHealth / 10 * 10 + "+") + (chopper.chopperController.InChopper ? ", player aboard" : ""));
		}
		Enemy_Boss_Goliswath_Controller boss = UnityEngine.Object.FindObjectOfType<Enemy_Boss_Goliswath_Controller>();
		// Goliswath is logged only once he can be targeted; his health rounds down to hundreds, so
		// 1499 shows as 1400+.
		if(boss != null && boss.healthScript.GetIsTargetable())
		{
			Report(player, "Goliswath", "out, health " + boss.healthScript.CurHealth / 100 * 100 + "+");
		}
		Level_Arena_GoliswathEngineObjective engine = UnityEngine.Object.FindObjectOfType<Level_Arena_GoliswathEngineObjective>();
		// The engine is logged only while its objective is active; its health rounds down to
		// fifties, so 399 shows as 350+.
		if(engine != null && engine.Active)
		{
			Report(player, "engine", "health " + engine.CurHealth / 50 * 50 + "+");
		}
	}

	// ---- the Arena: the intro over the practice targets, freeze the tesla generators and switch them off, the radar
	// cutscene reveals Goliswath and the choppers fly in, board one, take off and shoot Goliswath's engine until he
	// chases and the chopper lands, then finish the engine on foot: his kill cutscene loads the next level. With
	// killGoliswathEnding the second objective is the other ending, killing Goliswath himself. ----
	public static ArenaScene Arena(bool killGoliswathEnding = false)
	{
		ArenaScene s = new ArenaScene();
		// The level's single room; Goliswath and the radar cutscene are both given it.
		Level_Room room = Room("Arena", new Vector3(0f, 1f, 45f), new Vector3(60f, 2f, 60f));
		// Starts with an empty objective array, which is replaced at the end once both objectives
		// exist.
		s.level = Level(new Level_Objective[0], new Level_Room[] { room }, new Vector3(0f, 0f, 2f));
		PlayerRig player = s.level.player;
		Hud hud = s.level.hud;
		Transform canvas = hud.manager.transform;
		// Six weapon prefabs in this order; the icegun comes last.
		player.weapons.weaponPrefabs = new GameObject[] { PistolPrefab(), SMGPrefab(), ExplosiveShotgunPrefab(), MinigunPrefab(), AcidgunPrefab(), IcegunPrefab() };
		// Handed to the cutscenes below as the main listener, beside each cutscene camera's own
		// listener.
		AudioListener playerListener = player.root.GetComponent<AudioListener>();
		Text skipText;
		// One skip fill image and one skip text, shared by every cutscene in this level.
		Image skipFill = SkipImage(hud, out skipText);

		//the intro over the practice targets
		s.targets = new Level_Arena_PracticeTarget[] { ArenaPracticeTarget(new Vector3(-8f, 0f, -26f)), ArenaPracticeTarget(new Vector3(8f, 0f, -26f)) };
		// A 4-second arenaIntro clip on an intro camera 8 up and 10 back.
		Level_CutsceneCamera startCam = ArenaCam("StartCutsceneCamera", canvas, new Vector3(0f, 8f, -10f), 4f, "arenaIntro");
		// ArenaAnim only adds clips, so the clip the component plays by default is chosen here.
		startCam.animation.clip = startCam.animation.GetClip("arenaIntro");
		// The cutscene lives on its camera's object; the fields below give it that camera, its
		// animation and listener, the player's camera and listener, and the shared skip UI.
		s.startCutscene = startCam.gameObject.AddComponent<Level_Arena_StartCutscene>();
		s.startCutscene.cutsceneCamera = startCam;
		s.startCutscene.cutsceneAnimator = startCam.animation;
		s.startCutscene.mainCamListener = playerListener;
		s.startCutscene.cutsceneCamListener = startCam.GetComponent<AudioListener>();
		s.startCutscene.skipFillImage = skipFill;
		s.startCutscene.skipText = skipText;
		s.startCutscene.mainCam = player.camera;

		//the tesla generators with their ice cubes and live cables, and the switch that turns them off
		s.generators = new Level_Arena_GeneratorFrozenEffect[2];
		// Two generators: i = 0 stands at x = -7 and i = 1 at x = 7, both at z = 30.
		for(int i = 0; i < 2; i++)
		{
			Vector3 position = new Vector3(i == 0 ? -7f : 7f, 0f, 30f);
			GameObject go = Obj("Generator" + i, null, position);
			Level_Arena_GeneratorFrozenEffect generator = s.generators[i] = go.AddComponent<Level_Arena_GeneratorFrozenEffect>();
			// The hit box is a child of the generator, centred 1.5 up and 3 tall.
			generator.hitBox = Box("GeneratorHitBox", position + new Vector3(0f, 1.5f, 0f), new Vector3(2f, 3f, 2f), false, go.transform);
			generator.meshRenderer = go.AddComponent<MeshRenderer>();
			generator.frozenColor = Color.cyan;
			// Each generator gets its own new material rather than one shared instance.
			generator.frozenMaterial = new Material(Shader.Find("Ice")) { name = "Frozen" };
			generator.electroParticles = Particles("Electro", go.transform);
			generator.iceCubeParent = Obj("IceCubes", go.transform).transform;
			// Three ice cubes under one parent, all made at the generator's position.
			for(int j = 0; j < 3; j++)
			{
				Obj("IceCube" + j, generator.iceCubeParent, position);
			}
			generator.cableParicles = new ParticleSystem[] { Particles("CableSparks", go.transform) };
			// The cable lies on the outer side of each generator, 4 along x away from the centre
			// line (left of the left generator, right of the right one) and 4 ahead in z.
			BoxCollider cable = Box("Cable", position + new Vector3(i == 0 ? -4f : 4f, 0.5f, 4f), new Vector3(1f, 1f, 6f), true, go.transform);
			// Layer 2 is Unity's built-in Ignore Raycast layer, so raycasts pass through the
			// cable.
			cable.gameObject.layer = 2;
			// This same collider is then the only entry in the generator's cableDeathTriggers.
			cable.gameObject.AddComponent<Level_PlayerDeathTrigger>();
			generator.cableDeathTriggers = new Collider[] { cable };
			generator.enabledAudio = Audio(go);
			generator.maxEffectAmount = 40;
		}
		// The switch sits at (0, 1, 38), the same point as the objective below, with on and off
		// clips of 0.5 s.
		Animation button = ArenaAnim(Obj("GeneratorSwitch", null, new Vector3(0f, 1f, 38f)), 0.5f, "switchOn", "switchOff");
		s.generatorsObjective = Objective<Level_Arena_DisableGeneratorsObjective>("Freeze the generators and switch them off", new Vector3(0f, 1f, 38f), new Vector3(3f, 2f, 3f));
		s.generatorsObjective.actionButton = hud.actionButton;
		s.generatorsObjective.generators = s.generators;
		// The objective gets the start cutscene here; it gets the radar cutscene at the end of the
		// radar block, once that cutscene exists.
		s.generatorsObjective.startCutscene = s.startCutscene;
		s.generatorsObjective.buttonAnimator = button;
		// GetClip looks clips up by the names ArenaAnim registered, so these strings must match
		// the ones passed to it.
		s.generatorsObjective.onClip = button.GetClip("switchOn");
		s.generatorsObjective.offClip = button.GetClip("switchOff");

		//Goliswath, waiting to be revealed, and the engine on his back that falls in his kill cutscene
		s.boss = Goliswath(s.level, room, new Vector3(0f, 0f, 65f), -Vector3.forward,
			new Vector3[] { new Vector3(-15f, 0f, 40f), new Vector3(15f, 0f, 40f) }, new Vector3(-20f, 0f, 60f));
		// Replaces the fall position that Goliswath creates at his spawn point (z = 65) with one
		// 10 units nearer the player's side, at z = 55.
		s.boss.engineFallPosition.position = new Vector3(0f, 0f, 55f);
		// Overrides the 2000 health that Goliswath sets.
		s.boss.healthScript.maxHealth = 1500;
		// The engine kill cutscene later finds this child by the name "Engine" and takes its
		// Rigidbody, so both the name and the component must stay.
		Obj("Engine", s.boss.transform, s.boss.transform.position + new Vector3(0f, 3f, 1f)).AddComponent<Rigidbody>();

		//the radar cutscene: outside, then inside the radar station; Goliswath jumps down, lands, his name shows
		Level_CutsceneCamera radarCam = ArenaCam("RadarCutsceneCamera", canvas, new Vector3(20f, 10f, 45f), 2.5f, "radarOutside", "radarInside");
		// A separate cutscene copy of Goliswath at the real one's spawn point; the real boss
		// object is linked to the radar cutscene on its own.
		GameObject fakeBoss = Obj("GoliswathCutscene", null, new Vector3(0f, 0f, 65f));
		// Jump and landed clips of 1.5 s each; the jump clip is then made the default.
		Animation fakeAnim = ArenaAnim(fakeBoss, 1.5f, "goliswathJump", "goliswathLanded");
		fakeAnim.clip = fakeAnim.GetClip("goliswathJump");
		// At 1.4 s, just before the 1.5 s jump clip ends, the clip calls PlayLandedAnimation on
		// the components of this object, and the landed component added below is one of them.
		fakeAnim.clip.AddEvent(new AnimationEvent { functionName = "PlayLandedAnimation", time = 1.4f });
		// EnableGUI fires 0.5 s into the landed clip. Animation events reach only the animated
		// object's components, so the GUI-animation component is added to this same object.
		fakeAnim.GetClip("goliswathLanded").AddEvent(new AnimationEvent { functionName = "EnableGUI", time = 0.5f });
		Level_Arena_GoliswathPlayLandedAnimation landed = fakeBoss.AddComponent<Level_Arena_GoliswathPlayLandedAnimation>();
		landed.fakeBossAnimator = fakeAnim;
		landed.landedClip = fakeAnim.GetClip("goliswathLanded");
		landed.landedParticles = Particles("LandedDust", fakeBoss.transform);
		landed.landedAudio = Audio(Obj("LandedAudio", fakeBoss.transform));
		s.radarCutscene = radarCam.gameObject.AddComponent<Level_Arena_DisableRadarCutscene>();
		// Gives the cutscene Goliswath's GUI component a link to the radar cutscene, since the
		// EnableGUI event arrives on the cutscene object and not on the camera.
		fakeBoss.AddComponent<Level_Arena_Goliswath_PlayGUIAnimation>().disableRadarCutscene = s.radarCutscene;
		s.radarCutscene.cutsceneCamera = radarCam;
		s.radarCutscene.cutsceneCameraAnimator = radarCam.animation;
		s.radarCutscene.cutsceneBossAnimator = fakeAnim;
		s.radarCutscene.outsideCameraClip = radarCam.animation.GetClip("radarOutside");
		s.radarCutscene.insideCameraClip = radarCam.animation.GetClip("radarInside");
		s.radarCutscene.mainCamListener = playerListener;
		s.radarCutscene.cutsceneCamListener = radarCam.GetComponent<AudioListener>();
		// The jump clip, which was made the cutscene animation's default above.
		s.radarCutscene.bossClip = fakeAnim.clip;
		s.radarCutscene.guiObject = Obj("GoliswathNameCard", canvas);
		// The real Goliswath object and controller, as opposed to the cutscene object.
		s.radarCutscene.swatBossObject = s.boss.gameObject;
		s.radarCutscene.bossController = s.boss;
		s.radarCutscene.room = room;
		s.radarCutscene.skipFillImage = skipFill;
		s.radarCutscene.skipText = skipText;
		s.radarCutscene.mainCam = player.camera;
		// A radar at (0, 12, 80) with a rotation component that the cutscene holds.
		s.radarCutscene.radarRotation = Obj("Radar", null, new Vector3(0f, 12f, 80f)).AddComponent<RoatateMe_Euler>();
		// Can only be set now, because the radar cutscene had to be built first.
		s.generatorsObjective.disableRadarCutscene = s.radarCutscene;

		//the choppers fly in as the radar cutscene ends (its inside clip's events); each can be boarded and takes off
		s.choppers = radarCam.gameObject.AddComponent<Level_Arena_ChopperSceneController>();
		// Each array is sized for two choppers, and ArenaChopper fills index i.
		s.choppers.flyInAnimators = new Animation[2];
		s.choppers.fakeChoppers = new GameObject[2];
		s.choppers.chopperControllers = new Chopper_Controller[2];
		s.choppers.dustParticles = new ParticleSystem[2];
		for(int i = 0; i < 2; i++)
		{
			// One event per chopper, at 0.5 s and 1.5 s, with intParameter telling which chopper;
			// both times fall inside the 2.5 s clip.
			radarCam.animation.GetClip("radarInside").AddEvent(new AnimationEvent { functionName = "SpawnChoppers", intParameter = i, time = 0.5f + i });
			// Pads at x = -14 and 14, z = 22. This call also fills s.takeOff[i] and
			// s.chopperHealth[i], which the engine blocks below read.
			ArenaChopper(s, i, new Vector3(i == 0 ? -14f : 14f, 0f, 22f), player, hud);
		}

		//the engine cutscene when the first chopper is boarded, the engine objective and its kill cutscene
		GameObject engineCam = Obj("EngineCutsceneCamera", null, new Vector3(0f, 8f, 45f));
		engineCam.AddComponent<AudioListener>();
		s.engineCutscene = engineCam.AddComponent<Level_Arena_GoliswathEngineCutscene>();
		// Unlike the cameras that ArenaCam makes, this one is not switched off when it is created.
		s.engineCutscene.cutsceneCamera = engineCam.AddComponent<Camera>();
		s.engineCutscene.goliswathController = s.boss;
		s.engineCutscene.skipFillImage = skipFill;
		s.engineCutscene.skipText = skipText;
		s.engineCutscene.actionButton = hud.actionButton;
		// Needs chopper 0 already built by the loop above, which is why the engine cutscene comes
		// after the choppers.
		s.engineCutscene.firstChopperCamera = s.chopperHealth[0].chopperCamera;
		s.engineCutscene.firstChopperListener = s.chopperHealth[0].chopperCamera.GetComponent<AudioListener>();
		// Gives the chopper scene controller a link to the engine cutscene.
		s.choppers.engineCutscene = s.engineCutscene;

		// The objective's marker is placed at chopper 0's position on its pad.
		s.engine = Objective<Level_Arena_GoliswathEngineObjective>("Shoot Goliswath's engine", s.takeOff[0].transform.position);
		// Uses Goliswath's own hit box rather than a separate box for the engine.
		s.engine.hitBox = s.boss.healthScript.hitBox;
		// Health 400, with the chase threshold at 200 (the value ArenaInput compares against to
		// switch reach) and a second threshold at 50.
		s.engine.maxHealth = 400;
		s.engine.goliswathChaseHealthThreshold = 200;
		s.engine.goliswathMoveToEngineDeathHealth = 50;
		s.engine.healthFrame = Image("EngineHealthFrame", canvas);
		s.engine.healthBar = Image("EngineHealthBar", s.engine.healthFrame.transform);
		s.engine.goliswathController = s.boss;
		s.engine.chopperTakeOff = s.takeOff[0];
		// One smoke stage, tied to health 200, the same value as the chase threshold.
		s.engine.damagedParticles = new Level_Arena_GoliswathEngineObjective.DamagedParticles[] {
			new Level_Arena_GoliswathEngineObjective.DamagedParticles { particles = Particles("EngineSmoke", s.boss.transform), health = 200 } };

		// Two cameras with no clips, so ArenaCam adds no Animation to them.
		Level_CutsceneCamera engineKillCam = ArenaCam("GoliswathKillCamera", canvas, new Vector3(12f, 6f, 45f));
		Level_CutsceneCamera engineFlyOutCam = ArenaCam("GoliswathFlyOutCamera", canvas, new Vector3(0f, 10f, 10f));
		s.engineKillCutscene = Obj("GoliswathKillCutscene").AddComponent<Level_Arena_GoliswathKillCutscene>();
		s.engineKillCutscene.cutsceneCamera = engineKillCam;
		s.engineKillCutscene.flyOutCamera = engineFlyOutCam;
		s.engineKillCutscene.enableEngineBodyDelay = 1f;
		s.engineKillCutscene.flyOutDelay = 2f;
		s.engineKillCutscene.cutsceneTime = 1.5f;
		s.engineKillCutscene.skipFillImage = skipFill;
		s.engineKillCutscene.skipText = skipText;
		// Needs the "Engine" child with its Rigidbody that was added under the boss above;
		// Transform.Find with a plain name searches only direct children.
		s.engineKillCutscene.engineBody = s.boss.transform.Find("Engine").GetComponent<Rigidbody>();
		s.engineKillCutscene.bossController = s.boss;
		// The wreck is made at Goliswath's spawn point with a Rigidbody on its mesh, then
		// deactivated so it stays hidden until the cutscene uses it.
		GameObject wreck = Obj("GoliswathWreck", null, s.boss.transform.position);
		s.engineKillCutscene.ragdollMesh = Obj("GoliswathMesh", wreck.transform).transform;
		s.engineKillCutscene.ragdollMesh.gameObject.AddComponent<Rigidbody>();
		wreck.SetActive(false);
		s.engineKillCutscene.ragdollObject = wreck;
		s.engineKillCutscene.flyOutChopperObject = Obj("FlyOutChopper", null, new Vector3(0f, 15f, 30f));
		// The animated child that Goliswath creates under his root; the wreck's child with the
		// same name is under another parent, so it is not matched.
		s.engineKillCutscene.bossMesh = s.boss.transform.Find("GoliswathMesh");
		s.engineKillCutscene.mainCam = player.camera;
		// Completes the engine ending by giving the engine objective its kill cutscene.
		s.engine.killCutscene = s.engineKillCutscene;

		//the kill cutscene of the other ending
		s.killCutscene = Obj("KillGoliswathCutscene").AddComponent<Level_Arena_KillGoliswathCutscene>();
		// Its cameras mirror the engine kill camera across x (-12 here against 12), with the
		// fly-out camera 2 units further along z.
		s.killCutscene.cutsceneCamera = ArenaCam("KillGoliswathCamera", canvas, new Vector3(-12f, 6f, 45f));
		s.killCutscene.flyOutCamera = ArenaCam("KillGoliswathFlyOutCamera", canvas, new Vector3(0f, 10f, 12f));
		s.killCutscene.cutsceneTime = 2f;
		s.killCutscene.skipFillImage = skipFill;
		s.killCutscene.skipText = skipText;
		s.killCutscene.bossController = s.boss;
		s.killCutscene.flyOutChopperObject = Obj("KillFlyOutChopper", null, new Vector3(0f, 15f, 32f));
		s.killCutscene.mainCam = player.camera;
		s.killObjective = Objective<Level_Arena_KillGoliswathObjective>("Kill Goliswath", new Vector3(0f, 0f, 50f));
		s.killObjective.bossHealth = s.boss.healthScript;
		s.killObjective.killCutscene = s.killCutscene;

		// The second objective depends on killGoliswathEnding. The manager's objectiveList and the
		// level's objectives point to the same array.
		s.level.manager.objectiveList = s.level.objectives = new Level_Objective[] { s.generatorsObjective, killGoliswathEnding ? (Level_Objective)s.killObjective : s.engine };
		return s;
	}

	// chopper i on its pad: the fake one that flies in, then the real one with its camera, minigun, take-off and health
	static void ArenaChopper(ArenaScene s, int i, Vector3 pad, PlayerRig player, Hud hud)
	{
		Transform canvas = hud.manager.transform;
		// The fly-in copy starts 20 above and 30 behind its pad in z.
		GameObject fake = Obj("FakeChopper" + i, null, pad + new Vector3(0f, 20f, -30f));
		s.choppers.fakeChoppers[i] = fake;
		// A 1-second fly-in clip, then made the default; fake.animation is the Animation that
		// ArenaAnim just added.
		s.choppers.flyInAnimators[i] = ArenaAnim(fake, 1f, "chopperFlyIn");
		s.choppers.flyInAnimators[i].clip = fake.animation.GetClip("chopperFlyIn");
		// Created without a parent and then moved onto the pad. This one dust system is shared by
		// the scene controller, the chopper's health and its take-off.
		ParticleSystem dust = s.choppers.dustParticles[i] = Particles("ChopperDust" + i, null);
		dust.transform.position = pad;

		GameObject root = Obj("PlayerChopper" + i, null, pad);
		// The root is on layer 2 (Ignore Raycast), so raycasts pass through its 7 by 3 by 7
		// trigger, which is centred 1.5 up.
		root.layer = 2;
		BoxCollider trigger = root.AddComponent<BoxCollider>();
		trigger.isTrigger = true;
		trigger.center = new Vector3(0f, 1.5f, 0f);
		trigger.size = new Vector3(7f, 3f, 7f);
		Rigidbody body = root.AddComponent<Rigidbody>();
		// Kinematic and without gravity, so the physics engine never moves the body; it moves only
		// when its transform is set.
		body.isKinematic = true;
		body.useGravity = false;
		GameObject cameraObject = Obj("ChopperCamera", root.transform, pad + new Vector3(0f, 2f, 1f));
		Camera camera = cameraObject.AddComponent<Camera>();
		// The camera starts switched off; it sits 2 above and 1 ahead of the pad.
		camera.enabled = false;
		AudioListener listener = cameraObject.AddComponent<AudioListener>();
		Chopper_Camera look = cameraObject.AddComponent<Chopper_Camera>();

		// The controller is stored at index i on the scene controller as well as here.
		Chopper_Controller controller = s.choppers.chopperControllers[i] = root.AddComponent<Chopper_Controller>();
		controller.getInHeli = Obj("ChopperOutside", root.transform, pad);
		controller.fpsHeli = Obj("ChopperCockpit", root.transform, pad);
		controller.chopperCamera = camera;
		controller.chopperListener = listener;
		controller.chopperCameraControllers = new Chopper_Camera[] { look };
		controller.playerObject = player.root;
		// The exit point is 5 units toward the centre line: +5 for the left chopper and -5 for the
		// right one, so x = -9 and x = 9.
		controller.exitPosition = Obj("ChopperExit", root.transform, pad + new Vector3(i == 0 ? 5f : -5f, 0f, 0f)).transform;
		// The minigun is a child of the chopper camera, offset right, down and ahead, so it turns
		// with the view.
		controller.minigun = ChopperMinigun<Chopper_Minigun>(Part("Minigun", cameraObject.transform, new Vector3(0.6f, -0.6f, 1.5f)).gameObject, camera,
			Image("MinigunFade", canvas), hud.crosshair, hud.enemyHealthBar);
		controller.fireButton = hud.fireButton.gameObject;
		controller.actionButton = hud.actionButton;
		// The player cannot leave a chopper once aboard.
		controller.canExitChopper = false;

		Level_Arena_PlayerChopperHealth health = s.chopperHealth[i] = root.AddComponent<Level_Arena_PlayerChopperHealth>();
		health.chopperBody = body;
		GameObject wreck = Obj("ChopperWreck", root.transform, pad);
		health.ragdoll = wreck;
		health.ragdollBody = wreck.AddComponent<Rigidbody>();
		// The hit box and the body collider have the same centre and the same 3 by 2 by 6 size.
		health.hitBox = Box("ChopperHitBox", pad + new Vector3(0f, 1.5f, 0f), new Vector3(3f, 2f, 6f), false, root.transform);
		health.chopperbodyCollider = Box("ChopperBody", pad + new Vector3(0f, 1.5f, 0f), new Vector3(3f, 2f, 6f), false, root.transform);
		health.meshObject = Obj("ChopperBodyMesh", root.transform, pad);
		health.chopperCamera = camera;
		health.deathCam = player.deathCamera;
		health.chopperFlyAudio = Audio(Obj("RotorAudio", root.transform));
		health.lowHealthLight = Obj("LowHealthLight", root.transform).AddComponent<Light>();
		health.lowHealthAudio = Audio(Obj("LowHealthAudio", root.transform));
		// One HUD frame per chopper, named with its index, holding the health bar, damage bar and
		// text.
		health.healthBarObjects = new GameObject[] { Obj("ChopperHealthFrame" + i, canvas) };
		health.healthBar = Image("ChopperHealthBar", health.healthBarObjects[0].transform);
		health.damageBar = Image("ChopperDamageBar", health.healthBarObjects[0].transform);
		health.curHealthText = Text("ChopperHealthText", health.healthBarObjects[0].transform);
		health.smokeParticles = new ParticleSystem[] { Particles("Smoke", root.transform) };
		health.explosionParticles = new ParticleSystem[] { Particles("Explosion", root.transform) };
		health.explosionAudio = Audio(Obj("ExplosionAudio", root.transform));
		health.dustParticles = dust;
		health.wastedText = hud.wastedText;

		Level_Arena_PlayerChopperTakeOff takeOff = s.takeOff[i] = root.AddComponent<Level_Arena_PlayerChopperTakeOff>();
		// The take-off target is 12 above and 8 ahead of the pad, made at the top level of the
		// scene rather than under the chopper.
		takeOff.target = Obj("TakeOffTarget" + i, null, pad + new Vector3(0f, 12f, 8f)).transform;
		takeOff.dustParticles = dust;
		takeOff.chopperHealth = health;
	}

	// ---- parts the Arena and Skytek scenes share ----

	// a legacy Animation with clips of one length
	public static Animation ArenaAnim(GameObject go, float length, params string[] clips)
	{
		Animation animation = go.AddComponent<Animation>();
		// Off, so nothing plays until a script starts a clip.
		animation.playAutomatically = false;
		foreach(string name in clips)
		{
			// Every clip gets the same length and is registered under its own name, which is the
			// key that GetClip uses later.
			animation.AddClip(Clip(name, length), name);
		}
		return animation;
	}

	// a cutscene camera (with its listener and fade plane), optionally with the camera clips that move it
	public static Level_CutsceneCamera ArenaCam(string name, Transform canvas, Vector3 position, float clipLength = 1f, params string[] clips)
	{
		GameObject go = Obj(name, null, position);
		go.AddComponent<Camera>().enabled = false;	//on only while its cutscene shows it
		go.AddComponent<AudioListener>();
		// With no clip names no Animation is added, so callers that look up clips on the camera
		// must pass at least one.
		if(clips.Length > 0)
		{
			ArenaAnim(go, clipLength, clips);
		}
		Level_CutsceneCamera cam = go.AddComponent<Level_CutsceneCamera>();
		// go.camera is the Camera added two lines above.
		cam.cam = go.camera;
		// The fade plane goes under the HUD canvas and takes the camera's name plus "Fade".
		cam.fadePlane = Image(name + "Fade", canvas);
		return cam;
	}

	// a chopper's minigun (the Arena's, Skytek's and the Observatory's) on gun (with its fire audio), aiming through the chopper camera, with its fade plane, crosshair and enemy health bar
	public static T ChopperMinigun<T>(GameObject gun, Camera camera, Image fadePlane, Image crosshair, Image enemyHealthBar) where T : Chopper_Minigun
	{
		// The gun's audio source is added before the minigun component.
		Audio(gun);
		T minigun = gun.AddComponent<T>();
		minigun.chopperCamera = camera;
		minigun.fadePlane = fadePlane;
		minigun.crosshair = crosshair;
		minigun.enemyHealthBar = enemyHealthBar;
		// Both masks clear the player's layer and layer 2 (Ignore Raycast) and keep all others.
		// For example, with playerLayer 8 they clear bits 8 and 2.
		minigun.visibilityLayers = ~(1 << playerLayer | 1 << 2);
		minigun.hitLayers = ~(1 << playerLayer | 1 << 2);
		// The muzzle is 1 unit along world forward from the gun, not along the gun's own facing.
		minigun.muzzle = Obj("Muzzle", gun.transform, gun.transform.position + Vector3.forward).transform;
		minigun.muzzleFlashStatic = MuzzleFlash("MuzzleFlashStatic", minigun.muzzle);
		minigun.muzzleFlashRotate = MuzzleFlash("MuzzleFlashRotate", minigun.muzzle);
		minigun.barrels = Obj("Barrels", gun.transform).transform;
		minigun.barrelRenderer = minigun.barrels.gameObject.AddComponent<MeshRenderer>();
		minigun.overheatParticles = Particles("OverheatSmoke", gun.transform);
		minigun.overheatColor = Color.red;
		// No hit particle sets are given.
		minigun.hitParticles = new Chopper_Minigun.HitParticles[0];
		minigun.mainClip = Sound("minigunLoop");
		minigun.endClip = Sound("minigunEnd");
		minigun.overheatClip = Sound("minigunOverheat");
		return minigun;
	}

	// The chopper's minigun as a player's fingers work it: a finger drags the chopper camera onto the nearest target in
	// view and another holds the fire button while it is on it. Only in the Chopper state (the minigun and Chopper_Camera read it).
	static bool s_chopperFinger, s_chopperFire;
	/// <summary>
	/// The aiming finger's screen position in pixels; it means something only while s_chopperFinger
	/// is true.
	/// </summary>
	static Vector2 s_chopperFingerPos;
	/// <summary>
	/// The last text printed for each key. Entries last for the whole run, so a key that reports
	/// the same text again prints nothing, even after a level is rebuilt.
	/// </summary>
	static System.Collections.Generic.Dictionary<string, string> s_reported = new System.Collections.Generic.Dictionary<string, string>();

	// prints what changed in a level object that the scripted player does not follow itself
	public static void Report(ScriptedPlayer player, string what, object value)
	{
		// value must not be null, since ToString is called on it.
		string text = value.ToString();
		string old;
		// Prints on the first report of a key or when its text changes. For example, "running",
		// "running", "frozen" prints twice.
		if(!s_reported.TryGetValue(what, out old) || old != text)
		{
			s_reported[what] = text;
			player.print(what + ": " + text);
		}
	}

	/// <summary>
	/// On each call, logs the enabled cameras and a completed objective. In the Chopper state it
	/// then aims the chopper camera with synthetic touches: finger 5 drags toward the nearest
	/// target, and is lifted and put back down when it would leave its screen box. Finger 6 holds
	/// the fire button while the camera points within 3 degrees of that target.
	/// </summary>
	public static void ChopperInput(ScriptedPlayer player)
	{
		//which camera the player looks through: the cutscenes, the chopper, the skydive, the death cameras
		string cameras = "";
		foreach(Camera camera in UnityEngine.Object.FindObjectsOfType<Camera>())
		{
			// The names of the enabled cameras, joined with commas; disabled cameras add nothing.
			cameras += camera.enabled ? (cameras.Length > 0 ? ", " : "") + camera.name : "";
		}
		Report(player, "view", cameras);
		Level_Manager manager = Level_Manager.Instance;
		// Report prints this once per objective text, however many calls see it complete.
		if(manager != null && manager.CurObjective != null && manager.CurObjective.Complete)
		{
			Report(player, "objective complete", manager.CurObjective.objectiveText);
		}
		Chopper_Camera view = null;
		foreach(Chopper_Camera c in UnityEngine.Object.FindObjectsOfType<Chopper_Camera>())
		{
			// The last enabled Chopper_Camera found wins; if none is enabled, view stays null.
			view = c.enabled ? c : view;
		}
		// A target is only sought when there is an enabled chopper camera, a manager and the
		// Chopper game state.
		Collider target = view != null && manager != null && manager.gameState == Level_Manager.GameState.Chopper ? ChopperTarget(view.transform.position) : null;
		if(target == null)
		{
			// The flag is cleared without sending an Ended touch, so the next aim starts with a
			// fresh Began.
			s_chopperFinger = false;
			return;
		}
		// f is the view's forward and d the unit direction to the centre of the target's bounds.
		Vector3 f = view.transform.forward, d = (target.bounds.center - view.transform.position).normalized;
		// The yaw error in degrees between the two headings on the ground plane, wrapped by
		// DeltaAngle into -180..180. For example, heading 170 against target heading -170 gives
		// 20, not -340.
		float yaw = Mathf.DeltaAngle(Mathf.Atan2(f.x, f.z) * Mathf.Rad2Deg, Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg);
		// The pitch error from the two elevation angles. Asin(-y) grows as a direction points
		// lower, so a target below the view gives a positive pitch.
		float pitch = (Mathf.Asin(-d.y) - Mathf.Asin(-f.y)) * Mathf.Rad2Deg;
		// Copies the real touches so the synthetic ones are added beside them.
		System.Collections.Generic.List<Touch> touches = new System.Collections.Generic.List<Touch>(Input.touches);
		// Each error is clamped to ±5 degrees, scaled by the screen size and divided by lookSpeed.
		// y is negated, so a target below moves the finger down. For example, width 1920, yaw 2
		// and lookSpeed 100 give 38.4 pixels.
		Vector2 move = new Vector2(Mathf.Clamp(yaw, -5f, 5f) * Screen.width, -Mathf.Clamp(pitch, -5f, 5f) * Screen.height) / view.lookSpeed;
		// The finger restarts when it is not down yet, or when the step would take it outside x
		// from 0 to 70% of the width or y from 45% to 100% of the height.
		if(!s_chopperFinger || s_chopperFingerPos.x + move.x < 0f || s_chopperFingerPos.x + move.x > Screen.width * 0.7f
			|| s_chopperFingerPos.y + move.y < Screen.height * 0.45f || s_chopperFingerPos.y + move.y > Screen.height)
		{
			// The finger restarts at 35% of the width and 70% of the height. If it was down, it is
			// lifted with Ended at this reset point now, and put down with Began on the next call,
			// because the flag flips each time.
			s_chopperFingerPos = new Vector2(Screen.width * 0.35f, Screen.height * 0.7f);
			touches.Add(new Touch { fingerId = 5, position = s_chopperFingerPos, phase = s_chopperFinger ? TouchPhase.Ended : TouchPhase.Began });
			s_chopperFinger = !s_chopperFinger;
		}
		else
		{
			// Otherwise the finger moves by the computed step and sends a Moved touch.
			s_chopperFingerPos += move;
			touches.Add(new Touch { fingerId = 5, position = s_chopperFingerPos, phase = TouchPhase.Moved });
		}
		//a second finger held on the fire button while the minigun is on the target
		bool fire = Vector3.Angle(f, d) < 3f;
		if(fire)
		{
			// The fire button is at 90% of the width and 20% of the height, held Stationary on
			// every call the aim stays within 3 degrees.
			touches.Add(new Touch { fingerId = 6, position = new Vector2(Screen.width * 0.9f, Screen.height * 0.2f), phase = TouchPhase.Stationary });
		}
		// The merged list, real touches first, is handed to Input.SetTouches.
		Input.SetTouches(touches.ToArray());
		// Prints only when the firing state changes.
		if(fire != s_chopperFire)
		{
			player.print(fire ? "minigun fires at " + target.name : "minigun stops");
			s_chopperFire = fire;
		}
	}

	// the nearest live enemy (or the Arena's engine) that the chopper can shoot at
	static Collider ChopperTarget(Vector3 from)
	{
		Collider nearest = null;
		// Only targets nearer than 150 units count, and best shrinks to each nearer target found.
		float best = 150f;
		// A null targetables list is treated as empty.
		foreach(ITargetable<Collider> target in Level_Manager.targetables ?? new System.Collections.Generic.List<ITargetable<Collider>>())
		{
			Collider collider = target.GetCollider();
			// Skips targets that are not targetable, have no collider or are inactive in the
			// hierarchy; distance is measured to the collider's bounds centre.
			if(target.GetIsTargetable() && collider != null && collider.gameObject.activeInHierarchy && Vector3.Distance(from, collider.bounds.center) < best)
			{
				best = Vector3.Distance(from, collider.bounds.center);
				nearest = collider;
			}
		}
		// Null when no target qualifies.
		return nearest;
	}
}
