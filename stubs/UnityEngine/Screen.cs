// Stand-in for the Unity engine: Screen (1920x1080 window by default; SetResolution stores the values), Display, Cursor.
namespace UnityEngine
{
	public struct Resolution
	{
		public int width;

		public int height;

		public int refreshRate;

		public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1920;

		public static int height { get; private set; } = 1080;

		public static bool fullScreen = true;

		public static Resolution currentResolution => new Resolution { width = 1920, height = 1080, refreshRate = 60 };

		/// <summary>The modes the display offers, smallest first.</summary>
		public static Resolution[] resolutions => new[]
		{
			new Resolution { width = 1280, height = 720, refreshRate = 60 },
			new Resolution { width = 1600, height = 900, refreshRate = 60 },
			new Resolution { width = 1920, height = 1080, refreshRate = 60 }
		};

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public class Display
	{
		public static Display[] displays = { new Display() };

		public bool active { get; private set; }

		public void Activate()
		{
			active = true;
		}
	}

	public enum CursorLockMode
	{
		None,
		Locked,
		Confined
	}

	public enum CursorMode
	{
		Auto,
		ForceSoftware
	}

	public static class Cursor
	{
		public static bool visible = true;

		public static CursorLockMode lockState = CursorLockMode.None;

		/// <summary>Stand-in only: the cursor image last set (null = the system cursor).</summary>
		public static Texture2D texture { get; private set; }

		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
			Cursor.texture = texture;
		}
	}
}
