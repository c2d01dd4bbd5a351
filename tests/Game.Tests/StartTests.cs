/*
 * Plays the menu's start path: play, then load level, which loads build index 1. The level shares
 * the menu's serializer, shows its objective text and is saved with level ID 1.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void TheMenuLoadLevelButtonLoadsTheLevel()
	{
		MenuScene menu = null;
		LevelScene level = null;
		Engine.RegisterLevel(1, () => level = Scenes.StartLevel());
		Engine.LoadScene(() => menu = Scenes.Menu(1));
		Engine.Run(0.5f);
		Engine.Click(menu.playButton);
		Engine.Run(1f);
		Engine.Click(menu.loadLevelButton);
		Engine.Step();

		Assert.Empty(Engine.exceptions);
		Assert.Equal(1, Application.loadedLevel);
		Assert.Same(level.manager, Level_Manager.Instance);
		Assert.Same(menu.serializer, level.serializer);
		Assert.Equal("Clear the room and go on", level.hud.objectiveText.objectiveText.text);
		Assert.Equal(1, level.serializer.Load().levelID);
	}
}
