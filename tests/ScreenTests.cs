/*
 * Drives the shop, bestiary and end-game credits as a player would. Each test builds its scene
 * under Root with Engine.Build and steps two frames so components start. It then sends input
 * messages with Press and reads results from GameState, TextMesh texts and the loaded level name.
 * The private helpers assemble the GameObject hierarchies and prefabs, and the tests find children
 * by name, so the child names here must stay in step. Game.SaveSlot runs before the tests that
 * check for a written slot file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GUI;
using MelteLor;
using MelteLor.Platforms;
using UnityEngine;
using Xunit;

// J14 shop, J15 bestiary and lore, J49 end-game credits; the shop's prices, discounts and errors, and the credits' conditions.
public class ScreenTests
{
	[Fact]
	public void J14_ShopBuysEquipsWithTheClerkTalkingAndLeavesForTheMap()
	{
		// Down then Confirm buys Ring: 500 - 250 = 250, and Ring becomes the only Artifact entry
		// and the equipped one.
		Shop(500, new int[0]);
		Engine.RegisterScene("MapScreen", () => { });
		Press("OnDown");
		Press("OnConfirm");
		Assert.Equal(250, GameState.GetInt("permanentMoney"));
		Assert.Equal(new[] { 2 }, GameState.GetIntArray("Artifact"));
		Assert.Equal(2, GameState.GetInt("equipedArtifact"));
		Assert.Equal("thankyou", ClerkLine());
		// Up to Boots, then Confirm and ContextY, leave 250 - 100 = 150, a Boots count of one and
		// Boots equipped. The purchase also writes the save slot file.
		Press("OnUp");
		Press("OnConfirm");
		Press("OnContextY");
		Assert.Equal(150, GameState.GetInt("permanentMoney"));
		Assert.Equal(1, GameState.GetInt("Artifact1quantity"));
		Assert.Equal(1, GameState.GetInt("equipedArtifact"));
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "slot_de0.sav")));
		// Cancel starts leaving, and the MapScreen scene registered above is loaded within one and
		// a half seconds.
		Press("OnCancel");
		Engine.StepSeconds(1.5f);
		Assert.Equal("MapScreen", Application.loadedLevelName);
	}

	[Fact]
	public void J15_BestiaryListsTheChosenLoresAndHidesTheUnknownOnes()
	{
		Game.Fresh();
		// Only EnemyFoundA is in the Compendium, so Slime shows its name while Bat's name and
		// description read ???.
		GameState.SetStringArray("Compendium", new[] { "EnemyFoundA" });
		GameObject title = null;
		Engine.Build(() =>
		{
			Transform bestiary = Game.Obj("Bestiary", Root().transform, typeof(Bestiary)).transform;
			// Two lore slots and one menu slot: the lore scroller starts hidden, and the menu
			// holds the single Enemies entry.
			Scroller lores = List("Scroller", bestiary, 2);
			lores.gameObject.SetActive(false);
			Scroller menu = List("Menu", bestiary, 1);
			menu.items.Add(Game.Obj("Enemies", menu.transform, typeof(Animator)));
			foreach (string child in new[] { "UpArrow", "DownArrow", "Labels", "LoreDisplayPoint" }) Game.Obj(child, bestiary);
			title = Game.Obj("EnemiesTitle", bestiary);
			title.SetActive(false);
			bestiary.GetComponent<Bestiary>().loreList = new List<Bestiary.LoreList> { new Bestiary.LoreList { title = title, lores = new List<GameObject> { Lore("EnemyFoundA", "Slime"), Lore("EnemyFoundB", "Bat") } } };
		});
		Engine.Step(2);
		// Confirm on Enemies shows that list's title and hides the menu once a second of
		// transitions has run.
		Press("OnConfirm");
		Engine.StepSeconds(1f);
		Assert.True(title.activeSelf);
		Assert.False(title.transform.parent.Find("Menu").gameObject.activeSelf);
		List<GameObject> shown = GameObject.Find("Root/Bestiary/Scroller").GetComponent<Scroller>().items;
		Assert.Equal(new[] { "Slime", "???" }, shown.ConvertAll(l => l.transform.Find("Name").GetComponent<TextMesh>().text));
		Assert.Equal("???", shown[1].transform.Find("Display/Description").GetComponent<TextMesh>().text);

		// the known lore's ten lines fill two pages of eight; Right turns the page, Confirm cycles back
		TextMesh description = shown[0].transform.Find("Display/Description").GetComponent<TextMesh>();
		// The pages counter prefab is instantiated under Display, so Unity's Clone suffix is part
		// of its path.
		TextMesh pages = shown[0].transform.Find("Display/Pages(Clone)").GetComponent<TextMesh>();
		Assert.Equal("1/2", pages.text);
		Press("OnRight");
		Assert.Equal("2/2", pages.text);
		Assert.Equal("Slime lore 9" + System.Environment.NewLine + "Slime lore 10", description.text);
		Press("OnConfirm");
		Assert.Equal("1/2", pages.text);
	}

	[Fact]
	public void J49_HardRunEarnsTheSpecterCrossbusterThenSavesAndRestarts()
	{
		// Hard on both stages, 3 weapons and 2 artifacts. TimePlayed is set to 5400 before
		// unlockAchievements, and the speed run achievement is granted along with the others.
		Credits("ForestStage:2,DesertStage:2", 3, 2);
		GameState.SetInt("TimePlayed", 5400);
		GameObject.Find("Root").SendMessage("unlockAchievements");
		Assert.Contains(AchievementConstants.AC_FINAL_STAGE, Steamworks.SteamUserStats.Achievements);
		Assert.Contains(AchievementConstants.AC_COMPLETE_ON_HARD, Steamworks.SteamUserStats.Achievements);
		Assert.Contains(AchievementConstants.AC_NO_HIT_ON_FINAL_STAGE, Steamworks.SteamUserStats.Achievements);
		Assert.Contains(AchievementConstants.AC_SPEED_RUN, Steamworks.SteamUserStats.Achievements);
		// Within a second of the last slide, the magical stone brings the Weapon array to nine
		// entries and adds WeaponFound8 to the Compendium. MainScreen is loaded 2.5 seconds later,
		// with the slot file written.
		GameObject.Find("Root").BroadcastMessage("OnSlideShowLastSlideFinish");
		Engine.StepSeconds(1f);
		Assert.Equal(9, GameState.GetIntArray("Weapon").Length);
		Assert.Contains("WeaponFound8", GameState.GetStringArray("Compendium"));
		Engine.StepSeconds(2.5f);
		Assert.Equal("MainScreen", Application.loadedLevelName);
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "slot_de0.sav")));
	}

	[Theory]
	[InlineData(1, "225", 90, "188")]
	[InlineData(2, "188", 150, "125")]
	public void ShopPricesTakeTheCharismaDiscountAndUpgradingTheRuneRaisesIt(int runeLevel, string ringPrice, int upgradeCost, string ringPriceAfter)
	{
		Shop(1000, new[] { 0 }, runeLevel);
		Assert.Equal(ringPrice, PriceOf("Ring"));
		Press("OnConfirm");
		Assert.Equal(1000 - upgradeCost, GameState.GetInt("permanentMoney"));
		Assert.Equal(runeLevel + 1, GameState.GetInt("Artifact0level"));
		Engine.Step(2);
		Assert.Equal(ringPriceAfter, PriceOf("Ring"));
	}

	[Theory]
	[InlineData(200, "notenough")]
	[InlineData(1000, "alreadybought")]
	public void ShopRefusesWhatCannotBeBoughtAndTheClerkSaysWhy(int money, string line)
	{
		Shop(money, line == "alreadybought" ? new[] { 2 } : new int[0]);
		Press("OnDown");
		Press("OnConfirm");
		Assert.Equal(money, GameState.GetInt("permanentMoney"));
		Assert.Equal(line, ClerkLine());
	}

	[Theory]
	[InlineData("TutorialStage,ForestStage:2,DesertStage:2", 3, 0, 9, false, false)]
	[InlineData("ForestStage:2,DesertStage:1", 3, 0, 3, false, true)]
	[InlineData("ForestStage:2", 9, 0, 9, false, true)]
	[InlineData("ForestStage:2", 3, 7, 3, true, false)]
	public void CreditsGiveTheCrossbusterOnHardWithFewWeaponsAndTheSecretSlidesForAllArtifacts(string levels, int weapons, int artifacts, int weaponsAfter, bool secretSlides, bool restarted)
	{
		Credits(levels, weapons, artifacts);
		GameObject.Find("Root").BroadcastMessage("OnSlideShowLastSlideFinish");
		Engine.StepSeconds(1f);
		Assert.Equal(weaponsAfter, GameState.GetIntArray("Weapon").Length);
		Assert.Equal(secretSlides, Object.FindObjectOfType<SlideShow>() != null);
		Assert.Equal(restarted, Application.loadedLevelName == "MainScreen");
	}

	// Root as scenes hold it: input, sounds, bundles, the black screen; the Rewired input root beside it.
	private static GameObject Root()
	{
		// CoopActivator and ControllerAssigner share one object tagged InputRoot. The assigner's
		// private _coopActivator field is set by reflection to that CoopActivator.
		GameObject input = Game.Obj("InputRoot", null, typeof(CoopActivator), typeof(ControllerAssigner));
		input.tag = "InputRoot";
		typeof(ControllerAssigner).GetField("_coopActivator", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(input.GetComponent<ControllerAssigner>(), input.GetComponent<CoopActivator>());
		GameObject root = Game.Obj("Root", null, typeof(InputListener), typeof(SFXManager), typeof(BundleLoader));
		root.GetComponent<InputListener>().keys = new List<InputListener.Key>();
		root.GetComponent<InputListener>().axes = new List<InputListener.Axis>();
		Game.Obj("GlobalSFX", root.transform, typeof(SFXManager));
		GameObject black = Game.Obj("BlackScreen", root.transform, typeof(SpriteRenderer), typeof(BlackScreen));
		Game.Obj("LoadingIndicator", black.transform).SetActive(false);
		return root;
	}

	// An input broadcast to Root, as InputListener sends it to the focus, then a frame.
	private static void Press(string message)
	{
		// DontRequireReceiver lets objects with no handler for the message ignore it without
		// logging an error.
		GameObject.Find("Root").BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
		Engine.Step(1);
	}

	private static TextMesh Text(string name, Transform parent, string text)
	{
		TextMesh mesh = Game.Obj(name, parent, typeof(TextMesh)).GetComponent<TextMesh>();
		mesh.text = text;
		return mesh;
	}

	private static Scroller List(string name, Transform parent, int slots)
	{
		Scroller scroller = Game.Obj(name, parent, typeof(Scroller)).GetComponent<Scroller>();
		// Slots are stacked downward one unit apart, with slot i at y = -i, and the item list
		// starts empty.
		scroller.vertical = true;
		scroller.items = new List<GameObject>();
		scroller.slots = new List<Transform>();
		for (int i = 0; i < slots; i++)
		{
			Transform slot = Game.Obj("Slot" + i, scroller.transform).transform;
			slot.localPosition = new Vector3(0, -i, 0);
			scroller.slots.Add(slot);
		}
		return scroller;
	}

	// The shop on Root selling from the Artifact inventory: 0 the charisma rune (upgradable, listed once owned), 1 Boots 100, 2 Ring 250.
	private static void Shop(int money, int[] owned, int runeLevel = 1)
	{
		Game.Fresh();
		Game.Platform();
		Game.SaveSlot();
		GameState.SetInt("permanentMoney", money);
		GameState.SetIntArray("Artifact", owned);
		GameState.SetInt("Artifact0level", runeLevel);
		Engine.Build(() =>
		{
			GameObject root = Root();
			Shop shop = root.AddComponent<Shop>();
			List("Scroller", Game.Obj("Grid", Game.Obj("Shop", root.transform).transform).transform, 3);
			Game.Obj("Labels", Game.Obj("BG", root.transform).transform);
			// Discounts are indexed by rune level: level 1 gives 10%, level 2 gives 25% and level
			// 3 gives 50%, as the price theory traces.
			shop.discountsPercentages = new List<float> { 0, 10, 25, 50 };
			shop.spaceRuneIndex = 5;
			Inventory inventory = Game.Obj("Artifacts", root.transform, typeof(Inventory)).GetComponent<Inventory>();
			inventory.name = "Artifact";
			// Charisma itself costs nothing and upgrades for 100 and then 200.
			inventory.allItems = new List<Item> { Item("Charisma", 0, 100, 200), Item("Boots", 100), Item("Ring", 250) };
			shop.inventories = new List<Inventory> { inventory };
			shop.shopItemModel = ShopItemModel();
			ClerkDialog clerk = Game.Obj("Clerk", root.transform, typeof(ClerkDialog)).GetComponent<ClerkDialog>();
			clerk.width = 5;
			clerk.clerk = Game.Obj("Face", clerk.transform);
			Game.Obj("Mouth", clerk.clerk.transform, typeof(SpriteRenderer));
			clerk.dialogs = new List<ClerkDialog.Dialog>();
			foreach (string line in new[] { "welcome", "thankyou", "notenough", "alreadybought" })
				clerk.dialogs.Add(new ClerkDialog.Dialog { name = line, textObject = Text(line, clerk.transform, line).gameObject, next = "" });
		});
		Engine.Step(2);
	}

	private static Item Item(string title, int price, params int[] upgradePrices)
	{
		Item item = Engine.MakePrefab(Game.Obj(title, null, typeof(Item)).GetComponent<Item>());
		item.price = price;
		item.pricePerLevel = new List<int>();
		// A leading 0 lines upgrade costs up with levels: Charisma's list becomes 0, 100, 200, so
		// the cost of upgrading from level 1 sits at index 1. Items with no upgrades keep an empty
		// list.
		if (upgradePrices.Length > 0) item.pricePerLevel.Add(0);
		item.pricePerLevel.AddRange(upgradePrices);
		GameObject displayer = Game.Obj(title + "Displayer", null);
		Game.Obj("Icon", displayer.transform, typeof(SpriteRenderer));
		Text("Title", displayer.transform, title);
		Text("Description", displayer.transform, title + " description");
		Transform levels = Game.Obj("Levels", displayer.transform).transform;
		Transform descriptions = Game.Obj("Descriptions", displayer.transform).transform;
		// One text per pricePerLevel entry goes under each holder, named 1 to Count. Child i reads
		// Level i+1 power under Levels and Level i power under Descriptions.
		for (int i = 1; i <= item.pricePerLevel.Count; i++)
		{
			Text(i.ToString(), levels, "Level " + (i + 1) + " power");
			Text(i.ToString(), descriptions, "Level " + i + " power");
		}
		item.itemDisplayer = Engine.MakePrefab(displayer);
		return item;
	}

	private static GameObject ShopItemModel()
	{
		GameObject model = Game.Obj("ShopItem", null, typeof(Animator), typeof(ShopItem));
		Game.Obj("UpgradeLevels", Game.Obj("Icon", model.transform).transform);
		foreach (string child in new[] { "Title", "Price", "NumBought" }) Text(child, model.transform, "");
		Text("NextLevelLabel", model.transform, "Level ");
		Text("Description", model.transform, "").gameObject.AddComponent<TextBox>().timeBetweenCharacters = 0.01f;
		Text("NextLevelDescription", model.transform, "").gameObject.AddComponent<TextBox>().timeBetweenCharacters = 0.01f;
		model.GetComponent<ShopItem>().lockedLevelSprite = Engine.BlankSprite("Locked");
		model.GetComponent<ShopItem>().unlockedLevelSprite = Engine.BlankSprite("Unlocked");
		return Engine.MakePrefab(model);
	}

	private static string ClerkLine()
	{
		// Returns the name of the first dialog whose text object is active, or null when none is
		// showing.
		foreach (ClerkDialog.Dialog dialog in Object.FindObjectOfType<ClerkDialog>().dialogs) if (dialog.textObject.activeSelf) return dialog.name;
		return null;
	}

	private static string PriceOf(string title)
	{
		// Finds the instantiated ShopItem whose Title text matches and returns its Price text as
		// displayed, or null if none matches.
		foreach (ShopItem item in Object.FindObjectsOfType<ShopItem>())
			if (item.transform.Find("Title").GetComponent<TextMesh>().text == title) return item.transform.Find("Price").GetComponent<TextMesh>().text;
		return null;
	}

	// A lore entry prefab as the bestiary lists it.
	private static GameObject Lore(string id, string name)
	{
		GameObject lore = Game.Obj(name, null, typeof(Animator), typeof(Lore));
		Transform display = Game.Obj("Display", lore.transform).transform;
		Text("Title", display, name);
		// Ten lines, name lore 1 to name lore 10, which eight-line pages split 8 + 2.
		Text("Description", display, string.Join(System.Environment.NewLine, Enumerable.Range(1, 10).Select(i => name + " lore " + i)));
		Game.Obj("SpriteDisplayPoint", display);
		Text("Name", lore.transform, name);
		Lore l = lore.GetComponent<Lore>();
		// A lore counts as known only when the Compendium holds this id.
		l.id = id;
		l.spriteDisplay = Engine.MakePrefab(Game.Obj(name + "Sprite", null, typeof(SpriteRenderer), typeof(Animator)));
		l.pagesCounter = Engine.MakePrefab(Text("Pages", null, "").gameObject);
		l.dataFromPrefs = new List<Lore.DataSource>();
		l.animationTriggers = new List<string>();
		l.scriptsNotToKill = new List<string>();
		return Engine.MakePrefab(lore);
	}

	// The end-game credits scene: Credits on Root with the scrolling names, the secret slides and the magical stone.
	private static void Credits(string levelsBeaten, int weapons, int artifacts)
	{
		Game.Fresh();
		Game.Platform();
		Game.SaveSlot();
		Engine.RegisterScene("MainScreen", () => { });
		// LevelsBeaten takes the comma-split list of Stage:difficulty entries. CurrentDifficulty
		// gets 2, the value the hard-run rows put after each stage. The weapon and artifact arrays
		// hold only zeros, so only their lengths matter.
		GameState.SetStringArray("LevelsBeaten", levelsBeaten.Split(','));
		GameState.SetInt("CurrentDifficulty", 2);
		GameState.SetIntArray("Weapon", new int[weapons]);
		GameState.SetIntArray("Artifact", new int[artifacts]);
		Engine.Build(() =>
		{
			GameObject root = Root();
			root.AddComponent<EndGameAchievementGiver>();
			Credits credits = root.AddComponent<Credits>();
			credits.magicalStoneTime = 2f;
			GameObject slides = Game.Obj("SecretSlides", null, typeof(SlideShow));
			Game.Obj("Text", slides.transform);
			Game.Obj("Slide", slides.transform);
			Game.Obj("DialogCursor", slides.transform, typeof(Animator));
			slides.GetComponent<SlideShow>().scenes = new List<SlideShow.Scene>();
			slides.GetComponent<SlideShow>().id = "";
			GameObject scrolling = Game.Obj("ScrollingCredits", null, typeof(ScrollingCredits));
			Game.Obj("Names", scrolling.transform, typeof(SpriteRenderer));
			scrolling.GetComponent<ScrollingCredits>().timeAfterFinish = 0.5f;
			// The secret slides reach the scene only through the scrolling credits prefab, which
			// is where row four of the theory finds its SlideShow.
			scrolling.GetComponent<ScrollingCredits>().slideShow = Engine.MakePrefab(slides);
			credits.scrollingCredits = Engine.MakePrefab(scrolling);
			GameObject stone = Game.Obj("MagicalStone", root.transform, typeof(Animator), typeof(MagicalStone));
			Game.Obj("SFXArea", stone.transform);
			stone.GetComponent<MagicalStone>().inventory = Game.Obj("Weapons", root.transform, typeof(Inventory)).GetComponent<Inventory>();
			stone.GetComponent<MagicalStone>().inventory.name = "Weapon";
			// The stone gives item 8 of the Weapon inventory, matching WeaponFound8 in J49.
			stone.GetComponent<MagicalStone>().itemIndex = 8;
			credits.magicalStone = stone.GetComponent<MagicalStone>();
		});
		Engine.Step(2);
	}
}
