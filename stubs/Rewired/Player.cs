// Stand-in for Rewired.Player: actions read through the player's controllers and enabled maps, from the states the host sets.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
	public class Player
	{
		public int id { get; private set; }
		public string name { get; private set; }
		public bool isPlaying { get; set; }
		public ControllerHelper controllers { get; private set; }

		internal Player(int id, string name, bool isPlaying)
		{
			this.id = id;
			this.name = name;
			this.isPlaying = isPlaying;
			controllers = new ControllerHelper();
		}

		// each enabled element map bound to the action on a controller of this player, with the state of the action on that controller
		private List<(ReInput.ActionState state, Controller controller, ActionElementMap elementMap)> Sources(string actionName)
		{
			var sources = new List<(ReInput.ActionState, Controller, ActionElementMap)>();
			if (!isPlaying)
			{
				return sources;
			}
			foreach (Controller controller in controllers.all)
			{
				ReInput.ActionState state = ReInput.FindState(controller, actionName);
				if (state == null)
				{
					continue;
				}
				foreach (ControllerMap map in controllers.maps.list)
				{
					if (!map.enabled || map.controllerType != controller.type || map.controllerId != controller.id)
					{
						continue;
					}
					foreach (ActionElementMap elementMap in map.elementMaps)
					{
						if (elementMap.enabled && elementMap.actionName == actionName)
						{
							sources.Add((state, controller, elementMap));
						}
					}
				}
			}
			return sources;
		}

		public bool GetButton(string actionName)
		{
			return Sources(actionName).Any(s => s.state.current != 0);
		}

		public bool GetButtonDown(string actionName)
		{
			var sources = Sources(actionName);
			return sources.Any(s => s.state.current != 0) && !sources.Any(s => s.state.previous != 0);
		}

		public bool GetButtonUp(string actionName)
		{
			var sources = Sources(actionName);
			return !sources.Any(s => s.state.current != 0) && sources.Any(s => s.state.previous != 0);
		}

		public float GetAxisRaw(string actionName)
		{
			float value = Sources(actionName).Sum(s => s.elementMap.axisContribution == Pole.Negative ? -s.state.current : s.state.current);
			return Math.Clamp(value, -1f, 1f);
		}

		public IList<InputActionSourceData> GetCurrentInputSources(string actionName)
		{
			return Sources(actionName).Where(s => s.state.current != 0).Select(s => new InputActionSourceData(s.controller, s.elementMap)).ToList();
		}

		/// <summary>
		/// userAssignableMapsOnly is ignored in this stub, so every map the player holds is saved.
		/// Rewired leaves out the maps that are not user-assignable when it is true.
		/// </summary>
		public PlayerSaveData GetSaveData(bool userAssignableMapsOnly)
		{
			return new PlayerSaveData {
				keyboardMapSaveData = controllers.maps.list.OfType<KeyboardMap>().Select(m => new KeyboardMapSaveData(m)).ToArray(),
				mouseMapSaveData = controllers.maps.list.OfType<MouseMap>().Select(m => new MouseMapSaveData(m)).ToArray(),
				joystickMapSaveData = controllers.maps.list.OfType<JoystickMap>().Select(m => new JoystickMapSaveData(m)).ToArray()
			};
		}

		public class ControllerHelper
		{
			internal readonly List<Joystick> joysticks = new List<Joystick>();

			public MapHelper maps { get; private set; }

			internal ControllerHelper()
			{
				maps = new MapHelper(this);
			}

			// the keyboard belongs to every player; joysticks only to the players they are added to
			internal IEnumerable<Controller> all
			{
				// No mouse is among a player's controllers in this stub, so mouse maps never feed
				// GetButton, GetAxisRaw or the other reads. In Rewired, an assigned mouse gives
				// input to the player's actions.
				get { return new Controller[] { Keyboard }.Concat(joysticks); }
			}

			public Keyboard Keyboard
			{
				get { return ReInput.keyboard; }
			}

			/// <summary>
			/// This is fixed at true in this stub. In Rewired it tells whether the keyboard is
			/// assigned to this player.
			/// </summary>
			public bool hasKeyboard
			{
				get { return true; }
			}

			public int joystickCount
			{
				get { return joysticks.Count; }
			}

			public IList<Joystick> Joysticks
			{
				get { return joysticks.AsReadOnly(); }
			}

			/// <summary>
			/// Only joysticks are taken here, and any other controller is ignored. Rewired also
			/// assigns a keyboard or mouse that is passed in.
			/// </summary>
			public void AddController(Controller controller, bool removeFromOtherPlayers)
			{
				Joystick joystick = controller as Joystick;
				if (joystick == null || joysticks.Contains(joystick))
				{
					return;
				}
				if (removeFromOtherPlayers)
				{
					foreach (Player player in ReInput.players.all)
					{
						player.controllers.RemoveJoystick(joystick);
					}
				}
				joysticks.Add(joystick);
				maps.AddDefaultMaps(joystick);
			}

			internal void RemoveJoystick(Joystick joystick)
			{
				joysticks.Remove(joystick);
				maps.list.RemoveAll(m => m.controllerType == ControllerType.Joystick && m.controllerId == joystick.id);
			}

			public Controller GetController(ControllerType controllerType, int controllerId)
			{
				return all.FirstOrDefault(c => c.type == controllerType && c.id == controllerId);
			}

			public Controller GetLastActiveController()
			{
				return all.OrderByDescending(c => c.lastActive).First();
			}

			public class MapHelper
			{
				private readonly ControllerHelper _controllers;
				internal readonly List<ControllerMap> list = new List<ControllerMap>();
				internal string[] defaultCategories;

				public ControllerMapEnabler mapEnabler { get; private set; }

				internal MapHelper(ControllerHelper controllers)
				{
					_controllers = controllers;
					mapEnabler = new ControllerMapEnabler(list, ReInput.CreateRuleSets());
				}

				// the map is copied; it replaces the map of the same category and layout on that controller
				public void AddMap(ControllerType controllerType, int controllerId, ControllerMap map)
				{
					ControllerMap copy = ControllerMap.CreateFromXml(controllerType, map.ToXmlString());
					copy.controllerId = controllerId;
					int index = list.FindIndex(m => m.controllerType == controllerType && m.controllerId == controllerId
						&& m.categoryId == copy.categoryId && m.layoutId == copy.layoutId);
					if (index < 0)
					{
						list.Add(copy);
					}
					else
					{
						list[index] = copy;
					}
					mapEnabler.Apply();
				}

				public IEnumerable<ControllerMap> GetAllMaps(ControllerType controllerType)
				{
					return list.Where(m => m.controllerType == controllerType).ToList();
				}

				public int GetAllMaps(ControllerType controllerType, List<ControllerMap> results)
				{
					results.Clear();
					results.AddRange(GetAllMaps(controllerType));
					return results.Count;
				}

				private IEnumerable<ActionElementMap> ElementMapsWithAction(ControllerType controllerType, int controllerId, string actionName, bool skipDisabledMaps)
				{
					return list.Where(m => m.controllerType == controllerType && m.controllerId == controllerId && (m.enabled || !skipDisabledMaps))
						.SelectMany(m => m.elementMaps).Where(e => e.actionName == actionName);
				}

				public int GetElementMapsWithAction(ControllerType controllerType, int controllerId, string actionName, bool skipDisabledMaps, List<ActionElementMap> results)
				{
					results.Clear();
					results.AddRange(ElementMapsWithAction(controllerType, controllerId, actionName, skipDisabledMaps));
					return results.Count;
				}

				public ActionElementMap GetFirstElementMapWithAction(ControllerType controllerType, int controllerId, string actionName, bool skipDisabledMaps)
				{
					return ElementMapsWithAction(controllerType, controllerId, actionName, skipDisabledMaps).FirstOrDefault();
				}

				public ControllerMap GetMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName)
				{
					return list.FirstOrDefault(m => m.controllerType == controllerType && m.controllerId == controllerId
						&& m.categoryId == ReInput.mapping.GetMapCategoryId(categoryName) && m.layoutId == ReInput.LayoutId(layoutName));
				}

				public T GetMap<T>(int controllerId, string categoryName, string layoutName) where T : ControllerMap
				{
					return list.OfType<T>().FirstOrDefault(m => m.controllerId == controllerId
						&& m.categoryId == ReInput.mapping.GetMapCategoryId(categoryName) && m.layoutId == ReInput.LayoutId(layoutName));
				}

				public void LoadDefaultMaps(ControllerType controllerType)
				{
					list.RemoveAll(m => m.controllerType == controllerType);
					if (controllerType == ControllerType.Joystick)
					{
						foreach (Joystick joystick in _controllers.joysticks)
						{
							AddDefaultMaps(joystick);
						}
						return;
					}
					// the keyboard and the mouse are controller 0 of their type
					foreach (string category in defaultCategories)
					{
						ControllerMap map = ReInput.CreateDefaultMap(controllerType, category);
						if (map != null)
						{
							list.Add(map);
						}
					}
					mapEnabler.Apply();
				}

				internal void AddDefaultMaps(Joystick joystick)
				{
					foreach (string category in defaultCategories)
					{
						ControllerMap map = ReInput.CreateDefaultMap(ControllerType.Joystick, category);
						if (map != null)
						{
							map.controllerId = joystick.id;
							map.hardwareGuid = joystick.hardwareTypeGuid;
							list.Add(map);
						}
					}
				}
			}
		}
	}
}
