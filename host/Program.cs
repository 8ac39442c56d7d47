using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MelteLor;
using UnityEngine;

// The start: does Unity's part for this game. It sets the save folder, registers the scenes it can
// build, loads the boot scene "MainScreen" and runs frames, reading typed commands (see README).
public static class Program
{
	private static readonly Dictionary<TextMesh, string> texts = new Dictionary<TextMesh, string>();

	public static void Main(string[] args)
	{
		Application.persistentDataPath = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".gryphonknight");
		Directory.CreateDirectory(Application.persistentDataPath);
		MainScreen.Register();
		MapScreen.Register();
		StageScene.Register();
		ShopScene.Register();
		BestiaryScene.Register();
		Engine.echo = true;
		Engine.LoadScene("MainScreen");
		// the splash screens play until the main menu takes input
		Run(1);
		for (int i = 0; i < 1500 && Focus() == null; i++) Run(1);
		Report("start");
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) continue;
			if (words[0] == "quit") break;
			if (words[0] == "wait" && words.Length == 2) Run(int.Parse(words[1]));
			else if (words[0] == "hold" && words.Length == 3) Press(words[1], int.Parse(words[2]));
			else if (words[0] == "key" && words.Length == 2) PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
			else Press(words[0], 1);
			Report(line.Trim());
		}
	}

	// Holds an action for some frames, then runs a few more.
	private static void Press(string action, int frames)
	{
		Rewired.ReInput.SetButton(action, true);
		Run(frames);
		Rewired.ReInput.SetButton(action, false);
		Run(10);
	}

	// A key pressed while a remapping waits for one.
	private static void PressKey(KeyCode key)
	{
		Rewired.ReInput.PressElement(Rewired.ReInput.players.SystemPlayer.controllers.Keyboard, (int)key);
		Run(10);
	}

	private static void Run(int frames)
	{
		for (int i = 0; i < frames && !Application.quitRequested; i++)
		{
			Engine.Step(1);
			Scene.PlayClips();
		}
	}

	private static GameObject Focus()
	{
		GameObject root = GameObject.Find("Root");
		InputListener input = root == null ? null : root.GetComponent<InputListener>();
		if (input == null) return null;
		return (GameObject)typeof(InputListener).GetField("focus", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(input);
	}

	private static string Named(Transform t)
	{
		return t.parent == null ? t.name : Named(t.parent) + "/" + t.name;
	}

	// The scene, the focused object and the texts that changed.
	private static void Report(string command)
	{
		GameObject focus = Focus();
		Console.WriteLine("> " + command + "   [scene " + Application.loadedLevelName + ", focus " + (focus == null ? "none" : Named(focus.transform)) + "]");
		foreach (TextMesh mesh in UnityEngine.Object.FindObjectsOfType<TextMesh>())
		{
			if (mesh.gameObject.name == "Outline") continue;
			string old;
			if (texts.TryGetValue(mesh, out old) && old == mesh.text) continue;
			texts[mesh] = mesh.text;
			if (mesh.text != "") Console.WriteLine("  " + Named(mesh.transform) + ": " + mesh.text.Replace("\n", " / "));
		}
	}
}
