/*
 * Moves the cursor onto whichever inventory slot was just selected.
 */
using UnityEngine;

namespace GUI {
public class InventoryCursor : MonoBehaviour {

	void OnInvSlotSelected(InventorySlot slot) {
		transform.position = slot.transform.position;
	}
}
}
