using System;
using System.Collections.Generic;
using GUI;
using UnityEngine;

// Builds the scene "Bestiary" in code, as the scene file would hold it: Bestiary under Root with its menu of lore
// lists and the scroller that shows a list's lores, the lore of the enemy the host's stages hold; and the Resources
// pause menu of the bestiary.
public static class BestiaryScene
{
	public static void Register()
	{
		Engine.RegisterScene("Bestiary", Build);
		Engine.Build(() => Engine.RegisterResource("BestiaryPauseMenu", MapScreen.PauseMenu("BestiaryPauseMenu")));
	}

	static void Build()
	{
		GameObject root = StageScene.Root();
		Bestiary bestiary = Scene.Obj("Bestiary", root.transform, typeof(Bestiary)).GetComponent<Bestiary>();
		Scene.Text("Help", Scene.Obj("Labels", bestiary.transform).transform, "[Confirm] open/next page  [Left/Right] page  [Cancel] back  [Start] pause");
		foreach (string child in new[] { "UpArrow", "DownArrow", "LoreDisplayPoint" }) Scene.Obj(child, bestiary.transform);
		ShopScene.List("Scroller", bestiary.transform, 2).gameObject.SetActive(false);
		Scroller menu = ShopScene.List("Menu", bestiary.transform, 1);
		menu.items.Add(Scene.Text("Enemies", menu.transform, "Enemies").gameObject);
		menu.items[0].AddComponent<Animator>();
		GameObject title = Scene.Text("EnemiesTitle", bestiary.transform, "Enemies").gameObject;
		title.SetActive(false);

		string[] lines = { "A bat of the forest.", "It sleeps by day", "and flies by night.", "It swoops at knights", "who ride too low,", "and turns back", "when it misses.", "Two shots bring it down.", "It drops coins", "that it took", "from travellers." };
		bestiary.loreList = new List<Bestiary.LoreList> { new Bestiary.LoreList { title = title, lores = new List<GameObject> { Lore("Bat", string.Join(Environment.NewLine, lines)) } } };
	}

	// A lore entry of an enemy's id: its name, and the title, sprite and description it displays with a page counter.
	static GameObject Lore(string id, string description)
	{
		GameObject lore = Scene.Obj(id, null, typeof(Animator), typeof(Lore));
		Transform display = Scene.Obj("Display", lore.transform).transform;
		Scene.Text("Title", display, id);
		Scene.Text("Description", display, description);
		Scene.Obj("SpriteDisplayPoint", display);
		Scene.Text("Name", lore.transform, id);
		Lore l = lore.GetComponent<Lore>();
		l.id = id;
		l.spriteDisplay = Engine.MakePrefab(Scene.Sprite(id + "Sprite", null));
		l.spriteDisplay.AddComponent<Animator>();
		l.pagesCounter = Engine.MakePrefab(Scene.Text("Pages", null, "").gameObject);
		l.dataFromPrefs = new List<Lore.DataSource>();
		l.animationTriggers = new List<string>();
		l.scriptsNotToKill = new List<string>();
		return Engine.MakePrefab(lore);
	}
}
