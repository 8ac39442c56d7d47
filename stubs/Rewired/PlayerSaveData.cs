// Stand-in for Rewired's player save data: a player's controller maps, by controller type.
namespace Rewired
{
	public struct PlayerSaveData
	{
		public KeyboardMapSaveData[] keyboardMapSaveData { get; internal set; }
		public MouseMapSaveData[] mouseMapSaveData { get; internal set; }
		public JoystickMapSaveData[] joystickMapSaveData { get; internal set; }

		public int keyboardMapCount
		{
			get { return keyboardMapSaveData.Length; }
		}

		public int mouseMapCount
		{
			get { return mouseMapSaveData.Length; }
		}

		public int joystickMapCount
		{
			get { return joystickMapSaveData.Length; }
		}
	}

	public class KeyboardMapSaveData
	{
		public KeyboardMap keyboardMap { get; private set; }

		internal KeyboardMapSaveData(KeyboardMap map)
		{
			keyboardMap = map;
		}
	}

	public class MouseMapSaveData
	{
		// named keyboardMap, as in Rewired
		public MouseMap keyboardMap { get; private set; }

		internal MouseMapSaveData(MouseMap map)
		{
			keyboardMap = map;
		}
	}

	public class JoystickMapSaveData
	{
		public JoystickMap joystickMap { get; private set; }

		internal JoystickMapSaveData(JoystickMap map)
		{
			joystickMap = map;
		}
	}
}
