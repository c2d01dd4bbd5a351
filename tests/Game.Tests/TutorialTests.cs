/*
 * Plays the tutorial. Walking in starts the granny objective's cutscene, which hands back control
 * with granny and the first ally close together. Once the allies are killed, granny beats the
 * player and her chopper cutscene loads level 1.
 */
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
	static TutorialScene Load()
	{
		TutorialScene tutorial = null;
		// Level 1 is registered as the loading scene so the end cutscene's level load has a scene
		// to open.
		Engine.RegisterLevel(1, () => Scenes.LoadingScene());
		Engine.LoadScene(() => tutorial = Scenes.Tutorial());
		Engine.Step();
		Walk(tutorial.level, new Vector3(0f, 0f, 10f));
		return tutorial;
	}

	[Fact]
	public void GrannyIntroCutscenePlaysAndHandsBackControl()
	{
		TutorialScene tutorial = Load();
		Assert.Same(tutorial.grannyObjective, Level_Manager.Instance.CurObjective);
		Assert.Equal(Level_Manager.GameState.Cutscene, Level_Manager.Instance.gameState);
		Assert.False(tutorial.granny.gameObject.activeSelf);
		Engine.Run(1f);
		Assert.True(tutorial.granny.gameObject.activeSelf && tutorial.grannyCutscene.IsPlaying);
		Assert.True(tutorial.grannyCutscene.cutsceneCamera.cam.enabled);
		Engine.Run(9f);
		Assert.True(tutorial.grannyCutscene.CutsceneFinished);
		Assert.Equal(Level_Manager.GameState.Play, Level_Manager.Instance.gameState);
		Assert.InRange(tutorial.granny.transform.position.z, 0f, 34f);	//she walked up from z 40
		Assert.InRange(Vector3.Distance(tutorial.allies[0].transform.position, tutorial.granny.transform.position), 0f, 8f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void GrannyBeatsThePlayerAndHerChopperCutsceneLoadsTheNextLevel()
	{
		TutorialScene tutorial = Load();
		// Ten seconds covers the intro cutscene; the allies are then killed so granny fights the
		// player alone.
		Engine.Run(10f);
		foreach(Player_Tutorial_GuardController ally in tutorial.allies)
		{
			ally.healthScript.SetDamage(1000, false);
		}
		// Steps until a new level loads or 120 s pass. On every frame the end cutscene plays, the
		// player must be at 0 health, the objective complete and the state Cutscene.
		for(float t = 0f; t < 120f && Application.loadedLevel == 0; t += Engine.frameTime)
		{
			Engine.Step();
			if(tutorial.endCutscene != null && tutorial.endCutscene.IsPlaying)
			{
				Assert.Equal(0, tutorial.health.CurHealth);
				Assert.True(tutorial.grannyObjective.Complete);
				Assert.Equal(Level_Manager.GameState.Cutscene, Level_Manager.Instance.gameState);
			}
		}
		Assert.Empty(Engine.exceptions);
		Assert.Equal(1, Application.loadedLevel);
	}
}
