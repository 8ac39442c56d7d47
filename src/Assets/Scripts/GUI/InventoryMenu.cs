/*
 * Runs the pause-menu inventory. Start loads the owned item indices from saved state, clones each
 * item's icon into the matching slot and marks equipped slots. Slots report selection and
 * confirmation as messages: OnInvSlotSelected fills the title and description panel, and
 * OnItemChosen toggles the equipped item and broadcasts the change through Root. Animators are
 * advanced by hand while time is paused. Closing plays an Exit animation, whose end unpauses Root
 * and destroys the menu.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GUI {
public class InventoryMenu : MonoBehaviour {

	public Inventory weaponInventory;
	public Inventory consumableInventory;
	public Inventory squireInventory;
	public Inventory artifactInventory;

	Transform weaponSlotsContainer;
	Transform consumableSlotsContainer;
	Transform squireSlotsContainer;
	Transform artifactSlotsContainer;

	float lastFrameTime;
	
	GameObject root;

	void Awake () {
		// Awake runs before any slot's Start. The eighth squire slot is enabled before the slots
		// hide themselves and reroute their neighbor links around disabled slots.
		if (BundleLoader.instance.getDLCAssetBundle("CollectorsDLC") != null)
			transform.Find("SquiresAndPotions/SquiresSlots/SlotSquire8").GetComponent<InventorySlot>().disabled = false;
	}

	// Use this for initialization
	void Start () {
		weaponSlotsContainer = transform.Find("Weapons/Slots");
		consumableSlotsContainer = transform.Find("SquiresAndPotions/PotionsSlots");
		squireSlotsContainer = transform.Find("SquiresAndPotions/SquiresSlots");
		artifactSlotsContainer = transform.Find("Runes/Slots");
		
		populateSlots();
		
		// A non-zero value also marks that Start has run, which OnCancel and OnSelectButton check.
		lastFrameTime = Time.realtimeSinceStartup;
		
		root = GameObject.Find("Root");

		BroadcastMessage("OnUpdateButtonLabel", SendMessageOptions.DontRequireReceiver);
		
		root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("Inventory_Open",  this.gameObject);
	}
	
	void Update() {
		if (Time.timeScale == 0) {
			// With timeScale at zero, animators would not advance on their own. Each one is
			// stepped by the real time since the previous frame instead.
			float realDeltaTime = Time.realtimeSinceStartup - lastFrameTime;
			
			lastFrameTime = Time.realtimeSinceStartup;
			
			foreach (Animator animator in GetComponentsInChildren<Animator>()) {
				animator.Update(realDeltaTime);
			}
		}
	}
	
	void OnCancel() {
		// Closing only starts after Start has run and while the menu rests at local y 0.
		if (lastFrameTime != 0 && transform.localPosition.y == 0)
			GetComponent<Animator>().SetTrigger("Exit");
	}

	void OnSelectButton() {
		if (lastFrameTime != 0 && transform.localPosition.y == 0) {
			root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("Inventory_Close",  root);
			GetComponent<Animator>().SetTrigger("Exit");
		}
	}
	
	/// <summary>
	/// The menu unpauses the game and removes itself only after its exit animation ends.
	/// </summary>
	void OnExitAnimationFinish() {
		root.SendMessage("unpause");
		Destroy(gameObject);
	}
	
	void OnItemChosen(InventorySlot slot) {
		Item chosenItem = slot.item;
		Inventory inventory = null;
		Transform slotsContainer = null;
		
		// A weapon is handled only when it is not already the equipped one. Choosing the equipped
		// weapon changes nothing, so a weapon cannot be unequipped here.
		if (weaponInventory.existingItems.Contains(chosenItem) && MelteLor.GameState.GetInt("equiped" + weaponInventory.name) != weaponInventory.existingItems.IndexOf(chosenItem)) {
			inventory = weaponInventory;
			slotsContainer = weaponSlotsContainer;
		} else if (consumableInventory.existingItems.Contains(chosenItem)) {
			inventory = consumableInventory;
			slotsContainer = consumableSlotsContainer;
		} else if (squireInventory.existingItems.Contains(chosenItem)) {
			inventory = squireInventory;
			slotsContainer = squireSlotsContainer;
		} else {
			// Items from other inventories, including artifacts, cannot be equipped and are
			// ignored.
			return;
		}
		
		// All slots in the group lose the Equiped flag first, so at most one shows as equipped.
		foreach (Transform t in slotsContainer) {
			((Transform)t).GetComponent<Animator>().SetBool("Equiped", false);
		}
		
		// The saved key "equiped" plus the inventory name holds the item's index in existingItems.
		// Choosing the equipped consumable or squire again deletes the key, which unequips it.
		if (MelteLor.GameState.GetInt("equiped" + inventory.name, -1) != inventory.existingItems.IndexOf(chosenItem)) {
			slot.GetComponent<Animator>().SetBool("Equiped", true);
			MelteLor.GameState.SetInt("equiped" + inventory.name, inventory.existingItems.IndexOf(chosenItem));
		} else {
			MelteLor.GameState.DeleteKey("equiped" + inventory.name);
		}
		
		// The message name is built from the inventory object's name; for example, an inventory
		// named X sends BCXUpdate with the item's GameObject.
		root.BroadcastMessage("BC" + inventory.name + "Update", chosenItem.gameObject);
		root.BroadcastMessage("BCUpdateInventories");
	}

	void OnInvSlotSelected(InventorySlot slot) {
		if (slot.item != null) {
			// The item's displayer prefab is instantiated only to read its text, and it is
			// destroyed at the end of this block.
			GameObject displayer = (GameObject) Instantiate(slot.item.itemDisplayer);
			string title = displayer.transform.Find("Title").GetComponent<TextMesh>().text, 
					description;
			
			if (weaponInventory.existingItems.Contains(slot.item)) {
				// Weapons and artifacts have one description per level, stored under the
				// Descriptions child named by the saved level, which defaults to 1.
				int level = MelteLor.GameState.GetInt(weaponInventory.name + slot.item.index + "level", 1);
				description = displayer.transform.Find("Descriptions/" + level).GetComponent<TextMesh>().text;
			} else if (artifactInventory.existingItems.Contains(slot.item)){
				int level = MelteLor.GameState.GetInt(artifactInventory.name + slot.item.index + "level", 1);
				description = displayer.transform.Find("Descriptions/" + level).GetComponent<TextMesh>().text;
			} else {
				description = displayer.transform.Find("Description").GetComponent<TextMesh>().text;
			}
			
			transform.Find("Description/SelectedTitle").GetComponent<TextMesh>().text = title;
			transform.Find("Description/SelectedDescription").GetComponent<TextMesh>().text = description;
			
			Destroy(displayer);
		} else {
			transform.Find("Description/SelectedTitle").GetComponent<TextMesh>().text = "";
			transform.Find("Description/SelectedDescription").GetComponent<TextMesh>().text = "";
		}

	}
	
	/// <summary>
	/// Saved arrays replace each inventory's ownedItems. With nothing saved, the list stays as it
	/// is.
	/// </summary>
	void getOwnedItems() {
		if (MelteLor.GameState.GetIntArray(weaponInventory.name) != null) {
			weaponInventory.ownedItems = new List<int>(MelteLor.GameState.GetIntArray(weaponInventory.name));
		}
		if (MelteLor.GameState.GetIntArray(consumableInventory.name) != null) {
			consumableInventory.ownedItems = new List<int>(MelteLor.GameState.GetIntArray(consumableInventory.name));
		}
		if (MelteLor.GameState.GetIntArray(squireInventory.name) != null) {
			squireInventory.ownedItems = new List<int>(MelteLor.GameState.GetIntArray(squireInventory.name));
		}
		if (MelteLor.GameState.GetIntArray(artifactInventory.name) != null) {
			artifactInventory.ownedItems = new List<int>(MelteLor.GameState.GetIntArray(artifactInventory.name));
		}
	}

	/// <summary>
	/// Each owned index i selects both child i of the slot container and existingItems[i], so the
	/// slot order in the hierarchy must match the item list order.
	/// </summary>
	void populateSlots() {
		
		getOwnedItems();
		
		foreach (int i in weaponInventory.ownedItems) {
			InventorySlot slot = weaponSlotsContainer.GetChild(i).GetComponent<InventorySlot>();
			slot.item = weaponInventory.existingItems[i];
			
			// The icon is cloned from the displayer's Icon child. It is placed slightly in front
			// of the slot and put on the menu's layer, so it renders with the menu.
			GameObject icon = (GameObject)Instantiate(slot.item.itemDisplayer.transform.Find("Icon").gameObject);
			icon.SetActive(true);
			icon.transform.parent = slot.transform;
			icon.transform.localPosition = new Vector3(0,0,-0.01f);
			
			icon.layer = this.gameObject.layer;
			
			if (MelteLor.GameState.GetInt("equiped" + weaponInventory.name, -1) == i) {
				slot.GetComponent<Animator>().SetBool("Equiped", true);
			}
		}		
		
		foreach (int i in squireInventory.ownedItems) { 
			InventorySlot slot = squireSlotsContainer.GetChild(i).GetComponent<InventorySlot>();
			slot.item = squireInventory.existingItems[i];
			
			GameObject icon = (GameObject)Instantiate(slot.item.itemDisplayer.transform.Find("Icon").gameObject);
			icon.transform.parent = slot.transform;
			icon.transform.localPosition = new Vector3(0,0,-0.01f);
			
			icon.layer = this.gameObject.layer;
			
			if (MelteLor.GameState.GetInt("equiped" + squireInventory.name, -1) == i) {
				slot.GetComponent<Animator>().SetBool("Equiped", true);
			}
		}
		
		
		foreach (int i in consumableInventory.ownedItems) {
			InventorySlot slot = consumableSlotsContainer.GetChild(i).GetComponent<InventorySlot>();
			slot.item = consumableInventory.existingItems[i];
			
			GameObject icon = (GameObject)Instantiate(slot.item.itemDisplayer.transform.Find("Icon").gameObject);
			icon.transform.parent = slot.transform;
			icon.transform.localPosition = new Vector3(0,0,-0.01f);
			
			icon.layer = this.gameObject.layer;
			
			// Consumable slots also show their saved quantity, for example "x0" when none is
			// stored.
			slot.transform.Find("PotionQuantity").GetComponent<TextMesh>().text = "x" + MelteLor.GameState.GetInt(consumableInventory.name+i+"quantity", 0);
			
			if (MelteLor.GameState.GetInt("equiped" + consumableInventory.name, -1) == i) {
				slot.GetComponent<Animator>().SetBool("Equiped", true);
			}
		}
		
		// Artifacts only get icons: no equipped state is shown for them.
		foreach (int i in artifactInventory.ownedItems) {
			InventorySlot slot = artifactSlotsContainer.GetChild(i).GetComponent<InventorySlot>();
			slot.item = artifactInventory.existingItems[i];
			
			GameObject icon = (GameObject)Instantiate(slot.item.itemDisplayer.transform.Find("Icon").gameObject);
			icon.transform.parent = slot.transform;
			icon.layer = this.gameObject.layer;
			icon.transform.localPosition = new Vector3(0,0,-0.01f);
		}
	}

}
}
