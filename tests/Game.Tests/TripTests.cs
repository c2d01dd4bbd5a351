/*
 * Checks the Trip level, found at Scenes.firstLevelIndex[3]. Gravity is zero while it runs and
 * comes back after another level loads. Clearing its room completes and plays the end cutscene,
 * which walks the player forward and loads the next level.
 */
using UnityEngine;
using Xunit;

public class TripTests : GameTest
{
	TripScene trip;

	void LoadTrip()
	{
		Scenes.RegisterLevels();
		Engine.RegisterLevel(Scenes.firstLevelIndex[3], () => trip = Scenes.Trip());
		Application.LoadLevel(Scenes.firstLevelIndex[3]);
		Engine.Run(0.3f);
	}

	[Fact]
	public void Tr1_GravityIsZeroWhileTheLevelRunsAndComesBackAfter()
	{
		// Gravity is saved before the load so the test can check that leaving restores the value
		// from before.
		Vector3 gravity = Physics.gravity;
		LoadTrip();

		Assert.Equal(Vector3.zero, Physics.gravity);
		Application.LoadLevel(0);
		Engine.Step();

		Assert.Equal(gravity, Physics.gravity);
	}

	[Fact]
	public void Tr2_ClearingTheRoomPlaysTheEndCutsceneWhichLoadsTheNextLevel()
	{
		LoadTrip();
		trip.level.player.root.GetComponent<CharacterController>().Move(new Vector3(0f, 0f, 18f));
		Engine.Run(0.5f);
		for(int i = 0; i < 20 && !trip.room.cleared; i++)
		{
			// The loop walks a copy of HealthList, so it is unaffected if kills change the list;
			// rounds of 1000 damage repeat until the room counts as cleared.
			foreach(Enemy_Health_Base enemy in trip.room.HealthList.ToArray()) enemy.SetDamage(1000, true);
			Engine.Run(0.5f);
		}
		Assert.True(trip.room.cleared);
		Assert.True(trip.endCutscene.Complete);
		Engine.Run(1f);

		Assert.True(trip.endCutscene.IsPlaying);
		Assert.Equal(Level_Manager.GameState.Cutscene, trip.level.manager.gameState);
		Assert.True(trip.endCutscene.cutsceneCamera.cam.enabled);
		Vector3 start = trip.level.player.root.transform.position;
		Engine.Run(2f);
		Assert.True(trip.level.player.root.transform.position.z > start.z + 3f);
		// Steps up to 150 frames, stopping as soon as the next level has loaded.
		for(int i = 0; i < 150 && Application.loadedLevel == Scenes.firstLevelIndex[3]; i++)
		{
			Engine.Step();
		}

		Assert.Empty(Engine.exceptions);
		Assert.Equal(Scenes.firstLevelIndex[3] + 1, Application.loadedLevel);
	}
}
