// Stand-in for Rewired: ReInput with its players and the controllers present (keyboard and mouse read UnityEngine.Input; a joystick only when the start program connects one).
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public static class ReInput
	{
		public static readonly PlayerHelper players = new PlayerHelper();

		public static readonly ControllerHelper controllers = new ControllerHelper();

		static ReInput()
		{
			Engine.frameCallbacks.Add(players.EndFrame);
		}

		public sealed class PlayerHelper
		{
			private readonly List<Player> all = new List<Player>();

			/// <summary>The player with this id; players are made as they are first asked for.</summary>
			public Player GetPlayer(int playerId)
			{
				while (all.Count <= playerId) all.Add(new Player(all.Count));
				return all[playerId];
			}

			internal IList<Player> Players => all;

			internal void EndFrame()
			{
				foreach (Player p in all) p.EndFrame();
			}
		}

		public sealed class ControllerHelper
		{
			public Keyboard Keyboard { get; } = new Keyboard();

			public Mouse Mouse { get; } = new Mouse();

			public IList<Joystick> Joysticks { get; } = new List<Joystick>();

			public bool IsJoystickAssigned(Joystick joystick)
			{
				foreach (Player p in players.Players)
				{
					if (p.controllers.ContainsController(joystick)) return true;
				}
				return false;
			}
		}
	}

	public enum ControllerType
	{
		Keyboard = 0,
		Mouse = 1,
		Joystick = 2
	}

	public abstract class Controller
	{
		public int id;

		public abstract ControllerType type { get; }

		public abstract bool GetAnyButton();
	}

	public sealed class Keyboard : Controller
	{
		public override ControllerType type => ControllerType.Keyboard;

		public override bool GetAnyButton() => Input.AnyHeld(false);

		public bool GetKey(KeyCode key) => Input.GetKey(key);

		public bool GetKeyDown(KeyCode key) => Input.GetKeyDown(key);
	}

	public sealed class Mouse : Controller
	{
		public override ControllerType type => ControllerType.Mouse;

		public override bool GetAnyButton() => Input.AnyHeld(true);

		public Vector2 screenPosition => Input.mousePosition;
	}

	/// <summary>A gamepad; none is connected unless the start program adds one to ReInput.controllers.Joysticks. Its buttons are the actions pressed for player 0.</summary>
	public sealed class Joystick : Controller
	{
		public override ControllerType type => ControllerType.Joystick;

		public override bool GetAnyButton() => ReInput.players.GetPlayer(0).GetAnyButton() || ReInput.players.GetPlayer(0).GetAnyNegativeButton();
	}

	/// <summary>A controller's map of actions to elements; the stand-in loads none.</summary>
	public sealed class ControllerMap
	{
		public ActionElementMap GetFirstButtonMapWithAction(string actionName) => null;
	}

	public sealed class ActionElementMap
	{
		public KeyCode keyboardKeyCode;
	}
}
