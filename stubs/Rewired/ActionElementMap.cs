// Stand-in for Rewired.ActionElementMap: one action bound to one element of a controller map.
using UnityEngine;

namespace Rewired
{
	public class ActionElementMap
	{
		public ControllerMap controllerMap { get; private set; }
		public int actionId { get; private set; }
		public int elementIdentifierId { get; internal set; }
		public Pole axisContribution { get; private set; }
		public ModifierKey modifierKey1 { get; internal set; }
		public ModifierKey modifierKey2 { get; internal set; }
		public ModifierKey modifierKey3 { get; internal set; }
		public bool enabled { get; set; }

		internal ActionElementMap(ControllerMap controllerMap, int actionId, int elementIdentifierId, Pole axisContribution)
		{
			this.controllerMap = controllerMap;
			this.actionId = actionId;
			this.elementIdentifierId = elementIdentifierId;
			this.axisContribution = axisContribution;
			enabled = true;
		}

		// every element the stand-in maps is a button
		public AxisType axisType
		{
			get { return AxisType.None; }
		}

		/// <summary>
		/// Always Full in this stub; in Rewired it reports the mapped axis range, which can also be
		/// Positive or Negative.
		/// </summary>
		public AxisRange axisRange
		{
			get { return AxisRange.Full; }
		}

		public KeyCode keyCode
		{
			get { return ReInput.ElementKeyCode(controllerMap.controllerType, elementIdentifierId); }
		}

		public string elementIdentifierName
		{
			get { return ReInput.ElementName(controllerMap.controllerType, elementIdentifierId); }
		}

		internal string actionName
		{
			get { return ReInput.ActionName(actionId); }
		}
	}
}
