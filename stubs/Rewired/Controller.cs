// Stand-in for Rewired's controllers: the keyboard (always there) and joysticks (added by the host or a test).
using System;

namespace Rewired
{
	public class Controller
	{
		public int id { get; private set; }
		public ControllerType type { get; private set; }

		// order of the last input on this controller, for Player.ControllerHelper.GetLastActiveController
		internal long lastActive;

		internal Controller(int id, ControllerType type)
		{
			this.id = id;
			this.type = type;
		}
	}

	public sealed class Keyboard : Controller
	{
		internal Keyboard() : base(0, ControllerType.Keyboard)
		{
		}
	}

	public sealed class Joystick : Controller
	{
		private readonly float[] _motorLevels = new float[2];

		public Guid hardwareTypeGuid { get; private set; }

		internal Joystick(int id, Guid hardwareTypeGuid) : base(id, ControllerType.Joystick)
		{
			this.hardwareTypeGuid = hardwareTypeGuid;
		}

		public bool supportsVibration
		{
			get { return true; }
		}

		public int vibrationMotorCount
		{
			get { return _motorLevels.Length; }
		}

		public void SetVibration(int motorIndex, float motorLevel)
		{
			_motorLevels[motorIndex] = motorLevel;
		}

		public void StopVibration()
		{
			Array.Clear(_motorLevels, 0, _motorLevels.Length);
		}
	}
}
