/*
 * Registers each stage name with the engine under one builder, and in a single Engine.Build
 * callback creates the shared prefabs: the pause menu, the four inventories, the inventory menu
 * and the found-item popup. Build then puts together a stage. It builds Root through Root, then
 * adds the cameras, the knight wired to those inventories, the HUD, the game-over screen, two
 * nodes with a spawner, and the stone outside the tutorial. Build and InventoryMenu read the
 * static inventory and prefab fields, so the callback must have filled them before either runs.
 * Path creates missing intermediate objects, so the helpers can name nested children in any order.
 */
using System;
using System.Collections.Generic;
using GUI;
using MelteLor;
using UnityEngine;

// Builds the stage scenes in code, as their scene files would hold them: "TutorialStage" and the forest stages the
// map's forest token loads. One stage: the knight flies in, an initial node sends the camera right, a node with a
// spawner of one enemy stops it, and that node's exit, which sends the camera nowhere, ends the stage. Above that
// node, the forest stages hold a magical stone with the charisma rune.
public static class StageScene
{
	/// <summary>
	/// The same names serve as scene names for Engine.RegisterScene, and Build tells the tutorial
	/// apart by its literal name.
	/// </summary>
	public static readonly string[] Stages = { "TutorialStage", "ForestStage1", "ForestStage2" };

	// the item prefabs of the game, shared by the stages, the shop and the inventory menu
	internal static Inventory Weapons, Consumables, Squires, Artifacts;
	/// <summary>
	/// Filled once in the Build callback, so every stage built afterwards gets the same two prefab
	/// objects.
	/// </summary>
	static GameObject inventoryMenu, popup;

	public static void Register()
	{
		// All three names share the one Build method; what differs per stage is decided inside
		// Build from Application.loadedLevelName.
		foreach (string stage in Stages) Engine.RegisterScene(stage, Build);
		// Order inside the callback matters: InventoryMenu reads Weapons, Consumables, Squires and
		// Artifacts, so it must be called after all four are assigned.
		Engine.Build(() =>
		{
			Engine.RegisterResource("PauseMenu", MapScreen.PauseMenu("PauseMenu"));
			// Weapons holds one item, the Crossbuster, whose Item.index is set to 0 in Weapon.
			Weapons = Inventory("Weapon", Weapon());
			Consumables = Inventory("Consumable", ShopScene.Item("Potion", 10).gameObject);
			// allItems[0] is the potion, the only consumable; an item's index is its position in
			// the argument list given to Inventory.
			Consumables.allItems[0].gameObject.AddComponent<ShrinkPotion>().GFX = Engine.MakePrefab(Scene.Sprite("ShrinkGlint", null));
			Consumables.allItems[0].canBuyMultiples = true;
			Consumables.allItems[0].maxAvailable = 3;
			// Squires starts with an empty item list.
			Squires = Inventory("Squire");
			// The argument order fixes the indices: 0 is the charisma rune, 1 the boots, 2 the
			// ring; the two lines below and the stone rely on them.
			Artifacts = Inventory("Artifact", ShopScene.Item("Charisma rune", 0, 10, 100).gameObject, ShopScene.Item("Boots", 30).gameObject, ShopScene.Item("Ring", 250).gameObject);
			Artifacts.allItems[1].gameObject.AddComponent<GryphonKnight.SpeedArtifact>();
			Artifacts.allItems[2].gameObject.AddComponent<GryphonKnight.HealthArtifact>();
			inventoryMenu = InventoryMenu();
			popup = PopUp();
		});
		// the clips whose events the game waits for
		Scene.OnTrigger<GryphonKnight.GryphonKnight>("Turn", "OnReturnToIdle", 0);
		Scene.OnTrigger<GryphonKnight.Weapon>("Shoot", "OnProjectileSpawn", 0);
		Scene.OnTrigger<GryphonKnight.Weapon>("Shoot", "OnShootAnimationEnd", 0);
		Scene.OnTrigger<MagicalStone>("Activate", "showPopup", 1);
		Scene.OnTrigger<InventoryMenu>("Exit", "OnExitAnimationFinish", 0.3f);
	}

	static void Build()
	{
		// Root adds GameController after its own components, so it can be fetched from root right
		// away.
		GameObject root = Root(typeof(GameController));
		GameController game = root.GetComponent<GameController>();
		game.inventoryMenu = inventoryMenu;

		GameObject cameras = Scene.Obj("GameCamera", root.transform);
		GameObject camera = Scene.Obj("3-MainCamera", cameras.transform, typeof(Camera), typeof(MainCameraBahavior), typeof(BoxCollider2D), typeof(Rigidbody2D));
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 0, -10);
		// The width keeps a 16:9 ratio against the height of 10: 16 × 10 / 9 ≈ 17.78 units.
		camera.GetComponent<BoxCollider2D>().size = new Vector2(16f * 10 / 9, 10);
		camera.GetComponent<MainCameraBahavior>().speed = 2;
		// With the camera at z −10, local z 10 puts each bound at world z 0; they sit 4 units
		// above and below and 8 units left and right of the camera's centre.
		Scene.Obj("CameraBoundsTop", camera.transform).transform.localPosition = new Vector3(0, 4, 10);
		Scene.Obj("CameraBoundsBottom", camera.transform).transform.localPosition = new Vector3(0, -4, 10);
		Scene.Obj("CameraBoundsLeft", camera.transform).transform.localPosition = new Vector3(-8, 0, 10);
		Scene.Obj("CameraBoundsRight", camera.transform).transform.localPosition = new Vector3(8, 0, 10);
		CameraBahavior background = Scene.Obj("1-BackgroundCamera", cameras.transform, typeof(Camera), typeof(CameraBahavior)).GetComponent<CameraBahavior>();
		background.mainCamera = camera;
		background.speedMultiplierX = 0.5f;
		background.speedMultiplierY = 1;
		// GameController and the knight (see k.mainCamera) share this one MainCameraBahavior.
		game.mainCamera = camera.GetComponent<MainCameraBahavior>();

		GameObject knight = Scene.Obj("GryphonKnight", root.transform, typeof(Animator), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(GryphonKnight.KnightActor), typeof(KnightConditions), typeof(GryphonKnight.GryphonKnight));
		// The body carries the PlayerBounds tag while its HurtBox child carries Player; CoopAvatar
		// uses the same split.
		knight.tag = "PlayerBounds";
		Scene.Obj("WeaponPivot", knight.transform).transform.localPosition = new Vector3(0.5f, 0, 0);
		Scene.Sprite("GryphonWing", knight.transform);
		GameObject hurtBox = Scene.Obj("HurtBox", knight.transform, typeof(BoxCollider2D), typeof(KnightHurtBox));
		hurtBox.tag = "Player";
		hurtBox.GetComponent<BoxCollider2D>().size = new Vector2(1, 0.6f);
		GryphonKnight.GryphonKnight k = knight.GetComponent<GryphonKnight.GryphonKnight>();
		k.mainCamera = game.mainCamera;
		k.moveSpeed = 2.73f;
		k.invertVerticalDelay = 0.2f;
		k.entrySpeed = 10;
		k.entryStopPosition = -4;
		// x −10 lies past the left edge of the view, which is centred on x 0 and about 17.78 wide,
		// so its edge is near −8.89.
		k.initialPoistion = new Vector3(-10, 0, 10);
		k.timeToStopAfterEnter = 0.5f;
		k.startChargeTime = 0.3f;
		k.chargedTime = 1;
		k.chargeBlinkDuration = 0.05f;
		k.chargeBlinkInterval = 0.1f;
		k.chargeFX = Engine.MakePrefab(Scene.Obj("ChargeFX", null, typeof(Animator)));
		k.weaponInventory = Weapons;
		k.consumablesInventory = Consumables;
		k.squireInventory = Squires;
		k.artifactInventory = Artifacts;

		GameObject gui = Scene.Obj("GUI", root.transform);
		// Only Weapons goes into the params list; the artifacts inventory goes to its own field.
		KnightGUI(gui.transform, Artifacts, Weapons);
		ComboGUI(gui.transform);
		GameObject hands = Scene.Obj("GoHand", gui.transform, typeof(GoHand));
		// Each direction gets a hand sprite and an arrow sprite, all created inactive.
		foreach (string way in new[] { "Up", "Down", "Left", "Right" })
		{
			Scene.Sprite("GoHand_" + way, hands.transform).SetActive(false);
			Scene.Sprite("GoArrow_" + way, hands.transform).SetActive(false);
		}
		Scene.Sprite("BlankScreen", root.transform).AddComponent<BlankScreen>();
		GameOver(root.transform);

		// the knight starts in the initial node, whose main way is right; the next node holds the enemy
		Node(root.transform, "InitialNode", new Vector3(0, 0, 0), true, false, 1);
		// This exit's speedx of 0, with speedy not set here, is what GameController.OnBCExitNode
		// tests to end the stage.
		GameObject node = Node(root.transform, "EnemyNode", new Vector3(12, 0, 0), false, true, 0);
		// Find("Spawners") relies on Node having created that child; without it the spawner would
		// get a null parent.
		SpawnerTimed spawner = Scene.Obj("Spawner", node.transform.Find("Spawners"), typeof(BoxCollider2D), typeof(SpawnerTimed)).GetComponent<SpawnerTimed>();
		Scene.Obj("SpawnPosition", spawner.transform).transform.localPosition = new Vector3(4, 0, 0);
		spawner.spawningObject = Enemy();
		spawner.numberOfObjects = 1;
		// Both option lists are set to empty lists rather than left null.
		spawner.transformOptions = new List<Spawner.TransformOption>();
		spawner.scriptOptions = new List<Spawner.ScriptOption>();

		// the forest stages' magical stone, above the enemy's node: flying into it gives the charisma rune (artifact 0)
		if (Application.loadedLevelName == "TutorialStage") return;
		GameObject stone = Scene.Sprite("MagicalStone", root.transform);
		// Placed 2.5 units above the nodes, which both sit at y 0.
		stone.transform.position = new Vector3(8, 2.5f, 0);
		stone.AddComponent<Animator>();
		stone.AddComponent<BoxCollider2D>();
		Scene.Obj("SFXArea", stone.transform, typeof(BoxCollider2D));
		MagicalStone magical = stone.AddComponent<MagicalStone>();
		magical.inventory = Artifacts;
		magical.popup = popup;
	}

	// The input root when none is loaded yet, then Root with the input listener, sounds, bundle loader and black
	// screen; then the scene's own components on Root.
	internal static GameObject Root(params Type[] components)
	{
		// Root's shared components come first; the scene's own components are added after them.
		MainScreen.InputRoot();
		GameObject root = Scene.Obj("Root", null, typeof(BundleLoader), typeof(SFXManager), typeof(InputListener), typeof(CutsceneManager));
		foreach (Type type in components) root.AddComponent(type);
		// Starts with an empty cutscene list.
		root.GetComponent<CutsceneManager>().cutscenes = new List<CutsceneManager.Cutscene>();
		InputListener input = root.GetComponent<InputListener>();
		input.keys = new List<InputListener.Key>();
		// Each pair maps an input name to its single broadcast message; buttons and
		// turboBroadcasts start as empty lists.
		foreach (string[] k in new[] {
			new[] { "Confirm", "OnConfirm" }, new[] { "Cancel", "OnCancel" }, new[] { "ContextXGUI", "OnContextX" },
			new[] { "ContextYGUI", "OnContextY" }, new[] { "Start", "OnStartButton" }, new[] { "Shoot", "OnShoot" },
			new[] { "Turn", "OnTurn" }, new[] { "Use", "OnUse" }, new[] { "ShootCrossbuster", "OnShootCrossbuster" },
			new[] { "ChangeWeaponLeft", "OnChangeWeaponLeft" }, new[] { "ChangeWeaponRight", "OnChangeWeaponRight" }, new[] { "Select", "OnSelectButton" } })
		{
			input.keys.Add(new InputListener.Key { name = k[0], buttons = new List<string>(), broadcasts = new List<string> { k[1] }, turboBroadcasts = new List<string>() });
		}
		// Each axis takes its negative key before its positive one: Left/Right for Horizontal and
		// Down/Up for Vertical.
		input.axes = new List<InputListener.Axis> { Axis("Horizontal", "Left", "Right", "OnHorizontalAxisChange", "OnLeft", "OnRight"), Axis("Vertical", "Down", "Up", "OnVerticalAxisChange", "OnDown", "OnUp") };
		Scene.Obj("GlobalSFX", root.transform, typeof(SFXManager));
		// The black screen is a direct child of Root, and its LoadingIndicator child starts
		// inactive.
		GameObject black = Scene.Sprite("BlackScreen", root.transform);
		black.AddComponent<BlackScreen>();
		Scene.Obj("LoadingIndicator", black.transform).SetActive(false);
		return root;
	}

	/// <summary>
	/// Builds one axis with its change message plus one message for each direction, each in a
	/// one-element list.
	/// </summary>
	static InputListener.Axis Axis(string name, string negative, string positive, string broadcast, string onNegative, string onPositive)
	{
		return new InputListener.Axis {
			name = name, keyNegative = negative, keyPositive = positive, broadcast = broadcast,
			negativeBroadcasts = new List<string> { onNegative }, positiveBroadcasts = new List<string> { onPositive }
		};
	}

	// The HUD: bars, lives, money, weapon portrait, squire and potion icons.
	internal static void KnightGUI(Transform parent, Inventory artifacts, params Inventory[] inventories)
	{
		GameObject gui = Scene.Obj("KnightGUI", parent, typeof(Animator), typeof(KnightGUI));
		gui.transform.localPosition = new Vector3(-6, 4, 5);
		// The params array is copied into a new list.
		gui.GetComponent<KnightGUI>().inventories = new List<Inventory>(inventories);
		gui.GetComponent<KnightGUI>().artifacts = artifacts;
		gui.GetComponent<KnightGUI>().HPUpgradeIndex = -1;
		gui.GetComponent<KnightGUI>().WPUpgradeIndex = -1;
		// Each bar path gets the same Bar, Start, End and Middle children; for
		// "SquireIcon/SquirePowerBar" Path also creates SquireIcon, which later lines look up with
		// Find.
		foreach (string bar in new[] { "HPBar", "WPBar", "SquireIcon/SquirePowerBar" })
		{
			Transform b = Path(gui.transform, bar);
			Scene.Sprite("Bar", b);
			Scene.Sprite("Point", Scene.Obj("Start", b).transform);
			// The End object, parent of the Point sprite, is moved to x 2, so the bar spans 2
			// units from Start.
			Scene.Sprite("Point", Scene.Obj("End", b).transform).transform.parent.localPosition = new Vector3(2, 0, 0);
			Scene.Sprite("Piece", Scene.Obj("Middle", b).transform);
		}
		// Find("WPBar") works because the loop above created it.
		Scene.Text("Value", gui.transform.Find("WPBar"), "").gameObject.AddComponent<TextOutline>();
		Scene.Obj("LifeBarSeparator", gui.transform);
		Scene.Obj("WeaponPortrait", gui.transform);
		Scene.Sprite("SquireIconSprite", gui.transform.Find("SquireIcon"));
		// Path creates SquireIcon/Level here, and the next line finds it.
		Scene.Text("LevelValue", Path(gui.transform, "SquireIcon/Level"), "0");
		Scene.Text("LevelValueAnim", gui.transform.Find("SquireIcon/Level"), "0");
		// PotionIcon is first created here by Path, so this line must stay before the
		// Find("PotionIcon") below, which would otherwise return null.
		Scene.Text("NumValue", Path(gui.transform, "PotionIcon/Num"), "0");
		Scene.Sprite("PotionIconSprite", gui.transform.Find("PotionIcon"));
		Scene.Text("LifeCount", gui.transform, "");
		Scene.Text("Money", Path(gui.transform, "Coin"), "");
		Scene.Sprite("KnightFace", gui.transform);
	}

	// The combo counter and money multiplier, with the coin that shows money won or lost.
	static void ComboGUI(Transform parent)
	{
		GameObject combo = Scene.Obj("ComboGUI", parent, typeof(Animator), typeof(ComboGUI));
		Scene.Text("ComboStreak", combo.transform, "");
		Scene.Text("MoneyMultiplier", combo.transform, "x1");
		// CoinFX is built without a parent, and only its prefab is kept.
		GameObject coin = Scene.Obj("CoinFX", null);
		Scene.Text("Value", Scene.Obj("FX", coin.transform).transform, "");
		combo.GetComponent<ComboGUI>().coinFX = Engine.MakePrefab(coin);
	}

	// Root/GameOver, inactive until the game is over: the death-penalty header and a Retry/Quit cursor.
	static void GameOver(Transform root)
	{
		GameObject over = Scene.Obj("GameOver", root, typeof(GameOver), typeof(DeathPenaltyMenu));
		// Sits 5 units in front of Root along z, in local space.
		over.transform.localPosition = new Vector3(0, 0, -5);
		// Path creates the Header child on the first pass; each difficulty label shows its own
		// name in grey.
		foreach (string d in new[] { "Easy", "Medium", "Hard" }) Scene.Text(d, Path(over.transform, "Header"), d).color = new Color(0.5f, 0.5f, 0.5f);
		MapScreen.Cursor(over.transform, "Retry", "Quit");
		// Stays inactive until GameController.showGameOver finds it by the name "GameOver" under
		// Root and activates it.
		over.SetActive(false);
	}

	// A node: its exits (the main one sends the camera along speedx), spawner groups and enemies.
	static GameObject Node(Transform root, string name, Vector3 position, bool initial, bool right, float speedx)
	{
		// Every node gets a 4 × 4 trigger box at its world position.
		GameObject node = Scene.Obj(name, root, typeof(BoxCollider2D), typeof(Node));
		node.transform.position = position;
		node.GetComponent<BoxCollider2D>().size = new Vector2(4, 4);
		Node n = node.GetComponent<Node>();
		n.isInitial = initial;
		n.canGoRight = right;
		// rightIsMain is set true for every node, and the right exit is the only exit made.
		n.rightIsMain = true;
		n.enemiesToKill = new List<GameObject>();
		NodeExit exit = Scene.Obj("Go_Right", node.transform, typeof(BoxCollider2D), typeof(NodeExit)).GetComponent<NodeExit>();
		// The exit sits 6 units right of the node, with a 4 × 10 box that starts disabled.
		exit.transform.localPosition = new Vector3(6, 0, 0);
		exit.GetComponent<BoxCollider2D>().size = new Vector2(4, 10);
		exit.GetComponent<BoxCollider2D>().enabled = false;
		exit.speedx = speedx;
		exit.timeToLeave = 0.5f;
		Scene.Obj("Spawners", node.transform);
		Scene.Obj("FacultativeSpawners", node.transform);
		Scene.Obj("Enemies", node.transform);
		return node;
	}

	// One simple enemy prefab, on a platform: when it dies its platform turns to junk.
	static GameObject Enemy()
	{
		// The returned prefab is the platform; the Bat hangs under its Pivot child.
		GameObject platform = Scene.Obj("Platform", null);
		GameObject enemy = Scene.Sprite("Bat", Scene.Obj("Pivot", platform.transform).transform);
		enemy.AddComponent<BoxCollider2D>();
		enemy.tag = "Enemy";
		// The enemy starts with 2 HP, is worth 10 money, and its id matches its sprite name.
		enemy.AddComponent<Enemy.Enemy>().HP = 2;
		enemy.GetComponent<Enemy.Enemy>().id = "Bat";
		enemy.GetComponent<Enemy.Enemy>().moneyValue = 10;
		enemy.GetComponent<Enemy.Enemy>().paysOutsideCombo = true;
		enemy.AddComponent<PlatformObject>();
		return Engine.MakePrefab(platform);
	}

	// The Crossbuster: its shot clip spawns the projectile, then ends.
	static GameObject Weapon()
	{
		GameObject weapon = Scene.Sprite("Crossbuster", null);
		weapon.AddComponent<Animator>();
		// Index 0 matches the Crossbuster's position in Weapons.
		weapon.AddComponent<Item>().index = 0;
		Scene.Sprite("Icon", weapon.transform);
		Scene.Obj("ProjectilePivot", weapon.transform).transform.localPosition = new Vector3(0.5f, 0, 0);
		GryphonKnight.Weapon w = weapon.AddComponent<GryphonKnight.Weapon>();
		w.shotSFXName = "Crossbuster_Shot";
		// Both charged-shot sounds are set to empty names.
		w.shotChargedSFXName = w.shotPartiallyChargedSFXName = "";
		// One projectile prefab serves all three charge levels.
		w.projectile = w.partialChargedProjectile = w.chargedProjectile = Shot("CrossbusterProjectile");
		return Engine.MakePrefab(weapon);
	}

	/// <summary>
	/// Used by both Weapon and CoopAvatar, so both shots get the same 0.5 × 0.3 box and Projectile
	/// component.
	/// </summary>
	static GameObject Shot(string name)
	{
		GameObject shot = Scene.Sprite(name, null);
		shot.tag = "Projectile";
		shot.AddComponent<Rigidbody2D>();
		shot.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.3f);
		shot.AddComponent<GryphonKnight.Projectile>();
		return Engine.MakePrefab(shot);
	}

	// The second player's squire avatar (CoopActivator's prefab): it flies and shoots beside the knight, picks
	// collectables, and enemies reach it through its HurtBox's parent.
	internal static GameObject CoopAvatar()
	{
		GameObject avatar = Scene.Sprite("CoopAvatar", null);
		avatar.tag = "PlayerBounds";
		foreach (Type t in new[] { typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Squire), typeof(CoopAvatar), typeof(CoopAnimator), typeof(CoopConditions) }) avatar.AddComponent(t);
		// With thresholds 2, 5 and 9, the squire reaches level 1 at power 2, level 2 at 5 and
		// level 3 at 9, and Squire clamps power to 9.
		avatar.GetComponent<Squire>().powerLevels = new List<int> { 2, 5, 9 };
		avatar.GetComponent<Squire>().IsCoopSquire = true;
		avatar.GetComponent<CoopAvatar>().UiSprite = Engine.BlankSprite("CoopAvatarIcon");
		avatar.GetComponent<CoopAvatar>().projectile = Shot("CoopProjectile");
		// Only this child is tagged Player, while the body keeps the PlayerBounds tag, as on the
		// knight.
		Scene.Obj("HurtBox", avatar.transform, typeof(BoxCollider2D)).tag = "Player";
		return Engine.MakePrefab(avatar);
	}

	/// <summary>
	/// Each item contributes its Item component; an item object without one adds null to allItems.
	/// </summary>
	static Inventory Inventory(string name, params GameObject[] items)
	{
		// The object is made a prefab first, and the Inventory is then added to that prefab.
		Inventory inventory = Engine.MakePrefab(Scene.Obj(name + "Inventory", null)).AddComponent<Inventory>();
		inventory.name = name;
		inventory.allItems = new List<Item>();
		foreach (GameObject item in items) inventory.allItems.Add(item.GetComponent<Item>());
		// No item is owned at the start.
		inventory.ownedItems = new List<int>();
		return inventory;
	}

	// The found-item popup: the item's icon, title and first description.
	static GameObject PopUp()
	{
		GameObject popup = Scene.Obj("PopUp", null);
		// Path creates Header, Icon and Labels; the Find("Header") calls below depend on that.
		Path(popup.transform, "Header/Icon");
		Path(popup.transform, "Header/Labels");
		Scene.Text("Title", popup.transform.Find("Header"), "");
		Scene.Text("Description", popup.transform.Find("Header"), "");
		popup.AddComponent<PopUp>();
		return Engine.MakePrefab(popup);
	}

	// The in-stage inventory menu: one row of slots (the weapon, the potion, the three runes), the rune first chosen,
	// and the chosen item's title and description.
	static GameObject InventoryMenu()
	{
		GameObject menu = Scene.Obj("InventoryMenu", null, typeof(Animator));
		Path(menu.transform, "SquiresAndPotions/SquiresSlots");
		// last carries the previous slot, so each new slot links both ways with it.
		InventorySlot last = null;
		// The five slots form one row in this order; the weapon slot has no leftSlot and the last
		// rune slot has no rightSlot, so moving does not wrap.
		foreach (string path in new[] { "Weapons/Slots/0", "SquiresAndPotions/PotionsSlots/0", "Runes/Slots/0", "Runes/Slots/1", "Runes/Slots/2" })
		{
			InventorySlot slot = Path(menu.transform, path).gameObject.AddComponent<InventorySlot>();
			slot.gameObject.AddComponent<Animator>();
			slot.leftSlot = last;
			if (last != null) last.rightSlot = slot;
			last = slot;
		}
		Scene.Text("PotionQuantity", menu.transform.Find("SquiresAndPotions/PotionsSlots/0"), "");
		// The first rune slot starts selected.
		menu.transform.Find("Runes/Slots/0").GetComponent<InventorySlot>().selected = true;
		Scene.Text("SelectedTitle", Path(menu.transform, "Description"), "");
		Scene.Text("SelectedDescription", menu.transform.Find("Description"), "");
		InventoryMenu inventory = menu.AddComponent<InventoryMenu>();
		// These read the static inventories, which is why InventoryMenu runs only after they are
		// assigned.
		inventory.weaponInventory = Weapons;
		inventory.consumableInventory = Consumables;
		inventory.squireInventory = Squires;
		inventory.artifactInventory = Artifacts;
		return Engine.MakePrefab(menu);
	}

	// The object at path under parent, made with its missing parts.
	internal static Transform Path(Transform parent, string path)
	{
		// Each segment reuses an existing child of that name or creates one. For example,
		// "Header/Icon" under popup finds or creates Header, then finds or creates Icon under it,
		// and Icon is returned.
		foreach (string name in path.Split('/')) parent = parent.Find(name) ?? Scene.Obj(name, parent).transform;
		return parent;
	}
}
