// Level flow pieces: the objective that ends a level, and the loading scene between levels.
using UnityEngine;

public static partial class Scenes
{
	public static Level_Objective_NextLevelTrigger NextLevelTrigger(string text, Vector3 position, Vector3 size)
	{
		BoxCollider box = Box("Objective: " + text, position, size, true);
		box.gameObject.layer = 2;
		Level_Objective_NextLevelTrigger objective = box.gameObject.AddComponent<Level_Objective_NextLevelTrigger>();
		objective.objectiveText = text;
		return objective;
	}

	// The loading scene between two levels: it loads the level after it.
	public static LoadNextScene LoadingScene()
	{
		return Obj("LoadNextScene").AddComponent<LoadNextScene>();
	}
}
