/*
 * Keeps a vertical list of item objects mapped onto a fixed set of slot transforms, moving the
 * highlight up and down and scrolling the visible window when the highlight sits on the first or
 * last slot. topSlotItemIndex says which item fills slots[0] and selectedItemIndex which item is
 * highlighted. updateSlots places the visible items, restores their saved layers, parks every
 * other item on layer 15 and moves the progress marker. Confirm and context input hand the
 * highlighted item to the "Root" object by message. Update drives the Animators by real time while
 * the game is paused.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GUI {
	public class Scroller : MonoBehaviour {

		public const string SELECTION_BROADCAST = "OnScrollerItemSelected";
		public const string ALT_SELECTION_BROADCAST = "OnScrollerItemAltSelected";

		/// <summary>
		/// Moved in local space from markerStartPoint toward markerStopPoint in proportion to how
		/// far the list is scrolled.
		/// </summary>
		public Transform progressMarker;
		public Vector2 markerStartPoint;
		public Vector2 markerStopPoint;

		public GameObject arrowMore;
		public GameObject arrowLess;
		public bool horizontal;
		public bool vertical;
		public List<Transform> slots;
		public List<GameObject> items;

		/// <summary>
		/// Layer of every item transform, captured once by the first updateSlots that has items,
		/// before that call overwrites the layers.
		/// </summary>
		private readonly Dictionary<Transform, int> layerMap = new Dictionary<Transform, int>();

		public bool hidingItemsAbove {
			get {
				return topSlotItemIndex > 0;
			}
		}

		/// <summary>
		/// With 3 slots and 5 items this is true while topSlotItemIndex is 0 or 1.
		/// </summary>
		public bool hidingItemsBelow {
			get {
				return (topSlotItemIndex + slots.Count) < items.Count;
			}
		}

		/// <summary>
		/// Index of the item shown in slots[0]; OnDown keeps it between 0 and items.Count -
		/// slots.Count.
		/// </summary>
		private int topSlotItemIndex;
		private int selectedItemIndex;
		private GameObject selectedItem;
		private float lastFrameTime;
		private GameObject root;
		private void Start() {
			root = GameObject.Find("Root");
			// Seeded here so the first paused frame measures its delta from scene start rather
			// than from zero.
			lastFrameTime = Time.realtimeSinceStartup;
			if (progressMarker != null) {
				progressMarker.localPosition = (Vector3)markerStartPoint;
			}
		}

		private void Update() {
			// keep the arrows and items animating while the game is paused
			if (Time.timeScale == 0) {
				// With timeScale 0 the scaled frame time is zero, so the real elapsed time is
				// measured and fed to each Animator by hand.
				float frametime = Time.realtimeSinceStartup - lastFrameTime;
				lastFrameTime = Time.realtimeSinceStartup;
				if (arrowLess != null) {
					arrowLess.GetComponent<Animator>().Update(frametime);
				}
				if (arrowMore != null) {
					arrowMore.GetComponent<Animator>().Update(frametime);
				}
				// Every item must carry an Animator, since the result of GetComponent is used
				// unchecked.
				for(int i = 0; i < items.Count; i++) {
					items[i].GetComponent<Animator>().Update(frametime);
				}
			}
		}

		/// <summary>
		/// Resets to the first item in the top slot and highlights it; with no items only
		/// updateSlots runs, and it does nothing.
		/// </summary>
		public void initialize() {
			selectedItemIndex = 0;
			topSlotItemIndex = 0;
			if (items.Count > 0) {
				selectedItem = items[0];
				selectedItem.GetComponent<Animator>().SetBool("Selected", true);
			}
			updateSlots();
		}

		public void OnUp() {
			if (vertical) {
				// The window scrolls before the highlight moves, so the newly highlighted item
				// lands in slots[0]. Example with 3 slots: top 2 and selected 2 on slot 0 becomes
				// top 1, showing items 1 to 3, then selected 1 on slot 0.
				if (selectedItem.transform.position == slots[0].position) {
					if(topSlotItemIndex > 0) {
						topSlotItemIndex--;
						if (arrowLess != null) {
							arrowLess.GetComponent<Animator>().SetTrigger("Activate");
						}
						updateSlots();
					}
				}
				if (selectedItemIndex > 0) {
					root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("GUI_Move", gameObject);
					selectedItemIndex--;
					selectedItem.GetComponent<Animator>().SetBool("Selected", false);
					selectedItem = items[selectedItemIndex];
					selectedItem.GetComponent<Animator>().SetBool("Selected", true);
					// DontRequireReceiver lets items without a markSelected handler be highlighted
					// without an error.
					selectedItem.SendMessage("markSelected", SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		public void OnDown() {
			if (vertical) {
				// Mirror of OnUp: with 3 slots and 5 items, top 0 and selected 2 on the last slot
				// becomes top 1, showing items 1 to 3, then selected 3 on the last slot.
				if (selectedItem.transform.position == slots[slots.Count - 1].position) {
					if (topSlotItemIndex < (items.Count - slots.Count)) {
						topSlotItemIndex++;
						if (arrowMore != null) {
							arrowMore.GetComponent<Animator>().SetTrigger("Activate");
						}
						updateSlots();
					}
				}
				if (selectedItemIndex < (items.Count - 1)) {
					root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("GUI_Move", gameObject);
					selectedItemIndex++;
					selectedItem.GetComponent<Animator>().SetBool("Selected", false);
					selectedItem = items[selectedItemIndex];
					selectedItem.GetComponent<Animator>().SetBool("Selected", true);
					selectedItem.SendMessage("markSelected", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		public void OnLeft() {
			if (horizontal) {
			}
		}

		public void OnRight() {
			if (horizontal) {
			}
		}

		public void OnConfirm() {
			// BroadcastMessage reaches Root and all its descendants, while OnContextY uses
			// SendMessage, which reaches only components on Root itself.
			root.BroadcastMessage(SELECTION_BROADCAST, selectedItem, SendMessageOptions.DontRequireReceiver);
		}
		
		public void OnContextY() {
			root.SendMessage(ALT_SELECTION_BROADCAST, selectedItem, SendMessageOptions.DontRequireReceiver);
		}

		public void updateSlots() {
			if (items.Count > 0) {
				if (layerMap.Count == 0) {
					saveObjectsLayers();
				}
				// Re-read from the index so the highlight follows a replaced items list;
				// selectedItemIndex must be below items.Count.
				selectedItem = items[selectedItemIndex];

				// Treat the game objects first to take care of "dead" objects
				for (int i = 0; i < items.Count; i++) {
					foreach (Transform t in items[i].GetComponentsInChildren<Transform>(true)) {
						// Every item goes to layer 15 first, so items that just left the window do
						// not keep their visible layer.
						t.gameObject.layer = 15;
					}
				}

				// Treat the displaced objects
				for (int i = 0; i < items.Count; i++) {
					// Item i is shown when 0 <= i - topSlotItemIndex < slots.Count; with top 2 and
					// 3 slots, items 2, 3 and 4 fill slots 0, 1 and 2.
					if (i >= (topSlotItemIndex) && (i - topSlotItemIndex) < slots.Count) {
						items[i].transform.position = slots[(i - topSlotItemIndex)].position;
						foreach (Transform t in items[i].GetComponentsInChildren<Transform>(true)) {
							if (layerMap.ContainsKey(t)) {
								t.gameObject.layer = layerMap[t];
							}
							else {
								// A transform added after the snapshot takes its parent's layer,
								// which this depth-first walk has already restored.
								t.gameObject.layer = t.parent.gameObject.layer;
							}
						}
					}
				}
				// The guard also keeps topSlotsOfRoom above zero; with 5 items and 3 slots, room
				// is 2 and top 1 puts the marker halfway.
				if (progressMarker != null && slots.Count < items.Count) {
					Vector2 markerTotalTravel = markerStopPoint - markerStartPoint;
					int topSlotsOfRoom = items.Count - slots.Count; //How many positions need to exist in the scrolling track for this
					progressMarker.localPosition = (Vector3)(markerStartPoint + ((float)topSlotItemIndex / ((float)topSlotsOfRoom)) * markerTotalTravel);
				}
				selectedItem.GetComponent<Animator>().SetBool("Selected", true);
				selectedItem.SendMessage("markSelected", SendMessageOptions.DontRequireReceiver);
			}
		}

		private void saveObjectsLayers() {
			for (int i = 0; i < items.Count; i++) {
				foreach (Transform t in items[i].GetComponentsInChildren<Transform>(true)) {
					layerMap[t] = t.gameObject.layer;
				}
			}
		}
	}
}
