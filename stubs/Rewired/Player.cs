// Stand-in for Rewired: a Player's actions read a state the start program sets (nothing pressed by default); a press is held for the frames asked (one by default) and released on the frame after; an axis value lasts the frames asked (one by default).
using System.Collections.Generic;

namespace Rewired
{
	public sealed class Player
	{
		/// <summary>Pressed buttons: frames they stay held (0 = released this frame).</summary>
		private readonly Dictionary<string, int> held = new Dictionary<string, int>();

		private readonly HashSet<string> down = new HashSet<string>();

		private readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		/// <summary>Axes set: frames they keep their value after this one.</summary>
		private readonly Dictionary<string, int> axisFrames = new Dictionary<string, int>();

		internal Player(int id)
		{
			this.id = id;
			controllers = new ControllerHelper();
		}

		public int id { get; }

		public ControllerHelper controllers { get; }

		public bool GetButtonDown(string actionName) => down.Contains(actionName);

		public bool GetButton(string actionName) => held.TryGetValue(actionName, out int frames) && frames > 0;

		public bool GetButtonUp(string actionName) => held.TryGetValue(actionName, out int frames) && frames == 0;

		public float GetAxis(string actionName) => axes.TryGetValue(actionName, out float value) ? value : 0f;

		public bool GetAnyButton()
		{
			foreach (int frames in held.Values)
			{
				if (frames > 0) return true;
			}
			foreach (float value in axes.Values)
			{
				if (value > 0f) return true;
			}
			return false;
		}

		public bool GetAnyNegativeButton()
		{
			foreach (float value in axes.Values)
			{
				if (value < 0f) return true;
			}
			return false;
		}

		/// <summary>Stand-in only (for the start program): the action's button goes down on the next frame, stays held for that many frames, and is released on the frame after.</summary>
		public void Press(string actionName, int frames = 1)
		{
			held[actionName] = frames;
			down.Add(actionName);
		}

		/// <summary>Stand-in only: the action's axis reads value (-1..1) during the next frames (one by default).</summary>
		public void SetAxis(string actionName, float value, int frames = 1)
		{
			axes[actionName] = value;
			axisFrames[actionName] = frames - 1;
		}

		internal void EndFrame()
		{
			down.Clear();
			foreach (string action in new List<string>(held.Keys))
			{
				if (held[action] > 0) held[action]--;
				else held.Remove(action);
			}
			foreach (string axis in new List<string>(axisFrames.Keys))
			{
				if (axisFrames[axis]-- > 0) continue;
				axisFrames.Remove(axis);
				axes.Remove(axis);
			}
		}

		public sealed class ControllerHelper
		{
			private readonly List<Joystick> joysticks = new List<Joystick>();

			public Keyboard Keyboard => ReInput.controllers.Keyboard;

			public Mouse Mouse => ReInput.controllers.Mouse;

			public IList<Joystick> Joysticks => joysticks;

			public int joystickCount => joysticks.Count;

			public MapHelper maps { get; } = new MapHelper();

			public IEnumerable<Controller> Controllers
			{
				get
				{
					List<Controller> all = new List<Controller> { Keyboard, Mouse };
					all.AddRange(joysticks);
					return all;
				}
			}

			public void AddController(Controller controller, bool removeFromOtherPlayers)
			{
				if (!(controller is Joystick joystick) || joysticks.Contains(joystick)) return;
				if (removeFromOtherPlayers)
				{
					foreach (Player other in ReInput.players.Players) other.controllers.joysticks.Remove(joystick);
				}
				joysticks.Add(joystick);
			}

			public bool ContainsController(Controller controller) => controller is Joystick j ? joysticks.Contains(j) : controller != null;

			public T GetController<T>(int controllerId) where T : Controller
			{
				foreach (Controller c in Controllers)
				{
					if (c is T t && c.id == controllerId) return t;
				}
				return null;
			}

			/// <summary>The controller used last; null, as the stand-in does not track it.</summary>
			public Controller GetLastActiveController() => null;

			public sealed class MapHelper
			{
				/// <summary>The controller's first map in the category; the stand-in loads no maps.</summary>
				public ControllerMap GetFirstMapInCategory(Controller controller, int categoryId) => null;
			}
		}
	}
}
