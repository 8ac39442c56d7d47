// Stand-in for Rewired.Data.Mapping.HardwareJoystickMap: the asset naming one joystick model by its Guid.
using System;
using UnityEngine;

namespace Rewired.Data.Mapping
{
	public class HardwareJoystickMap : ScriptableObject
	{
		public Guid Guid { get; }
	}
}
