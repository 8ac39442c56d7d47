/*
 * Builds the main screen's objects in code and registers them with Engine. Register makes the
 * options menu prefab once, registers it and the scene builder, and pairs two animation triggers
 * with handlers. Build lays out the camera, the input root, the platform dialogs and Root, whose
 * MainMenu fields point at menu prefabs built by the helpers below. Most helpers build an object
 * with no parent and pass it to Engine.MakePrefab, so the menus are templates rather than live
 * scene objects. Cursor, Confirm and Frame are shared parts that the helpers reuse.
 */
using System;
using System.Collections.Generic;
using GUI;
using MelteLor;
using UnityEngine;

// Builds the scene "MainScreen" in code, as the scene file would hold it.
public static class MainScreen
{
	/// <summary>
	/// Holds the one options menu prefab: Register stores it inside the Engine.Build lambda and
	/// registers it as the OptionsMenu resource, and Build later hands the same reference to
	/// MainMenu.optionsMenu.
	/// </summary>
	private static GameObject optionsMenu;

	public static void Register()
	{
		Engine.Build(() => optionsMenu = Engine.MakePrefab(OptionsMenu()));
		Engine.RegisterResource("OptionsMenu", optionsMenu);
		Engine.RegisterScene("MainScreen", Build);
		// Each call pairs a trigger name on a component type with a handler name and a time: 1 for
		// FinishSplash on MainMenu, 0.1 for End on SlideShow.
		Scene.OnTrigger<MainMenu>("FinishSplash", "OnMainMenuEnterAnimationEvent", 1f);
		Scene.OnTrigger<SlideShow>("End", "OnEndAnimationEnd", 0.1f);
	}

	private static void Build()
	{
		GameObject camera = Scene.Obj("MainCamera", null, typeof(Camera));
		// The MainCamera tag is what Unity's Camera.main looks up; a z of -10 places the camera
		// behind objects at z 0, which it faces along +z.
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 0, -10);

		InputRoot();

		GameObject assets = Scene.Obj("PlatformAssets", null, typeof(PlatformAssets));
		assets.GetComponent<PlatformAssets>().assetList = new List<PlatformAssets.Asset> {
			new PlatformAssets.Asset { name = "ControllerDisconnectionDialog", asset = Confirm("ControllerDisconnectionDialog", "Controller disconnected") },
			new PlatformAssets.Asset { name = "ProfileSignOutDialog", asset = Confirm("ProfileSignOutDialog", "Signed out") },
			new PlatformAssets.Asset { name = "ChangeProfileDialog", asset = Confirm("ChangeProfileDialog", "Change profile?") }
		};

		// The name Root matters: Program.Focus finds the InputListener through
		// GameObject.Find("Root"). One object carries the loader, input, sound, cutscene and
		// splash components.
		GameObject root = Scene.Obj("Root", null, typeof(BundleLoader), typeof(InputListener), typeof(SFXManager), typeof(CutsceneManager), typeof(SplashScreen));
		root.GetComponent<InputListener>().keys = Keys();
		root.GetComponent<InputListener>().axes = Axes();
		root.GetComponent<CutsceneManager>().cutscenes = new List<CutsceneManager.Cutscene>();
		Scene.Obj("GlobalSFX", root.transform, typeof(SFXManager));
		GameObject black = Scene.Sprite("BlackScreen", root.transform);
		black.AddComponent<BlackScreen>();
		black.GetComponent<SpriteRenderer>().color = Color.black;

		SplashScreen splash = root.GetComponent<SplashScreen>();
		// Both splashes share a timeOnScreen of 2; the first has a sound name and the second an
		// empty one.
		splash.timeOnScreen = 2f;
		splash.splashScreens.Add(new SplashScreen.Splash { screen = Scene.Sprite("MelteLorLogo", root.transform), SFX = "Splash_MelteLor" });
		splash.splashScreens.Add(new SplashScreen.Splash { screen = Scene.Sprite("AlvalinLogo", root.transform), SFX = "" });

		GameObject menu = Scene.Obj("MainMenu", root.transform, typeof(Animator), typeof(MainMenu));
		MainMenu main = menu.GetComponent<MainMenu>();
		main.version = 2;
		main.minimunSaveVersion = 1;
		// Three 16:9 sizes; the options menu's Resolution selector gives windowedResolutions, this
		// field's name, as its fill key.
		main.windowedResolutions = new List<Vector2> { new Vector2(1280, 720), new Vector2(1600, 900), new Vector2(1920, 1080) };
		main.delayToEnterAnimation = 0.5f;
		main.delayToSpawnProfileMenu = 1f;
		main.timeToStartFadeOutBeforeProfileMenu = 0.5f;
		// A vertical cursor over Start, Options, Extra, Credits and Quit, in that order, each
		// option a text object under the menu.
		main.cursor = Cursor(menu.transform, false, "Start", "Options", "Extra", "Credits", "Quit").gameObject;
		main.profileMenu = SaveSlots();
		main.optionsMenu = optionsMenu;
		main.extrasMenu = CostumeMenu();
		main.openingSlideShow = SlideShow();
		main.creditsMainMenu = Credits();
	}

	// The input root first: its ControllerAssigner starts before the InputListener asks it for the players. Like
	// Rewired's input manager it outlives scene loads, so a scene holds one only when none is loaded yet.
	internal static void InputRoot()
	{
		// The tag lookup is the guard, so the tag set below must stay the same string, or every
		// scene load would add another input root.
		if (GameObject.FindGameObjectWithTag("InputRoot") != null) return;
		GameObject inputRoot = Scene.Obj("InputRoot", null, typeof(ControllerAssigner), typeof(CoopActivator), typeof(InputMapperConfirmation));
		inputRoot.tag = "InputRoot";
		// Wires the ControllerAssigner's _coopActivator to the CoopActivator on the same object
		// through Scene.Set.
		Scene.Set(inputRoot.GetComponent<ControllerAssigner>(), "_coopActivator", inputRoot.GetComponent<CoopActivator>());
		inputRoot.GetComponent<CoopActivator>().CoopAvatarPrefab = StageScene.CoopAvatar();
		inputRoot.GetComponent<InputMapperConfirmation>().confirmMenu = Confirm("ReplaceKeyMenu", "Key in use. Replace?");
		UnityEngine.Object.DontDestroyOnLoad(inputRoot);
	}

	/// <summary>
	/// Buttons are listed gamepad first, keyboard second; the params give the broadcasts, which may
	/// be none, and turbo broadcasts always start empty. Example: Bind("Shoot", "Joystick1Button0",
	/// "Z", "OnShoot", "OnNextDialogLine") yields buttons {Joystick1Button0, Z} and two broadcasts.
	/// </summary>
	private static InputListener.Key Bind(string action, string pad, string key, params string[] broadcasts)
	{
		return new InputListener.Key { name = action, buttons = new List<string> { pad, key }, broadcasts = new List<string>(broadcasts), turboBroadcasts = new List<string>() };
	}

	// Each bound action (buttons: gamepad, keyboard) with the messages its receivers take; moves come through the axes.
	private static List<InputListener.Key> Keys()
	{
		// Several actions share a button: Joystick1Button0 serves Confirm and Shoot,
		// Joystick1Button1 Cancel and Turn, Return Confirm and Start, C ContextXGUI and Use, V
		// ContextYGUI and ShootCrossbuster. ToggleSquire is bound with no broadcasts.
		return new List<InputListener.Key> {
			Bind("Confirm", "Joystick1Button0", "Return", "OnConfirm"),
			Bind("Cancel", "Joystick1Button1", "Escape", "OnCancel"),
			Bind("ContextXGUI", "Joystick1Button2", "C", "OnContextX"),
			Bind("ContextYGUI", "Joystick1Button3", "V", "OnContextY"),
			Bind("Start", "Joystick1Button7", "Return", "OnStartButton"),
			Bind("Shoot", "Joystick1Button0", "Z", "OnShoot", "OnNextDialogLine"),
			Bind("Turn", "Joystick1Button1", "X", "OnTurn", "OnSkipSpeech"),
			Bind("Use", "Joystick1Button3", "C", "OnUse"),
			Bind("ShootCrossbuster", "Joystick1Button2", "V", "OnShootCrossbuster"),
			Bind("ChangeWeaponLeft", "Joystick1Button4", "Q", "OnChangeWeaponLeft"),
			Bind("ChangeWeaponRight", "Joystick1Button5", "E", "OnChangeWeaponRight"),
			Bind("ToggleSquire", "Joystick1Button6", "Tab")
		};
	}

	private static List<InputListener.Axis> Axes()
	{
		// Each axis sends its change broadcast and, by sign, one direction message: on Horizontal,
		// Left gives OnLeft and Right OnRight; on Vertical, Down is the negative key and gives
		// OnDown, and Up gives OnUp.
		return new List<InputListener.Axis> {
			new InputListener.Axis { name = "Horizontal", keyNegative = "Left", keyPositive = "Right", broadcast = "OnHorizontalAxisChange",
				negativeBroadcasts = new List<string> { "OnLeft" }, positiveBroadcasts = new List<string> { "OnRight" } },
			new InputListener.Axis { name = "Vertical", keyNegative = "Down", keyPositive = "Up", broadcast = "OnVerticalAxisChange",
				negativeBroadcasts = new List<string> { "OnDown" }, positiveBroadcasts = new List<string> { "OnUp" } }
		};
	}

	// A cursor under menu over options named as the menu's Menu<Name> messages need.
	private static MenuCursor Cursor(Transform menu, bool horizontal, params string[] options)
	{
		// The cursor is a sprite child of menu, and its options are text siblings directly under
		// menu in argument order; unlike MapScreen.Cursor, there is no Buttons child and no
		// offsets are set.
		MenuCursor cursor = Scene.Sprite("Cursor", menu).AddComponent<MenuCursor>();
		cursor.horizontal = horizontal;
		foreach (string option in options) cursor.cursorOptions.Add(Scene.Text(option, menu, option).gameObject);
		return cursor;
	}

	// A yes/no dialog; "Conflict" names the action that holds a key.
	private static GameObject Confirm(string name, string question)
	{
		// Built with no parent and returned as a prefab; Conflict starts empty, and the Yes/No
		// cursor is horizontal.
		GameObject dialog = Scene.Obj(name, null, typeof(ConfirmMenu));
		Scene.Text("Question", dialog.transform, question);
		Scene.Text("Conflict", dialog.transform, "");
		Cursor(dialog.transform, true, "Yes", "No");
		return Engine.MakePrefab(dialog);
	}

	// A framed menu that opens with MenuAnimation: Start, Middle, End, Cursor, Header, Buttons.
	private static void Frame(GameObject menu)
	{
		// Frame makes only Start, Middle, End and Header; callers add the Cursor and Buttons
		// children themselves, and each framed menu animates over 0.3.
		Scene.Sprite("Start", menu.transform);
		Scene.Sprite("Middle", menu.transform);
		Scene.Sprite("End", menu.transform);
		Scene.Obj("Header", menu.transform);
		menu.AddComponent<MenuAnimation>().animationTime = 0.3f;
	}

	private static GameObject SaveSlots()
	{
		GameObject menu = Scene.Obj("SaveSlots", null, typeof(SaveSlots));
		SaveSlots slots = menu.GetComponent<SaveSlots>();
		slots.startingHP = 10;
		slots.startingWP = 100;
		slots.startingExtraLives = 3;
		slots.initialMoney = 0;
		slots.initialHPBarSize = 10;
		slots.initialWPBarSize = 10;
		slots.artifactInventory = Inventory("Artifact", 6);
		slots.weaponInventory = Inventory("Weapon", 9);
		slots.confirmDelete = Confirm("ConfirmDelete", "Delete this save?");
		slots.keyboard = Keyboard();
		Scene.Obj("Labels", menu.transform);
		GameObject buttons = Scene.Obj("Buttons", menu.transform);
		MenuCursor cursor = Scene.Sprite("Cursor", menu.transform).AddComponent<MenuCursor>();
		// Slots are numbered 1 to 3, and each whole slot is a cursor option, so the menu-level
		// cursor moves between slots while each slot keeps its own Cursor sprite.
		for (int i = 1; i <= 3; i++)
		{
			GameObject slot = Scene.Obj("Slot" + i, buttons.transform, typeof(Animator));
			Frame(slot);
			Scene.Sprite("Cursor", slot.transform);
			// Frame must run first: Find locates the Header child that Frame made, and would
			// return null without it.
			Scene.Text("Text", slot.transform.Find("Header"), "New game");
			GameObject data = Scene.Obj("Data", Scene.Obj("Buttons", slot.transform).transform);
			// Data, which holds the title, bars and progress, starts inactive while the Header
			// reads New game.
			data.SetActive(false);
			Scene.Text("Title", data.transform, "");
			Scene.Sprite("DLCBlock", data.transform).SetActive(false);
			Transform knight = Scene.Obj("Knight", data.transform).transform;
			Scene.Sprite("HPBar", knight);
			Scene.Sprite("WPBar", knight);
			Scene.Sprite("HPBarEnd", knight);
			Scene.Sprite("WPBarEnd", knight);
			Scene.Text("ExtraLives", knight, "");
			Transform progress = Scene.Obj("Progress", data.transform).transform;
			foreach (string value in new[] { "Money", "Time", "Artifacts" }) Scene.Text("Value", Scene.Obj(value, progress).transform, "");
			Transform weapons = Scene.Obj("Weapons", progress).transform;
			// w runs from 1 to 8, giving eight children named 1 to 8.
			for (int w = 1; w < 9; w++) Scene.Obj(w.ToString(), weapons);
			cursor.cursorOptions.Add(slot);
		}
		return Engine.MakePrefab(menu);
	}

	private static Inventory Inventory(string name, int count)
	{
		// Items are named from name plus a zero-based index and added in order; ownedItems starts
		// empty. Example: Inventory("Artifact", 6) makes Artifact0 to Artifact5, with index 0 to
		// 5, under ArtifactInventory.
		GameObject go = Scene.Obj(name + "Inventory", null, typeof(Inventory));
		Inventory inventory = go.GetComponent<Inventory>();
		inventory.name = name;
		inventory.allItems = new List<Item>();
		inventory.ownedItems = new List<int>();
		for (int i = 0; i < count; i++)
		{
			Item item = Scene.Obj(name + i, go.transform, typeof(Item)).GetComponent<Item>();
			item.index = i;
			item.itemDisplayer = Scene.Obj("Displayer", item.transform);
			Scene.Sprite("Icon", item.itemDisplayer.transform);
			inventory.allItems.Add(item);
		}
		return Engine.MakePrefab(inventory);
	}

	// The on-screen keyboard: letters in rows of seven and the action key "End" that confirms the name.
	private static GameObject Keyboard()
	{
		GameObject keyboard = Scene.Obj("Keyboard", null, typeof(GUI.Keyboard));
		keyboard.GetComponent<GUI.Keyboard>().maxNumChar = 10;
		Scene.Text("TextBox", keyboard.transform, "");
		Scene.Sprite("KeyCursor", keyboard.transform).AddComponent<KeyboardCursor>();
		List<Key> keys = new List<Key>();
		const string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		// The loop runs one past the letters: i from 0 to 25 makes A to Z, and i 26 makes End, the
		// only action key, for 27 keys in all. Each key sits at column i % 7 and row -(i / 7), so
		// End lands at (5, -3).
		for (int i = 0; i <= letters.Length; i++)
		{
			string text = i < letters.Length ? letters[i].ToString() : "End";
			Key key = Scene.Text(text, keyboard.transform, text).gameObject.AddComponent<Key>();
			key.transform.localPosition = new Vector3(i % 7, -(i / 7), 0);
			key.actionKey = i == letters.Length;
			keys.Add(key);
		}
		for (int i = 0; i < keys.Count; i++)
		{
			keys[i].leftSlot = i % 7 > 0 ? keys[i - 1] : null;
			keys[i].rightSlot = i % 7 < 6 && i + 1 < keys.Count ? keys[i + 1] : null;
			keys[i].upSlot = i >= 7 ? keys[i - 7] : null;
			keys[i].downSlot = i + 7 < keys.Count ? keys[i + 7] : null;
		}
		keys[0].selected = true;
		return Engine.MakePrefab(keyboard);
	}

	private static GameObject Selector(Transform menu, string name, string prefsKey, string fillKey, params string[] options)
	{
		// The option text is also the selector object; Left, Right and Value are its children, and
		// both arrow sprites are blank.
		GameObject option = Scene.Text(name, menu, name).gameObject;
		Selector selector = option.AddComponent<Selector>();
		selector.selectorObject = option;
		// Every selector here is STRING. The options may be empty, as for Resolution, which gives
		// windowedResolutions as its fill key instead, while Windowed lists No and Yes with no
		// fill key.
		selector.type = GUI.Selector.SelectorType.STRING;
		selector.prefsKey = prefsKey;
		selector.prefsFillKey = fillKey;
		selector.stringOptions = new List<string>(options);
		selector.activationLeftArrowSprite = Engine.BlankSprite("LeftActive");
		selector.activationRightArrowSprite = Engine.BlankSprite("RightActive");
		Scene.Sprite("Left", option.transform);
		Scene.Sprite("Right", option.transform);
		Scene.Text("Value", option.transform, "");
		return option;
	}

	public static GameObject OptionsMenu()
	{
		// Unlike the other builders, this one returns the live object; Register passes it to
		// Engine.MakePrefab.
		GameObject menu = Scene.Obj("OptionsMenu", null, typeof(OptionsMenu));
		Scene.Obj("Labels", menu.transform);
		MenuCursor cursor = Scene.Sprite("Cursor", menu.transform).AddComponent<MenuCursor>();
		cursor.cursorOptions.Add(Selector(menu.transform, "Resolution", "video_resolution", "windowedResolutions"));
		cursor.cursorOptions.Add(Selector(menu.transform, "Windowed", "windowed", null, "No", "Yes"));
		cursor.cursorOptions.Add(Scene.Text("Controls", menu.transform, "Controls").gameObject);
		cursor.cursorOptions.Add(Scene.Text("Back", menu.transform, "Back").gameObject);
		OptionsMenu options = menu.GetComponent<OptionsMenu>();
		options.confirmResolutionMenu = Confirm("ConfirmResolution", "Keep this resolution?");
		// The menus chain: ControlsMenu, with Oliver and Squire, gets PlayerControls as its
		// confirmMenu, and PlayerControls, with Gamepad and Keyboard, holds the keyboard and
		// gamepad ConfigMenus.
		options.controlsMenu = ControlsMenu("ControlsMenu", "Oliver", "Squire");
		ControlsMenu players = ControlsMenu("PlayerControls", "Gamepad", "Keyboard").GetComponent<ControlsMenu>();
		options.controlsMenu.GetComponent<ControlsMenu>().confirmMenu = players.gameObject;
		players.keyboardConfig = ConfigMenu("KeyboardConfig");
		players.gamepadConfig = ConfigMenu("GamepadConfig");
		return menu;
	}

	private static GameObject ControlsMenu(string name, params string[] options)
	{
		GameObject menu = Scene.Obj(name, null, typeof(ControlsMenu));
		menu.GetComponent<ControlsMenu>().buttons = new List<ControlsMenu.ConfigButton>();
		menu.GetComponent<ControlsMenu>().squireButtons = new List<ControlsMenu.ConfigButton>();
		Scene.Obj("Labels", menu.transform);
		Cursor(menu.transform, false, options);
		return Engine.MakePrefab(menu);
	}

	// The list of remappable actions: one ButtonLabel per action in a scroller.
	private static GameObject ConfigMenu(string name)
	{
		GameObject menu = ControlsMenu(name, "List");
		ControlsMenu controls = menu.GetComponent<ControlsMenu>();
		// Seven remappable actions, each on preset 1; of the actions in Keys(), Confirm, Cancel,
		// the two context actions and ToggleSquire are not among them. The squire list holds only
		// Shoot and Turn.
		foreach (string action in new[] { "Shoot", "Turn", "Use", "ShootCrossbuster", "ChangeWeaponLeft", "ChangeWeaponRight", "Start" })
			controls.buttons.Add(new ControlsMenu.ConfigButton { actionName = action, preset = 1, conflictables = new List<string>() });
		foreach (string action in new[] { "Shoot", "Turn" })
			controls.squireButtons.Add(new ControlsMenu.ConfigButton { actionName = action, preset = 1, conflictables = new List<string>() });
		controls.confirmMenu = Confirm("ResetControls", "Reset to defaults?");
		Frame(menu);
		Transform buttons = Scene.Obj("Buttons", menu.transform).transform;
		// Four slots for seven actions, stacked at y 0, -1, -2 and -3. Here the slots are siblings
		// of the scroller under Buttons, not its children as in ShopScene.List, and items start
		// empty.
		Scroller scroller = Scene.Obj("Scroller", buttons, typeof(Scroller)).GetComponent<Scroller>();
		scroller.vertical = true;
		scroller.slots = new List<Transform>();
		scroller.items = new List<GameObject>();
		for (int i = 0; i < 4; i++)
		{
			Transform slot = Scene.Obj("Slot" + i, buttons).transform;
			slot.localPosition = new Vector3(0, -i, 0);
			scroller.slots.Add(slot);
		}
		// buttonConfig is a separate prefab: a ButtonLabel sprite with a Label text, a Scanning
		// child and a three-part Key frame.
		GameObject config = Scene.Obj("ButtonConfig", null, typeof(Animator));
		GameObject label = Scene.Sprite("ButtonLabel", config.transform);
		label.AddComponent<ButtonLabel>();
		Scene.Text("Label", label.transform, "");
		Scene.Obj("Scanning", label.transform);
		Transform key = Scene.Obj("Key", label.transform).transform;
		Scene.Sprite("Start", key);
		Scene.Sprite("Middle", key);
		Scene.Sprite("End", key);
		controls.buttonConfig = Engine.MakePrefab(config);
		return menu;
	}

	private static GameObject CostumeMenu()
	{
		GameObject menu = Scene.Obj("CostumeMenu", null, typeof(CostumeMenu));
		CostumeMenu costumes = menu.GetComponent<CostumeMenu>();
		costumes.activationLeftArrowSprite = Engine.BlankSprite("LeftActive");
		costumes.activationRightArrowSprite = Engine.BlankSprite("RightActive");
		Transform showcase = Scene.Obj("CostumeMenuShowcase", menu.transform).transform;
		Scene.Obj("Buttons", showcase);
		Transform header = Scene.Obj("Header", showcase).transform;
		string[] names = { "Oliver", "Oliver (alternate)" };
		// Names and bodies share their index: Costume0 pairs with KnightBody, and Costume1 with
		// KnightBody_Alternate.
		for (int i = 0; i < names.Length; i++)
		{
			Scene.Text("Costume" + i, header, names[i]);
			costumes.costumes.Add(Engine.MakePrefab(Scene.Sprite(i == 0 ? "KnightBody" : "KnightBody_Alternate", null)));
		}
		// A second Buttons object, under SkinNameBox, holds the Left and Right arrows; the
		// showcase's own Buttons stays empty.
		Transform arrows = Scene.Obj("Buttons", Scene.Obj("SkinNameBox", menu.transform).transform).transform;
		Scene.Sprite("Left", arrows);
		Scene.Sprite("Right", arrows);
		return Engine.MakePrefab(menu);
	}

	private static GameObject Credits()
	{
		GameObject credits = Scene.Obj("CreditsMainMenu", null);
		// The credits root carries no component; ScrollingCredits sits on the TextPivot child,
		// with a speed of 2 and 1 after finishing, over a single Names text.
		GameObject pivot = Scene.Obj("TextPivot", credits.transform, typeof(ScrollingCredits));
		pivot.GetComponent<ScrollingCredits>().scrollingSpeed = 2f;
		pivot.GetComponent<ScrollingCredits>().timeAfterFinish = 1f;
		Scene.Text("Names", pivot.transform, "Gryphon Knight Epic - by Cyber Rhino Studios");
		return Engine.MakePrefab(credits);
	}

	// The opening story: slides with lines of text that type themselves, then the tutorial.
	private static GameObject SlideShow()
	{
		GameObject show = Scene.Obj("OpeningSlideShow", null, typeof(Animator), typeof(SlideShow));
		SlideShow slides = show.GetComponent<SlideShow>();
		slides.scenes = new List<SlideShow.Scene>();
		slides.timeToStartAndEnd = 0.3f;
		GameObject text = Scene.Text("Line", null, "Long ago, a knight rode a gryphon.").gameObject;
		text.AddComponent<Animator>();
		text.AddComponent<SlideTextTemplate>();
		// The line template carries its own AnimatedText, whose only container points at the
		// template's own TextMesh, with 0.02 between characters and a max width of 10.
		text.AddComponent<AnimatedText>().animationsContainers = new List<AnimatedText.AnimationContainer> {
			new AnimatedText.AnimationContainer { textContainer = text.GetComponent<TextMesh>(), timeBetweenCharacters = 0.02f, maxWidth = 10f }
		};
		slides.textTemplate = Engine.MakePrefab(text);
		// Two slides, each a sprite prefab with one text duration of 3.
		for (int i = 0; i < 2; i++)
		{
			GameObject slide = Scene.Sprite("Slide" + i, null);
			slide.AddComponent<Animator>();
			slides.scenes.Add(new SlideShow.Scene { sprite = Engine.MakePrefab(slide), durationOfTexts = new List<float> { 3f } });
		}
		slides.skipMenu = Confirm("SkipSlideShow", "Skip the story?");
		Scene.Obj("Text", show.transform);
		Scene.Obj("Slide", show.transform);
		Scene.Obj("DialogCursor", show.transform, typeof(Animator));
		return Engine.MakePrefab(show);
	}
}
