/*
 * Frees unused assets on wake, then loads the scene at the next build index on its first Update.
 */
using UnityEngine;

public class LoadNextScene : MonoBehaviour
{
	private void Awake ()
	{
		Resources.UnloadUnusedAssets();
	}

	private void Update ()
	{
		int index = Application.loadedLevel;
		index++;

		Application.LoadLevel(index);
	}
}
