/*
 * Plays Oldtown through its objectives, from the skydive at the start to the boarding at the end.
 * Load writes a save with the wanted objectiveID and four cleared-sector flags, all false, through
 * GameTest.LoadLevelAt, and takes the built scene from Scenes.oldtown. Rooms are cleared with
 * SetRoomCleared, and the action button is pressed through Engine.Click, so each test reaches its
 * cutscene without fighting. Most tests end by checking that control returns to play and that
 * nothing threw.
 */
using UnityEngine;
using Xunit;

public class OldtownTests : GameTest
{
	// Loads Oldtown at its build index, resumed at the given objective through a save as the game writes it.
	OldtownScene Load(int objective = 0)
	{
		// Objective 0 writes no save, so a fresh start plays the crash cutscene; a resumed start
		// has no room cleared.
		LoadLevelAt(4, objective > 0 ? new SaveData { objectiveID = objective, clearedSectorIDs = new bool[4] } : null);
		return Scenes.oldtown;
	}

	[Fact]
	public void SeagullCrashThenTheSteeredSkydiveCatchesTheParachute()
	{
		OldtownScene s = Load();
		Assert.True(s.crashCutscene.IsPlaying);
		Assert.Equal(Level_Manager.GameState.Cutscene, s.level.manager.gameState);
		Engine.Run(2f);
		Assert.True(s.fallChopper.gameObject.activeSelf);
		Assert.False(s.crashCutscene.seagullObject.activeSelf);
		Assert.NotNull(s.seagulls[0].flyAudio.clip);

		// The scripted player steers the skydive for 14 seconds with the level's extra input,
		// catching the parachute.
		new ScriptedPlayer { print = line => { }, extraInput = Scenes.OldtownInput }.Play(0, 99, 14f);

		Assert.Empty(Engine.exceptions);
		Assert.True(s.seagull.gameObject.activeSelf);
		Assert.True(s.fall.paraObject.activeSelf);
		Assert.True(s.level.objectives[0].Complete);
		Assert.Same(s.level.objectives[1], s.level.manager.CurObjective);
	}

	[Fact]
	public void SkydiverHittingTheSeagullDiesAndFallsAgain()
	{
		OldtownScene s = Load();
		// Left unsteered for nine seconds, the skydiver meets the seagull: game over with the
		// death camera.
		Engine.Run(9f);

		Assert.False(s.seagull.gameObject.activeSelf);
		Assert.Equal(Level_Manager.GameState.GameOver, s.level.manager.gameState);
		Assert.True(s.fall.deathCamera.gameObject.activeSelf);

		// Six seconds later the fall restarts above y 300.
		Engine.Run(6f);

		Assert.Empty(Engine.exceptions);
		Assert.Equal(Level_Manager.GameState.Cutscene, s.level.manager.gameState);
		Assert.True(s.seagull.gameObject.activeSelf);
		Assert.True(s.fall.playerObject.activeSelf);
		Assert.True(s.fall.fallCamera.enabled);
		Assert.True(s.fall.playerObject.transform.position.y > 300f);
		// The distance text shows whole units to the bag, cut down by the int cast: 312.7 shows as
		// 312.
		Assert.Equal(((int)Vector3.Distance(s.fall.playerObject.transform.position, s.fall.paraBag.position)).ToString(), s.fall.distanceText.text);
	}

	[Fact]
	public void LandingCutsceneAfterTheParachuteHandsControlBack()
	{
		OldtownScene s = Load();
		Engine.Run(5f);
		// Placing the faller on the parachute bag five seconds in starts the landing cutscene
		// within 3.5 seconds.
		s.fall.playerObject.transform.position = s.paraBag.transform.position;
		Engine.Run(3.5f);
		Assert.True(s.landingCutscene.IsPlaying);
		Assert.True(s.landingCutscene.cutsceneCamera.cam.enabled);

		Engine.Run(6f);

		Assert.Empty(Engine.exceptions);
		Assert.True(s.landingCutscene.CutsceneFinished);
		Assert.False(s.landingCutscene.skydiverObject.activeSelf);
		Assert.Equal(Level_Manager.GameState.Play, s.level.manager.gameState);
		Assert.True(TP_Camera.Instance.cam.enabled);
	}

	[Fact]
	public void ReachingTheChopperOnceItsGuardsAreDownPlaysTheOutOfGasCutscene()
	{
		OldtownScene s = Load(1);
		// At z 50 nothing happens while room 0 still has enemies; once it is cleared, the cutscene
		// starts within 1.5 seconds.
		Walk(s.level, new Vector3(0f, 0f, 50f));
		Engine.Run(1f);
		Assert.False(s.outOfGasCutscene.IsPlaying);

		s.level.manager.SetRoomCleared(s.level.rooms[0]);
		Engine.Run(1.5f);
		Assert.True(s.outOfGasCutscene.IsPlaying);
		Assert.Equal("outOfGas", s.outOfGasCutscene.voiceAudio.clip.name);

		Engine.Run(4f);

		Assert.Empty(Engine.exceptions);
		Assert.Equal(Level_Manager.GameState.Play, s.level.manager.gameState);
		Assert.Same(s.jerryCans, s.level.manager.CurObjective);
		Assert.True(s.jerryCans.jerryCans[2].gameObject.activeSelf);
	}

	[Fact]
	public void JerryCansArePickedUpWithTheActionButton()
	{
		OldtownScene s = Load(2);
		foreach(Level_Oldtown_JerryCan can in s.jerryCans.jerryCans)
		{
			// One unit below each can, the action button collects it; the last can completes the
			// objective and makes the cart current.
			Walk(s.level, can.transform.position - Vector3.up);
			Engine.Click(s.level.hud.actionButton.button);
			Engine.Step();
			Assert.True(can.Collected);
		}

		Assert.Empty(Engine.exceptions);
		Assert.True(s.jerryCans.Complete);
		Assert.Same(s.cart, s.level.manager.CurObjective);
	}

	[Fact]
	public void PushedCartAndClearedGasStationPlayTheKeysCutscene()
	{
		OldtownScene s = Load(3);
		// z 106.5 is the cart; four seconds run its animation past its end (normalizedTime above
		// 1), and room 1 has enemies.
		Walk(s.level, new Vector3(0f, 0f, 106.5f));
		Engine.Run(4f);
		Assert.True(s.cart.jerryCans[0].activeSelf);
		Assert.True(s.cart.cartAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1f);
		Assert.True(s.level.rooms[1].EnemyList.Count > 0);

		// Clearing room 1 plays the keys cutscene, which hides the cart's cans and opens the ghost
		// house door.
		s.level.manager.SetRoomCleared(s.level.rooms[1]);
		Engine.Run(8f);

		Assert.Empty(Engine.exceptions);
		Assert.True(s.keysCutscene.CutsceneFinished);
		Assert.False(s.cart.jerryCans[0].activeSelf);
		Assert.True(s.cart.ghostHouseDoorAnimator.GetBool("open"));
		Assert.Equal("notEnough", s.keysCutscene.voiceAudio.clip.name);
		Assert.Equal(Level_Manager.GameState.Play, s.level.manager.gameState);
		Assert.Same(s.keys, s.level.manager.CurObjective);
	}

	[Fact]
	public void GhostHouseClearedOpensTheKeysWhileADroneTakesTheFollowerThenTheHotRide()
	{
		OldtownScene s = Load(4);
		// At the key, z 154, the action button stays hidden while room 2 is not cleared.
		Walk(s.level, new Vector3(0f, 0f, 154f));
		Assert.False(s.level.hud.actionButton.button.gameObject.activeSelf);

		s.level.manager.SetRoomCleared(s.level.rooms[2]);
		Engine.Run(1f);
		Assert.True(s.droneCutscene.IsPlaying);
		Engine.Run(6f);
		Assert.False(s.follower.gameObject.activeSelf);
		Assert.Same(s.droneCutscene.droneArm, s.droneCutscene.playerFollowerCutscene.transform.parent);
		Assert.Equal(Level_Manager.GameState.Play, s.level.manager.gameState);
		// Stepping away and back enters the trigger again, now with the room cleared.
		Walk(s.level, new Vector3(0f, 0f, 150f));
		Walk(s.level, new Vector3(0f, 0f, 154f));
		Engine.Click(s.level.hud.actionButton.button);
		Engine.Step();
		Assert.True(s.keys.Complete);
		Assert.False(s.keys.keyObject.activeSelf);
		Engine.Run(8f);	//the boss chopper's fly-in that the next objective starts

		// z 128 is where the hot ride starts with the action button.
		Walk(s.level, new Vector3(0f, 0f, 128f));
		Engine.Click(s.level.hud.actionButton.button);
		Engine.Step();
		Assert.Equal(Level_Manager.GameState.Chopper, s.level.manager.gameState);
		Assert.True(s.hotRide.cartCam.enabled);

		// Nine seconds bring the ride to its end and hand the camera back to TP_Camera.
		Engine.Run(9f);

		Assert.Empty(Engine.exceptions);
		Assert.Equal(Level_Manager.GameState.Play, s.level.manager.gameState);
		Assert.False(s.hotRide.cartCam.enabled);
		Assert.True(TP_Camera.Instance.enabled && TP_Camera.Instance.cam.enabled);
	}

	[Fact]
	public void GhostHouseClearedBeforeTheKeysObjectiveHoldsTheKeysUntilItIsClearedAgain()
	{
		OldtownScene s = Load(3);
		// Room 2 is cleared before the keys objective is current, and that clearing does not
		// count: at the key, the button stays hidden and the drone cutscene has not run.
		s.level.manager.SetRoomCleared(s.level.rooms[2]);
		Walk(s.level, new Vector3(0f, 0f, 106.5f));
		Engine.Run(4f);
		s.level.manager.SetRoomCleared(s.level.rooms[1]);
		Engine.Run(8f);
		Assert.Same(s.keys, s.level.manager.CurObjective);

		Walk(s.level, new Vector3(0f, 0f, 154f));

		Assert.False(s.level.hud.actionButton.button.gameObject.activeSelf);
		Assert.False(s.droneCutscene.CutsceneFinished);
	}

	[Fact]
	public void TheDroneCutsceneSkippedByAHeldTouchTakesTheDroneAndTheFollowerAway()
	{
		OldtownScene s = Load(4);
		Walk(s.level, new Vector3(0f, 0f, 154f));
		s.level.manager.SetRoomCleared(s.level.rooms[2]);
		Engine.Run(1f);
		Assert.True(s.droneCutscene.IsPlaying);

		// A touch held for 1.1 seconds skips the drone cutscene, hiding the drone and the
		// follower.
		Input.SetTouches(Finger(0, 300f, 200f, TouchPhase.Began));
		Engine.Step();
		Input.SetTouches(Finger(0, 300f, 200f, TouchPhase.Stationary));
		Engine.Run(1.1f);

		Assert.True(s.droneCutscene.CutsceneFinished);
		Assert.False(s.droneCutscene.drone.activeSelf);
		Assert.False(s.droneCutscene.playerFollowerCutscene.activeSelf);
		Assert.Equal(Level_Manager.GameState.Play, s.level.manager.gameState);
	}

	[Fact]
	public void BossChopperFliesInWithItsGUIAndShootingItsGunnersPlaysTheKillCutscene()
	{
		// Load(5) starts the boss fly-in; while its GUI shows, time is stopped at a scale of 0,
		// and six seconds later play resumes.
		OldtownScene s = Load(5);
		Engine.Run(1.5f);
		Assert.True(s.boss.flyInCutscene.IsPlaying);
		Engine.Run(0.5f);
		Assert.True(s.boss.flyInCutscene.guiObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);

		Engine.Run(6f);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(Level_Manager.GameState.Play, s.level.manager.gameState);
		Assert.True(s.boss.hoverStates[0].targetable.GetIsTargetable());

		// Each gunner takes 100 damage, three seconds apart; the second starts the kill cutscene
		// and makes boarding current.
		s.boss.hoverStates[0].targetable.SetDamage(100, true);
		Engine.Run(3f);
		s.boss.hoverStates[1].targetable.SetDamage(100, true);
		Engine.Run(1.5f);
		Assert.True(s.killBossCutscene.IsPlaying);
		Assert.Same(s.boardChopper, s.level.manager.CurObjective);

		Engine.Run(6f);

		Assert.Empty(Engine.exceptions);
		Assert.True(s.killBossCutscene.CutsceneFinished);
		Assert.Equal(Level_Manager.GameState.Play, s.level.manager.gameState);
		Assert.True(TP_Camera.Instance.cam.enabled);
	}

	[Fact]
	public void BoardingTheChopperPlaysTheEndCutsceneAndLoadsTheNextLevel()
	{
		OldtownScene s = Load(6);
		int level = Application.loadedLevel;
		// z 53 is the boarding point, which hides the player and starts the end cutscene.
		Walk(s.level, new Vector3(0f, 0f, 53f));
		Engine.Run(1f);
		Assert.True(s.endCutscene.IsPlaying);
		Assert.False(s.level.player.root.activeSelf);

		Engine.Run(6f);

		Assert.Empty(Engine.exceptions);
		Assert.True(Application.loadedLevel > level);
	}
}
