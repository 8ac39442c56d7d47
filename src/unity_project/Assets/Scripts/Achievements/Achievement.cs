/*
 * Keeps achievement unlocks, stat changes and item collections going to whichever platform is
 * active, with lost achievements and collection contents stored through GameState. Unlocks and
 * stat writes do nothing when Platform.instance is null. Collections are cached per name in
 * collectionMap and written back in full on every change. Each collection lives under its own
 * GameState key, and the COLLECTIONS key holds the list of collection names; updateCollectionStats
 * rebuilds the cache from that list and then saves.
 */
using System;
using System.Collections.Generic;
using MelteLor.Platforms;
using UnityEngine;

namespace MelteLor {
    /// <summary>
    /// Achievement abstracts the achievement manager. Allows for easy support of different 
    /// achievement platforms.
    /// </summary>
    public static class Achievement {
        /// <summary>
        /// GameState key for the string array of achievement names that unlockAchievement refuses
        /// to unlock.
        /// </summary>
        public const string LOST_ACHIEVEMENT_LIST = "LostAchievements";
        public const string COLLECTIONS = "Collections";

        /// <summary>
        /// Lazily created cache of collection name to item set, filled from GameState the first
        /// time each collection is touched.
        /// </summary>
        private static Dictionary<string, HashSet<string>> collectionMap;

        public static void unlockAchievement(string name) {
            // The lost list is read fresh from GameState on every call, so a name added by
            // addLostAchievement is blocked from then on.
            if(Platform.instance == null || new List<string>(GameState.GetStringArray(LOST_ACHIEVEMENT_LIST)).Contains(name)) {
                return;
            }
            
            Platform.instance.getStatHandler(name).unlockAchievement();
            MonoBehaviour.print("ACHIEVEMENT UNLOCKED: " + name);
        }

        public static void addStat(string statName, int num) {
            if(Platform.instance == null) {
                return;
            }

            IStatHandler newStat = Platform.instance.AddStat(statName, num);
            MonoBehaviour.print("ADDING " + num + " TO STAT " + statName + " TOTAL: " + newStat.statValue);
        }

        public static void setStat(string statName, int num) {
            if(Platform.instance == null) {
                return;
            }

            Platform.instance.SetStat(statName, num);
            MonoBehaviour.print("SETTING STAT: " + statName + " TO " + num);
        }

        public static void addLostAchievement(string name) {
            // Appends without checking for an existing entry, so calling this twice stores the
            // name twice.
            var achievements = new List<string>(GameState.GetStringArray(LOST_ACHIEVEMENT_LIST));
            achievements.Add(name);
            GameState.SetStringArray(LOST_ACHIEVEMENT_LIST, achievements.ToArray());
        }

        public static void addToCollection(string collection, string item) {
            // Each collection's items sit under COLLECTIONS plus its name, e.g. "Shells" is stored
            // under "CollectionsShells", registered as a permanent string array key.
            GameState.AddPermanentKeys(new string[] { COLLECTIONS + collection }, new GameState.KeyType[] { GameState.KeyType.STRING_ARRAY });
            if(collectionMap == null) {
                collectionMap = new Dictionary<string, HashSet<string>>();
            }

            if(!collectionMap.ContainsKey(collection)) {
                collectionMap[collection] = new HashSet<string>(GameState.GetStringArray(COLLECTIONS + collection));
            }
            // The HashSet drops duplicates: with ["a","b"] stored, adding "b" keeps a count of 2
            // and adding "c" makes it 3.
            collectionMap[collection].Add(item);
            GameState.SetStringArray(COLLECTIONS + collection, new List<string>(collectionMap[collection]).ToArray());

            // Records the collection name in the index that updateCollectionStats walks.
            var set = new HashSet<string>(GameState.GetStringArray(COLLECTIONS));
            set.Add(collection);
            GameState.SetStringArray(COLLECTIONS, new List<string>(set).ToArray());
            // The stat named after the collection is set to the number of distinct items, not
            // incremented.
            setStat(collection, collectionMap[collection].Count);
        }

        public static void updateCollectionStats() {
            GameState.AddPermanentKeys(new string[] { COLLECTIONS }, new GameState.KeyType[] { GameState.KeyType.STRING_ARRAY });
            if(collectionMap == null) {
                collectionMap = new Dictionary<string, HashSet<string>>();
            }
            var collections = new List<string>(GameState.GetStringArray(COLLECTIONS));
            foreach(var collection in collections) {
                // Overwrites any cached set with the stored contents, so the cache matches
                // GameState before the save.
                collectionMap[collection] = new HashSet<string>(GameState.GetStringArray(COLLECTIONS + collection));
            }
            GameState.Save();
        }
    }
}
