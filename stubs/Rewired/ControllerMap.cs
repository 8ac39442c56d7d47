// Stand-in for Rewired's controller maps: the action-to-element maps of one controller, one category and one layout.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Rewired
{
	public class ControllerMap
	{
		internal readonly List<ActionElementMap> elementMaps = new List<ActionElementMap>();
		internal int controllerId;

		public ControllerType controllerType { get; private set; }
		public int categoryId { get; internal set; }
		public int layoutId { get; internal set; }
		public Guid hardwareGuid { get; internal set; }
		public bool enabled { get; set; }

		internal ControllerMap(ControllerType controllerType)
		{
			this.controllerType = controllerType;
			enabled = true;
		}

		/// <summary>
		/// Every type but keyboard and mouse gives a JoystickMap here, custom controllers included;
		/// Rewired has a separate CustomControllerMap.
		/// </summary>
		internal static ControllerMap Create(ControllerType controllerType)
		{
			switch (controllerType)
			{
				case ControllerType.Keyboard:
					return new KeyboardMap();
				case ControllerType.Mouse:
					return new MouseMap();
				default:
					return new JoystickMap();
			}
		}

		public IList<ActionElementMap> AllMaps
		{
			get { return elementMaps.AsReadOnly(); }
		}

		// every element the stand-in maps is a button
		public IList<ActionElementMap> ButtonMaps
		{
			get { return elementMaps.AsReadOnly(); }
		}

		public int elementMapCount
		{
			get { return elementMaps.Count; }
		}

		public bool CreateElementMap(int actionId, Pole axisContribution, KeyCode keyCode, ModifierKey modifierKey1, ModifierKey modifierKey2, ModifierKey modifierKey3)
		{
			elementMaps.Add(new ActionElementMap(this, actionId, (int)keyCode, axisContribution) {
				modifierKey1 = modifierKey1,
				modifierKey2 = modifierKey2,
				modifierKey3 = modifierKey3
			});
			// Always true in this stub, which adds any binding without checks; Rewired's
			// CreateElementMap returns false when it cannot create the map.
			return true;
		}

		public void DeleteButtonMapsWithAction(string actionName)
		{
			elementMaps.RemoveAll(m => m.actionName == actionName);
		}

		public int GetElementMapsWithAction(string actionName, bool skipDisabledMaps, List<ActionElementMap> results)
		{
			results.Clear();
			results.AddRange(elementMaps.Where(m => m.actionName == actionName && (m.enabled || !skipDisabledMaps)));
			return results.Count;
		}

		public ActionElementMap GetFirstElementMapWithAction(string actionName, bool skipDisabledMaps = false)
		{
			return elementMaps.FirstOrDefault(m => m.actionName == actionName && (m.enabled || !skipDisabledMaps));
		}

		public string ToXmlString()
		{
			return new XElement("ControllerMap",
				new XAttribute("categoryId", categoryId),
				new XAttribute("layoutId", layoutId),
				new XAttribute("hardwareGuid", hardwareGuid),
				new XAttribute("enabled", enabled),
				elementMaps.Select(m => new XElement("ActionElementMap",
					new XAttribute("actionId", m.actionId),
					new XAttribute("elementIdentifierId", m.elementIdentifierId),
					new XAttribute("axisContribution", m.axisContribution),
					new XAttribute("modifierKey1", m.modifierKey1),
					new XAttribute("modifierKey2", m.modifierKey2),
					new XAttribute("modifierKey3", m.modifierKey3),
					new XAttribute("enabled", m.enabled)))
			).ToString(SaveOptions.DisableFormatting);
		}

		public static ControllerMap CreateFromXml(ControllerType controllerType, string xmlString)
		{
			XElement xml = XElement.Parse(xmlString);
			ControllerMap map = Create(controllerType);
			map.categoryId = (int)xml.Attribute("categoryId");
			map.layoutId = (int)xml.Attribute("layoutId");
			map.hardwareGuid = Guid.Parse((string)xml.Attribute("hardwareGuid"));
			map.enabled = (bool)xml.Attribute("enabled");
			foreach (XElement e in xml.Elements("ActionElementMap"))
			{
				map.elementMaps.Add(new ActionElementMap(map, (int)e.Attribute("actionId"), (int)e.Attribute("elementIdentifierId"),
					Enum.Parse<Pole>((string)e.Attribute("axisContribution"))) {
					modifierKey1 = Enum.Parse<ModifierKey>((string)e.Attribute("modifierKey1")),
					modifierKey2 = Enum.Parse<ModifierKey>((string)e.Attribute("modifierKey2")),
					modifierKey3 = Enum.Parse<ModifierKey>((string)e.Attribute("modifierKey3")),
					enabled = (bool)e.Attribute("enabled")
				});
			}
			return map;
		}
	}

	public sealed class KeyboardMap : ControllerMap
	{
		internal KeyboardMap() : base(ControllerType.Keyboard)
		{
		}
	}

	public sealed class MouseMap : ControllerMap
	{
		internal MouseMap() : base(ControllerType.Mouse)
		{
		}
	}

	public sealed class JoystickMap : ControllerMap
	{
		internal JoystickMap() : base(ControllerType.Joystick)
		{
		}
	}
}
