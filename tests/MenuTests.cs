/*
 * Builds a boot scene in code (camera, input root, splash screen, main menu and the menu prefabs
 * it spawns), then drives it by pressing actions through ReInput and stepping the engine. Which
 * object gets input is read from the InputListener's private focus field, so most checks ask where
 * focus went after a press sequence. Save data is checked as slot_de files under the persistent
 * data path, and persisted settings by clearing GameState and reloading its permanent keys. Each
 * test starts with Game.Fresh, and most end with Boot skipping the splash so focus is already on
 * the main menu.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GUI;
using MelteLor;
using MelteLor.Platforms;
using Rewired;
using UnityEngine;
using Xunit;

// J1-J8 and J11: the start, the main menu and its menus (save slots, options, controls, costumes, credits), input focus.
public class MenuTests
{
	// The boot scene as the main menu needs it; with skip the splash screens are skipped.
	private static GameObject Boot(bool skip = true)
	{
		// With skip false, Boot returns as soon as the scene is built and stepped, before the main
		// menu gets focus, so J1 can follow the splash. With skip true, the main menu's
		// enter-animation event is sent to hand it focus.
		GameState.SetBool("SkipSplashScreen", skip);
		GameObject root = null;
		Engine.Build(() => {
			GameObject camera = Game.Obj("Camera", null, typeof(Camera));
			camera.tag = "MainCamera";
			GameObject input = Game.Obj("InputRoot", null, typeof(ControllerAssigner), typeof(CoopActivator), typeof(InputMapperConfirmation));
			input.tag = "InputRoot";
			// The assigner's coop activator is a private field, so it is wired by reflection to
			// the CoopActivator on the same object.
			typeof(ControllerAssigner).GetField("_coopActivator", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(input.GetComponent<ControllerAssigner>(), input.GetComponent<CoopActivator>());
			Game.Obj("PlatformAssets", null, typeof(PlatformAssets)).GetComponent<PlatformAssets>().assetList = new List<PlatformAssets.Asset>();
			root = Game.Obj("Root", null, typeof(BundleLoader), typeof(InputListener), typeof(SFXManager), typeof(SplashScreen));
			InputListener listener = root.GetComponent<InputListener>();
			listener.keys = new List<InputListener.Key>();
			// Each row is action, keyboard key and broadcast. Every action also answers to
			// Joystick1Button0, and Confirm and Start share Return.
			foreach (string[] k in new[] { new[] { "Confirm", "Return", "OnConfirm" }, new[] { "Cancel", "Escape", "OnCancel" }, new[] { "ContextXGUI", "C", "OnContextX" },
				new[] { "ContextYGUI", "V", "OnContextY" }, new[] { "Start", "Return", "OnStartButton" }, new[] { "Shoot", "Z", "OnShoot" } })
				listener.keys.Add(new InputListener.Key { name = k[0], buttons = new List<string> { "Joystick1Button0", k[1] }, broadcasts = new List<string> { k[2] }, turboBroadcasts = new List<string>() });
			listener.axes = new List<InputListener.Axis> {
				new InputListener.Axis { name = "Horizontal", keyNegative = "Left", keyPositive = "Right", broadcast = "OnHorizontalAxisChange", negativeBroadcasts = new List<string> { "OnLeft" }, positiveBroadcasts = new List<string> { "OnRight" } },
				new InputListener.Axis { name = "Vertical", keyNegative = "Down", keyPositive = "Up", broadcast = "OnVerticalAxisChange", negativeBroadcasts = new List<string> { "OnDown" }, positiveBroadcasts = new List<string> { "OnUp" } }
			};
			Game.Obj("GlobalSFX", root.transform, typeof(SFXManager));
			Game.Obj("BlackScreen", root.transform, typeof(SpriteRenderer), typeof(BlackScreen));
			// Each splash stays one second. The single Logo splash plays the Splash sound that J1
			// looks for in the engine log.
			root.GetComponent<SplashScreen>().timeOnScreen = 1f;
			root.GetComponent<SplashScreen>().splashScreens.Add(new SplashScreen.Splash { screen = Game.Obj("Logo", root.transform), SFX = "Splash" });
			GameObject menu = Game.Obj("MainMenu", root.transform, typeof(Animator), typeof(MainMenu));
			MainMenu main = menu.GetComponent<MainMenu>();
			main.windowedResolutions = new List<Vector2> { new Vector2(1280, 720), new Vector2(1920, 1080) };
			main.delayToSpawnProfileMenu = 0.5f;
			// Cursor option order sets the indices used by the press sequences: Start 0, Options
			// 1, Extra 2, Credits 3, Quit 4.
			Cursor(menu, "Start", "Options", "Extra", "Credits", "Quit");
			main.profileMenu = SaveSlots();
			main.optionsMenu = Options();
			main.extrasMenu = Costumes();
			main.openingSlideShow = SlideShow();
			GameObject credits = Game.Obj("Credits", null);
			// Credits scroll at speed 2. The Names renderer under TextPivot is what scrolls out of
			// view in J8.
			Game.Obj("TextPivot", credits.transform, typeof(ScrollingCredits)).GetComponent<ScrollingCredits>().scrollingSpeed = 2f;
			Game.Obj("Names", credits.transform.Find("TextPivot"), typeof(MeshRenderer));
			main.creditsMainMenu = Engine.MakePrefab(credits);
		});
		Engine.Step(3);
		if (!skip) return root;
		root.transform.Find("MainMenu").SendMessage("OnMainMenuEnterAnimationEvent");
		Engine.Step(2);
		return root;
	}

	private static MenuCursor Cursor(GameObject menu, params string[] options)
	{
		// The Cursor object is made before the options, and cursorOptions follow the order of the
		// arguments.
		MenuCursor cursor = Game.Obj("Cursor", menu.transform, typeof(MenuCursor)).GetComponent<MenuCursor>();
		foreach (string option in options) cursor.cursorOptions.Add(Game.Obj(option, menu.transform, typeof(TextMesh)));
		return cursor;
	}

	private static GameObject Confirm()
	{
		GameObject dialog = Game.Obj("Confirm", null, typeof(ConfirmMenu));
		// Yes is option 0 and so is selected first. No is option 1.
		Cursor(dialog, "Yes", "No");
		return Engine.MakePrefab(dialog);
	}

	// MenuAnimation's frame: Start, Middle, End, Cursor, Header, Buttons.
	private static void Frame(GameObject menu)
	{
		foreach (string part in new[] { "Start", "Middle", "End" }) Game.Obj(part, menu.transform, typeof(SpriteRenderer));
		// A Cursor already made by Cursor or SaveSlots is reused so a menu has one.
		if (menu.transform.Find("Cursor") == null) Game.Obj("Cursor", menu.transform);
		Game.Obj("Header", menu.transform);
		menu.AddComponent<MenuAnimation>().animationTime = 0.1f;
	}

	private static GameObject SaveSlots()
	{
		GameObject menu = Game.Obj("SaveSlots", null, typeof(SaveSlots));
		SaveSlots slots = menu.GetComponent<SaveSlots>();
		// A new slot starts with 10 HP and 3 extra lives, which J3 reads back as x3 on the slot.
		slots.startingHP = 10;
		slots.startingExtraLives = 3;
		slots.artifactInventory = Game.Obj("Artifacts", null, typeof(Inventory)).GetComponent<Inventory>();
		slots.artifactInventory.name = "Artifact";
		slots.artifactInventory.allItems = new List<Item>();
		Engine.MakePrefab(slots.artifactInventory);
		slots.confirmDelete = Confirm();
		GameObject keyboard = Game.Obj("Keyboard", null, typeof(GUI.Keyboard));
		keyboard.GetComponent<GUI.Keyboard>().maxNumChar = 8;
		Game.Obj("TextBox", keyboard.transform, typeof(TextMesh));
		Key last = null;
		// Keys are chained left to right as A, B and End, with A preselected. End is the action
		// key. Confirm, Confirm, Right, Confirm, Right, Confirm therefore opens slot 1, types A,
		// moves to B and types it, then moves to End and finishes the name AB.
		foreach (string letter in new[] { "A", "B", "End" })
		{
			Key key = Game.Obj(letter, keyboard.transform, typeof(TextMesh), typeof(Key)).GetComponent<Key>();
			key.GetComponent<TextMesh>().text = letter;
			key.actionKey = letter == "End";
			key.leftSlot = last;
			if (last != null) last.rightSlot = key;
			else key.selected = true;
			last = key;
		}
		slots.keyboard = Engine.MakePrefab(keyboard);
		Game.Obj("Labels", menu.transform);
		MenuCursor cursor = Game.Obj("Cursor", menu.transform, typeof(MenuCursor)).GetComponent<MenuCursor>();
		Transform buttons = Game.Obj("Buttons", menu.transform).transform;
		for (int i = 1; i <= 3; i++)
		{
			GameObject slot = Game.Obj("Slot" + i, buttons, typeof(Animator));
			Frame(slot);
			Transform data = Game.Obj("Data", Game.Obj("Buttons", slot.transform).transform).transform;
			// Each path segment is looked up and created with a TextMesh if missing, so shared
			// parents such as Knight and Progress are made once per slot.
			foreach (string path in new[] { "Title", "DLCBlock", "Knight/HPBar", "Knight/WPBar", "Knight/HPBarEnd", "Knight/WPBarEnd", "Knight/ExtraLives", "Progress/Money/Value", "Progress/Time/Value", "Progress/Artifacts/Value", "Progress/Weapons" })
			{
				Transform parent = data;
				foreach (string name in path.Split('/')) parent = parent.Find(name) ?? Game.Obj(name, parent, typeof(TextMesh)).transform;
			}
			// The three slots become cursor options 0 to 2. The first is saved as slot_de0.
			cursor.cursorOptions.Add(slot);
		}
		return Engine.MakePrefab(menu);
	}

	private static GameObject Selector(GameObject menu, string name, string key, string fill, params string[] options)
	{
		GameObject option = Game.Obj(name, menu.transform, typeof(Selector));
		Selector selector = option.GetComponent<Selector>();
		selector.selectorObject = option;
		// A STRING selector reads and writes its value under prefsKey. The Left, Right and Value
		// children are what it shows.
		selector.type = GUI.Selector.SelectorType.STRING;
		selector.prefsKey = key;
		selector.prefsFillKey = fill;
		selector.stringOptions = new List<string>(options);
		Game.Obj("Left", option.transform, typeof(SpriteRenderer));
		Game.Obj("Right", option.transform, typeof(SpriteRenderer));
		Game.Obj("Value", option.transform, typeof(TextMesh));
		return option;
	}

	private static GameObject Controls(string name, params string[] options)
	{
		GameObject menu = Game.Obj(name, null, typeof(ControlsMenu));
		menu.GetComponent<ControlsMenu>().buttons = new List<ControlsMenu.ConfigButton>();
		menu.GetComponent<ControlsMenu>().squireButtons = new List<ControlsMenu.ConfigButton>();
		Game.Obj("Labels", menu.transform);
		Cursor(menu, options);
		return Engine.MakePrefab(menu);
	}

	private static GameObject Options()
	{
		GameObject menu = Game.Obj("OptionsMenu", null, typeof(OptionsMenu));
		Game.Obj("Labels", menu.transform);
		MenuCursor cursor = Cursor(menu, "Controls", "Back");
		// After the inserts the order is Resolution, Windowed, Controls, Back. Resolution has no
		// fixed options and names windowedResolutions as its fill key. Windowed cycles between No
		// and Yes.
		cursor.cursorOptions.Insert(0, Selector(menu, "Resolution", "video_resolution", "windowedResolutions"));
		cursor.cursorOptions.Insert(1, Selector(menu, "Windowed", "windowed", null, "No", "Yes"));
		OptionsMenu options = menu.GetComponent<OptionsMenu>();
		options.confirmResolutionMenu = Confirm();
		// The controls menus chain three deep: Oliver or Squire, then Gamepad or Keyboard through
		// confirmMenu, then the keyboard config with Shoot and Turn buttons. J6's Down, Confirm,
		// Down, Down, Confirm, Confirm, Down, Confirm walks exactly this path.
		options.controlsMenu = Controls("ControlsMenu", "Oliver", "Squire");
		ControlsMenu players = Controls("PlayerControls", "Gamepad", "Keyboard").GetComponent<ControlsMenu>();
		options.controlsMenu.GetComponent<ControlsMenu>().confirmMenu = players.gameObject;
		GameObject keyboard = Controls("KeyboardConfig", "List");
		ControlsMenu config = keyboard.GetComponent<ControlsMenu>();
		config.buttons.Add(new ControlsMenu.ConfigButton { actionName = "Shoot", conflictables = new List<string>() });
		config.buttons.Add(new ControlsMenu.ConfigButton { actionName = "Turn", conflictables = new List<string>() });
		config.confirmMenu = Confirm();
		Frame(keyboard);
		Scroller scroller = Game.Obj("Scroller", Game.Obj("Buttons", keyboard.transform).transform, typeof(Scroller)).GetComponent<Scroller>();
		scroller.vertical = true;
		// One slot under Buttons is handed to a vertical scroller. Each config button is built
		// from the Button prefab, whose label has Label, Scanning and a three-part Key.
		scroller.slots = new List<Transform> { Game.Obj("Slot", scroller.transform.parent).transform };
		GameObject button = Game.Obj("Button", null, typeof(Animator));
		Transform label = Game.Obj("ButtonLabel", button.transform, typeof(SpriteRenderer), typeof(ButtonLabel)).transform;
		Game.Obj("Label", label, typeof(TextMesh));
		Game.Obj("Scanning", label);
		foreach (string part in new[] { "Start", "Middle", "End" }) Game.Obj(part, Game.Obj("Key", label).transform);
		config.buttonConfig = Engine.MakePrefab(button);
		players.keyboardConfig = keyboard;
		return Engine.MakePrefab(menu);
	}

	private static GameObject Costumes()
	{
		GameObject menu = Game.Obj("CostumeMenu", null, typeof(CostumeMenu));
		Transform showcase = Game.Obj("CostumeMenuShowcase", menu.transform).transform;
		Game.Obj("Buttons", showcase);
		Transform header = Game.Obj("Header", showcase).transform;
		for (int i = 0; i < 2; i++)
		{
			Game.Obj("Costume" + i, header, typeof(MeshRenderer));
			// Two header renderers and two costume prefabs give skins 0 and 1. J7 moves Right once
			// to pick 1.
			menu.GetComponent<CostumeMenu>().costumes.Add(Engine.MakePrefab(Game.Obj("Costume", null)));
		}
		Transform arrows = Game.Obj("Buttons", Game.Obj("SkinNameBox", menu.transform).transform).transform;
		Game.Obj("Left", arrows, typeof(SpriteRenderer));
		Game.Obj("Right", arrows, typeof(SpriteRenderer));
		return Engine.MakePrefab(menu);
	}

	private static GameObject SlideShow()
	{
		GameObject show = Game.Obj("Opening", null, typeof(Animator), typeof(SlideShow));
		SlideShow slides = show.GetComponent<SlideShow>();
		GameObject text = Game.Obj("Line", null, typeof(TextMesh), typeof(Animator), typeof(SlideTextTemplate), typeof(AnimatedText));
		text.GetComponent<TextMesh>().text = "Long ago";
		text.GetComponent<AnimatedText>().animationsContainers = new List<AnimatedText.AnimationContainer> {
			new AnimatedText.AnimationContainer { textContainer = text.GetComponent<TextMesh>(), timeBetweenCharacters = 0.01f, maxWidth = 10f } };
		slides.textTemplate = Engine.MakePrefab(text);
		// One slide with one text line shown for a second. The skip menu is the same Yes or No
		// confirm dialog.
		slides.scenes = new List<SlideShow.Scene> { new SlideShow.Scene { sprite = Engine.MakePrefab(Game.Obj("Slide", null, typeof(Animator))), durationOfTexts = new List<float> { 1f } } };
		slides.skipMenu = Confirm();
		Game.Obj("Text", show.transform);
		Game.Obj("Slide", show.transform);
		Game.Obj("DialogCursor", show.transform, typeof(Animator));
		return Engine.MakePrefab(show);
	}

	// Each action pressed for one frame, then a few frames run.
	private static void Press(params string[] actions)
	{
		// Each action is held for exactly one frame, then five released frames let menus react
		// before the next action. Every press therefore counts once.
		foreach (string action in actions)
		{
			ReInput.SetButton(action, true);
			Engine.Step(1);
			ReInput.SetButton(action, false);
			Engine.Step(5);
		}
	}

	private static GameObject Focus()
	{
		// focus is private to InputListener, so it is read by reflection from the listener on
		// Root.
		return (GameObject)typeof(InputListener).GetField("focus", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(GameObject.Find("Root").GetComponent<InputListener>());
	}

	private static string Save(int slot)
	{
		// Slot numbers here are 0-based, so the first save slot is slot_de0.
		return Path.Combine(Application.persistentDataPath, "slot_de" + slot + ".sav");
	}

	[Fact]
	public void J1_SplashScreensFadeThenTheMainMenuTakesInput()
	{
		Game.Fresh();
		GameObject root = Boot(false);
		// During the splash no object has focus. The Splash sound plays at once, and the main
		// theme is logged by 4 seconds.
		Assert.Null(Focus());
		Assert.Contains(Engine.log, l => l.Contains("[sound] Splash"));
		Engine.StepSeconds(4f);
		Assert.Contains(Engine.log, l => l.Contains("[sound] Main_Theme (loop)"));
		Assert.Equal(new Vector3(0, 0, 10), root.transform.Find("Logo").position);
		Engine.StepSeconds(1f);
		// A second later FinishSplash is set on the main menu animator. Focus goes to Root only
		// when the enter-animation event arrives.
		Assert.True(root.transform.Find("MainMenu").GetComponent<Animator>().GetBool("FinishSplash"));
		root.transform.Find("MainMenu").SendMessage("OnMainMenuEnterAnimationEvent");
		Assert.Same(root, Focus());
		Assert.NotNull(Platform.instance);
	}

	[Fact]
	public void J2_MainMenuCursorOpensTheMenusAndQuitExits()
	{
		Game.Fresh();
		GameObject root = Boot();
		// Down from Start selects Options. Cancel returns focus to the main menu. Up and Confirm
		// reopen Start, whose save slots spawn after delayToSpawnProfileMenu of 0.5 seconds, hence
		// the 0.6 second step.
		Press("Down", "Confirm");
		Assert.Equal("OptionsMenu(Clone)", Focus().name);
		Press("Cancel");
		Assert.Equal("MainMenu", Focus().name);
		Press("Up", "Confirm");
		Engine.StepSeconds(0.6f);
		Assert.Equal("SaveSlots(Clone)", Focus().name);
		// Up from Start wraps to Quit, index 4, and confirming it requests the application quit.
		Press("Cancel", "Up", "Confirm");
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void J3_SaveSlotsNameANewSaveThenCopyDeleteAndContinueIt()
	{
		Game.Fresh();
		GameObject root = Boot();
		Press("Confirm");
		Engine.StepSeconds(0.6f);
		Press("Confirm", "Confirm", "Right", "Confirm", "Right", "Confirm");
		Transform slots = root.transform.Find("SaveSlots(Clone)");
		Assert.True(File.Exists(Save(0)));
		Assert.Equal("AB", slots.Find("Buttons/Slot1/Buttons/Data/Title").GetComponent<TextMesh>().text);
		Assert.Equal("x3", slots.Find("Buttons/Slot1/Buttons/Data/Knight/ExtraLives").GetComponent<TextMesh>().text);

		// ContextYGUI then Confirm copies slot 1 into slot 2, so slot_de1 appears.
		Press("ContextYGUI", "Confirm");
		Assert.True(File.Exists(Save(1)));
		// Copying slot 2 over slot 1 (Delete while copying) leaves slot 1 showing the copy.
		Press("ContextYGUI", "Up", "ContextXGUI", "Confirm");
		Assert.True(slots.Find("Buttons/Slot1/Buttons/Data").gameObject.activeSelf);
		// Down to slot 2, then delete and confirm, removes slot_de1 and returns focus to the save
		// slots.
		Press("Down", "ContextXGUI", "Confirm");
		Assert.False(File.Exists(Save(1)));
		Assert.Same(slots.gameObject, Focus());

		// SaveFileName is overwritten first so the check shows continuing slot 1 loads AB back,
		// with SelectedSlot 0 and the opening starting.
		GameState.SetString("SaveFileName", "other");
		Press("Up", "Confirm");
		Assert.Equal("AB", GameState.GetString("SaveFileName"));
		Assert.Equal(0, GameState.GetInt("SelectedSlot"));
		Assert.Equal("Opening(Clone)", Focus().name);
	}

	[Theory]
	[InlineData(false, "TutorialStage")]
	[InlineData(true, "MapScreen")]
	public void J4_NewGamePlaysTheOpeningThenTheTutorialAndContinueLoadsTheMap(bool tutorialBeaten, string scene)
	{
		Game.Fresh();
		GameObject root = Boot();
		Engine.RegisterScene("TutorialStage", () => {});
		Engine.RegisterScene("MapScreen", () => {});
		GameState.SetStringArray("LevelsBeaten", tutorialBeaten ? new[] { "TutorialStage" } : new string[0]);
		// continueGame is sent directly. Without TutorialStage in LevelsBeaten the opening takes
		// focus and its slide runs before Down is pressed. Otherwise the map loads without it.
		root.transform.Find("MainMenu").SendMessage("continueGame");
		if (!tutorialBeaten)
		{
			Assert.Equal("Opening(Clone)", Focus().name);
			Engine.StepSeconds(2f);
			Press("Down");
		}
		Engine.StepSeconds(2f);
		Assert.Equal(scene, Application.loadedLevelName);
	}

	[Fact]
	public void J5_OptionsChangeResolutionAndWindowedAndBackSavesThem()
	{
		Game.Fresh();
		Boot();
		// Left on Resolution picks 1280x720 and Right on Windowed picks Yes. Cancel then asks to
		// confirm the resolution while it is already applied.
		Press("Down", "Confirm", "Left", "Down", "Right", "Cancel");
		Assert.Equal(1280, Screen.width);
		Assert.False(Screen.fullScreen);
		Assert.Equal("Confirm(Clone)", Focus().name);
		Press("Confirm");
		Assert.Equal("MainMenu", Focus().name);
		Assert.Equal("1280x720", GameState.GetString("video_resolutionOriginal"));

		// Clearing GameState and reloading permanent keys shows windowed was saved. The last line
		// puts the screen back to 1920x1080 fullscreen.
		GameState.Clear();
		Platform.instance.StartCoroutine(GameState.loadPermanentKeys());
		Engine.Step(2);
		Assert.Equal("Yes", GameState.GetString("windowed"));
		Screen.SetResolution(1920, 1080, true);
	}

	[Fact]
	public void J6_ControlsRemapAnActionSaveReloadAndResetToDefaults()
	{
		Game.Fresh();
		Boot();
		Press("Down", "Confirm", "Down", "Down", "Confirm", "Confirm", "Down", "Confirm");
		Engine.StepSeconds(0.3f);
		// After the 0.3 second wait, Confirm on the Shoot button starts scanning, and the next
		// keyboard element pressed, J, becomes its key.
		Press("Confirm");
		ReInput.PressElement(ReInput.players.SystemPlayer.controllers.Keyboard, (int)KeyCode.J);
		Engine.Step(3);
		Assert.Equal("J", GameObject.Find("Root/KeyboardConfig(Clone)/Buttons/Shoot/ButtonLabel/Label").GetComponent<TextMesh>().text);
		Press("Cancel");
		Assert.True(GameState.HasKey("Keyboard00"));

		// Resetting the engine, input and GameState, then booting again, shows the remap was saved
		// under Keyboard00 and loaded into the default keyboard map.
		Engine.Reset();
		ReInput.Reset();
		GameState.Clear();
		Boot();
		Assert.Equal((int)KeyCode.J, ReInput.players.SystemPlayer.controllers.maps.GetMap(ControllerType.Keyboard, 0, "Default", "Default").GetFirstElementMapWithAction("Shoot").elementIdentifierId);

		Press("Down", "Confirm", "Down", "Down", "Confirm", "Confirm", "Down", "Confirm");
		// ContextXGUI then Confirm resets to defaults: Shoot returns to Z and the Keyboard00 key
		// is deleted.
		Press("ContextXGUI", "Confirm");
		Assert.Equal((int)KeyCode.Z, ReInput.players.SystemPlayer.controllers.maps.GetMap(ControllerType.Keyboard, 0, "Default", "Default").GetFirstElementMapWithAction("Shoot").elementIdentifierId);
		Assert.False(GameState.HasKey("Keyboard00"));
	}

	[Fact]
	public void J7_CostumeMenuSetsAndSavesKnightSkin()
	{
		Game.Fresh();
		Boot();
		// Two Downs reach Extra. Right picks costume 1 and Confirm saves it. The KnightSkin value
		// survives a GameState reload.
		Press("Down", "Down", "Confirm", "Right", "Confirm");
		Assert.Equal(1, GameState.GetInt("KnightSkin"));
		Assert.Equal("MainMenu", Focus().name);
		GameState.Clear();
		Platform.instance.StartCoroutine(GameState.loadPermanentKeys());
		Engine.Step(2);
		Assert.Equal(1, GameState.GetInt("KnightSkin"));

		GameObject knight = null;
		Engine.Build(() => {
			knight = Game.Obj("Knight", null);
			foreach (string body in new[] { "GryphonBody", "KnightBody", "GryphonBody_Alternate", "KnightBody_Alternate" }) Game.Obj(body, knight.transform, typeof(SpriteRenderer));
			knight.AddComponent<KnightAlternateCostume>();
		});
		// With skin 1, the alternate bodies are the ones left enabled.
		Assert.False(knight.transform.Find("KnightBody").GetComponent<SpriteRenderer>().enabled);
		Assert.True(knight.transform.Find("GryphonBody_Alternate").GetComponent<SpriteRenderer>().enabled);
	}

	[Fact]
	public void J8_CreditsScrollOutOfViewThenReturnToTheMenu()
	{
		Game.Fresh();
		GameObject root = Boot();
		// Up twice from Start lands on Credits, 0 to 4 to 3. The credits spawn with the text pivot
		// above zero, and within 2 seconds they are gone and focus is back on the main menu.
		Press("Up", "Up", "Confirm", "Up");
		Transform pivot = root.transform.Find("Credits(Clone)/TextPivot");
		Assert.True(pivot.position.y > 0);
		Engine.StepSeconds(2f);
		Assert.Null(root.transform.Find("Credits(Clone)"));
		Assert.Equal("MainMenu", Focus().name);
	}

	[Fact]
	public void J11_InputReachesTheFocusAndTheChosenSlotGivesTheControllerToOliver()
	{
		Game.Fresh();
		GameObject root = Boot();
		MenuCursor cursor = root.transform.Find("MainMenu/Cursor").GetComponent<MenuCursor>();
		// Holding Down for a second is expected to move the cursor by two, from 0 to 2.
		ReInput.SetButton("Down", true);
		Engine.StepSeconds(1f);
		ReInput.SetButton("Down", false);
		Engine.Step(1);
		Assert.Equal(2, cursor.currentSelection);
		// The pad is added before the save slot is picked. Oliver has no controller until the pad
		// itself presses Confirm, and that pad is then in his joysticks with InputPreset 0.
		Joystick pad = ReInput.AddJoystick();
		Press("Up", "Up", "Confirm");
		Engine.StepSeconds(0.6f);
		// Confirm opens slot 1's keyboard, two Rights reach End, and Confirm finishes the name.
		Press("Confirm", "Right", "Right", "Confirm");
		Assert.False(ReInput.players.GetPlayer("Oliver").isPlaying);
		ReInput.SetButton("Confirm", true, pad);
		Engine.Step(1);
		ReInput.SetButton("Confirm", false, pad);
		Assert.True(ReInput.players.GetPlayer("Oliver").isPlaying);
		Assert.Contains(pad, ReInput.players.GetPlayer("Oliver").controllers.Joysticks);
		Assert.Equal(0, GameState.GetInt("InputPreset"));
		Press("ToggleSquire");
		Assert.False(ReInput.players.GetPlayer("Squire").isPlaying);
	}

	[Fact]
	public void MenuCursorWrapsAndSkipsDisabledOptions()
	{
		Game.Fresh();
		GameObject root = Boot();
		MenuCursor cursor = root.transform.Find("MainMenu/Cursor").GetComponent<MenuCursor>();
		// Up from 0 wraps to 4. After returning to 0 and removing option 0, the selection moves to
		// 1, and Up from there skips the removed option and wraps to 4.
		Press("Up");
		Assert.Equal(4, cursor.currentSelection);
		Press("Down");
		cursor.removeOption(0);
		Assert.Equal(1, cursor.currentSelection);
		Press("Up");
		Assert.Equal(4, cursor.currentSelection);
	}

	/// <summary>
	/// Windowed starts on No among two options, so one step either way lands on Yes. Yes is written
	/// to the windowed key and shown in Value.
	/// </summary>
	[Theory]
	[InlineData("Right", "Yes")]
	[InlineData("Left", "Yes")]
	public void SelectorWritesItsPrefsKeyAndWraps(string action, string value)
	{
		Game.Fresh();
		Boot();
		Press("Down", "Confirm", "Down", action);
		Assert.Equal(value, GameState.GetString("windowed"));
		Assert.Equal(value, GameObject.Find("Root/OptionsMenu(Clone)/Windowed/Value").GetComponent<TextMesh>().text);
	}
}
