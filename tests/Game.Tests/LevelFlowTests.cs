using System.IO;
using UnityEngine;
using Xunit;

public class LevelFlowTests : GameTest
{
	[Fact]
	public void L1_LevelStartActivatesTheFirstObjectiveSpawnsThePlayerAndSaves()
	{
		LevelScene level = LoadLevel();
		Engine.Run(0.3f);

		Assert.Empty(Engine.exceptions);
		Assert.True(level.objectives[0].Active);
		Assert.False(level.objectives[1].Active);
		Assert.Equal("Reach the door", level.hud.objectiveText.objectiveText.text);
		Assert.Equal(level.spawners[0].transform.position, level.player.root.transform.position);
		Assert.Single(level.player.weapons.weapons);
		Assert.Same(level.player.weapons.weapons[0], level.player.weapons.currentWeapon);
		Assert.True(level.player.weapons.currentWeapon.gameObject.activeSelf);
		Assert.Equal(12, Level_Manager.explosions.Length);
		SaveData save = level.serializer.Load();
		Assert.Equal(0, save.objectiveID);
		Assert.Equal(0, save.currentPlayerSpawnerID);
	}
}
