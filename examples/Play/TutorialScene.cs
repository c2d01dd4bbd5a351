// The Tutorial level's scenes, built in code from its own scripts as its scene files would hold them.
using System;
using UnityEngine;
using UnityEngine.UI;

public class TutorialScene
{
	public LevelScene level;
	public Player_Tutorial_Health health;
	public Player_Tutorial_GuardController[] allies;
	public Enemy_Tutorial_GrannyController granny;
	public Level_Tutorial_DefeatGrannyObjective grannyObjective;
	public Level_Tutorial_GrannyCutscene grannyCutscene;
	public Level_Tutorial_EndCutscene endCutscene;
}

public static partial class Scenes
{
	public static Action[] TutorialScenes()
	{
		return new Action[] { () => Tutorial() };
	}

	// The tutorial: the player meets his guards, Granny arrives in her cutscene, beats them and him, and flies off in her chopper.
	public static TutorialScene Tutorial()
	{
		TutorialScene tutorial = new TutorialScene();
		tutorial.grannyObjective = Obj("Objective: Defeat Granny", null, new Vector3(0f, 1f, 24f)).AddComponent<Level_Tutorial_DefeatGrannyObjective>();
		tutorial.grannyObjective.objectiveText = "Defeat Granny";
		Level_Objective[] objectives = { ObjectiveTrigger("Meet the guards", new Vector3(0f, 1f, 10f), new Vector3(6f, 2f, 2f)), tutorial.grannyObjective };
		tutorial.level = Level(objectives, new Level_Room[0], new Vector3(0f, 0f, 2f));
		LevelScene level = tutorial.level;
		Text skipText;

		//the player's tutorial health: Granny's blows end the fight
		Player_Health playerHealth = level.player.health;
		tutorial.health = level.player.root.AddComponent<Player_Tutorial_Health>();
		tutorial.health.ragdoll = playerHealth.ragdoll;
		tutorial.health.controller = playerHealth.controller;
		tutorial.health.grannyObjective = tutorial.grannyObjective;
		tutorial.health.healthBar = playerHealth.healthBar;
		tutorial.health.damageBar = playerHealth.damageBar;
		tutorial.health.curHealthText = playerHealth.curHealthText;
		tutorial.health.lowHealthSprite = playerHealth.lowHealthSprite;
		tutorial.health.lowHealthAudio = playerHealth.lowHealthAudio;
		tutorial.health.hitIndicator = playerHealth.hitIndicator;

		//the guards at the player's side, and Granny with her story taunts
		Audio_BigBoss_TauntController grannySpeech = Obj("GrannySpeech").AddComponent<Audio_BigBoss_TauntController>();
		grannySpeech.tauntAudio = Audio(grannySpeech.gameObject, 3f);
		grannySpeech.bossGUI = Image("GrannyPortrait", level.hud.manager.transform);
		grannySpeech.noClips = grannySpeech.youCannotClips = grannySpeech.storyClips = new AudioClip[] { new AudioClip { name = "grannyStory", length = 3f } };
		tutorial.allies = new Player_Tutorial_GuardController[2];
		Enemy_Health_Base[] allyHealth = new Enemy_Health_Base[tutorial.allies.Length];
		for(int i = 0; i < tutorial.allies.Length; i++)
		{
			Player_Tutorial_GuardController ally = HumanEnemy<Player_Tutorial_GuardController, Enemy_Health_Base>("AllyGuard", EnemyGun.Pistol);
			//the guards at his side take no status effects
			ally.healthScript.frozenStatusEffect = null;
			ally.healthScript.corrodedStatusEffect = null;
			ally.healthScript.shockedStatusEffect = null;
			ally.statusEffects = null;
			((Enemy_Weapon_Pistol)ally.weapon).projectilePrefab.GetComponent<Enemy_Projectile_Base>().collisionLayers = ~(1 << playerLayer | 1 << enemyLayer | 1 << ragdollLayer | 1 << 2);
			ally = ((GameObject)UnityEngine.Object.Instantiate(ally.gameObject, new Vector3(i == 0 ? -2f : 2f, 0f, 6f), Quaternion.identity)).GetComponent<Player_Tutorial_GuardController>();
			ally.tag = "Player";
			ally.gameObject.layer = playerLayer;
			ally.playerTransform = level.player.root.transform;
			ally.bossSpeech = grannySpeech;
			ally.cheerVoiceClips = ally.panicVoiceClips = ally.hitVoiceClips = ally.playerSpottedClips = new AudioClip[] { new AudioClip { name = "allyVoice" } };
			tutorial.allies[i] = ally;
			allyHealth[i] = ally.healthScript;
		}
		tutorial.granny = TutorialGranny(new Vector3(0f, 0f, 40f), allyHealth);
		foreach(Player_Tutorial_GuardController ally in tutorial.allies)
		{
			ally.grannyTransform = tutorial.granny.transform;
		}

		//Granny's arrival: she walks up while the cutscene camera watches her, then the guards gather near her
		Level_Tutorial_GrannyCutscene intro = tutorial.grannyCutscene = Obj("GrannyCutscene").AddComponent<Level_Tutorial_GrannyCutscene>();
		tutorial.grannyObjective.grannyCutscene = intro;
		intro.grannyObject = tutorial.granny.gameObject;
		intro.grannyAgent = tutorial.granny.GetComponent<NavMeshAgent>();
		intro.grannyStartPos = Obj("GrannyStartPos", null, new Vector3(0f, 0f, 40f)).transform;
		intro.grannyStartPos.rotation = Quaternion.Euler(0f, 180f, 0f);
		intro.grannyEndPos = Obj("GrannyEndPos", null, new Vector3(0f, 0f, 30f)).transform;
		intro.followerTransforms = new Transform[] { tutorial.allies[0].transform, tutorial.allies[1].transform };
		intro.cutsceneCamera = CutsceneCamera("GrannyCutsceneCamera", level.hud, new Vector3(4f, 2f, 26f));
		intro.cutsceneCamListener = intro.cutsceneCamera.GetComponent<AudioListener>();
		intro.mainCam = level.player.camera;
		intro.mainCamListener = level.player.root.GetComponent<AudioListener>();
		intro.guiObject = Obj("GrannyHint", level.hud.manager.transform);
		intro.skipFillImage = SkipImage(level.hud, out skipText);
		intro.skipText = skipText;

		//the end: Granny walks to her chopper, which takes off
		Level_Tutorial_EndCutscene end = tutorial.endCutscene = Obj("EndCutscene").AddComponent<Level_Tutorial_EndCutscene>();
		tutorial.grannyObjective.endCutscene = end;
		end.grannyAgent = intro.grannyAgent;
		end.playerStartPos = Obj("EndStartPos", null, new Vector3(0f, 0f, 32f)).transform;
		end.playerEndPos = Obj("EndEndPos", null, new Vector3(8f, 0f, 42f)).transform;
		GameObject chopper = Obj("GrannyChopper", null, new Vector3(10f, 0f, 45f));
		end.chopperAnimator = chopper.AddComponent<Animation>();
		end.chopperAnimator.clip = Clip("takeOff", 3f);
		end.chopperAnimator.AddClip(end.chopperAnimator.clip, "takeOff");
		end.chopperAnimator.playAutomatically = false;
		end.chopperRotors = new RoatateMe_Euler[] { Obj("MainRotor", chopper.transform, new Vector3(10f, 3f, 45f)).AddComponent<RoatateMe_Euler>(), Obj("TailRotor", chopper.transform, new Vector3(10f, 2f, 50f)).AddComponent<RoatateMe_Euler>() };
		end.chopperRotors[0].enabled = end.chopperRotors[1].enabled = false;
		end.chopperParticles = Obj("RotorDust", chopper.transform).AddComponent<ParticleSystem>();
		end.chopperAudio = Audio(chopper, 5f);
		end.cameraPosition = Obj("EndCameraPos", null, new Vector3(0f, 3f, 34f)).transform;
		end.cameraLookTarget = chopper.transform;
		end.cutsceneCamera = CutsceneCamera("EndCutsceneCamera", level.hud, end.cameraPosition.position);
		end.cutsceneCameraListener = end.cutsceneCamera.GetComponent<AudioListener>();
		end.mainCam = level.player.camera;
		end.mainCameraListener = level.player.root.GetComponent<AudioListener>();
		end.cutsceneTime = 8f;
		end.skipFillImage = SkipImage(level.hud, out skipText);
		end.skipText = skipText;
		return tutorial;
	}

	// stand-in until the bosses' Granny (B7) lands
	static Enemy_Tutorial_GrannyController TutorialGranny(Vector3 position, Enemy_Health_Base[] allies)
	{
		Enemy_Tutorial_GrannyController granny = HumanEnemy<Enemy_Tutorial_GrannyController, Enemy_Health_Base>("Granny", EnemyGun.None);
		granny.enemyList = allies;
		granny.meleeHitAudio = Audio(Obj("Cane", granny.transform));
		granny.meleeHitClips = granny.hitVoiceClips = granny.cheerVoiceClips = new AudioClip[] { new AudioClip { name = "granny" } };
		granny.headLook = granny.gameObject.AddComponent<HeadLookController>();
		GameObject bullet = Engine.CreatePrefab("GrannyBullet");
		bullet.AddComponent<Rigidbody>().useGravity = false;
		Enemy_Tutorial_GrannyPistolProjectile projectile = bullet.AddComponent<Enemy_Tutorial_GrannyPistolProjectile>();
		projectile.collisionLayers = ~(1 << enemyLayer | 1 << ragdollLayer | 1 << 2);
		projectile.speed = 40f;
		projectile.damage = 5;
		GameObject pistol = Obj("GrannyPistol", granny.transform, new Vector3(0.3f, 1.4f, 0.5f));
		Audio(pistol, 0.2f);
		Enemy_Tutorial_GrannyWeaponPistol weapon = pistol.AddComponent<Enemy_Tutorial_GrannyWeaponPistol>();
		weapon.projectilePrefab = bullet;
		weapon.enemyHealthList = new System.Collections.Generic.List<Enemy_Health_Base>(allies);
		weapon.fireRatePerMinute = 120;
		weapon.animationType = Enemy_Animator_Base.FireAnimationType.OneHand;
		weapon.muzzle = Obj("Muzzle", pistol.transform, new Vector3(0.3f, 1.4f, 0.8f)).transform;
		weapon.rotateMuzzleFlash = Obj("FlashRotate", weapon.muzzle).transform;
		weapon.rotateMuzzleFlash.gameObject.AddComponent<MeshRenderer>();
		weapon.scaleMuzzleFlash = Obj("FlashScale", weapon.muzzle).transform;
		weapon.scaleMuzzleFlash.gameObject.AddComponent<MeshRenderer>();
		granny.weapon = weapon;
		return ((GameObject)UnityEngine.Object.Instantiate(granny.gameObject, position, Quaternion.identity)).GetComponent<Enemy_Tutorial_GrannyController>();
	}
}
