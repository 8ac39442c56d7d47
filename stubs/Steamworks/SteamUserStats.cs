// Stand-in for Steamworks.SteamUserStats: stats, achievements and leaderboards kept in memory.
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamUserStats
	{
		// stand-in only: what Steam holds, for the tests to read
		public static readonly Dictionary<string, int> Stats = new Dictionary<string, int>();
		public static readonly HashSet<string> Achievements = new HashSet<string>();
		public static readonly Dictionary<string, int> LeaderboardScores = new Dictionary<string, int>();

		// leaderboard handles are 1 + the index of the name
		private static readonly List<string> _leaderboards = new List<string>();

		public static bool GetStat(string pchName, out int pData)
		{
			Stats.TryGetValue(pchName, out pData);
			return true;
		}

		public static bool SetStat(string pchName, int nData)
		{
			Stats[pchName] = nData;
			return true;
		}

		public static bool SetAchievement(string pchName)
		{
			Achievements.Add(pchName);
			return true;
		}

		public static bool StoreStats()
		{
			return true;
		}

		public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
		{
			if (!_leaderboards.Contains(pchLeaderboardName))
			{
				_leaderboards.Add(pchLeaderboardName);
			}
			var handle = new SteamLeaderboard_t((ulong)(_leaderboards.IndexOf(pchLeaderboardName) + 1));
			return SteamAPI.Finish(new LeaderboardFindResult_t { m_hSteamLeaderboard = handle });
		}

		// the only method the game uses is KeepBest: the higher score stays
		public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
		{
			string name = _leaderboards[(int)hSteamLeaderboard.m_SteamLeaderboard - 1];
			int best;
			if (!LeaderboardScores.TryGetValue(name, out best) || nScore > best)
			{
				LeaderboardScores[name] = nScore;
			}
			return SteamAPI.Finish(new LeaderboardScoreUploaded_t());
		}
	}
}
