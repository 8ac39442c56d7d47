/*
 * Tests game state persistence and Steam reporting. Each test begins with Game.Fresh(), and those
 * that need the platform then call Game.Platform() before using GameState, Achievement or
 * leaderboard calls. Results are checked either through the save files under
 * Application.persistentDataPath or through Steamworks.SteamUserStats.
 */
using System.IO;
using MelteLor;
using MelteLor.Platforms;
using UnityEngine;
using Xunit;

// J9 game state and options persistence; J10 achievements, stats, collections and leaderboards.
public class PlatformTests
{
	[Fact]
	public void J9_PermanentKeysSurviveAClearThroughTheOptionsFile()
	{
		Game.Fresh();
		Steam steam = Game.Platform();
		Assert.True(GameState.permanentKeysLoaded);
		// Names and types pair by index, so "windowed" is a STRING key and "KnightSkin" an INT
		// key; "Money" stays an ordinary key.
		GameState.AddPermanentKeys(new string[] { "windowed", "KnightSkin" }, new GameState.KeyType[] { GameState.KeyType.STRING, GameState.KeyType.INT });
		GameState.SetString("windowed", "Yes");
		GameState.SetInt("KnightSkin", 1);
		GameState.SetInt("Money", 300);
		GameState.Save();
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "options_de.sav")));

		// Clear removes every key, and permanent ones return only by running loadPermanentKeys as
		// a coroutine on the Steam object, which Engine.Step(1) lets finish.
		GameState.Clear();
		Assert.False(GameState.HasKey("windowed"));
		steam.StartCoroutine(GameState.loadPermanentKeys());
		Engine.Step(1);
		Assert.Equal("Yes", GameState.GetString("windowed"));
		Assert.Equal(1, GameState.GetInt("KnightSkin"));
		// Money was never registered as permanent, so the reload from the options file leaves it
		// out.
		Assert.False(GameState.HasKey("Money"));
	}

	[Fact]
	public void J9_ASaveFileHoldingAnotherClassIsRefusedBeforeItIsBuilt()
	{
		Game.Fresh();
		Game.Platform();
		GameState.Save();
		// Copying the options file under a slot name makes the slot handler read a different
		// class, so load must throw a SerializationException.
		File.Copy(Path.Combine(Application.persistentDataPath, "options_de.sav"), Path.Combine(Application.persistentDataPath, "slot_de0.sav"));
		IIOHandler<SaveSlots.Slot> handler = Platform.instance.getIOHandler<SaveSlots.Slot>("slot_de0");
		Assert.Throws<System.Runtime.Serialization.SerializationException>(() => handler.load());
	}

	[Fact]
	public void GameStateKeepsEachTypeApartAndReadsMissingArraysAsEmpty()
	{
		Game.Fresh();
		GameState.SetInt("k", 3);
		// Writing a float under "k" does not overwrite the int, because each type keeps its own
		// store.
		GameState.SetFloat("k", 0.5f);
		Assert.Equal(3, GameState.GetInt("k"));
		Assert.Equal(0.5f, GameState.GetFloat("k"));
		Assert.Empty(GameState.GetIntArray("none"));
		Assert.Empty(GameState.GetStringArray("none"));
		GameState.DeleteKey("k");
		Assert.False(GameState.HasKey("k"));
	}

	[Fact]
	public void J10_AchievementsStatsAndCollectionsReachSteam()
	{
		Game.Fresh();
		Game.Platform();
		// Marking the achievement lost first keeps the later unlock from reaching Steam.
		Achievement.addLostAchievement(AchievementConstants.AC_GAME_WITHOUT_UPGRADES);
		Achievement.unlockAchievement(AchievementConstants.AC_GAME_WITHOUT_UPGRADES);
		Achievement.unlockAchievement(AchievementConstants.AC_REVIVE_FAIRY);
		// Stats accumulate, so 2 + 3 gives 5.
		Achievement.addStat(AchievementConstants.ST_KILL_ALL_ENEMIES, 2);
		Achievement.addStat(AchievementConstants.ST_KILL_ALL_ENEMIES, 3);
		// The collection counts distinct names: "Eyas" twice plus "Beevs" gives 2.
		Achievement.addToCollection(AchievementConstants.ST_FIND_ALL_CAMEOS, "Eyas");
		Achievement.addToCollection(AchievementConstants.ST_FIND_ALL_CAMEOS, "Eyas");
		Achievement.addToCollection(AchievementConstants.ST_FIND_ALL_CAMEOS, "Beevs");

		Assert.Contains(AchievementConstants.AC_REVIVE_FAIRY, Steamworks.SteamUserStats.Achievements);
		Assert.DoesNotContain(AchievementConstants.AC_GAME_WITHOUT_UPGRADES, Steamworks.SteamUserStats.Achievements);
		Assert.Equal(5, Steamworks.SteamUserStats.Stats[AchievementConstants.ST_KILL_ALL_ENEMIES]);
		Assert.Equal(2, Steamworks.SteamUserStats.Stats[AchievementConstants.ST_FIND_ALL_CAMEOS]);
	}

	[Fact]
	public void J10_LeaderboardScoreUploadsOnceTheBoardIsFoundAndKeepsTheBest()
	{
		Game.Fresh();
		Steam steam = Game.Platform();
		ILeaderboardHandler board = steam.getLeaderboardHandler("ForestStage");
		board.uploadScore(120);
		// The upload waits until the board is found, which happens within two steps.
		Assert.False(board.done);
		Engine.Step(2);
		Assert.True(board.done);
		// A lower score of 80 leaves the best of 120 in place.
		steam.getLeaderboardHandler("ForestStage").uploadScore(80);
		Engine.Step(2);
		Assert.Equal(120, Steamworks.SteamUserStats.LeaderboardScores["ForestStage"]);
	}
}
