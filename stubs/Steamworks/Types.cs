// Stand-in for the Steamworks.NET handles, callback structs and enum that Steam.cs uses.
namespace Steamworks
{
	public struct SteamAPICall_t
	{
		public ulong m_SteamAPICall;

		public SteamAPICall_t(ulong value)
		{
			m_SteamAPICall = value;
		}
	}

	public struct SteamLeaderboard_t
	{
		public ulong m_SteamLeaderboard;

		public SteamLeaderboard_t(ulong value)
		{
			m_SteamLeaderboard = value;
		}
	}

	/// <summary>
	/// Lacks Steamworks.NET's None (0) and ForceUpdate (2) members.
	/// </summary>
	public enum ELeaderboardUploadScoreMethod
	{
		k_ELeaderboardUploadScoreMethodKeepBest = 1
	}

	public struct GameOverlayActivated_t
	{
		public byte m_bActive;
	}

	public struct LeaderboardFindResult_t
	{
		public SteamLeaderboard_t m_hSteamLeaderboard;
	}

	public struct LeaderboardScoreUploaded_t
	{
	}
}
