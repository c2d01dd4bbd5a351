using UnityEngine;
using Xunit;

public class SkytekTests : GameTest
{
	// loads Skytek's scene k (in build order) as the level before it would, and returns its build index
	static int Load(int k)
	{
		Scenes.RegisterLevels();
		Application.LoadLevel(Scenes.firstLevelIndex[7] + k);
		Engine.Step();
		return Application.loadedLevel;
	}

	static int Play(int level, float seconds)
	{
		return new ScriptedPlayer { print = line => { }, extraInput = Scenes.SkytekInput }.Play(level, level, seconds);
	}

	[Fact]
	public void Sk1_TheChopperMinigunHoldsOffTheSoldiersThenFliesOutToTheNextScene()
	{
		int level = Load(0);
		Level_Skytek_ChopperSceneController scene = Level_Skytek_ChopperSceneController.Instance;
		int kills = 0;
		foreach(Enemy_Health_Base enemy in scene.enemyHealthList)
		{
			enemy.onKilled += killed => kills++;
		}

		Assert.Equal(level + 1, Play(level, 90f));
		Assert.True(kills >= scene.killsToFlyOut || scene.playerHealth.CurHealth <= scene.healthToFlyOut);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void Sk1_TheChopperShotDownReloadsTheScene()
	{
		int level = Load(0);
		Level_Skytek_ChopperSceneController scene = Level_Skytek_ChopperSceneController.Instance;
		Engine.Run(5f);
		scene.enemyControllers[0].weapon.playerHealth.SetDamage(scene.playerHealth.maxHealth);
		Engine.Run(scene.playerHealth.levelRestartTime + 0.5f);

		Assert.Equal(level, Application.loadedLevel);
		Assert.NotSame(scene, Level_Skytek_ChopperSceneController.Instance);
		Assert.Equal(Level_Manager.GameState.Chopper, Level_Manager.Instance.gameState);
	}

	[Fact]
	public void Sk2_TheEntranceEnemiesDefeatedTheEndCutsceneLoadsTheNextScene()
	{
		int level = Load(1);
		Level_Room room = Level_Manager.Instance.roomList[0];

		Assert.Equal(level + 1, Play(level, 60f));
		Assert.True(room.cleared);
		Assert.Empty(Engine.exceptions);
	}
}
