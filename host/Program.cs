using System;
using System.IO;
using UnityEngine;

// The start: does Unity's part for this game. It sets the save folder, registers the scenes it can
// build, loads the boot scene "MainScreen" and runs frames, reading typed commands (see README).
public static class Program
{
	public static void Main(string[] args)
	{
		Application.persistentDataPath = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".gryphonknight");
		Directory.CreateDirectory(Application.persistentDataPath);
		MainScreen.Register();
		MapScreen.Register();
		StageScene.Register();
		ShopScene.Register();
		Engine.LoadScene("MainScreen");
	}
}
