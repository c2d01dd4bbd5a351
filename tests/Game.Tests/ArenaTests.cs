/*
 * Tests that play the Arena level from start to finish. Each test loads the Arena through the
 * level select and keeps the ArenaScene its builder creates. It then lets one scripted player,
 * using the Arena's extra input, play until a condition on the game state or on the scene's
 * objects holds, and finally checks the scene. Read in order, the tests follow the level's course:
 * the intro cutscene, the generators, the radar cutscene, the choppers, the engine, the chopper's
 * health and death, and the two endings that load the next level.
 */
using System;
using UnityEngine;
using Xunit;

public class ArenaTests : GameTest
{
	/// <summary>
	/// xUnit creates a new test class for each test, so this player is fresh per test but shared by
	/// every PlayUntil within one test.
	/// </summary>
	readonly ScriptedPlayer m_player = new ScriptedPlayer { print = line => { }, extraInput = Scenes.ArenaInput };
	/// <summary>
	/// Assigned only when the engine runs the builder registered in Load, not before.
	/// </summary>
	ArenaScene m_arena;

	// the Arena at its build index, loaded through the menu's level select (all weapons, the icegun current)
	int Load(bool killGoliswathEnding = false)
	{
		// The Arena's builder is registered at the build index looked up for entry 6 after
		// RegisterLevels. SelectLevel(6) then picks that same entry, so the level that loads is
		// built by the lambda that fills m_arena.
		Scenes.RegisterLevels();
		int index = Scenes.firstLevelIndex[6];
		Engine.RegisterLevel(index, () => m_arena = Scenes.Arena(killGoliswathEnding));
		SelectLevel(6);
		// Returned so the endings can check that Application.loadedLevel moves on to this index +
		// 1.
		return index;
	}

	// the scripted player (with the Arena's input) plays until done
	void PlayUntil(Func<bool> done, float seconds = 90f)
	{
		// seconds is the play-time budget; it is 90 by default, and tests pass 10, 20 or 120.
		PlayUntil(m_player, done, seconds);
	}

	bool State(Level_Manager.GameState state)
	{
		return Level_Manager.Instance.gameState == state;
	}

	[Fact]
	public void TheIntroCutscenePlaysOverThePracticeTargetsAndHandsBackControl()
	{
		Load();
		Assert.True(State(Level_Manager.GameState.Cutscene));
		PlayUntil(() => State(Level_Manager.GameState.Play), 10f);

		Assert.True(m_arena.startCutscene.CutsceneFinished);
		Assert.True(m_arena.level.player.camera.cam.enabled);
		// Each practice target must still be at health 1 once the cutscene hands back control.
		Assert.All(m_arena.targets, target => Assert.Equal(1, target.GetCurHealth()));
	}

	[Fact]
	public void TheFrozenGeneratorsSwitchedOffStartTheRadarCutscene()
	{
		Load();
		PlayUntil(() => m_arena.generatorsObjective.Complete);

		Assert.All(m_arena.generators, generator => Assert.False(generator.enabled));
		// Only the first cable death trigger of each generator is checked.
		Assert.All(m_arena.generators, generator => Assert.False(generator.cableDeathTriggers[0].gameObject.activeSelf));
		Assert.Same(m_arena.engine, Level_Manager.Instance.CurObjective);
		Assert.True(State(Level_Manager.GameState.Cutscene));
	}

	[Fact]
	public void TheRadarCutsceneRevealsGoliswath()
	{
		Load();
		PlayUntil(() => m_arena.radarCutscene.CutsceneFinished && State(Level_Manager.GameState.Play));

		Assert.True(m_arena.boss.gameObject.activeSelf);
		Assert.True(m_arena.boss.healthScript.GetIsTargetable());
		Assert.False(m_arena.radarCutscene.guiObject.activeSelf);
		// After the radar cutscene, time runs at normal speed and the radar has stopped turning
		// (speed 0 to three decimals).
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0.0, m_arena.radarCutscene.radarRotation.speed, 3);
		Assert.Same(m_arena.radarCutscene.room, Level_Manager.Instance.CurrentRoom);
	}

	[Fact]
	public void TheChoppersFlyInAndLandOnTheirPads()
	{
		Load();
		PlayUntil(() => Array.TrueForAll(m_arena.choppers.chopperControllers, chopper => chopper.gameObject.activeSelf));

		Assert.All(m_arena.choppers.fakeChoppers, fake => Assert.False(fake.activeSelf));
		Assert.All(m_arena.choppers.dustParticles, dust => Assert.True(dust.isPlaying));
	}

	[Fact]
	public void TheBoardedChopperTakesOffAndItsMinigunHitsTheEngine()
	{
		Load();
		// An engine health of 300 or below is the test's sign that the minigun has hit the engine;
		// the heal test reuses this same condition.
		PlayUntil(() => State(Level_Manager.GameState.Chopper) && m_arena.engine.CurHealth <= 300);

		Assert.True(m_arena.choppers.chopperControllers[0].InChopper);
		Assert.False(m_arena.level.player.root.activeSelf);
		Assert.True(m_arena.engineCutscene.CutsceneFinished);
		// A first take-off height above 5 counts as airborne, and below 0.5 (as in the later
		// tests) counts as landed.
		Assert.True(m_arena.takeOff[0].transform.position.y > 5f);
	}

	[Fact]
	public void TheShotEngineSendsGoliswathChasingAndTheChopperLands()
	{
		Load();
		PlayUntil(() => m_arena.engine.CurHealth <= m_arena.engine.goliswathChaseHealthThreshold && State(Level_Manager.GameState.Play));

		Assert.False(m_arena.choppers.chopperControllers[0].InChopper);
		Assert.True(m_arena.level.player.root.activeSelf);
		Assert.True(m_arena.takeOff[0].transform.position.y < 0.5f);
		Assert.True(m_arena.engine.damagedParticles[0].particles.isPlaying);
	}

	[Fact]
	public void TheChopperHealsAfterAHitAndItsDeathKillsThePlayerWhoRespawnsAndBoardsAgain()
	{
		Load();
		PlayUntil(() => State(Level_Manager.GameState.Chopper) && m_arena.engine.CurHealth <= 300);
		Level_Arena_PlayerChopperHealth chopper = m_arena.chopperHealth[0];
		chopper.SetDamage(40);
		// 60 left after 40 damage means the chopper is expected to be at 100 when boarded.
		Assert.Equal(60, chopper.CurHealth);
		// Runs 5 seconds past healDelay, so healing has had time to start after the hit.
		Engine.Run(chopper.healDelay + 5f);
		Assert.True(chopper.CurHealth > 60);

		chopper.SetDamage(chopper.maxHealth);
		Engine.Run(chopper.explosionDelay + 0.5f);
		Assert.True(chopper.Dead);
		Assert.False(chopper.chopperBody.isKinematic);
		Assert.True(chopper.ragdoll.activeSelf);
		Assert.True(Player_Health.Instance.CurHealth <= 0);
		Assert.True(State(Level_Manager.GameState.GameOver));

		// After game over the player respawns, and the chopper, its ragdoll, the take-off position
		// and the engine's health are expected to be reset before he boards again.
		PlayUntil(() => State(Level_Manager.GameState.Play), 10f);
		Assert.False(chopper.Dead);
		Assert.False(chopper.ragdoll.activeSelf);
		Assert.True(m_arena.takeOff[0].transform.position.y < 0.5f);
		Assert.Equal(m_arena.engine.maxHealth, m_arena.engine.CurHealth);
		PlayUntil(() => State(Level_Manager.GameState.Chopper) && m_arena.takeOff[0].transform.position.y > 5f, 20f);
	}

	[Fact]
	public void GoliswathKilledTheKillCutsceneLoadsTheNextLevel()
	{
		// true selects the ending in which Goliswath is killed; his full maxHealth is dealt only
		// once the kill objective is active in Play.
		int level = Load(true);
		PlayUntil(() => m_arena.killObjective.Active && State(Level_Manager.GameState.Play));
		m_arena.boss.healthScript.SetDamage(m_arena.boss.healthScript.maxHealth, true);
		PlayUntil(() => Application.loadedLevel == level + 1, 20f);
	}

	[Fact]
	public void TheEngineDestroyedGoliswathsKillCutsceneLoadsTheNextLevel()
	{
		int level = Load();
		// Plays for up to 120 seconds until any other level loads; the assert then requires that
		// level to be the next one.
		PlayUntil(() => Application.loadedLevel != level, 120f);

		Assert.Equal(level + 1, Application.loadedLevel);
	}
}
