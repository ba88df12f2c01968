// The start: the splash and menus scenes, and the prefabs the menus load by name.
using UnityEngine;

public static partial class Scenes
{
	static void RegisterMenus()
	{
	}
}
