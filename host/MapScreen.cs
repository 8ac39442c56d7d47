/*
 * Registers the map scene and a pause menu resource, then builds the map under StageScene.Root.
 * Build adds the HUD and the Map. The map's tokens are linked by neighbour references into a
 * two-by-two grid, and its pickers are prefabs from SubStageSelect and Difficulty. PauseMenu,
 * Confirm and Cursor build menus the same way; PauseMenu and Cursor are internal, so other scene
 * builders reuse them.
 */
using System.Collections.Generic;
using GUI;
using UnityEngine;

// Builds the scene "MapScreen" in code, as the scene file would hold it: the map with a tutorial token, a forest
// token (two sub-stages), the shop and bestiary tokens, the sub-stage and difficulty pickers it opens, the HUD, and
// the map's pause menu.
public static class MapScreen
{
	public static void Register()
	{
		Engine.RegisterScene("MapScreen", Build);
		Engine.Build(() => Engine.RegisterResource("MapPauseMenu", PauseMenu("MapPauseMenu")));
	}

	static void Build()
	{
		GameObject root = StageScene.Root();
		StageScene.KnightGUI(Scene.Obj("GUI", root.transform).transform, null);

		GameObject pivot = Scene.Obj("MapPivot", root.transform);
		// Path runs first so that Labels exists when the next line finds it by name.
		Scene.Text("ButtonLabelProfile", StageScene.Path(pivot.transform, "Labels"), "[Y]").gameObject.SetActive(false);
		Scene.Text("LabelProfile", pivot.transform.Find("Labels"), "Profile").gameObject.SetActive(false);
		GameObject mapObject = Scene.Obj("Map", pivot.transform, typeof(Animator), typeof(Map));
		Map map = mapObject.GetComponent<Map>();
		map.checkToPlaySlideShow = "NotFirstTimeTutorial";
		map.lvlsCompleteToChangeMap = new List<string>(StageScene.Stages);
		// The map and the sub-stage picker each call Difficulty, so each gets its own difficulty
		// prefab.
		map.substageSelector = SubStageSelect();
		map.difficultySetting = Difficulty();

		Map.Token tutorial = Token(mapObject.transform, "TutorialToken", new Vector3(-3, 0, 0), "TutorialStage");
		// The forest loads ForestStage1 and lists ForestStage1 and ForestStage2 as sub-stages, so
		// its first sub-stage repeats the stage it loads.
		Map.Token forest = Token(mapObject.transform, "ForestToken", new Vector3(3, 1, 0), "ForestStage1", "ForestStage1", "ForestStage2");
		Map.Token shop = Token(mapObject.transform, "ShopToken", new Vector3(-3, -2, 0), "Shop");
		Map.Token bestiary = Token(mapObject.transform, "BestiaryToken", new Vector3(3, -2, 0), "Bestiary");
		// Each link is set in both directions: tutorial and forest left-right, tutorial and shop
		// up-down, forest and bestiary up-down, shop and bestiary left-right. The chained
		// assignment gives forest.down and shop.right the same target.
		tutorial.right = forest.thisToken;
		forest.left = tutorial.thisToken;
		tutorial.down = shop.thisToken;
		shop.up = tutorial.thisToken;
		forest.down = shop.right = bestiary.thisToken;
		bestiary.up = forest.thisToken;
		bestiary.left = shop.thisToken;
		map.mapTokens = new List<Map.Token> { tutorial, forest, shop, bestiary };
	}

	// A token: its highlight, magical stone and completion badge; the stage it loads and its sub-stages.
	static Map.Token Token(Transform map, string name, Vector3 position, string stage, params string[] subStages)
	{
		GameObject token = Scene.Sprite(name, map);
		token.AddComponent<Animator>();
		token.transform.localPosition = position;
		Scene.Sprite("Highlight", token.transform);
		Scene.Sprite("MagicalStoneToken", token.transform).AddComponent<Animator>();
		Scene.Sprite("CompletionToken", token.transform).AddComponent<Animator>();
		Scene.Text("Name", token.transform, stage);
		Map.Token t = new Map.Token { thisToken = token, loadStage = stage, subStages = new List<string>(subStages), subStagesImages = new List<Sprite>(), artifactIndex = -1 };
		// Each token gets four blank images whatever its sub-stage count; ForestStage1 gets
		// ForestStage1Image0 to ForestStage1Image3.
		for (int i = 0; i < 4; i++) t.subStagesImages.Add(Engine.BlankSprite(stage + "Image" + i));
		return t;
	}

	// The sub-stage picker: two parts, each with its image, difficulty badges, leaderboard values and stage titles.
	static GameObject SubStageSelect()
	{
		GameObject select = Scene.Obj("SubStageSelect", null, typeof(SubStageSelect));
		SubStageSelect s = select.GetComponent<SubStageSelect>();
		// The complete images run Easy, Normal, Hard, in the same order as each part's
		// CompleteEasy, CompleteNormal and CompleteHard children.
		s.completeImages = new List<Sprite> { Engine.BlankSprite("CompleteEasy"), Engine.BlankSprite("CompleteNormal"), Engine.BlankSprite("CompleteHard") };
		s.difficultySetting = Difficulty();
		foreach (string part in new[] { "Part1", "Part2" })
		{
			Transform p = StageScene.Path(select.transform, "Buttons/" + part);
			foreach (string sprite in new[] { "Image", "CompleteEasy", "CompleteNormal", "CompleteHard" }) Scene.Obj(sprite, p, typeof(SpriteRenderer));
			// As with Labels, Path makes Leaderboards before the next line finds it.
			Scene.Text("GoldValue", StageScene.Path(p, "Leaderboards"), "-");
			Scene.Text("TimeValue", p.Find("Leaderboards"), "--:--:--");
			// Each part holds a hidden title text for every stage in StageScene.Stages.
			foreach (string stage in StageScene.Stages) Scene.Text(stage, p, stage).gameObject.SetActive(false);
		}
		return Engine.MakePrefab(select);
	}

	// The difficulty picker: the DifficultySettings sit on a child, which destroys its parent on cancel.
	static GameObject Difficulty()
	{
		GameObject difficulty = Scene.Obj("DifficultyMenu", null);
		DifficultySettings settings = Scene.Obj("Settings", difficulty.transform, typeof(DifficultySettings)).GetComponent<DifficultySettings>();
		settings.buttons = new List<GameObject>();
		settings.descriptions = new List<GameObject>();
		settings.selectedSprites = new List<Sprite>();
		settings.deselectedSprites = new List<Sprite>();
		foreach (string name in new[] { "Easy", "Normal", "Hard" })
		{
			settings.buttons.Add(Scene.Sprite(name, settings.transform));
			TextMesh description = Scene.Text(name + "Description", settings.transform, name + " difficulty");
			// The descriptions stay active objects; only their MeshRenderer is turned off.
			description.GetComponent<MeshRenderer>().enabled = false;
			settings.descriptions.Add(description.gameObject);
			settings.selectedSprites.Add(Engine.BlankSprite(name + "Selected"));
			settings.deselectedSprites.Add(Engine.BlankSprite(name));
		}
		return Engine.MakePrefab(difficulty);
	}

	// The pause menu prefab (map and stage): Back, Options, How to play, Map, Quit; its confirm menus and how-to-play.
	internal static GameObject PauseMenu(string name)
	{
		GameObject menu = Scene.Obj(name, null, typeof(PauseMenu));
		PauseMenu pause = menu.GetComponent<PauseMenu>();
		Scene.Text("Title", Scene.Obj("Labels", menu.transform).transform, "Pause");
		// Buttons gets a MainMenu text before Cursor fills it, so it holds six texts while the
		// cursor moves over five.
		Scene.Text("MainMenu", StageScene.Path(menu.transform, "Buttons"), "Main menu");
		pause.cursor = Cursor(menu.transform, "Back", "Options", "HowToPlay", "Map", "Quit").gameObject;
		pause.confirmMenu = Confirm("ConfirmMenu", "Are you sure?");
		pause.confirmMenuLoseMoney = Confirm("ConfirmMenuLoseMoney", "Your health is low: leaving now costs money. Are you sure?");

		GameObject howToPlay = Scene.Obj("HowToPlayMenu", null, typeof(HowToPlay), typeof(PauseHowToPlay));
		// Three pages, Page1 to Page3, go into howToPlayList in order; page 1 sits at z 0 and the
		// others at -11.
		for (int i = 1; i <= 3; i++)
		{
			GameObject page = Scene.Text("Page" + i, howToPlay.transform, "How to play, page " + i).gameObject;
			page.transform.localPosition = new Vector3(0, 0, i == 1 ? 0 : -11);
			howToPlay.GetComponent<PauseHowToPlay>().howToPlayList.Add(page);
		}
		Cursor(howToPlay.transform, "Back");
		pause.howToPlayMenu = Engine.MakePrefab(howToPlay);
		return Engine.MakePrefab(menu);
	}

	static GameObject Confirm(string name, string question)
	{
		// Unlike MainScreen.Confirm, there is no Conflict text, and this file's Cursor lays out
		// the Yes/No options.
		GameObject confirm = Scene.Obj(name, null, typeof(ConfirmMenu));
		Scene.Text("Question", confirm.transform, question);
		Cursor(confirm.transform, "Yes", "No");
		return Engine.MakePrefab(confirm);
	}

	// A menu's Cursor and its options (Buttons/<option> texts): confirming sends Menu<option> to the menu.
	internal static MenuCursor Cursor(Transform menu, params string[] options)
	{
		// The cursor is a plain object, not a sprite; options stack downwards 0.3 apart under
		// Buttons, so the third sits at y -0.6.
		MenuCursor cursor = Scene.Obj("Cursor", menu, typeof(MenuCursor)).GetComponent<MenuCursor>();
		Transform buttons = StageScene.Path(menu, "Buttons");
		for (int i = 0; i < options.Length; i++)
		{
			TextMesh option = Scene.Text(options[i], buttons, options[i]);
			option.transform.localPosition = new Vector3(0, -0.3f * i, 0);
			cursor.cursorOptions.Add(option.gameObject);
		}
		return cursor;
	}
}
