/*
 * Registers the shop scene and its pause menu resource. Build puts Shop on the Root from
 * StageScene, gives it discounts, inventories and the item model, and adds the grid scroller and
 * the clerk's dialogs. List and Item are internal helpers, and List also builds the bestiary's
 * scrollers.
 */
using System.Collections.Generic;
using GUI;
using UnityEngine;

// Builds the scene "Shop" in code, as the scene file would hold it: Shop on Root selling artifacts and potions from a
// scroller, the clerk and the HUD; and the Resources pause menu of the shop.
public static class ShopScene
{
	public static void Register()
	{
		Engine.RegisterScene("Shop", Build);
		Engine.Build(() => Engine.RegisterResource("ShopPauseMenu", MapScreen.PauseMenu("ShopPauseMenu")));
	}

	static void Build()
	{
		GameObject root = StageScene.Root(typeof(Shop));
		StageScene.KnightGUI(Scene.Obj("GUI", root.transform).transform, null);
		Scene.Text("Help", StageScene.Path(root.transform, "BG/Labels"), "[Confirm] buy/upgrade  [ContextYGUI] equip  [Cancel] map");

		Shop shop = root.GetComponent<Shop>();
		shop.discountsPercentages = new List<float> { 0, 10, 25, 50 };
		shop.charismaRuneIndex = 0;
		shop.spaceRuneIndex = 3;
		shop.inventories = new List<Inventory> { StageScene.Artifacts, StageScene.Consumables };
		shop.shopItemModel = ShopItemModel();

		// The returned scroller is not kept here; it sits at Shop/Grid/Scroller under Root.
		List("Scroller", StageScene.Path(root.transform, "Shop/Grid"), 3);

		ClerkDialog clerk = Scene.Obj("Clerk", root.transform, typeof(ClerkDialog)).GetComponent<ClerkDialog>();
		clerk.width = 5;
		clerk.clerkName = "Clerk";
		clerk.clerk = Scene.Sprite("Face", clerk.transform);
		Scene.Sprite("Mouth", clerk.clerk.transform);
		clerk.dialogs = new List<ClerkDialog.Dialog>();
		// Each pair is a dialog name and its text; the text object is named after the dialog, and
		// every next is empty.
		foreach (string[] line in new[] {
			new[] { "welcome", "Welcome, knight! Take a look." }, new[] { "thankyou", "Thank you!" },
			new[] { "notenough", "You don't have enough money." }, new[] { "alreadybought", "You already have that." } })
		{
			clerk.dialogs.Add(new ClerkDialog.Dialog { name = line[0], textObject = Scene.Text(line[0], clerk.transform, line[1]).gameObject, next = "" });
		}
	}

	// A vertical scroller with its slots, one under the other.
	internal static Scroller List(string name, Transform parent, int slots)
	{
		// Slots are children of the scroller, one unit apart downwards: three slots sit at y 0, -1
		// and -2. Items start empty.
		Scroller scroller = Scene.Obj(name, parent, typeof(Scroller)).GetComponent<Scroller>();
		scroller.vertical = true;
		scroller.items = new List<GameObject>();
		scroller.slots = new List<Transform>();
		for (int i = 0; i < slots; i++)
		{
			Transform slot = Scene.Obj("Slot" + i, scroller.transform).transform;
			slot.localPosition = new Vector3(0, -i, 0);
			scroller.slots.Add(slot);
		}
		return scroller;
	}

	// An item prefab with its displayer: icon, title, description; a description per level (one when it has no upgrades).
	internal static Item Item(string title, int price, params int[] upgradePrices)
	{
		Item item = Engine.MakePrefab(Scene.Obj(title, null, typeof(Item))).GetComponent<Item>();
		item.price = price;
		item.pricePerLevel = new List<int>();
		// A leading 0 is added only when there are upgrades. Example: Item("Rune", 100, 50, 80)
		// gives pricePerLevel {0, 50, 80}, three levels, so the loop makes texts 1 to 3 under
		// Levels and under Descriptions; for i = 1 they read "Level 2: 10% off" and "Level 1:
		// prices 10% off".
		if (upgradePrices.Length > 0) item.pricePerLevel.Add(0);
		item.pricePerLevel.AddRange(upgradePrices);
		GameObject displayer = Scene.Obj(title + "Displayer", null);
		Scene.Sprite("Icon", displayer.transform);
		Scene.Text("Title", displayer.transform, title);
		Scene.Text("Description", displayer.transform, title + ": a fine thing.");
		for (int i = 1; i <= item.pricePerLevel.Count; i++)
		{
			Scene.Text(i.ToString(), StageScene.Path(displayer.transform, "Levels"), "Level " + (i + 1) + ": " + (10 * i) + "% off");
			Scene.Text(i.ToString(), StageScene.Path(displayer.transform, "Descriptions"), "Level " + i + ": prices " + (10 * i) + "% off");
		}
		// With no upgrade prices the list stays empty and the loop makes nothing, so this single
		// description 1 repeats the main one.
		if (upgradePrices.Length == 0) Scene.Text("1", StageScene.Path(displayer.transform, "Descriptions"), title + ": a fine thing.");
		item.itemDisplayer = Engine.MakePrefab(displayer);
		return item;
	}

	// The shop item the scroller lists: icon with level dots, title, price, count and the typed-out descriptions.
	static GameObject ShopItemModel()
	{
		GameObject model = Scene.Obj("ShopItem", null, typeof(Animator), typeof(ShopItem));
		Scene.Obj("UpgradeLevels", Scene.Obj("Icon", model.transform).transform);
		Scene.Text("Title", model.transform, "");
		// Price and NumBought are shifted right to x 3 and 4; both descriptions type out at 0.02
		// between characters.
		Scene.Text("Price", model.transform, "").transform.localPosition = new Vector3(3, 0, 0);
		Scene.Text("NumBought", model.transform, "").transform.localPosition = new Vector3(4, 0, 0);
		Scene.Text("NextLevelLabel", model.transform, "Level ");
		foreach (string text in new[] { "Description", "NextLevelDescription" })
			Scene.Text(text, model.transform, "").gameObject.AddComponent<TextBox>().timeBetweenCharacters = 0.02f;
		model.GetComponent<ShopItem>().lockedLevelSprite = Engine.BlankSprite("LevelLocked");
		model.GetComponent<ShopItem>().unlockedLevelSprite = Engine.BlankSprite("LevelUnlocked");
		return Engine.MakePrefab(model);
	}
}
