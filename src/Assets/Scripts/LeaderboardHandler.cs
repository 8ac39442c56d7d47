/*
 * Contract for uploading an integer score to a named leaderboard, with a done flag.
 */
using UnityEngine;

namespace MelteLor.Platforms
{
    public interface ILeaderboardHandler
    {
        void uploadScore(int score);
        string leaderboardName { get; }
        int score { get; }
        bool done { get; }
    }
}
