using System.Collections.Generic;
using System.IO;
using MelteLor;
using MelteLor.Platforms;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Test helpers: a fresh engine and game state for each test, and the objects the game looks up.
public static class Game
{
	// A fresh engine, empty game state and an empty save folder.
	public static void Fresh()
	{
		Engine.Reset();
		Engine.echo = false;
		Rewired.ReInput.Reset();
		Steamworks.SteamUserStats.Stats.Clear();
		Steamworks.SteamUserStats.Achievements.Clear();
		Steamworks.SteamUserStats.LeaderboardScores.Clear();
		GameState.Clear();
		// Achievement keeps collectionMap in a static field that outlives a test, so it is set to
		// null to drop the previous test's map.
		typeof(Achievement).GetField("collectionMap", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		// The folder is named per process and is deleted and remade on every call, so no test sees
		// saves written by an earlier one.
		string folder = Path.Combine(Path.GetTempPath(), "gryphon-tests-" + System.Environment.ProcessId);
		if (Directory.Exists(folder)) Directory.Delete(folder, true);
		Directory.CreateDirectory(folder);
		Application.persistentDataPath = folder;
	}

	// A new object under parent (or at the top when parent is null) with the given components.
	public static GameObject Obj(string name, Transform parent, params System.Type[] components)
	{
		GameObject go = new GameObject(name, components);
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	// The save slot 0 as the save-slot menu leaves it once a slot is chosen (SaveSlots.save writes through it).
	public static void SaveSlot()
	{
		var handlers = (Dictionary<string, IIOHandler<SaveSlots.Slot>>)typeof(SaveSlots).GetField("handlers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		handlers["slot0"] = MelteLor.Platforms.Platform.instance.getIOHandler<SaveSlots.Slot>("slot_de0");
	}

	// The Steam platform object as MainMenu makes it; its Start loads the permanent keys.
	public static Steam Platform()
	{
		new GameObject("PlatformAssets").AddComponent<PlatformAssets>().assetList = new List<PlatformAssets.Asset>();
		Steam steam = new GameObject("PlatformAPI").AddComponent<Steam>();
		// Two steps let the Steam component's Start run before the object is handed back.
		Engine.Step(2);
		return steam;
	}
}
