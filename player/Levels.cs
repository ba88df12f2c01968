// The start: the level scenes, the characters, the HUD and the in-game pages.
using UnityEngine;

public static partial class Scenes
{
	static void RegisterLevels()
	{
	}
}
