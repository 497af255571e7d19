// NavigationScene, the world map: MapWindow and what it opens.
using UnityEngine;
using static Blocks;

public static partial class Scenes
{
	private static void Navigation()
	{
		Common();
	}

	/// <summary>The world map window with the objects and prefabs it uses, as NavigationScene holds it and MapScene holds a second one for caravan routes.</summary>
	internal static MapWindow WorldMap(Canvas canvas)
	{
		return null;
	}
}
