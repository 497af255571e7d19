// Stand-in for the Unity engine: Input reads a state the start program sets (nothing pressed by default); a press is held for the frames asked (one by default) and released on the frame after.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		Space = 32,
		H = 104,
		RightControl = 305,
		LeftControl = 306,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325
	}

	public static class Input
	{
		/// <summary>Pressed keys (mouse buttons as Mouse0..Mouse2): frames they stay held (0 = released this frame).</summary>
		private static readonly Dictionary<KeyCode, int> held = new Dictionary<KeyCode, int>();

		private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

		private static Vector2 scrollDelta;

		static Input()
		{
			Engine.frameCallbacks.Add(EndFrame);
		}

		/// <summary>Starts at the centre of the screen, where it scrolls nothing.</summary>
		public static Vector3 mousePosition { get; private set; } = new Vector3(Screen.width / 2, Screen.height / 2, 0f);

		public static Vector2 mouseScrollDelta => scrollDelta;

		public static bool GetKeyDown(KeyCode key) => down.Contains(key);

		public static bool GetKey(KeyCode key) => held.TryGetValue(key, out int frames) && frames > 0;

		public static bool GetKeyUp(KeyCode key) => held.TryGetValue(key, out int frames) && frames == 0;

		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);

		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

		/// <summary>For the Rewired stand-in: a key (or, with mouse, a mouse button) is held.</summary>
		internal static bool AnyHeld(bool mouse)
		{
			foreach (KeyValuePair<KeyCode, int> key in held)
			{
				if (key.Value > 0 && (key.Key >= KeyCode.Mouse0 && key.Key <= KeyCode.Mouse2) == mouse) return true;
			}
			return false;
		}

		/// <summary>Stand-in only (for the start program): the key goes down on the next frame, stays held for that many frames, and is released on the frame after.</summary>
		public static void PressKey(KeyCode key, int frames = 1)
		{
			held[key] = frames;
			down.Add(key);
		}

		/// <summary>Stand-in only: mouse button 0/1/2 pressed at the current mouse position, as PressKey.</summary>
		public static void PressMouseButton(int button, int frames = 1)
		{
			PressKey(KeyCode.Mouse0 + button, frames);
		}

		/// <summary>Stand-in only: moves the mouse pointer (screen pixels, origin bottom left).</summary>
		public static void SetMousePosition(Vector3 position)
		{
			mousePosition = position;
		}

		/// <summary>Stand-in only: the scroll wheel turns by delta during the next frame.</summary>
		public static void SetScrollDelta(Vector2 delta)
		{
			scrollDelta = delta;
		}

		private static void EndFrame()
		{
			down.Clear();
			foreach (KeyCode key in new List<KeyCode>(held.Keys))
			{
				if (held[key] > 0) held[key]--;
				else held.Remove(key);
			}
			scrollDelta = Vector2.zero;
		}
	}
}
