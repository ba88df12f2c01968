// The start: the scenes and prefabs the engine's player would hold, registered with the engine
// stand-in. Scene 0 is the splash, scene 1 the menus; the level scenes follow.
using UnityEngine;

public static partial class Scenes
{
	public static void Register()
	{
		RegisterMenus();
		RegisterLevels();
	}
}
