using UnityEngine;

namespace GUI 
{
	/// <summary>
	/// Keyboard cursor.
	/// </summary>
	public class KeyboardCursor : MonoBehaviour
	{
		/// <summary>
		/// Raises the key selected event.
		/// </summary>
		/// <param name="slot">Slot.</param>
		void OnKeySelected(Key slot)
		{
			transform.position = slot.transform.position;
		}
	}
}
