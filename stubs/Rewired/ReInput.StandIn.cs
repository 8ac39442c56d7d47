// Stand-in for the data of Rewired's input manager, and the stand-in-only calls that the host and the tests use to drive input.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
	public static partial class ReInput
	{
		private static readonly string[] Actions = {
			"Up", "Down", "Left", "Right", "Confirm", "Cancel", "Start", "Shoot", "Turn", "Use",
			"ShootCrossbuster", "ToggleSquire", "ContextXGUI", "ContextYGUI", "ChangeWeaponLeft", "ChangeWeaponRight", "Select"
		};

		private static readonly Dictionary<string, int> Categories = new Dictionary<string, int> {
			{ "Default", 0 }, { "Menu", 1 }, { "Secondary", 5 }, { "Squire", 6 }, { "DefaultJoystick", 7 }, { "SquireJoystick", 8 }
		};

		// the map enabler's rule sets (tag -> keyboard and mouse category), the same for every player
		private static readonly Dictionary<string, string> RuleSetCategories = new Dictionary<string, string> {
			{ "KeyboardOliverMain", "Default" }, { "KeyboardMenu", "Menu" }, { "KeyboardOliverSecondary", "Secondary" }, { "KeyboardSquire", "Squire" }
		};

		// the categories whose default maps each player gets, for every controller type that has them
		private static readonly (int id, string name, bool isPlaying, string[] categories)[] PlayerData = {
			(9999999, "System", true, new[] { "Default", "Menu", "Squire", "DefaultJoystick", "SquireJoystick" }),
			(0, "Oliver", true, new[] { "Default", "Menu", "DefaultJoystick" }),
			(1, "Squire", false, new[] { "Squire", "SquireJoystick" })
		};

		// joystick elements (an Xbox 360 pad) and the Unity key codes of its buttons
		private static readonly Dictionary<int, (string name, KeyCode keyCode)> JoystickElements = new Dictionary<int, (string, KeyCode)> {
			{ 6, ("A", KeyCode.Joystick1Button0) }, { 7, ("B", KeyCode.Joystick1Button1) },
			{ 8, ("X", KeyCode.Joystick1Button2) }, { 9, ("Y", KeyCode.Joystick1Button3) },
			{ 10, ("Left Shoulder", KeyCode.Joystick1Button4) }, { 11, ("Right Shoulder", KeyCode.Joystick1Button5) },
			{ 12, ("Back", KeyCode.Joystick1Button6) }, { 13, ("Start", KeyCode.Joystick1Button7) },
			{ 16, ("D-Pad Up", KeyCode.None) }, { 17, ("D-Pad Right", KeyCode.None) },
			{ 18, ("D-Pad Down", KeyCode.None) }, { 19, ("D-Pad Left", KeyCode.None) }
		};

		private const int PadA = 6, PadB = 7, PadX = 8, PadY = 9, PadLeftShoulder = 10, PadRightShoulder = 11, PadBack = 12, PadStart = 13;
		private const int PadUp = 16, PadRight = 17, PadDown = 18, PadLeft = 19;

		// default maps, in element order (InputListener uses Default[5] Escape and Default[6] Return as Start,
		// keyboard Menu[0] Escape and joystick Menu[4] Start as Cancel)
		private static readonly Dictionary<(ControllerType, string), (string action, int element)[]> DefaultBindings =
			new Dictionary<(ControllerType, string), (string, int)[]> {
			{ (ControllerType.Keyboard, "Default"), new[] {
				("Up", (int)KeyCode.UpArrow), ("Down", (int)KeyCode.DownArrow), ("Left", (int)KeyCode.LeftArrow), ("Right", (int)KeyCode.RightArrow),
				("Shoot", (int)KeyCode.Z), ("Start", (int)KeyCode.Escape), ("Start", (int)KeyCode.Return), ("Turn", (int)KeyCode.X),
				("Use", (int)KeyCode.C), ("ShootCrossbuster", (int)KeyCode.V), ("ChangeWeaponLeft", (int)KeyCode.Q),
				("ChangeWeaponRight", (int)KeyCode.E), ("ToggleSquire", (int)KeyCode.Tab), ("Select", (int)KeyCode.I) } },
			{ (ControllerType.Keyboard, "Menu"), new[] {
				("Cancel", (int)KeyCode.Escape), ("Confirm", (int)KeyCode.Return), ("Confirm", (int)KeyCode.Z), ("Cancel", (int)KeyCode.X),
				("ContextXGUI", (int)KeyCode.C), ("ContextYGUI", (int)KeyCode.V),
				("Up", (int)KeyCode.UpArrow), ("Down", (int)KeyCode.DownArrow), ("Left", (int)KeyCode.LeftArrow), ("Right", (int)KeyCode.RightArrow) } },
			{ (ControllerType.Keyboard, "Squire"), new[] {
				("Up", (int)KeyCode.W), ("Down", (int)KeyCode.S), ("Left", (int)KeyCode.A), ("Right", (int)KeyCode.D),
				("Shoot", (int)KeyCode.F), ("Turn", (int)KeyCode.G), ("ToggleSquire", (int)KeyCode.Tab) } },
			{ (ControllerType.Mouse, "Default"), new (string, int)[0] },
			{ (ControllerType.Mouse, "Squire"), new (string, int)[0] },
			{ (ControllerType.Joystick, "DefaultJoystick"), new[] {
				("Up", PadUp), ("Down", PadDown), ("Left", PadLeft), ("Right", PadRight), ("Shoot", PadA), ("Turn", PadB),
				("ShootCrossbuster", PadX), ("Use", PadY), ("ChangeWeaponLeft", PadLeftShoulder), ("ChangeWeaponRight", PadRightShoulder),
				("ToggleSquire", PadBack), ("Start", PadStart) } },
			{ (ControllerType.Joystick, "SquireJoystick"), new[] {
				("Up", PadUp), ("Down", PadDown), ("Left", PadLeft), ("Right", PadRight), ("Shoot", PadA), ("Turn", PadB),
				("ToggleSquire", PadBack) } },
			{ (ControllerType.Joystick, "Menu"), new[] {
				("Confirm", PadA), ("Cancel", PadB), ("ContextXGUI", PadX), ("ContextYGUI", PadY), ("Cancel", PadStart),
				("Up", PadUp), ("Down", PadDown), ("Left", PadLeft), ("Right", PadRight) } }
		};

		// stand-in only: back to the start state (players with their default keyboard and mouse maps, no joystick, nothing pressed)
		public static void Reset()
		{
			keyboard = new Keyboard();
			_joysticks = new List<Joystick>();
			_states = new Dictionary<(Controller, string), ActionState>();
			_inputCount = 0;
			ControllerConnectedEvent = null;
			InputMapper.running.Clear();
			var all = new List<Player>();
			foreach (var data in PlayerData)
			{
				var player = new Player(data.id, data.name, data.isPlaying);
				player.controllers.maps.defaultCategories = data.categories;
				player.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
				player.controllers.maps.LoadDefaultMaps(ControllerType.Mouse);
				all.Add(player);
			}
			players = new PlayerHelper(all);
			controllers = new ControllerHelper();
			mapping = new MappingHelper();
		}

		// stand-in only: press or release an action on a controller (the keyboard when none is given)
		public static void SetButton(string actionName, bool pressed, Controller controller = null)
		{
			SetAxis(actionName, pressed ? 1f : 0f, controller);
		}

		// stand-in only: set the value of an action on a controller (the keyboard when none is given)
		public static void SetAxis(string actionName, float value, Controller controller = null)
		{
			controller = controller ?? keyboard;
			ActionState state = FindState(controller, actionName);
			if (state == null)
			{
				state = new ActionState();
				_states[(controller, actionName)] = state;
			}
			state.value = value;
			if (value != 0)
			{
				controller.lastActive = ++_inputCount;
			}
		}

		// stand-in only: plug in a joystick (lowest free id), then ControllerConnectedEvent; no player gets it until AddController
		public static Joystick AddJoystick(Guid hardwareTypeGuid = default(Guid))
		{
			int id = 0;
			while (_joysticks.Any(j => j.id == id))
			{
				id++;
			}
			var joystick = new Joystick(id, hardwareTypeGuid);
			_joysticks.Add(joystick);
			ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(joystick));
			return joystick;
		}

		// stand-in only: press one element of a controller for the running InputMappers (keyboard element id = (int)KeyCode)
		public static void PressElement(Controller controller, int elementIdentifierId)
		{
			controller.lastActive = ++_inputCount;
			InputMapper.Press(controller, elementIdentifierId);
		}
	}
}
