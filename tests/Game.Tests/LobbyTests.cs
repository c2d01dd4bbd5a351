/*
 * Plays the lobby objective by objective. Load builds the lobby and fast-forwards by completing
 * the current objective and moving on as many times as asked, so each test starts at its own
 * objective without writing a save. The tests then drive guards, generators and cutscenes directly
 * and watch Level_Manager for the current objective and game state.
 */
using UnityEngine;
using Xunit;

public class LobbyTests : GameTest
{
	// The lobby with the objectives before `objective` done, each as its own completion does.
	static LobbyScene Load(int objective)
	{
		LobbyScene lobby = null;
		// The gas cutscene ends by loading build index 1, which is registered here as the loading
		// scene.
		Engine.RegisterLevel(1, () => Scenes.LoadingScene());
		Engine.LoadScene(() => lobby = Scenes.Lobby());
		// One step lets the level start and activate objective 0 before any objective is
		// completed.
		Engine.Step();
		for(int i = 0; i < objective; i++)
		{
			// The current objective is completed first and only then advanced; advancing alone
			// would leave the earlier objectives incomplete.
			Level_Manager.Instance.CurObjective.SetComplete();
			Level_Manager.Instance.SetNextObjective();
		}
		return lobby;
	}

	[Fact]
	public void Lo1_GuardsDropTheKeycardsAndPickingThemAllUpCompletesTheObjective()
	{
		LobbyScene lobby = Load(0);
		// Walking to z 12 and then to z 17 brings the player into the keycard part; each guard is
		// then hit for 1000, and one step later its keycard has spawned.
		Walk(lobby.level, new Vector3(0f, 0f, 12f));
		Assert.Same(lobby.keycards, Level_Manager.Instance.CurObjective);
		Assert.Equal("Collect the keycards 0/3", lobby.level.hud.objectiveText.objectiveText.text);
		Walk(lobby.level, new Vector3(0f, 0f, 17f));
		foreach(Enemy_Health_Base guard in lobby.keycards.enemies)
		{
			Assert.True(guard.gameObject.activeSelf);
			guard.SetDamage(1000, true);
		}
		Engine.Step();
		for(int i = 0; i < 3; i++)
		{
			Level_Lobby_Keycard card = lobby.keycards.keycards[i];
			Assert.True(card.gameObject.activeSelf && card.Spawned);
			// Walking onto a keycard picks it up and hides it; the third pickup completes the
			// objective and makes the turret objective current.
			Walk(lobby.level, card.transform.position);
			Assert.False(card.gameObject.activeSelf);
		}
		Assert.True(lobby.keycards.Complete);
		Assert.Same(lobby.turretObjective, Level_Manager.Instance.CurObjective);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void Lo2_TheTurretCutsceneRaisesTheTurretAndDestroyingItsGeneratorsOpensTheElevator()
	{
		// Load(2) lands on the turret objective, whose cutscene is already running before any time
		// passes.
		LobbyScene lobby = Load(2);
		Enemy_Boss_Turret_Controller turret = lobby.turretObjective.turretController;
		Assert.Equal(Level_Manager.GameState.Cutscene, Level_Manager.Instance.gameState);
		Engine.Run(10f);
		Assert.True(lobby.turretCutscene.CutsceneFinished);
		Assert.Equal(Level_Manager.GameState.Play, Level_Manager.Instance.gameState);
		Assert.False(lobby.turretCutscene.boxParent.activeSelf);
		Assert.True(turret.turretPoweredParticles.isPlaying && turret.generators[0].GeneratorEnabled);
		Assert.False(lobby.turretObjective.elevatorDoorAnimator.GetBool("open"));

		foreach(Enemy_Boss_Turret_Generator generator in turret.generators)
		{
			// Each generator takes damage equal to its full maxHealth; once every one is down, the
			// objective completes and the elevator door opens.
			generator.SetDamage(generator.maxHealth);
		}
		Engine.Step();
		Assert.True(lobby.turretObjective.Complete);
		Assert.False(turret.turretPoweredParticles.isPlaying);
		Assert.True(lobby.turretObjective.elevatorDoorAnimator.GetBool("open"));
		Assert.Equal("Take the elevator", lobby.level.hud.objectiveText.objectiveText.text);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void Lo3_TheGasElevatorCutsceneGassesThePlayerAndLoadsTheNextLevel()
	{
		LobbyScene lobby = Load(3);
		// z 73.5 is where the elevator starts the gas cutscene.
		Walk(lobby.level, new Vector3(0f, 0f, 73.5f));
		Assert.Equal(Level_Manager.GameState.Cutscene, Level_Manager.Instance.gameState);
		bool fired = false, gassed = false;
		// Frame by frame until the level changes or 15 seconds pass, recording whether the grenade
		// ever showed and the gas ever played, since both happen only for a moment.
		for(float t = 0f; t < 15f && Application.loadedLevel == 0; t += Engine.frameTime)
		{
			Engine.Step();
			// The null checks cover the droids and the cutscene being gone once the next level has
			// loaded.
			fired |= lobby.gasCutscene.droids[0] != null && lobby.gasCutscene.droids[0].gasGrenade.gameObject.activeSelf;
			gassed |= lobby.gasCutscene != null && lobby.gasCutscene.gasParticles.isPlaying;
		}
		Assert.Empty(Engine.exceptions);
		Assert.True(fired && gassed);
		Assert.Equal(1, Application.loadedLevel);
	}
}
