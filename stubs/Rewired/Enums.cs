// Stand-in for Rewired's enums that the game names.
namespace Rewired
{
	public enum ControllerType
	{
		Keyboard = 0,
		Mouse = 1,
		Joystick = 2,
		Custom = 20
	}

	public enum AxisRange
	{
		Full = 0,
		Positive = 1,
		Negative = 2
	}

	public enum AxisType
	{
		None = 0
	}

	public enum Pole
	{
		Positive = 0,
		Negative = 1
	}

	public enum ModifierKey
	{
		None = 0
	}
}
