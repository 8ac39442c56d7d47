// Stand-in for Rewired.InputMapper: maps the next element pressed on the context's controller to the context's action.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
	public class InputMapper
	{
		internal static readonly List<InputMapper> running = new List<InputMapper>();

		private int _element;
		private List<ElementAssignmentConflictInfo> _conflicts;
		private bool _waitingForResponse;

		public Options options { get; private set; }
		public Context mappingContext { get; private set; }

		public event Action<InputMappedEventData> InputMappedEvent;
		public event Action<ConflictFoundEventData> ConflictFoundEvent;
		public event Action<StoppedEventData> StoppedEvent;
		public event Action<CanceledEventData> CanceledEvent;

		public InputMapper()
		{
			options = new Options();
		}

		/// <summary>
		/// This always returns true and does no polling in this stub, so a mapping happens only
		/// when the host calls Press for the context's controller. Rewired's InputMapper polls the
		/// controllers itself.
		/// </summary>
		public bool Start(Context context)
		{
			mappingContext = context;
			running.Add(this);
			return true;
		}

		public void Clear()
		{
			InputMappedEvent = null;
			ConflictFoundEvent = null;
			StoppedEvent = null;
			CanceledEvent = null;
			running.Remove(this);
		}

		internal static void Press(Controller controller, int elementIdentifierId)
		{
			foreach (InputMapper mapper in running.ToArray())
			{
				ControllerMap map = mapper.mappingContext.controllerMap;
				if (map.controllerType == controller.type && map.controllerId == controller.id)
				{
					mapper.OnElementPressed(controller, elementIdentifierId);
				}
			}
		}

		private void OnElementPressed(Controller controller, int elementIdentifierId)
		{
			if (_waitingForResponse)
			{
				return;
			}
			KeyCode key = controller.type == ControllerType.Keyboard ? (KeyCode)elementIdentifierId : KeyCode.None;
			if (options.isElementAllowedCallback != null && !options.isElementAllowedCallback(new ControllerPollingInfo(controller.type, key)))
			{
				return;
			}
			_element = elementIdentifierId;
			_conflicts = options.checkForConflicts ? FindConflicts() : new List<ElementAssignmentConflictInfo>();
			if (_conflicts.Count == 0)
			{
				Map();
			}
			else if (ConflictFoundEvent == null)
			{
				Respond(options.defaultActionWhenConflictFound);
			}
			else
			{
				_waitingForResponse = true;
				ConflictFoundEvent(new ConflictFoundEventData { conflicts = _conflicts, responseCallback = Respond });
			}
		}

		// enabled element maps on the same controller already using the element, in this player's maps and/or the other players'
		private List<ElementAssignmentConflictInfo> FindConflicts()
		{
			ControllerMap map = mappingContext.controllerMap;
			var conflicts = new List<ElementAssignmentConflictInfo>();
			foreach (Player player in ReInput.players.all)
			{
				bool self = player.controllers.maps.list.Contains(map);
				if (self ? !options.checkForConflictsWithSelf : !options.checkForConflictsWithAllPlayers)
				{
					continue;
				}
				foreach (ControllerMap other in player.controllers.maps.list)
				{
					if (!other.enabled || other.controllerType != map.controllerType || other.controllerId != map.controllerId)
					{
						continue;
					}
					foreach (ActionElementMap elementMap in other.elementMaps)
					{
						if (elementMap.elementIdentifierId == _element && elementMap != mappingContext.actionElementMapToReplace
							&& !(other == map && elementMap.actionName == mappingContext.actionName))
						{
							conflicts.Add(new ElementAssignmentConflictInfo(elementMap));
						}
					}
				}
			}
			return conflicts;
		}

		private void Respond(ConflictResponse response)
		{
			_waitingForResponse = false;
			if (response == ConflictResponse.Cancel)
			{
				running.Remove(this);
				CanceledEvent?.Invoke(new CanceledEventData());
				StoppedEvent?.Invoke(new StoppedEventData());
				return;
			}
			foreach (ElementAssignmentConflictInfo conflict in _conflicts)
			{
				conflict.elementMap.controllerMap.elementMaps.Remove(conflict.elementMap);
			}
			Map();
		}

		private void Map()
		{
			ControllerMap map = mappingContext.controllerMap;
			ActionElementMap elementMap = mappingContext.actionElementMapToReplace;
			if (elementMap == null)
			{
				elementMap = new ActionElementMap(map, ReInput.ActionId(mappingContext.actionName), _element, Pole.Positive);
				map.elementMaps.Add(elementMap);
			}
			else
			{
				elementMap.elementIdentifierId = _element;
			}
			running.Remove(this);
			InputMappedEvent?.Invoke(new InputMappedEventData { inputMapper = this, actionElementMap = elementMap });
			StoppedEvent?.Invoke(new StoppedEventData());
		}

		public enum ConflictResponse
		{
			Cancel = 0,
			Replace = 1
		}

		public class Options
		{
			public bool checkForConflicts { get; set; }
			public bool checkForConflictsWithAllPlayers { get; set; }
			public bool checkForConflictsWithSelf { get; set; }
			public ConflictResponse defaultActionWhenConflictFound { get; set; }
			public bool ignoreMouseXAxis { get; set; }
			public bool ignoreMouseYAxis { get; set; }
			public Predicate<ControllerPollingInfo> isElementAllowedCallback { get; set; }
		}

		public class Context
		{
			public string actionName { get; set; }
			public ControllerMap controllerMap { get; set; }
			public ActionElementMap actionElementMapToReplace { get; set; }
		}

		public class InputMappedEventData
		{
			public InputMapper inputMapper { get; internal set; }
			public ActionElementMap actionElementMap { get; internal set; }
		}

		public class ConflictFoundEventData
		{
			public IList<ElementAssignmentConflictInfo> conflicts { get; internal set; }
			public Action<ConflictResponse> responseCallback { get; internal set; }
		}

		public class StoppedEventData
		{
		}

		public class CanceledEventData
		{
		}
	}
}
