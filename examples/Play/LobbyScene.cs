// The Lobby level's scenes, built in code from its own scripts as its scene files would hold them.
using System;
using UnityEngine;

public static partial class Scenes
{
	// not built yet: the built-in level stands in for it
	public static Action[] LobbyScenes()
	{
		return new Action[] { () => StartLevel() };
	}
}
