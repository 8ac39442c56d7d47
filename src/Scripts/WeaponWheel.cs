/*
 * Runs a radial weapon wheel for the player. Holding a change-weapon button starts a timer in
 * Update. Once that timer passes timeToOpen, the wheel opens, slows time and stops player input.
 * Releasing the button before then cycles inventory 0's equipped item forward or back instead.
 * While the wheel is open and its enter animation has finished, button-down presses move the
 * selection between linked InventorySlot children, and each new selection is saved to GameState
 * and broadcast to Root. Closing plays the exit animation, and the out-animation-end message
 * restores input, the parent's position and the time scale.
 */
using System.Collections.Generic;
using GryphonKnight;
using Rewired;
using UnityEngine;
using MelteLor;

namespace GUI
{
	public class WeaponWheel : MonoBehaviour
	{
        /// <summary>
        /// Becomes true in OpenWheel and false only in OnWheaponWheelOutAnimationEnd, so it stays
        /// true while the exit animation plays.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return onWeaponWheel;
            }
        }

		/// <summary>
		/// Update compares the counter against this with a strict greater-than, so with 5.0 the
		/// wheel opens on the first frame the held time exceeds 5 seconds.
		/// </summary>
		public float timeToOpen = 5.0f;

		/// <summary>
		/// Indexed by currentInventory. Each inventory's name builds the GameState key
		/// "equiped"+name and the Root message "BC"+name+"Update". Index 0 is the one the release
		/// handlers cycle through.
		/// </summary>
		public List<Inventory> Inventories;
		public InventorySlot leftSlot;
		public InventorySlot rightSlot;
		public InventorySlot upSlot;
		public InventorySlot downSlot;
		public InventorySlot upLeftSlot;
		public InventorySlot upRightSlot;
		public InventorySlot downLeftSlot;
		public InventorySlot downRightSlot;
		/// <summary>
		/// Whether this slot is active decides if SetSelectedSlotConsideringCenter may pick it;
		/// TrySetCurrentInventory activates it only for inventory 0.
		/// </summary>
		public InventorySlot centerSlot;

        /// <summary>
        /// Upper bound for the four released-time timers advanced in UpdateDirectionsTimers.
        /// </summary>
        [SerializeField]
        private float _timeToReleaseDiagonal = 0.1f;

		private InventorySlot selectedSlot;

		/// <summary>
		/// Hold GetButtonDown results; UpdateButtonPresses refreshes them only while the wheel is
		/// open.
		/// </summary>
		private bool _upPressedThisFrame;
		private bool _downPressedThisFrame;
		private bool _leftPressedThisFrame;
		private bool _rightPressedThisFrame;


		/// <summary>
		/// Set by a change-weapon press and cleared by release, by closing, or when the wheel
		/// opens.
		/// </summary>
		private bool waitingForWheel = false;
		/// <summary>
		/// True from the end of the enter animation until closing starts; it gates slot navigation,
		/// equipping and inventory switching.
		/// </summary>
		private bool canChangeInventory = false;
		private bool onCutscene = false;
		private float timeToOpenCounter = 0;
		/// <summary>
		/// Selection from the previous frame; Update compares against it to detect changes.
		/// </summary>
		private InventorySlot lastSelectedSlot;
		private float leftReleasedTime = 0.0f;
		private float rightReleasedTime = 0.0f;
		private float upReleasedTime = 0.0f;
		private float downReleasedTime = 0.0f;
		private GameObject root;
		private GameObject cursor;

		private bool onWeaponWheel = false;
		/// <summary>
		/// Captured once in Start; OpenWheel offsets from it and the out-animation end restores it.
		/// </summary>
		private Vector3 parentPosition;
		private int currentInventory = 0;

		// Use this for initialization
		void Start ()
		{
			root = GameObject.Find("Root");
			cursor = transform.Find("WeaponWheelCursor").gameObject;

			// The parent's position is cached here because OpenWheel moves the parent.
			parentPosition = transform.parent.position;

			// Filling the slots here also sets selectedSlot to the equipped item's slot, so the
			// first Update broadcasts OnInvSlotSelected but cannot re-equip while
			// canChangeInventory is false.
			populateSlots ();
			timeToOpenCounter = 0;
		}

		private void UpdateButtonPresses ()
		{
			// Only lets you set the buttons as presses when the weapon wheel is opened
			if (!onWeaponWheel)
				return;

			Player player = ReInput.players.GetPlayer ("Oliver");

			_upPressedThisFrame = player.GetButtonDown ("Up");
			_downPressedThisFrame = player.GetButtonDown ("Down");
			_leftPressedThisFrame = player.GetButtonDown ("Left");
			_rightPressedThisFrame = player.GetButtonDown ("Right");

			// A new press restarts that direction's released timer from zero.
			if (_upPressedThisFrame) {
				upReleasedTime = 0;
			}

			if (_downPressedThisFrame) {
				downReleasedTime = 0;
			}

			if (_leftPressedThisFrame) {
				leftReleasedTime = 0;
			}

			if (_rightPressedThisFrame) {
				rightReleasedTime = 0;
			}
		}

		/// <summary>
		/// Uses unscaled time so the timers run at real speed while OpenWheel holds timeScale at
		/// 0.05. A timer grows only while below the cap: with a 0.1 cap and 0.016 s frames it goes
		/// 0.096, then 0.112, and stops.
		/// </summary>
		private void UpdateDirectionsTimers ()
		{
			float deltaTime = Time.unscaledDeltaTime;
			if (!_upPressedThisFrame && upReleasedTime < _timeToReleaseDiagonal)
				upReleasedTime += deltaTime;

			if (!_downPressedThisFrame && downReleasedTime < _timeToReleaseDiagonal)
				downReleasedTime += deltaTime;

			if (!_leftPressedThisFrame && leftReleasedTime < _timeToReleaseDiagonal)
				leftReleasedTime += deltaTime;

			if (!_rightPressedThisFrame && rightReleasedTime < _timeToReleaseDiagonal)
				rightReleasedTime += deltaTime;
		}

		/// <summary>
		/// When the center slot is active and the previous selection is the desired slot's
		/// oppositeSlot, the cursor lands on the center instead of crossing the wheel.
		/// </summary>
		private void SetSelectedSlotConsideringCenter (InventorySlot desired, InventorySlot oppositeSlot)
		{
			// This is only enabled for the weapon
			if (centerSlot.gameObject.activeSelf)
				selectedSlot = (lastSelectedSlot == oppositeSlot) ? centerSlot : desired;
			else
				selectedSlot = desired;
		}

		/// <summary>
		/// Only one direction applies per frame, tried in the order up, down, left, right. A
		/// pressed direction with no linked neighbour falls through to the next pressed one.
		/// </summary>
		private void UpdateSelectedSlot ()
		{
			// Here we are just setting the desired slot to the slot that the cursor should move to
			// Notice that instead of having every possible combination, we just test each possible direction
			InventorySlot desire = null;
			if (selectedSlot == null)
				return;
			if (_upPressedThisFrame && selectedSlot.upSlot != null)
				desire = selectedSlot.upSlot;
			else if (_downPressedThisFrame && selectedSlot.downSlot != null)
				desire = selectedSlot.downSlot;
			else if (_leftPressedThisFrame && selectedSlot.leftSlot != null)
				desire = selectedSlot.leftSlot;
			else if (_rightPressedThisFrame && selectedSlot.rightSlot != null)
				desire = selectedSlot.rightSlot;

			if (desire != null)
				SetSelectedSlotConsideringCenter (desire, desire.oppositeSlot);
		}

		// Update is called once per frame
		void Update ()
		{
			// Presses are read first so a button pressed this frame moves the selection in this
			// same frame.
			UpdateButtonPresses();
			
			if (canChangeInventory)
				UpdateSelectedSlot ();

			if (selectedSlot != null) {

				cursor.SetActive (true);

				// Acts only on a change of selection. Equipping also needs an item in the slot and
				// canChangeInventory, so selections made by populateSlots while the wheel is
				// closed do not re-equip.
				if (selectedSlot != lastSelectedSlot) {
					BroadcastMessage ("OnInvSlotSelected", selectedSlot, SendMessageOptions.DontRequireReceiver);

					if (selectedSlot.item != null && canChangeInventory) {
						root.transform.Find ("GlobalSFX").GetComponent<SFXManager> ().playSound ("WeaponWheel_Change", gameObject);

						// Stores the item's index in existingItems; for example, a slot holding
						// existingItems[3] saves 3.
						GameState.SetInt ("equiped" + Inventories [currentInventory].name, Inventories [currentInventory].existingItems.IndexOf (selectedSlot.item));
						root.BroadcastMessage ("BC" + Inventories [currentInventory].name + "Update", selectedSlot.item.gameObject);
						root.BroadcastMessage ("BCUpdateInventories");
					}
				}

				lastSelectedSlot = selectedSlot;
			} else {

				cursor.SetActive (false);

			}

			// While a lance is charging the counter pauses, but the pending open is kept.
			if (waitingForWheel) {

                if (GryphonKnight.GryphonKnight.instance.weaponInUse.GetComponent<LanceCharge>() != null &&
                    GryphonKnight.GryphonKnight.instance.weaponInUse.GetComponent<LanceCharge>().chargingLance) {
                    return;
                }

                // Scaled time, unlike the direction timers.
                timeToOpenCounter += Time.deltaTime;

				if (timeToOpenCounter > timeToOpen) {
					waitingForWheel = false;
					OpenWheel ();
				}
			}
		}

		/// <summary>
		/// If GameState has no stored array, the inventory keeps its current ownedItems list.
		/// </summary>
		private void getOwnedItems(){
			if (GameState.GetIntArray (Inventories [currentInventory].name) != null) {
				Inventories [currentInventory].ownedItems =
                    new List<int> (GameState.GetIntArray (Inventories [currentInventory].name));
			} 
		}

		/// <summary>
		/// Each owned value is used both as a child index and as an existingItems index, so owned
		/// item 4 fills child 4 with existingItems[4]. The equipped key defaults to 0, and if the
		/// equipped item is not owned, selectedSlot is left as it was.
		/// </summary>
		private void populateSlots ()
		{
			getOwnedItems ();

			int equipedWeapon = GameState.GetInt ("equiped" + Inventories [currentInventory].name, 0);

			foreach (int item in Inventories [currentInventory].ownedItems) {
				InventorySlot slot = transform.GetChild (item).GetComponent<InventorySlot> ();

				if (equipedWeapon == item) {
					selectedSlot = slot;
				}

				//If slot already has an object, we don't create any.
				if (slot.item == null) {

					slot.item = Inventories [currentInventory].existingItems [item];

					// Copies the item displayer's Icon child into the slot, on the wheel's layer,
					// just in front of the slot at z -0.01.
					GameObject icon = (GameObject)GameObject.Instantiate (slot.item.itemDisplayer.transform.Find ("Icon").gameObject);
					icon.SetActive (true);
					icon.transform.parent = slot.transform;
					icon.layer = gameObject.layer;
					icon.transform.localScale = slot.transform.localScale;
					icon.transform.localPosition = new Vector3 (0, 0, -0.01f);
				}
			}
		}

		/// <summary>
		/// Clears the first nine children's items and destroys every child of those slots,
		/// including the icons populateSlots added.
		/// </summary>
		private void emptySlots ()
		{
			for (int i = 0; i < 9; i++) {
				InventorySlot slot = transform.GetChild (i).GetComponent<InventorySlot> ();

				slot.item = null;

				foreach (Transform child in slot.transform) {
					GameObject.Destroy(child.gameObject);
				}
			}
		}

		/// <summary>
		/// When input is disabled, berserking, or a lance is charging, the press is ignored unless
		/// the wheel is already open. Otherwise the hold timer restarts.
		/// </summary>
		void OnChangeWeaponRight ()
		{
			if(!GryphonKnight.GryphonKnight.instance.inputEnabled || GryphonKnight.GryphonKnight.instance.isBerserking ||
                (GryphonKnight.GryphonKnight.instance.weaponInUse.GetComponent<LanceCharge>() != null &&
				GryphonKnight.GryphonKnight.instance.weaponInUse.GetComponent<LanceCharge>().chargingLance))
			{
				if(!onWeaponWheel)
					return;
			}


			timeToOpenCounter = 0;
			waitingForWheel = true;
		}

		/// <summary>
		/// Same gating and timer restart as OnChangeWeaponRight.
		/// </summary>
		void OnChangeWeaponLeft ()
		{
			if(!GryphonKnight.GryphonKnight.instance.inputEnabled || GryphonKnight.GryphonKnight.instance.isBerserking ||
                (GryphonKnight.GryphonKnight.instance.weaponInUse.GetComponent<LanceCharge>() != null &&
				GryphonKnight.GryphonKnight.instance.weaponInUse.GetComponent<LanceCharge>().chargingLance))
			{
				if(!onWeaponWheel)
					return;
			}


			timeToOpenCounter = 0;
			waitingForWheel = true;
		}

		/// <summary>
		/// Does nothing unless the wheel is open, the enter animation has finished, and the index
		/// differs from the current one. Clearing both selections before repopulating makes Update
		/// treat the restored equipped slot as a new selection.
		/// </summary>
		private void TrySetCurrentInventory (int inventoryIndex)
		{
			if (!onWeaponWheel || !canChangeInventory || currentInventory == inventoryIndex)
				return;

			emptySlots ();
			selectedSlot = null;
			lastSelectedSlot = null;
			centerSlot.gameObject.SetActive (inventoryIndex == 0);
			currentInventory = inventoryIndex;
			populateSlots ();

			root.transform.Find ("GlobalSFX").GetComponent<SFXManager> ().playSound ("WeaponWheel_Change", gameObject);
		}

		/// <summary>
		/// Switches to inventory 0.
		/// </summary>
		void OnShoot ()
		{
			TrySetCurrentInventory (0);
		}

		/// <summary>
		/// Switches to inventory 1.
		/// </summary>
		void OnShootCrossbuster ()
		{
			TrySetCurrentInventory (1);
		}

		/// <summary>
		/// Switches to inventory 2.
		/// </summary>
		void OnUse ()
		{
			TrySetCurrentInventory (2);
		}

		void OnWeaponWheelEnterAnimationEnd ()
		{
			// From here on the wheel accepts navigation and inventory switches.
			canChangeInventory = true;
		}

		/// <summary>
		/// Input is resumed only outside cutscenes, and timeScale returns to 1 only if
		/// GameController reports the game as running.
		/// </summary>
		void OnWheaponWheelOutAnimationEnd ()
		{
			transform.parent.position = parentPosition;

			if (!onCutscene) {
				GryphonKnight.GryphonKnight.instance.resumeInput();
			}

			onWeaponWheel = false;
			selectedSlot = null;
			lastSelectedSlot = null;

			if (root.GetComponent<GameController> ().GameRunning) {
				Time.timeScale = 1;
			}
		}

		/// <summary>
		/// Marks the cutscene so the later out-animation end does not resume player input.
		/// </summary>
		void OnCutsceneStart (CutsceneManager.Cutscene ct)
		{
			onCutscene = true;
			CloseWheelIfOpen ();
		}

		void OnCutsceneOver ()
		{
			onCutscene = false;
		}

		/// <summary>
		/// Guarded so a second call while open does nothing. It refreshes the slots, stops input,
		/// pushes the parent 3.5 units along z, and runs time at one-twentieth speed.
		/// </summary>
		void OpenWheel ()
		{
			if (!onWeaponWheel) {

				populateSlots ();

				GryphonKnight.GryphonKnight.instance.stopInput();

				GetComponent<Animator> ().SetBool ("Enter", true);
				root.transform.Find ("GlobalSFX").GetComponent<SFXManager> ().playSound ("WeaponWheel_Enter", gameObject);

				transform.parent.position = parentPosition + new Vector3 (0, 0, 3.5f);
				onWeaponWheel = true;
				Time.timeScale = 0.05f;
			}
		}

		/// <summary>
		/// Clears any pending open even when the wheel is closed. onWeaponWheel stays true until
		/// the out animation ends.
		/// </summary>
		void CloseWheelIfOpen ()
		{
			waitingForWheel = false;

			if (!onWeaponWheel)
				return;
			
			root.transform.Find ("GlobalSFX").GetComponent<SFXManager> ().playSound ("WeaponWheel_Exit", gameObject);

			GetComponent<Animator> ().SetBool ("Enter", false);
			canChangeInventory = false;
		}

        /// <summary>
        /// A release while open closes the wheel. A short tap instead advances inventory 0's
        /// equipped item with wraparound: with ownedItems [0,2,5] and equipped 5, index 2+1 is not
        /// below 3, so it wraps to 0. An equipped value that is not owned gives IndexOf -1, so the
        /// first item is chosen.
        /// </summary>
        void OnChangeWeaponRightReleased() {

            if (!GryphonKnight.GryphonKnight.instance.inputEnabled || GryphonKnight.GryphonKnight.instance.isBerserking ||
                (GryphonKnight.GryphonKnight.instance.weaponInUse.GetComponent<LanceCharge>() != null &&
                GryphonKnight.GryphonKnight.instance.weaponInUse.GetComponent<LanceCharge>().chargingLance)) {
                if (!onWeaponWheel)
                    return;
            }

            waitingForWheel = false;

            if (onWeaponWheel) {
                root.transform.Find ("GlobalSFX").GetComponent<SFXManager> ().playSound ("WeaponWheel_Exit", gameObject);
                GetComponent<Animator>().SetBool("Enter", false);
                canChangeInventory = false;
            } else {
                if (timeToOpenCounter <= timeToOpen) {

                    int currentlyEquiped = GameState.GetInt ("equipedWeapon");

                    if (Inventories [0].ownedItems.IndexOf (currentlyEquiped) + 1 < Inventories [0].ownedItems.Count) {
                        currentlyEquiped = Inventories [0].ownedItems [Inventories [0].ownedItems.IndexOf (currentlyEquiped) + 1];
                    } else {
                        currentlyEquiped = Inventories [0].ownedItems [0];
                    }

                    root.transform.Find ("GlobalSFX").GetComponent<SFXManager> ().playSound ("WeaponWheel_Change", gameObject);

                    GameState.SetInt ("equipedWeapon", currentlyEquiped);

                    root.BroadcastMessage ("BC" + Inventories [0].name + "Update", Inventories [0].existingItems [currentlyEquiped].gameObject);
                    root.BroadcastMessage ("BCUpdateInventories");
                }
            }

        }

		/// <summary>
		/// Mirror of the right release, stepping backwards: with ownedItems [0,2,5] and equipped 0,
		/// index 0 is not above 0, so it wraps to the last item, 5. An unowned equipped value also
		/// yields the last item.
		/// </summary>
		void OnChangeWeaponLeftReleased ()
		{
            if (!GryphonKnight.GryphonKnight.instance.inputEnabled || GryphonKnight.GryphonKnight.instance.isBerserking ||
                (GryphonKnight.GryphonKnight.instance.weaponInUse.GetComponent<LanceCharge>() != null &&
				GryphonKnight.GryphonKnight.instance.weaponInUse.GetComponent<LanceCharge>().chargingLance))
			{
            	if(!onWeaponWheel)
                	return;
        	}

			waitingForWheel = false;

			if (onWeaponWheel) {
                root.transform.Find ("GlobalSFX").GetComponent<SFXManager> ().playSound ("WeaponWheel_Exit", gameObject);
                GetComponent<Animator>().SetBool("Enter", false);
                canChangeInventory = false;
            } else {
                if (timeToOpenCounter <= timeToOpen) {

                    int currentlyEquiped = GameState.GetInt ("equipedWeapon");

                    if (Inventories [0].ownedItems.IndexOf (currentlyEquiped) > 0) {
                        currentlyEquiped = Inventories [0].ownedItems [Inventories [0].ownedItems.IndexOf (currentlyEquiped) - 1];
                    } else {
                        currentlyEquiped = Inventories [0].ownedItems [Inventories [0].ownedItems.Count - 1];
                    }

                    root.transform.Find ("GlobalSFX").GetComponent<SFXManager> ().playSound ("WeaponWheel_Change", gameObject);

                    GameState.SetInt ("equipedWeapon", currentlyEquiped);

                    root.BroadcastMessage ("BC" + Inventories [0].name + "Update", Inventories [0].existingItems [currentlyEquiped].gameObject);
                    root.BroadcastMessage ("BCUpdateInventories");
                }
            }

        }

		/// <summary>
		/// Opening the pause menu closes the wheel and cancels any pending open.
		/// </summary>
		void OnPauseMenuOpen ()
		{
			CloseWheelIfOpen ();
		}
	}
}
