// Stand-in for Rewired's small data types: actions, input sources, controller events, polling and conflict info.
using System;
using UnityEngine;

namespace Rewired
{
	public class InputAction
	{
		public string name { get; private set; }

		internal InputAction(string name)
		{
			this.name = name;
		}
	}

	public struct InputActionSourceData
	{
		public Controller controller { get; private set; }
		public ControllerMap controllerMap { get; private set; }
		public ActionElementMap actionElementMap { get; private set; }

		internal InputActionSourceData(Controller controller, ActionElementMap actionElementMap)
		{
			this.controller = controller;
			this.controllerMap = actionElementMap.controllerMap;
			this.actionElementMap = actionElementMap;
		}

		public ControllerType controllerType
		{
			get { return controller.type; }
		}
	}

	public class ControllerStatusChangedEventArgs : EventArgs
	{
		public Controller controller { get; private set; }

		internal ControllerStatusChangedEventArgs(Controller controller)
		{
			this.controller = controller;
		}

		public int controllerId
		{
			get { return controller.id; }
		}

		public ControllerType controllerType
		{
			get { return controller.type; }
		}
	}

	public struct ControllerPollingInfo
	{
		public ControllerType controllerType { get; private set; }
		public KeyCode keyboardKey { get; private set; }

		internal ControllerPollingInfo(ControllerType controllerType, KeyCode keyboardKey)
		{
			this.controllerType = controllerType;
			this.keyboardKey = keyboardKey;
		}
	}

	public struct ElementAssignmentConflictInfo
	{
		internal ActionElementMap elementMap;

		internal ElementAssignmentConflictInfo(ActionElementMap elementMap)
		{
			this.elementMap = elementMap;
		}

		public InputAction action
		{
			get { return new InputAction(elementMap.actionName); }
		}

		public ControllerMap controllerMap
		{
			get { return elementMap.controllerMap; }
		}

		/// <summary>
		/// This is fixed at true in this stub. In Rewired it is false when the conflicting action
		/// or map is not user-assignable.
		/// </summary>
		public bool isUserAssignable
		{
			get { return true; }
		}
	}
}
