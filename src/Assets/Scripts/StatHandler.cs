/*
 * Contract for setting or adding to a named integer stat and unlocking an achievement.
 */
using UnityEngine;

namespace MelteLor.Platforms
{
    public interface IStatHandler
    {
        void setStat(int value);
        void addStat(int value);
        void unlockAchievement();
        bool done { get; }
        string statName { get; }
        int statValue { get; }
    }
}
