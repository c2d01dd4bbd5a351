// Level flow pieces: the objective that ends a level, and the loading scene between levels.
using UnityEngine;

public static partial class Scenes
{
	public static Level_Objective_NextLevelTrigger NextLevelTrigger(string text, Vector3 position, Vector3 size)
	{
		return Objective<Level_Objective_NextLevelTrigger>(text, position, size);
	}

	// The loading scene between two levels: it loads the level after it.
	public static LoadNextScene LoadingScene()
	{
		return Obj("LoadNextScene").AddComponent<LoadNextScene>();
	}
}
