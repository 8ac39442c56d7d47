// Stand-in for Rewired.ReInput: the players, the controllers, the mapping data and the controller events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
	public static partial class ReInput
	{
		internal static Keyboard keyboard;
		private static List<Joystick> _joysticks;
		private static Dictionary<(Controller, string), ActionState> _states;
		private static long _inputCount;

		public static PlayerHelper players { get; private set; }
		public static ControllerHelper controllers { get; private set; }
		public static MappingHelper mapping { get; private set; }

		public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
		public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

		static ReInput()
		{
			Reset();
		}

		// the value of one action on one controller: as the host set it, and as seen in this frame and the one before
		internal class ActionState
		{
			internal float value;
			private float _current;
			private float _previous;
			private int _frame = -1;

			private void Roll()
			{
				if (_frame != Time.frameCount)
				{
					_previous = _current;
					_current = value;
					_frame = Time.frameCount;
				}
			}

			internal float current
			{
				get { Roll(); return _current; }
			}

			internal float previous
			{
				get { Roll(); return _previous; }
			}
		}

		internal static ActionState FindState(Controller controller, string actionName)
		{
			ActionState state;
			_states.TryGetValue((controller, actionName), out state);
			return state;
		}

		internal static string ActionName(int actionId)
		{
			return Actions[actionId];
		}

		internal static int ActionId(string actionName)
		{
			return Array.IndexOf(Actions, actionName);
		}

		/// <summary>
		/// Only the layout named "Default" exists in this stub, with id 0. Any other name gives -1,
		/// so GetMap matches nothing for it, while Rewired knows every layout set up in its Input
		/// Manager.
		/// </summary>
		internal static int LayoutId(string layoutName)
		{
			return layoutName == "Default" ? 0 : -1;
		}

		internal static List<ControllerMapEnabler.RuleSet> CreateRuleSets()
		{
			return RuleSetCategories.Select(r => new ControllerMapEnabler.RuleSet(r.Key,
				new List<ControllerMapEnabler.Rule> { new ControllerMapEnabler.Rule(Categories[r.Value]) })).ToList();
		}

		internal static ControllerMap CreateDefaultMap(ControllerType controllerType, string categoryName)
		{
			(string action, int element)[] bindings;
			if (!DefaultBindings.TryGetValue((controllerType, categoryName), out bindings))
			{
				return null;
			}
			ControllerMap map = ControllerMap.Create(controllerType);
			map.categoryId = Categories[categoryName];
			foreach (var binding in bindings)
			{
				map.elementMaps.Add(new ActionElementMap(map, ActionId(binding.action), binding.element, Pole.Positive));
			}
			return map;
		}

		// keyboard elements are KeyCodes, named as Rewired names them ("Up Arrow", "Left Shift", "ESC")
		internal static KeyCode ElementKeyCode(ControllerType controllerType, int elementIdentifierId)
		{
			if (controllerType == ControllerType.Keyboard)
			{
				return (KeyCode)elementIdentifierId;
			}
			return JoystickElements[elementIdentifierId].keyCode;
		}

		internal static string ElementName(ControllerType controllerType, int elementIdentifierId)
		{
			if (controllerType != ControllerType.Keyboard)
			{
				return JoystickElements[elementIdentifierId].name;
			}
			KeyCode key = (KeyCode)elementIdentifierId;
			if (key == KeyCode.Escape)
			{
				return "ESC";
			}
			string keyName = key.ToString();
			string name = keyName.Substring(0, 1);
			for (int i = 1; i < keyName.Length; i++)
			{
				if (char.IsLower(keyName[i - 1]) && !char.IsLower(keyName[i]))
				{
					name += " ";
				}
				name += keyName[i];
			}
			return name;
		}

		public class PlayerHelper
		{
			internal readonly List<Player> all;

			internal PlayerHelper(List<Player> players)
			{
				all = players;
			}

			public Player GetPlayer(string name)
			{
				return all.FirstOrDefault(p => p.name == name);
			}

			public Player GetPlayer(int playerId)
			{
				return all.FirstOrDefault(p => p.id == playerId);
			}

			public Player GetSystemPlayer()
			{
				return SystemPlayer;
			}

			public Player SystemPlayer
			{
				get { return GetPlayer("System"); }
			}
		}

		public class ControllerHelper
		{
			public int joystickCount
			{
				get { return _joysticks.Count; }
			}

			public IList<Joystick> Joysticks
			{
				get { return _joysticks.AsReadOnly(); }
			}
		}

		public class MappingHelper
		{
			public int GetMapCategoryId(string name)
			{
				int id;
				return Categories.TryGetValue(name, out id) ? id : -1;
			}

			// the default map of a category for the joystick model with that Guid
			public JoystickMap GetJoystickMapInstance(Guid joystickGuid, string categoryName, string layoutName)
			{
				var map = (JoystickMap)CreateDefaultMap(ControllerType.Joystick, categoryName);
				if (map != null)
				{
					map.hardwareGuid = joystickGuid;
				}
				return map;
			}
		}
	}
}
