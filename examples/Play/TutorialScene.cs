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
		tutorial.grannyObjective = Objective<Level_Tutorial_DefeatGrannyObjective>("Defeat Granny", new Vector3(0f, 1f, 24f));
		Level_Objective[] objectives = { ObjectiveTrigger("Meet the guards", new Vector3(0f, 1f, 10f), new Vector3(6f, 2f, 2f)), tutorial.grannyObjective };
		tutorial.level = Level(objectives, new Level_Room[0], new Vector3(0f, 0f, 2f));
		LevelScene level = tutorial.level;
		Text skipText;

		tutorial.health = TutorialHealth(level.player, tutorial.grannyObjective);

		//the guards at the player's side, and Granny: in no room, nothing spawns her health, so she cannot be beaten; the fight ends when the player falls
		Audio_BigBoss_TauntController grannySpeech = BossTaunts(level.hud.manager.transform);
		tutorial.allies = new Player_Tutorial_GuardController[] { TutorialGuard(level.player, grannySpeech, new Vector3(-2f, 0f, 6f)), TutorialGuard(level.player, grannySpeech, new Vector3(2f, 0f, 6f)) };
		tutorial.granny = Granny(null, new Vector3(0f, 0f, 40f), Vector3.back, tutorial.allies);

		//Granny's arrival: she walks up while the cutscene camera watches her, then the guards gather near her
		Level_Tutorial_GrannyCutscene intro = tutorial.grannyCutscene = Obj("GrannyCutscene").AddComponent<Level_Tutorial_GrannyCutscene>();
		tutorial.grannyObjective.grannyCutscene = intro;
		intro.grannyObject = tutorial.granny.gameObject;
		intro.grannyAgent = tutorial.granny.GetComponent<NavMeshAgent>();
		intro.grannyStartPos = Obj("GrannyStartPos", null, new Vector3(0f, 0f, 40f)).transform;
		intro.grannyStartPos.rotation = Quaternion.Euler(0f, 180f, 0f);
		intro.grannyEndPos = Obj("GrannyEndPos", null, new Vector3(0f, 0f, 30f)).transform;
		intro.followerTransforms = new Transform[] { tutorial.allies[0].transform, tutorial.allies[1].transform };
		intro.cutsceneCamera = CutsceneCamera("GrannyCutsceneCamera", new Vector3(4f, 2f, 26f));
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
		end.cutsceneCamera = CutsceneCamera("EndCutsceneCamera", end.cameraPosition.position);
		end.cutsceneCameraListener = end.cutsceneCamera.GetComponent<AudioListener>();
		end.mainCam = level.player.camera;
		end.mainCameraListener = level.player.root.GetComponent<AudioListener>();
		end.cutsceneTime = 8f;
		end.skipFillImage = SkipImage(level.hud, out skipText);
		end.skipText = skipText;
		return tutorial;
	}

	// The player's tutorial health beside his Player_Health, on the same HUD: Granny's blows and bullets go to it, and his fall completes the objective.
	public static Player_Tutorial_Health TutorialHealth(PlayerRig player, Level_Tutorial_DefeatGrannyObjective objective)
	{
		Player_Tutorial_Health health = player.root.AddComponent<Player_Tutorial_Health>();
		health.ragdoll = player.health.ragdoll;
		health.controller = player.health.controller;
		health.grannyObjective = objective;
		health.healthBar = player.health.healthBar;
		health.damageBar = player.health.damageBar;
		health.curHealthText = player.health.curHealthText;
		health.lowHealthSprite = player.health.lowHealthSprite;
		health.lowHealthAudio = player.health.lowHealthAudio;
		health.hitIndicator = player.health.hitIndicator;
		return health;
	}
}
