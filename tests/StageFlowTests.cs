/*
 * Drives whole journeys through the game's own components: each test resets with Game.Fresh, seeds
 * GameState keys, builds either the map (Map) or a stage (Stage.Build with Screens, plus Nodes for
 * the flow test), then feeds presses frame by frame and asserts on Application.loadedLevelName and
 * on the saved GameState. Every scene a test can reach is registered with an empty builder, so a
 * load only changes the level name that the assertions read. Screens runs inside Stage.Build's
 * extra callback, so the save slot, the scenes and the PauseMenu resource exist before the stage's
 * components wake. The tests later look up helper-built objects by path, such as Header/Medium and
 * Root/EnemyNode/Go_Right, so renaming children breaks those lookups.
 */
using System.Collections.Generic;
using System.Reflection;
using GUI;
using MelteLor;
using MelteLor.Platforms;
using Rewired;
using UnityEngine;
using Xunit;

// J12 world map, J13 pause menu, J16 game over, J17 stage flow; then the rules of recording a beaten stage and of leaving one.
public class StageFlowTests
{
	/// <summary>
	/// Walks the map from token choice through sub-stage and difficulty to the load, then checks
	/// that starting a stage saves the difficulty and resets checkpoint and lives.
	/// </summary>
	[Fact]
	public void J12_WorldMapPicksSubStageAndDifficultyAndLoadsTheStage()
	{
		Game.Fresh();
		// Entries are a stage name and a difficulty joined by a colon, with the tutorial kept
		// bare, the same format endStage writes in EndStageRecordsTheBestDifficulty.
		GameState.SetStringArray("LevelsBeaten", new[] { "TutorialStage", "ForestStage1:0" });
		// Only the stage this test loads is registered; the map is built directly by Map, not
		// loaded as a scene.
		Engine.RegisterScene("ForestStage2", () => { });
		Map();

		// Map links tutorial.right to forest and forest.left to tutorial, so Left then Right ends
		// on the forest token whichever token the cursor starts on; Confirm then opens its
		// sub-stage selector.
		Press("Left");
		Press("Right");
		Press("Confirm");
		Assert.NotNull(Object.FindObjectOfType<SubStageSelect>());
		// Right moves from Part1 to Part2, whose hidden child is named ForestStage2; Confirm then
		// opens the difficulty menu, and one Down there ends on difficulty 2.
		Press("Right");
		Press("Confirm");
		Press("Down");
		Press("Confirm");
		Engine.StepSeconds(2);

		// The 2 seconds give the load time to finish before the level name is read.
		Assert.Equal("ForestStage2", Application.loadedLevelName);
		Assert.Equal(2, GameState.GetInt("CurrentDifficulty"));
		Assert.Equal(0, GameState.GetInt("checkpoint"));
		Assert.Equal(GryphonKnight.GryphonKnight.STARTING_LIFES, GameState.GetInt("ExtraLifes"));
	}

	/// <summary>
	/// Pauses and resumes, pages through how-to-play, then leaves for the map with full health.
	/// </summary>
	[Fact]
	public void J13_PauseMenuResumesShowsHowToPlayAndGoesBackToMap()
	{
		Game.Fresh();
		GameState.SetStringArray("LevelsBeaten", new[] { "TutorialStage" });
		// Seeded at 100 so the final check can tell whether leaving replaces or adds: with 160 on
		// the knight, an add would give 260, but 160 is expected.
		GameState.SetInt("permanentMoney", 100);
		Stage.Build(Screens);
		Stage.Ready();

		// Start freezes time at timeScale 0 while the menu is up; Cancel closes it and restores 1.
		Stage.Press("Start");
		Assert.Equal(0, Time.timeScale);
		Stage.Press("Cancel");
		Assert.Null(Stage.Controller.CurrentMenuInstance);
		Assert.Equal(1, Time.timeScale);

		Stage.Press("Start");
		// Options are Back, Options, HowToPlay, Map, Quit, and the cursor starts on Back, so two
		// Downs land on HowToPlay.
		Stage.Press("Down");
		Stage.Press("Down");
		Stage.Press("Confirm");
		Assert.NotNull(Object.FindObjectOfType<HowToPlay>());
		// Right turns to the second of the two pages before Cancel closes the menu.
		Stage.Press("Right");
		Stage.Press("Cancel");
		Assert.Null(Object.FindObjectOfType<HowToPlay>());
		Stage.Knight.money = 160;
		// The cursor is still on HowToPlay after that menu closes, so one Down reaches Map; the
		// first Confirm picks it and the second says Yes. At HP 100 the plain ConfirmMenu is the
		// one shown, as LeavingAStageKeepsTheMoneyUnlessHealthIsLow shows.
		Stage.Press("Down");
		Stage.Press("Confirm");
		Stage.Press("Confirm");
		Engine.StepSeconds(2);

		Assert.Equal("MapScreen", Application.loadedLevelName);
		Assert.Equal(160, GameState.GetInt("permanentMoney"));
	}

	/// <summary>
	/// Checks that a hit with no lives left shows GameOver, then that Retry goes to the map and
	/// Quit to the main screen.
	/// </summary>
	[Theory]
	[InlineData(false, "MapScreen")]
	[InlineData(true, "MainScreen")]
	public void J16_GameOverRetriesOrQuits(bool quit, string scene)
	{
		Game.Fresh();
		// No extra lives, so one hit at HP 1 ends the game instead of respawning.
		GameState.SetInt("ExtraLifes", 0);
		Stage.Build(Screens);
		Stage.Ready();

		Stage.Knight.HP = 1;
		Stage.Knight.TakeDamage();
		// Six seconds let the death play out until the hidden GameOver object under Root is
		// activated.
		Engine.StepSeconds(6);
		GameObject gameOver = Stage.Root.transform.Find("GameOver").gameObject;
		Assert.True(gameOver.activeSelf);
		// Stage.Build defaults CurrentDifficulty to 1, so of the Easy, Medium and Hard header
		// texts Medium is the one shown in white.
		Assert.Equal(Color.white, gameOver.transform.Find("Header/Medium").GetComponent<TextMesh>().color);

		// The cursor options are Retry then Quit, so Confirm alone retries and Down then Confirm
		// quits.
		if (quit) Stage.Press("Down");
		Stage.Press("Confirm");
		Engine.StepSeconds(2);
		Assert.Equal(scene, Application.loadedLevelName);
	}

	/// <summary>
	/// Plays a stage from the initial node to the enemy node, kills the spawned enemy, leaves
	/// through the exit and checks what gets recorded.
	/// </summary>
	[Fact]
	public void J17_StageFlowClearsTheNodeAndRecordsTheStage()
	{
		Game.Fresh();
		// With difficulty 2 and ForestStage1 loaded, the beaten entry must read ForestStage1:2.
		GameState.SetInt("CurrentDifficulty", 2);
		Engine.RegisterScene("ForestStage1", () => { });
		Engine.LoadScene("ForestStage1");
		Stage.Build(root => {
			Screens(root);
			Nodes(root);
			// The camera is given a speed and a Rigidbody2D here, inside extra, before anything
			// wakes.
			Stage.Camera.speed = 2;
			Stage.Camera.gameObject.AddComponent<Rigidbody2D>();
		});
		Stage.Ready();
		Assert.True(Stage.Knight.FollowingCamera);

		// The camera moves right to EnemyNode at x 12 and stops there; the node's spawner has made
		// the bat, and its exit stays off while an enemy remains.
		Engine.StepSeconds(8);
		Assert.Equal(12, Stage.Camera.transform.position.x, 1);
		Assert.Equal(Vector2.zero, Stage.Camera.speedVector);
		Enemy.Enemy enemy = Object.FindObjectOfType<Enemy.Enemy>();
		Assert.NotNull(enemy);
		Collider2D exit = GameObject.Find("Root/EnemyNode/Go_Right").GetComponent<Collider2D>();
		Assert.False(exit.enabled);

		// One uncharged Crossbuster shot kills the bat; the exit collider comes on only after the
		// death.
		Stage.Press("Shoot");
		Stage.ShotClip();
		Engine.StepSeconds(1.5f);
		Assert.True(enemy.isDead);
		Assert.True(exit.enabled);

		// Right stays held, never released, so the knight flies into Go_Right at local x 6 (world
		// 18) and the 7 seconds cover leaving the stage and the map load.
		ReInput.SetButton("Right", true);
		Engine.StepSeconds(7);
		Assert.Equal("MapScreen", Application.loadedLevelName);
		Assert.Contains("ForestStage1:2", GameState.GetStringArray("LevelsBeaten"));
		// Beating the stage also writes exactly one LeaderboardTime entry.
		Assert.Single(GameState.GetStringArray("LeaderboardTime"));
	}

	// endStage keeps one entry per stage, with the best difficulty; the tutorial is kept bare
	[Theory]
	[InlineData("ForestStage1", 1, new string[0], new[] { "ForestStage1:1" })]
	[InlineData("ForestStage1", 0, new[] { "TutorialStage", "ForestStage1:2" }, new[] { "TutorialStage", "ForestStage1:2" })]
	[InlineData("ForestStage1", 2, new[] { "ForestStage1:1", "ForestStage2:0" }, new[] { "ForestStage1:2", "ForestStage2:0" })]
	[InlineData("TutorialStage", 1, new string[0], new[] { "TutorialStage" })]
	public void EndStageRecordsTheBestDifficulty(string stage, int difficulty, string[] beaten, string[] expected)
	{
		Game.Fresh();
		GameState.SetInt("CurrentDifficulty", difficulty);
		GameState.SetStringArray("LevelsBeaten", beaten);
		Engine.RegisterScene(stage, () => { });
		// Loading the scene first makes its name the current level, which endStage records; the
		// stage is never started.
		Engine.LoadScene(stage);
		Stage.Build(Screens);
		Game.SaveSlot();
		// Third row: ForestStage1:1 becomes ForestStage1:2 at the same position, and
		// ForestStage2:0 is left as it was.
		Stage.Controller.endStage();
		Assert.Equal(expected, GameState.GetStringArray("LevelsBeaten"));
	}

	// leaving a stage from the pause menu keeps the money, unless the knight is nearly dead: then the death penalty
	[Theory]
	[InlineData(100, 200)]
	[InlineData(20, 180)]
	public void LeavingAStageKeepsTheMoneyUnlessHealthIsLow(int hp, int kept)
	{
		Game.Fresh();
		GameState.SetInt("CurrentDifficulty", 1);
		Stage.Build(Screens);
		Stage.Ready();
		Stage.Knight.money = 200;
		Stage.Knight.HP = hp;

		// From Back, Up wraps to the last option, Quit, and its Yes ends with quitRequested.
		Stage.Press("Start");
		Stage.Press("Up");
		Stage.Press("Confirm");
		// The row at HP 100 gets the plain menu and keeps all 200; the row at HP 20 gets the
		// lose-money menu and keeps 180 of the 200.
		Assert.Equal(hp > 2 * Stage.Knight.damageRatio ? "ConfirmMenu(Clone)" : "ConfirmMenuLoseMoney(Clone)", Object.FindObjectOfType<ConfirmMenu>().name);
		Stage.Press("Confirm");
		Assert.Equal(kept, GameState.GetInt("permanentMoney"));
		Assert.True(Application.quitRequested);
	}

	/// <summary>
	/// Same two frames as Stage.Press; J12 uses this one because it builds no stage.
	/// </summary>
	static void Press(string action)
	{
		ReInput.SetButton(action, true);
		Engine.Step(1);
		ReInput.SetButton(action, false);
		Engine.Step(1);
	}

	// What a stage shows around the knight: black and blank screens, the game-over screen, the pause menu and the map.
	static void Screens(Transform root)
	{
		// The save slot and the scenes are set up first; the pause menu is registered as a
		// resource under the name PauseMenu.
		Game.SaveSlot();
		Engine.RegisterScene("MapScreen", () => { });
		Engine.RegisterScene("MainScreen", () => { });
		Engine.RegisterResource("PauseMenu", PauseMenu());
		GameObject black = Stage.Sprite("BlackScreen", root);
		black.AddComponent<BlackScreen>();
		Game.Obj("LoadingIndicator", black.transform).SetActive(false);
		Stage.Sprite("BlankScreen", root).AddComponent<BlankScreen>();
		// Starts inactive: J16 checks activeSelf to see that the game ended, and reads the Header
		// texts and the Retry and Quit options.
		GameObject over = Game.Obj("GameOver", root, typeof(GameOver), typeof(DeathPenaltyMenu));
		Transform header = Game.Obj("Header", over.transform).transform;
		foreach (string d in new[] { "Easy", "Medium", "Hard" }) Text(d, header);
		Cursor(over.transform, "Retry", "Quit");
		over.SetActive(false);
		GameObject combo = Game.Obj("ComboGUI", root, typeof(Animator), typeof(ComboGUI));
		Text("ComboStreak", combo.transform);
		Text("MoneyMultiplier", combo.transform);
		// The coin is a prefab whose FX/Value text is handed to ComboGUI as coinFX.
		GameObject coin = Stage.Prefab(Game.Obj("Coin", null));
		Text("Value", Game.Obj("FX", coin.transform).transform);
		combo.GetComponent<ComboGUI>().coinFX = coin;
	}

	// The initial node sends the camera right to a node with a spawner of one enemy; its exit leads nowhere.
	static void Nodes(Transform root)
	{
		// The initial node's exit has speedx 1 and the enemy node's has 0; EnemyNode sits at x 12,
		// where J17 expects the camera to stop.
		Node(root, "InitialNode", 0, true, 1);
		Transform node = Node(root, "EnemyNode", 12, false, 0);
		SpawnerTimed spawner = Game.Obj("Spawner", node.Find("Spawners"), typeof(BoxCollider2D), typeof(SpawnerTimed)).GetComponent<SpawnerTimed>();
		Game.Obj("SpawnPosition", spawner.transform).transform.localPosition = new Vector3(4, 0, 0);
		GameObject platform = Stage.Prefab(Game.Obj("Platform", null));
		GameObject bat = Stage.Sprite("Bat", Game.Obj("Pivot", platform.transform).transform);
		bat.AddComponent<BoxCollider2D>();
		bat.AddComponent<Enemy.Enemy>();
		bat.AddComponent<PlatformObject>();
		// The spawner creates one Platform prefab, which carries the Bat enemy under its Pivot
		// child.
		spawner.spawningObject = platform;
		spawner.numberOfObjects = 1;
		spawner.transformOptions = new List<Spawner.TransformOption>();
		spawner.scriptOptions = new List<Spawner.ScriptOption>();
	}

	/// <summary>
	/// Each node gets a 4 by 4 collider, a right exit 6 units ahead that starts disabled, and the
	/// three empty groups it is given.
	/// </summary>
	static Transform Node(Transform root, string name, float x, bool initial, float speedx)
	{
		GameObject node = Game.Obj(name, root, typeof(BoxCollider2D), typeof(Node));
		node.transform.position = new Vector3(x, 0, 0);
		node.GetComponent<BoxCollider2D>().size = new Vector2(4, 4);
		Node n = node.GetComponent<Node>();
		n.isInitial = initial;
		n.canGoRight = !initial;
		n.rightIsMain = true;
		n.enemiesToKill = new List<GameObject>();
		NodeExit exit = Game.Obj("Go_Right", node.transform, typeof(BoxCollider2D), typeof(NodeExit)).GetComponent<NodeExit>();
		exit.transform.localPosition = new Vector3(6, 0, 0);
		exit.GetComponent<BoxCollider2D>().size = new Vector2(4, 10);
		exit.GetComponent<BoxCollider2D>().enabled = false;
		exit.speedx = speedx;
		exit.timeToLeave = 0.5f;
		foreach (string group in new[] { "Spawners", "FacultativeSpawners", "Enemies" }) Game.Obj(group, node.transform);
		return node.transform;
	}

	// The map: Root with its input, sounds and black screen; a tutorial token and a forest token with two sub-stages.
	static void Map()
	{
		// Builds the same pieces as Stage.Build in the same order, with InputRoot before Root, but
		// only Confirm and Cancel keys and no knight.
		Game.Platform();
		Game.SaveSlot();
		Engine.RegisterResource("MapPauseMenu", PauseMenu());
		Engine.Build(() => {
			GameObject inputRoot = Game.Obj("InputRoot", null, typeof(CoopActivator), typeof(ControllerAssigner));
			inputRoot.tag = "InputRoot";
			GameObject root = Game.Obj("Root", null, typeof(SFXManager), typeof(InputListener), typeof(BundleLoader));
			InputListener input = root.GetComponent<InputListener>();
			input.keys = new List<InputListener.Key>();
			foreach (string[] k in new[] { new[] { "Confirm", "OnConfirm" }, new[] { "Cancel", "OnCancel" } })
				input.keys.Add(new InputListener.Key { name = k[0], buttons = new List<string>(), broadcasts = new List<string> { k[1] }, turboBroadcasts = new List<string>() });
			input.axes = new List<InputListener.Axis> {
				new InputListener.Axis { name = "Horizontal", keyNegative = "Left", keyPositive = "Right", broadcast = "OnHorizontalAxisChange", negativeBroadcasts = new List<string> { "OnLeft" }, positiveBroadcasts = new List<string> { "OnRight" } },
				new InputListener.Axis { name = "Vertical", keyNegative = "Down", keyPositive = "Up", broadcast = "OnVerticalAxisChange", negativeBroadcasts = new List<string> { "OnDown" }, positiveBroadcasts = new List<string> { "OnUp" } }
			};
			Game.Obj("GlobalSFX", root.transform, typeof(SFXManager));
			GameObject black = Stage.Sprite("BlackScreen", root.transform);
			black.AddComponent<BlackScreen>();
			Game.Obj("LoadingIndicator", black.transform).SetActive(false);

			GameObject pivot = Game.Obj("MapPivot", root.transform);
			Game.Obj("ButtonLabelProfile", Game.Obj("Labels", pivot.transform).transform);
			Game.Obj("LabelProfile", pivot.transform.Find("Labels"));
			Map map = Game.Obj("Map", pivot.transform, typeof(Animator), typeof(Map)).GetComponent<Map>();
			// Three buttons make up the difficulty menu, and the sub-stage selector shares that
			// same difficulty prefab.
			map.checkToPlaySlideShow = "NotFirstTimeTutorial";
			map.difficultySetting = Difficulty();
			map.substageSelector = SubStageSelect(map.difficultySetting);
			Map.Token tutorial = Token(map.transform, "TutorialStage");
			Map.Token forest = Token(map.transform, "ForestStage1", "ForestStage1", "ForestStage2");
			tutorial.right = forest.thisToken;
			forest.left = tutorial.thisToken;
			map.mapTokens = new List<Map.Token> { tutorial, forest };
		});
		// As in Stage.Build, the keyboard that presses Confirm becomes the player's controller;
		// the 2 seconds then let the map settle before any input.
		Engine.Step(1);
		ReInput.SetButton("Confirm", true);
		GameObject.Find("Root").GetComponent<InputListener>().GetControllerUsedAndAssignToPlayer();
		ReInput.SetButton("Confirm", false);
		Engine.StepSeconds(2);
	}

	static Map.Token Token(Transform map, string stage, params string[] subStages)
	{
		GameObject token = Game.Obj(stage + "Token", map, typeof(Animator));
		Game.Obj("Highlight", token.transform);
		Game.Obj("CompletionToken", token.transform, typeof(Animator));
		// Every token gets four blank sub-stage images, and an artifactIndex of -1.
		Map.Token t = new Map.Token { thisToken = token, loadStage = stage, subStages = new List<string>(subStages), subStagesImages = new List<Sprite>(), artifactIndex = -1 };
		for (int i = 0; i < 4; i++) t.subStagesImages.Add(Engine.BlankSprite(stage + i));
		return t;
	}

	static GameObject SubStageSelect(GameObject difficulty)
	{
		GameObject select = Game.Obj("SubStageSelect", null, typeof(SubStageSelect));
		select.GetComponent<SubStageSelect>().difficultySetting = difficulty;
		// One null image per difficulty; each Part button holds its scene's name as a hidden
		// child.
		select.GetComponent<SubStageSelect>().completeImages = new List<Sprite> { null, null, null };
		Transform buttons = Game.Obj("Buttons", select.transform).transform;
		foreach (string[] part in new[] { new[] { "Part1", "ForestStage1" }, new[] { "Part2", "ForestStage2" } })
		{
			Transform p = Game.Obj(part[0], buttons).transform;
			foreach (string sprite in new[] { "Image", "CompleteEasy", "CompleteNormal", "CompleteHard" }) Game.Obj(sprite, p, typeof(SpriteRenderer));
			Game.Obj(part[1], p).SetActive(false);
		}
		return Stage.Prefab(select);
	}

	static GameObject Difficulty()
	{
		GameObject difficulty = Game.Obj("DifficultyMenu", null);
		DifficultySettings settings = Game.Obj("Settings", difficulty.transform, typeof(DifficultySettings)).GetComponent<DifficultySettings>();
		settings.buttons = new List<GameObject>();
		settings.descriptions = new List<GameObject>();
		settings.selectedSprites = new List<Sprite> { null, null, null };
		settings.deselectedSprites = new List<Sprite> { null, null, null };
		// Three buttons and three descriptions, one of each per difficulty, which lines up with
		// the three sprite slots.
		for (int i = 0; i < 3; i++)
		{
			settings.buttons.Add(Game.Obj("Button" + i, settings.transform, typeof(SpriteRenderer)));
			settings.descriptions.Add(Game.Obj("Description" + i, settings.transform, typeof(MeshRenderer)));
		}
		return Stage.Prefab(difficulty);
	}

	// The pause menu: Back, Options, HowToPlay, Map, Quit; its confirm menus and a two-page how-to-play.
	static GameObject PauseMenu()
	{
		// Used both for the stage's PauseMenu resource and for the map's MapPauseMenu.
		GameObject menu = Game.Obj("PauseMenu", null, typeof(PauseMenu));
		PauseMenu pause = menu.GetComponent<PauseMenu>();
		Game.Obj("Labels", menu.transform);
		pause.cursor = Cursor(menu.transform, "Back", "Options", "HowToPlay", "Map", "Quit").gameObject;
		pause.confirmMenu = Confirm("ConfirmMenu");
		pause.confirmMenuLoseMoney = Confirm("ConfirmMenuLoseMoney");
		GameObject howToPlay = Game.Obj("HowToPlayMenu", null, typeof(HowToPlay), typeof(PauseHowToPlay));
		for (int i = 0; i < 2; i++) howToPlay.GetComponent<PauseHowToPlay>().howToPlayList.Add(Game.Obj("Page" + i, howToPlay.transform));
		Cursor(howToPlay.transform, "Back");
		pause.howToPlayMenu = Stage.Prefab(howToPlay);
		return Stage.Prefab(menu);
	}

	static GameObject Confirm(string name)
	{
		GameObject confirm = Game.Obj(name, null, typeof(ConfirmMenu));
		Cursor(confirm.transform, "Yes", "No");
		return Stage.Prefab(confirm);
	}

	static MenuCursor Cursor(Transform menu, params string[] options)
	{
		MenuCursor cursor = Game.Obj("Cursor", menu, typeof(MenuCursor)).GetComponent<MenuCursor>();
		// The option texts are siblings of the cursor under the menu, added in the order given,
		// which is the order Up and Down walk.
		foreach (string option in options) cursor.cursorOptions.Add(Text(option, menu).gameObject);
		return cursor;
	}

	static TextMesh Text(string name, Transform parent)
	{
		return Game.Obj(name, parent, typeof(TextMesh)).GetComponent<TextMesh>();
	}
}
