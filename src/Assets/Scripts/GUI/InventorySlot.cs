/*
 * Handles one inventory slot in a grid that is navigated by directional messages. Each slot links
 * to its neighbors, and a move clears this slot's selected flag and calls choose on the neighbor.
 * choose announces the new selection to the ancestor three levels up. Confirming a selected slot
 * that holds an item broadcasts OnItemChosen through Root.
 */
using UnityEngine;

namespace GUI {
public class InventorySlot : MonoBehaviour {

	public InventorySlot leftSlot, rightSlot, upSlot, downSlot, oppositeSlot;
	public bool selected = false, disabled = false;
	/// <summary>
	/// Input messages reach every slot. Without this flag, the slot that just received the
	/// selection could pass it on again during the same broadcast. Update clears the flag on the
	/// next frame.
	/// </summary>
	bool selectedThisFrame = false;
	public Item item;
	GameObject root;

	// Use this for initialization
	void Start () {
		root = GameObject.Find("Root");
		// A slot that starts out selected announces itself, so the cursor and description panel
		// begin on it.
		if (selected)
			transform.parent.parent.parent.BroadcastMessage("OnInvSlotSelected", this, SendMessageOptions.DontRequireReceiver);
		
		// A neighbor that is disabled is replaced by its own neighbor in the same direction. This
		// skips one disabled slot.
		if (upSlot != null && upSlot.disabled)
			upSlot = upSlot.upSlot;
		if (rightSlot != null && rightSlot.disabled)
			rightSlot = rightSlot.rightSlot;
		if (downSlot != null && downSlot.disabled)
			downSlot = downSlot.downSlot;
		if (leftSlot != null && leftSlot.disabled)
			leftSlot = leftSlot.leftSlot;
		
		// Disabled slots deactivate only after the links are fixed, and then they receive no
		// messages.
		if (disabled)
			gameObject.SetActive(false);
	}
	
	void Update() {
		selectedThisFrame = false;
	}

	public void choose() {
		root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("GUI_Move",  this.gameObject);
		selected = true;
		selectedThisFrame = true;
		transform.parent.parent.parent.BroadcastMessage("OnInvSlotSelected", this, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Only the selected slot, and only when it holds an item, reports a choice.
	/// </summary>
	void OnConfirm() {
		if (item != null && selected) {
			root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("GUI_Selection",  this.gameObject);

			root.BroadcastMessage("OnItemChosen", this, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void TrySelectSlot(InventorySlot slot) {
		if (!selected || selectedThisFrame || slot == null)
			return;
		// The selection is cleared before handing it on, so only one slot stays selected.
		selected = false;
		slot.choose();
	}

	void OnUp() {
		TrySelectSlot(upSlot);
	}
	
	void OnDown() {
		TrySelectSlot(downSlot);
	}
	
	void OnRight() {
		TrySelectSlot(rightSlot);
	}
	
	void OnLeft() {
		TrySelectSlot(leftSlot);
	}
}

}
