// MapScene, the island view: LocalMapScene, its controls and the menus its buildings open.
using UnityEngine;
using static Blocks;

public static partial class Scenes
{
	private static void Island()
	{
		Common();
	}
}
