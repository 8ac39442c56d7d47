using System;
using System.Collections.Generic;
using System.Reflection;
using MelteLor;
using Rewired;
using UnityEngine;

// Shared stage builder: a minimal stage as the game joins it (Root, camera, knight, InputRoot, Steam platform).
public static class Stage
{
	public static GameObject Root;
	public static MainCameraBahavior Camera;
	public static GameController Controller;
	public static InputListener Input;
	public static CoopActivator Coop;
	public static GryphonKnight.GryphonKnight Knight;
	public static Inventory Weapons, Consumables, Squires, Artifacts;

	// A new game's state unless the test set it before; more inside extra(root), which runs within the same
	// Engine.Build after the knight is made (add inventory items, set fields before anything wakes).
	public static GryphonKnight.GryphonKnight Build(Action<Transform> extra = null)
	{
		// Default fills only unset keys, so values a test sets before Build win.
		Game.Platform();
		Default("startingHP", 100);
		Default("startingWP", 100);
		Default("ExtraLifes", GryphonKnight.GryphonKnight.STARTING_LIFES);
		Default("CurrentDifficulty", 1);
		Default("equipedWeapon", 0);
		if (!GameState.HasKey("Weapon")) GameState.SetIntArray("Weapon", new int[] { 0 });

		Engine.Build(() => {
			// built first, so that its Start caches the players before InputListener asks for them; it outlives a stage
			if (Coop == null)
			{
				GameObject inputRoot = Game.Obj("InputRoot", null, typeof(CoopActivator), typeof(ControllerAssigner));
				inputRoot.tag = "InputRoot";
				Coop = inputRoot.GetComponent<CoopActivator>();
				// ControllerAssigner's _coopActivator is private, so reflection links it to this
				// CoopActivator.
				typeof(ControllerAssigner).GetField("_coopActivator", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(inputRoot.GetComponent<ControllerAssigner>(), Coop);
			}

			Root = Game.Obj("Root", null, typeof(SFXManager), typeof(InputListener), typeof(CutsceneManager), typeof(BundleLoader), typeof(GameController));
			Root.GetComponent<CutsceneManager>().cutscenes = new List<CutsceneManager.Cutscene>();
			Input = Root.GetComponent<InputListener>();
			Input.keys = Keys();
			Input.axes = new List<InputListener.Axis> {
				Axis("Horizontal", "Left", "Right", "OnHorizontalAxisChange", "OnLeft", "OnRight"),
				Axis("Vertical", "Down", "Up", "OnVerticalAxisChange", "OnDown", "OnUp")
			};
			Game.Obj("GlobalSFX", Root.transform, typeof(SFXManager));

			GameObject camera = Game.Obj("3-MainCamera", Game.Obj("GameCamera", Root.transform).transform, typeof(Camera), typeof(MainCameraBahavior), typeof(BoxCollider2D));
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3(0, 0, -10);
			// A 16:9 view ten units tall: 16 * 10 / 9 is about 17.78 units wide.
			camera.GetComponent<BoxCollider2D>().size = new Vector2(16f * 10 / 9, 10);
			// Local z 10 against the camera's z -10 puts the bounds at world z 0. The ±4 and ±8
			// offsets mark the edges.
			Game.Obj("CameraBoundsTop", camera.transform).transform.localPosition = new Vector3(0, 4, 10);
			Game.Obj("CameraBoundsBottom", camera.transform).transform.localPosition = new Vector3(0, -4, 10);
			Game.Obj("CameraBoundsLeft", camera.transform).transform.localPosition = new Vector3(-8, 0, 10);
			Game.Obj("CameraBoundsRight", camera.transform).transform.localPosition = new Vector3(8, 0, 10);
			Camera = camera.GetComponent<MainCameraBahavior>();
			Controller = Root.GetComponent<GameController>();
			Controller.mainCamera = Camera;

			Weapons = Inventory("Weapon", Weapon("Crossbuster", 0, 0));
			Consumables = Inventory("Consumable");
			Squires = Inventory("Squire");
			Artifacts = Inventory("Artifact");

			GameObject knight = Game.Obj("GryphonKnight", Root.transform, typeof(Animator), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(GryphonKnight.KnightActor), typeof(KnightConditions), typeof(GryphonKnight.GryphonKnight));
			knight.tag = "PlayerBounds";
			Game.Obj("WeaponPivot", knight.transform).transform.localPosition = new Vector3(0.5f, 0, 0);
			Sprite("GryphonWing", knight.transform);
			GameObject hurtBox = Game.Obj("HurtBox", knight.transform, typeof(BoxCollider2D), typeof(KnightHurtBox));
			hurtBox.tag = "Player";
			hurtBox.GetComponent<BoxCollider2D>().size = new Vector2(1, 0.6f);
			Knight = knight.GetComponent<GryphonKnight.GryphonKnight>();
			Knight.mainCamera = Camera;
			Knight.moveSpeed = 2.73f;
			Knight.invertVerticalDelay = 0.2f;
			Knight.entrySpeed = 10;
			Knight.entryStopPosition = -4;
			// The knight enters from x -10, beyond the left bound at -8, and flies at entrySpeed
			// 10 until entryStopPosition -4.
			Knight.initialPoistion = new Vector3(-10, 0, 10);
			Knight.timeToStopAfterEnter = 0.5f;
			Knight.startChargeTime = 0.3f;
			Knight.chargedTime = 1;
			Knight.chargeBlinkDuration = 0.05f;
			Knight.chargeBlinkInterval = 0.1f;
			Knight.chargeFX = Prefab(Game.Obj("ChargeFX", null, typeof(Animator)));
			Knight.weaponInventory = Weapons;
			Knight.consumablesInventory = Consumables;
			Knight.squireInventory = Squires;
			Knight.artifactInventory = Artifacts;

			if (extra != null) extra(Root.transform);
		});

		// as the main menu left it: the keyboard that confirmed belongs to Oliver
		Engine.Step(1);
		// One frame first lets every Start run. Confirm is held only around the assignment call
		// and released before the next step, so no frame sees it pressed.
		ReInput.SetButton("Confirm", true);
		Input.GetControllerUsedAndAssignToPlayer();
		ReInput.SetButton("Confirm", false);
		return Knight;
	}

	// Steps until the knight has flown in, OnStartGame has reached him and input is on.
	public static void Ready()
	{
		// Capped at 600 frames so a knight that never becomes ready cannot hang the run. One more
		// frame follows.
		for (int i = 0; i < 600 && !(Knight.Started && Knight.inputEnabled); i++) Engine.Step(1);
		Engine.Step(1);
	}

	// Presses an action for one frame, then releases it (the release frame broadcasts <name>Released).
	public static void Press(string action)
	{
		ReInput.SetButton(action, true);
		Engine.Step(1);
		ReInput.SetButton(action, false);
		Engine.Step(1);
	}

	// The knight's weapon plays its shot clip: the projectile spawns, then the clip ends.
	public static void ShotClip()
	{
		Knight.weaponInUse.SendMessage("OnProjectileSpawn");
		Knight.weaponInUse.SendMessage("OnShootAnimationEnd");
	}

	// A visible enemy with a collider, awake with its fields set.
	public static Enemy.Enemy Enemy(string name, Vector3 position, int hp = 1, int money = 1)
	{
		Enemy.Enemy enemy = null;
		Engine.Build(() => {
			GameObject go = Sprite(name, null);
			go.AddComponent<BoxCollider2D>();
			go.tag = "Enemy";
			go.transform.position = position;
			enemy = go.AddComponent<Enemy.Enemy>();
			// The default HP of 1 matches the basic projectile's damage of 1.
			enemy.HP = hp;
			enemy.moneyValue = money;
		});
		return enemy;
	}

	// A weapon prefab: Item index, WP cost, a pivot and its three projectiles.
	public static GameObject Weapon(string name, int index, int wpConsume)
	{
		GameObject weapon = Sprite(name, null);
		weapon.AddComponent<Animator>();
		weapon.AddComponent<Item>().index = index;
		Game.Obj("ProjectilePivot", weapon.transform).transform.localPosition = new Vector3(0.5f, 0, 0);
		GryphonKnight.Weapon w = weapon.AddComponent<GryphonKnight.Weapon>();
		w.WPConsume = wpConsume;
		w.hasCharge = true;
		w.shotSFXName = w.shotChargedSFXName = w.shotPartiallyChargedSFXName = "";
		// Damage rises with charge: 1 basic, 2 partial, 4 full.
		w.projectile = Projectile(name + "Projectile", 1);
		w.partialChargedProjectile = Projectile(name + "PartialChargedProjectile", 2);
		w.chargedProjectile = Projectile(name + "ChargedProjectile", 4);
		return Prefab(weapon);
	}

	// A knight's shot prefab.
	public static GameObject Projectile(string name, int damage)
	{
		GameObject shot = Sprite(name, null);
		shot.tag = "Projectile";
		shot.AddComponent<Rigidbody2D>();
		shot.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.3f);
		shot.AddComponent<GryphonKnight.Projectile>().damage = damage;
		return Prefab(shot);
	}

	// An item prefab (squire, potion, artifact) with its Item index and the given behaviours.
	public static GameObject Item(string name, int index, params Type[] components)
	{
		GameObject item = Game.Obj(name, null, components);
		item.AddComponent<Item>().index = index;
		return Prefab(item);
	}

	// An object with a blank sprite, as art would have.
	public static GameObject Sprite(string name, Transform parent)
	{
		GameObject go = Game.Obj(name, parent, typeof(SpriteRenderer));
		go.GetComponent<SpriteRenderer>().sprite = Engine.BlankSprite(name);
		return go;
	}

	public static GameObject Prefab(GameObject go)
	{
		return Engine.MakePrefab(go);
	}

	private static Inventory Inventory(string name, params GameObject[] items)
	{
		// Inventory is added after MakePrefab, to the object it returns.
		Inventory inventory = Prefab(Game.Obj(name + "Inventory", null)).AddComponent<Inventory>();
		inventory.name = name;
		inventory.allItems = new List<Item>();
		foreach (GameObject item in items) inventory.allItems.Add(item.GetComponent<Item>());
		inventory.ownedItems = new List<int>();
		return inventory;
	}

	private static void Default(string key, int value)
	{
		if (!GameState.HasKey(key)) GameState.SetInt(key, value);
	}

	// The stage's InputListener keys: action name -> broadcasts to the focus.
	private static List<InputListener.Key> Keys()
	{
		List<InputListener.Key> keys = new List<InputListener.Key>();
		foreach (string[] k in new[] {
			new[] { "Shoot", "OnShoot" }, new[] { "Turn", "OnTurn" }, new[] { "Use", "OnUse" },
			new[] { "ShootCrossbuster", "OnShootCrossbuster" }, new[] { "ChangeWeaponLeft", "OnChangeWeaponLeft" },
			new[] { "ChangeWeaponRight", "OnChangeWeaponRight" }, new[] { "Start", "OnStartButton" },
			new[] { "Confirm", "OnConfirm" }, new[] { "Cancel", "OnCancel" },
			new[] { "ContextXGUI", "OnContextX" }, new[] { "ContextYGUI", "OnContextY" } })
		{
			// No hardware buttons are listed. Each action broadcasts its one message and has no
			// turbo broadcasts.
			keys.Add(new InputListener.Key { name = k[0], buttons = new List<string>(), broadcasts = new List<string> { k[1] }, turboBroadcasts = new List<string>() });
		}
		return keys;
	}

	private static InputListener.Axis Axis(string name, string negative, string positive, string broadcast, string onNegative, string onPositive)
	{
		// Left and Down are the negative sides, Right and Up the positive. Each side broadcasts
		// one message besides the axis change.
		return new InputListener.Axis {
			name = name, keyNegative = negative, keyPositive = positive, broadcast = broadcast,
			negativeBroadcasts = new List<string> { onNegative }, positiveBroadcasts = new List<string> { onPositive }
		};
	}
}
