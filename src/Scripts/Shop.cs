/*
 * Runs the shop screen: it builds ShopItem rows from each Inventory into the Scroller, applies a
 * price discount and extra stock taken from the levels of two artifact runes, and handles buying,
 * upgrading and equipping, saving through GameState and SaveSlots. soldItems holds, per inventory,
 * the owned item indices loaded in Start; itemsToSell holds the rows on display and tells which
 * inventory a chosen row belongs to. An upgrade that changes the discount rebuilds every row
 * through updateItems. Leaving goes through a black-screen fade-out, a music fade and a countdown
 * in Update that loads the next scene.
 */
using System.Collections.Generic;
using System.Linq;
using MelteLor;
using UnityEngine;

namespace GUI {
	public class Shop : MonoBehaviour {

		public const string LANGUAGE_PREF_IDENTIFIER = "language";
		public const string MONEY_PLAYER_PREF = "permanentMoney";
		public const string ARTIFACT_INVENTORY = "Artifact";

		/// <summary>
		/// Indices within the Artifact inventory whose owned level sets the discount and the extra
		/// stock.
		/// </summary>
		public int charismaRuneIndex;
		public int spaceRuneIndex;
		/// <summary>
		/// Indexed by charisma level, which is 0 without the rune, so it needs an entry for every
		/// level the rune can reach.
		/// </summary>
		public List<float> discountsPercentages;
		public List<Inventory> inventories;
		public GameObject shopItemModel;
		public GameObject howToPlay;

		/// <summary>
		/// While set, the pause menu and cancel are refused; after one purchase or upgrade the shop
		/// leaves by itself once obrigatoryBuyDelay seconds pass.
		/// </summary>
		public bool obrigatoryBuy;
		public float obrigatoryBuyDelay = 2f;
		public bool obrigatoryBuyBought;

		public GameObject pauseMenu;

		/// <summary>
		/// Indices into inventory.existingItems that the player owns, saved as an int array under
		/// the inventory name.
		/// </summary>
		private readonly Dictionary<Inventory, List<int>> soldItems = new Dictionary<Inventory, List<int>>();
		private readonly Dictionary<Inventory, List<GameObject>> itemsToSell = new Dictionary<Inventory, List<GameObject>>();
		private GameObject root;
		/// <summary>
		/// Positive only after loadLevelWithMusicFadeOut; Update counts it down to the scene load.
		/// </summary>
		private float delayToLoadLevel;
		private float obrigatoryBuyDelayCounter;
		private int currentMoney;
		private float costRatio;
		private int quantityIncrease;

		private void Awake() {
			// Time.timeScale persists across scene loads, so it is reset here for the
			// deltaTime-based countdowns in Update to run.
			Time.timeScale = 1;
			root = GameObject.Find("Root");

			pauseMenu = (GameObject)Resources.Load("ShopPauseMenu");
		}

		private void Start() {
			root.GetComponent<InputListener>().ignoreKeyButton("Start", "Return");
			currentMoney = GameState.GetInt(MONEY_PLAYER_PREF);
			root.BroadcastMessage("BCSquireUpdate", gameObject);
			// The ratio, the quantity bonus and soldItems must be ready before populateScroller,
			// because rows copy the first two and the owned list decides which upgradable items
			// appear.
			setCostRatio();
			setQuantityIncrease();
			foreach (Inventory inventory in inventories) {
				// A missing array means nothing from that inventory is owned yet.
				if (GameState.GetIntArray(inventory.name) != null) {
					soldItems[inventory] = new List<int>(GameState.GetIntArray(inventory.name));
				}
				else {
					soldItems[inventory] = new List<int>();
				}
			}
			populateScroller();
			// With a how-to-play overlay, input focus goes to it and the fade-in waits until
			// outOfHowToPlay.
			if (howToPlay != null) {
				GameObject htp = Instantiate(howToPlay, transform.position + new Vector3(0, 0, -2), transform.rotation);
				htp.GetComponent<HowToPlay>().lastMenu = gameObject;
				htp.transform.parent = transform;
				root.SendMessage("setFocus", htp);
			}
			else {
				BroadcastMessage("OnBlackScreenFadeIn", new object[]{ 1f, 1f }, SendMessageOptions.DontRequireReceiver);
			}
		}

		private void Update() {
			if (delayToLoadLevel > 0f) {
				// The countdown only ticks once a target scene can be loaded, so the delay starts
				// after the stage bundle is available.
				if (Application.CanStreamedLevelBeLoaded("UpgradeTutorialScreen") || Application.CanStreamedLevelBeLoaded("MapScreen")) {
					delayToLoadLevel -= Time.deltaTime;
					if (delayToLoadLevel < 0) {
						// Same choice as in loadLevelWithMusicFadeOut, so the scene loaded is the
						// one whose bundle was requested.
						if (howToPlay != null && Application.loadedLevelName != "UpgradeTutorialScreen") {
							Application.LoadLevel("UpgradeTutorialScreen");
						}
						else {
							Application.LoadLevel("MapScreen");
						}
					}
				}
			}
			if (obrigatoryBuyDelayCounter > 0) {
				obrigatoryBuyDelayCounter -= Time.deltaTime;
				if (obrigatoryBuyDelayCounter < 0) {
					// Cleared first because OnCancel does nothing while obrigatoryBuy is set.
					obrigatoryBuy = false;
					OnCancel();
				}
			}
		}

		private void OnStartButton() {
			if (obrigatoryBuy) {
				return;
			}
			GameObject pauseScreen = Instantiate(pauseMenu, transform.position, transform.rotation);
			pauseScreen.transform.localPosition = new Vector3(0f, 0, -3f);
			// The labels stay hidden until the pause menu sends unpause.
			transform.Find("BG/Labels").gameObject.SetActive(false);
			root.SendMessage("setFocus", pauseScreen);
			pauseScreen.GetComponent<PauseMenu>().SetMapAndShopPause(false, true);
		}

		private void loadLevelWithMusicFadeOut(float time) {
			root.SendMessage("stopAllMusic", time, SendMessageOptions.DontRequireReceiver);
			// The load waits 0.1 s beyond the music fade; from OnBlackScreenFadeOutFinish that is
			// 0.3 + 0.1 = 0.4 s.
			delayToLoadLevel = time + 0.1f;
			if (howToPlay != null && Application.loadedLevelName != "UpgradeTutorialScreen") {
				BundleLoader.instance.loadStageBundle("UpgradeTutorialScreen");
			}
			else {
				BundleLoader.instance.loadStageBundle("MapScreen");
			}
		}

		private void OnBlackScreenFadeOutFinish() {
			loadLevelWithMusicFadeOut(0.3f);
		}

		private void unpause() {
			transform.Find("BG/Labels").gameObject.SetActive(true);
		}

		private void outOfHowToPlay() {
			BroadcastMessage("OnBlackScreenFadeIn", new object[]{ 1f, 0.3f }, SendMessageOptions.DontRequireReceiver);
		}

		private void OnCancel() {
			if (!obrigatoryBuy) {
				// Starts the exit chain: the fade-out ends in OnBlackScreenFadeOutFinish, which
				// requests the next scene's bundle and arms the countdown in Update.
				root.BroadcastMessage("OnBlackScreenFadeOut", new object[]{ 0.5f, 0f }, SendMessageOptions.DontRequireReceiver);
				root.SendMessage("unsetFocus");
			}
		}

		/// <summary>
		/// Upgradable rows start with unlockedLevels of at least 1, so only plain items take the
		/// buy path; the upgrade path compares price times costRatio, where price is the unscaled
		/// next-level cost that ShopItem.Update copies in, so price 100 at ratio 0.8 needs 80
		/// money.
		/// </summary>
		public void OnScrollerItemSelected(GameObject item) {
			foreach (Inventory inventory in inventories) {
				if (itemsToSell[inventory].Contains(item)) {
					int originalIndex = item.GetComponent<ShopItem>().indexOfOriginalInvetory;
					if (item.GetComponent<ShopItem>().price <= currentMoney && item.GetComponent<ShopItem>().unlockedLevels == 0 && item.GetComponent<ShopItem>().numBought < item.GetComponent<ShopItem>().maxAvailable) {
						if (item.GetComponent<ShopItem>().canBuyMultiples || !item.GetComponent<ShopItem>().sold) {
							buyItem(item, originalIndex, inventory);
							// Skips the remaining branches for this inventory, so a buy that just
							// set sold does not also report "alreadybought".
							continue;
						}
					}
					if (item.GetComponent<ShopItem>().unlockedLevels > 0 && item.GetComponent<ShopItem>().unlockedLevels < item.GetComponent<ShopItem>().pricePerLevel.Count && item.GetComponent<ShopItem>().price * costRatio <= currentMoney) {
						upgradeItem(item, originalIndex, inventory);
					}
					else if ((item.GetComponent<ShopItem>().unlockedLevels == 0 && (item.GetComponent<ShopItem>().numBought >= item.GetComponent<ShopItem>().maxAvailable || (item.GetComponent<ShopItem>().sold && !item.GetComponent<ShopItem>().canBuyMultiples))) ||
							 (item.GetComponent<ShopItem>().unlockedLevels > 0 && item.GetComponent<ShopItem>().unlockedLevels >= item.GetComponent<ShopItem>().pricePerLevel.Count)) {
						root.BroadcastMessage("BCChangeClerkDialog", "alreadybought");
						root.GetComponent<SFXManager>().playSound("Not_Enough_Money", gameObject);
					}
					else {
						root.BroadcastMessage("BCChangeClerkDialog", "notenough");
						root.GetComponent<SFXManager>().playSound("Not_Enough_Money", gameObject);
					}
				}
			}
			root.BroadcastMessage("BCUpdateInventories");
			root.BroadcastMessage("BCMoneyUpdate", currentMoney);
		}

		public void OnScrollerItemAltSelected(GameObject item) {
			// Upgradable items cannot be equipped or unequipped.
			if (item.GetComponent<ShopItem>().unlockedLevels > 0) {
				return;
			}
			bool equipChanged = false;
			foreach (Inventory inventory in inventories) {
				if (itemsToSell[inventory].Contains(item)) {
					int originalIndex = item.GetComponent<ShopItem>().indexOfOriginalInvetory;
					GameObject equipedItem = null;
					// Only owned items toggle: equipping stores the index under "equiped" plus the
					// inventory name and unequipping deletes that key.
					if (soldItems[inventory].Contains(originalIndex)) {
						if (!item.GetComponent<ShopItem>().equipped) {
							equipedItem = item;
							GameState.SetInt("equiped" + inventory.name, originalIndex);
							root.GetComponent<SFXManager>().playSound("Equip", gameObject);
							equipChanged = true;
						}
						else {
							GameState.DeleteKey("equiped" + inventory.name);
							equipChanged = true;
						}
					}
					if (equipChanged) {
						// On unequip equipedItem stays null, so every row in the inventory loses
						// its equipped flag.
						foreach (GameObject thisItem in itemsToSell[inventory]) {
							if (thisItem == equipedItem) {
								thisItem.GetComponent<ShopItem>().equipped = true;
							}
							else {
								thisItem.GetComponent<ShopItem>().equipped = false;
							}
						}
					}
					SaveSlots.save();
				}
			}
			root.BroadcastMessage("BCSquireUpdate", gameObject);
			root.BroadcastMessage("BCUpdateInventories");
		}

		private void buyItem(GameObject item, int itemIndex, Inventory inventory) {
			if (obrigatoryBuyBought) {
				return;
			}
			// numBought counts every purchase, while the owned index is recorded only once.
			item.GetComponent<ShopItem>().sold = true;
			item.GetComponent<ShopItem>().numBought++;
			currentMoney -= item.GetComponent<ShopItem>().price;
			if (!soldItems[inventory].Contains(itemIndex)) {
				soldItems[inventory].Add(itemIndex);
			}
			GameState.SetInt(MONEY_PLAYER_PREF, currentMoney);
			GameState.SetIntArray(inventory.name, soldItems[inventory].ToArray());
			// The first purchase in an inventory with nothing equipped is equipped automatically.
			if (!GameState.HasKey("equiped" + inventory.name)) {
				GameState.SetInt("equiped" + inventory.name, itemIndex);
				item.GetComponent<ShopItem>().equipped = true;
			}
			root.BroadcastMessage("BCChangeClerkDialog", "thankyou");
			root.GetComponent<SFXManager>().playSound("Bought", gameObject);
			// Read back by populateScroller only for rows that allow multiple purchases.
			GameState.SetInt(inventory.name + itemIndex + "quantity", item.GetComponent<ShopItem>().numBought);
			// The HashSet keeps each "Found" entry once across repeated purchases.
			HashSet<string> shopVisitedItems = new HashSet<string>(GameState.GetStringArray("Compendium"));
			shopVisitedItems.Add(inventory.name + "Found" + itemIndex);
			GameState.SetStringArray("Compendium", new List<string>(shopVisitedItems).ToArray());
			SaveSlots.save();
			checkObrigatoryBuy();
		}

		private void upgradeItem(GameObject item, int itemIndex, Inventory inventory) {
			if (obrigatoryBuyBought) {
				return;
			}
			// Charges the scaled next-level cost, for example 150 at ratio 0.9 costs 135.
			currentMoney -= Mathf.RoundToInt(item.GetComponent<ShopItem>().price * costRatio);
			item.GetComponent<ShopItem>().unlockedLevels++;
			item.GetComponent<ShopItem>().updateUpgrade();
			GameState.SetInt(MONEY_PLAYER_PREF, currentMoney);
			root.BroadcastMessage("BCChangeClerkDialog", "thankyou");
			root.GetComponent<SFXManager>().playSound("Bought", gameObject);
			// populateScroller reads this key back with a default of 1, so an owned upgradable
			// item starts at level 1.
			GameState.SetInt(inventory.name + itemIndex + "level", item.GetComponent<ShopItem>().unlockedLevels);
			SaveSlots.save();
			if (item.GetComponent<ShopItem>().unlockedLevels >= item.GetComponent<ShopItem>().pricePerLevel.Count) {
				Achievement.unlockAchievement(AchievementConstants.AC_UPGRADE_ONE_WEAPON_OR_ARTIFACT);
				Achievement.addToCollection(AchievementConstants.ST_UPGRADE_ALL_WEAPONS_AND_ARTIFACTS, inventory.name + itemIndex);
			}
			float formerCostRatio = costRatio;
			setCostRatio();
			// To avoid unnecessary recalculations of other items, only update if price ratio changed
			if (formerCostRatio != costRatio) {
				updateItems();
			}
			root.BroadcastMessage("BCCheckUpgrades", SendMessageOptions.DontRequireReceiver);
			checkObrigatoryBuy();
		}

		private void populateScroller() {
			// The Scroller's list is replaced, not cleared, and refilled per inventory below; its
			// highlight index carries over into the final updateSlots.
			transform.Find("Shop/Grid/Scroller").gameObject.GetComponent<Scroller>().items = new List<GameObject>();
			foreach (Inventory inventory in inventories) {
				itemsToSell[inventory] = new List<GameObject>();
				foreach (Item item in inventory.existingItems) {
					// Upgradable items appear only once owned; soldItems has every inventory after
					// Start.
					if (item.pricePerLevel.Count > 0 && soldItems.ContainsKey(inventory) && !soldItems[inventory].Contains(inventory.existingItems.IndexOf(item))) {
						continue;
					}
					GameObject itemDisplayer = Instantiate(item.itemDisplayer);
					GameObject shopItem = Instantiate(shopItemModel);
					// The icon is copied out of the item's displayer before the displayer is
					// destroyed below.
					GameObject originalIcon = Instantiate(itemDisplayer.transform.Find("Icon").gameObject);
					originalIcon.transform.position = shopItem.transform.Find("Icon").position;
					originalIcon.transform.rotation = shopItem.transform.Find("Icon").rotation;
					originalIcon.transform.parent = shopItem.transform;
					shopItem.GetComponent<ShopItem>().indexOfOriginalInvetory = inventory.existingItems.IndexOf(item);
					// Rounded to whole money; a base price of 120 at a 15% discount shows 102.
					shopItem.GetComponent<ShopItem>().price = Mathf.RoundToInt(item.price * costRatio);
					shopItem.GetComponent<ShopItem>().pricePerLevel = item.pricePerLevel;
					shopItem.GetComponent<ShopItem>().costRatio = costRatio;
					// The space rune's level raises every item's stock limit by that many.
					shopItem.GetComponent<ShopItem>().maxAvailable = item.maxAvailable + quantityIncrease;
					shopItem.GetComponent<ShopItem>().canBuyMultiples = item.canBuyMultiples;
					if (shopItem.GetComponent<ShopItem>().pricePerLevel.Count > 0) {
						shopItem.GetComponent<ShopItem>().unlockedLevels = GameState.GetInt(inventory.name + inventory.existingItems.IndexOf(item) + "level", 1);
						shopItem.GetComponent<ShopItem>().descriptionPerLevel = new List<string>();
						shopItem.GetComponent<ShopItem>().currentDescriptionPerLevel = new List<string>();
						for (int i = 0; i < shopItem.GetComponent<ShopItem>().pricePerLevel.Count; i++) {
							// A "Levels" entry is optional, while each "Descriptions" entry is
							// read unchecked and must exist for every level.
							if (itemDisplayer.transform.Find(("Levels/" + (i + 1))) != null) {
								string upgrade = itemDisplayer.transform.Find(("Levels/" + (i + 1))).GetComponent<TextMesh>().text;
								shopItem.GetComponent<ShopItem>().descriptionPerLevel.Add(upgrade);
							}
							string description = itemDisplayer.transform.Find(("Descriptions/" + (i + 1))).GetComponent<TextMesh>().text;
							shopItem.GetComponent<ShopItem>().currentDescriptionPerLevel.Add(description);
						}
					}
					else {
						shopItem.transform.Find("Description").GetComponent<TextMesh>().text = itemDisplayer.transform.Find("Description").GetComponent<TextMesh>().text;
					}
					shopItem.transform.Find("Title").GetComponent<TextMesh>().text = itemDisplayer.transform.Find("Title").GetComponent<TextMesh>().text;
					shopItem.transform.Find("Price").GetComponent<TextMesh>().text = Mathf.RoundToInt(item.price * costRatio).ToString();
					if (shopItem.GetComponent<ShopItem>().canBuyMultiples) {
						shopItem.GetComponent<ShopItem>().numBought = GameState.GetInt(inventory.name + inventory.existingItems.IndexOf(item) + "quantity", 0);
					}
					// Free items never get the sold flag.
					if (item.price > 0 && soldItems[inventory].Contains(inventory.existingItems.IndexOf(item))) {
						shopItem.GetComponent<ShopItem>().sold = true;
					}
					if (GameState.HasKey("equiped" + inventory.name) && GameState.GetInt("equiped" + inventory.name) == inventory.existingItems.IndexOf(item)) {
						shopItem.GetComponent<ShopItem>().equipped = true;
					}
					// Rows live under Root, not under the Scroller, which only moves them onto its
					// slots.
					shopItem.transform.parent = root.transform;
					Destroy(itemDisplayer);
					itemsToSell[inventory].Add(shopItem);
				}
				transform.Find("Shop/Grid/Scroller").gameObject.GetComponent<Scroller>().items.AddRange(itemsToSell[inventory]);
			}
			transform.Find("Shop/Grid/Scroller").gameObject.GetComponent<Scroller>().updateSlots();
		}

		private void OnLocalizeGame(string language) {
			// Rebuilds rows so their copied texts take the new language; skipped before the first
			// populate.
			if (itemsToSell.Count > 0) {
				updateItems();
			}
		}

		private void setCostRatio() {
			int playerCharismaLevel = 0;
			if (GameState.GetIntArray(ARTIFACT_INVENTORY) != null && new List<int>(GameState.GetIntArray(ARTIFACT_INVENTORY)).Contains(charismaRuneIndex)) {
				playerCharismaLevel = GameState.GetInt(ARTIFACT_INVENTORY + charismaRuneIndex + "level", 1);
			}
			// The rune's saved level, default 1, picks the discount; with [0, 10, 20] and level 2
			// the ratio is 0.8.
			costRatio = 1f - discountsPercentages[playerCharismaLevel] / 100f;
		}

		private void setQuantityIncrease() {
			int playerSpaceLevel = 0;
			if (GameState.GetIntArray(ARTIFACT_INVENTORY) != null && new List<int>(GameState.GetIntArray(ARTIFACT_INVENTORY)).Contains(spaceRuneIndex)) {
				playerSpaceLevel = GameState.GetInt(ARTIFACT_INVENTORY + spaceRuneIndex + "level", 1);
			}
			quantityIncrease = playerSpaceLevel;
		}

		private void updateItems() {
			// Old rows are destroyed before the rebuild, which replaces both itemsToSell entries
			// and the Scroller's list.
			foreach (Inventory inventory in itemsToSell.Keys) {
				foreach (GameObject item in itemsToSell[inventory]) {
					Destroy(item);
				}
			}
			populateScroller();
		}

		private void checkObrigatoryBuy() {
			if (obrigatoryBuy) {
				// Blocks further buys and upgrades and starts the countdown that ends the forced
				// visit in Update.
				obrigatoryBuyBought = true;
				BroadcastMessage("obrigatoryBuyCompleted", SendMessageOptions.DontRequireReceiver);
				obrigatoryBuyDelayCounter = obrigatoryBuyDelay;
			}
			else {
				Achievement.addLostAchievement(AchievementConstants.AC_GAME_WITHOUT_UPGRADES);
			}
		}
	}
}
