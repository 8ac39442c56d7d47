/*
 * Connects the game's platform layer to Steam: it starts the Steam API, pauses play while the
 * Steam overlay is open, and maps controller button names to label sprites. It also hands out
 * leaderboard, stat and save-file handlers, caching one per name. Steam asynchronous results, such
 * as finding a leaderboard or confirming an upload, arrive only through SteamAPI.RunCallbacks,
 * which Update pumps once initialization has succeeded. Each handler exposes a done flag that is
 * set after its action and never cleared.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Rewired;
using Steamworks;

namespace MelteLor.Platforms
{
    public class Steam : Platform
    {
        // a list of leaderboard handlers
        private Dictionary<string, SteamLeaderboardsHandler> leaderboardsHandlers =
            new Dictionary<string, SteamLeaderboardsHandler>();

        // a list of stat handlers
        private Dictionary<string, SteamStatHandler> statHandlers =
            new Dictionary<string, SteamStatHandler>();

        // a list with the IO handlers
        private Hashtable ioHandlers = new Hashtable();

        /// <summary>
        /// Kept in a field so the overlay registration stays referenced for as long as this
        /// platform lives.
        /// </summary>
        protected Callback<GameOverlayActivated_t> _gameOverlayActivatedCallback;

        /// <summary>
        /// Set only from the result of SteamAPI.Init, and gates RunCallbacks in Update.
        /// </summary>
        private bool initialized = false;

        public override void init()
        {
            // Started before the initialized check, so the language preference is re-applied on
            // every init call, not just the first.
            StartCoroutine(setLanguagePreference());

            if (initialized)
            {
                return;
            }

            initialized = SteamAPI.Init();
            _gameOverlayActivatedCallback = Callback<GameOverlayActivated_t>.Create(this.OnGameOverlayActivated);
        }

        private void OnGameOverlayActivated(GameOverlayActivated_t activated)
        {
            // Steam reports a nonzero m_bActive when the overlay opens; the game and its
            // controller are then paused until a zero report unpauses it.
            if (activated.m_bActive != 0)
            {
                TryPause();
                TryPauseGameController();
            }
            else
            {
                TryUnpause();
            }
        }

        public override Dictionary<string, string> stages
        {
            get
            {
                // A new map is built on every read, and it holds the single MainScreen entry.
                Dictionary<string, string> stageNameMap = new Dictionary<string, string>();
                stageNameMap.Add("MainScreen", "MainScreen");
                return stageNameMap;
            }
        }

        // get the gamepad button
        public override GameObject getGamepadButton(string name, GameObject button)
        {
            //Determine if this is an Oliver-Only control.
            bool oliverControlOnly;

            // The name must contain a digit, and only the first digit is read, as a one-based
            // controller number. For example, "Joystick2Button3" yields 2, which becomes index 1,
            // and a 0 stays at index 0.
            int controllerCode = int.Parse(name[name.IndexOfAny("0123456789".ToCharArray())].ToString());
            controllerCode = controllerCode < 1 ? 0 : controllerCode - 1;
            // A controller counts as generic only if a joystick exists at that index and its
            // reported name lacks "xbox". A missing joystick is treated as Xbox.
            if (Input.GetJoystickNames().Length > controllerCode && (Input.GetJoystickNames()[controllerCode].IndexOf("xbox", System.StringComparison.OrdinalIgnoreCase) == -1))
            {
                //Not an xbox controller.
                oliverControlOnly = false;
            }
            else
            {
                //Is an xbox controller.
                oliverControlOnly = true;
            }
            if (oliverControlOnly || name.IndexOf("xbox", System.StringComparison.OrdinalIgnoreCase) >= 0)
            {
                string buttonName;
                // Picks the part of the name that names a child in the label prefab, starting at
                // "Trigger", "Axis" or "Button".
                if (name.Contains("Xbox"))
                {
                    buttonName = name.Substring(name.IndexOf("Trigger"));
                }
                else if (name.Contains("Axis"))
                {
                    buttonName = name.Substring(name.IndexOf("Axis"));

                }
                else
                {
                    buttonName = name.Substring(name.IndexOf("Button"));
                }
                // The 360 sprite is applied first, and a Linux or Mac variant, when one exists,
                // then overwrites it.
                if (PlatformAssets.getAsset("360ButtonLabels").transform
                         .Find(buttonName) != null)
                {
                    button.GetComponent<SpriteRenderer>().sprite = PlatformAssets.getAsset("360ButtonLabels").transform
                        .Find(buttonName).GetComponent<SpriteRenderer>().sprite;
                }
                if (Application.platform == RuntimePlatform.LinuxPlayer && PlatformAssets.getAsset("Linux360ButtonLabels").transform.Find(buttonName) != null)
                {
                    button.GetComponent<SpriteRenderer>().sprite = PlatformAssets.getAsset("Linux360ButtonLabels").transform.Find(buttonName).GetComponent<SpriteRenderer>().sprite;
                }
                else if (Application.platform == RuntimePlatform.OSXPlayer && PlatformAssets.getAsset("Mac360ButtonLabels").transform.Find(buttonName) != null)
                {
                    button.GetComponent<SpriteRenderer>().sprite = PlatformAssets.getAsset("Mac360ButtonLabels").transform.Find(buttonName).GetComponent<SpriteRenderer>().sprite;
                }
                // For Xbox-style controls the sprite is written straight onto the passed object,
                // and null tells the caller not to use the returned object.
                return null; //Don't need the button - using a pre-drawn one
            }

            //Is a generic controller.
            if (name.Contains("Axis") && PlatformAssets.getAsset("GenericControllerButtonLabels").transform
                .Find(name.Substring(name.IndexOf("Axis"))) != null)
            {
                // Axis controls that have a dedicated generic sprite use it, and on Linux the
                // Linux set wins when it has a matching child.
                if (Application.platform == RuntimePlatform.LinuxPlayer && PlatformAssets.getAsset("GenericControllerLinuxButtonLabels").transform.Find(name.Substring(name.IndexOf("Axis"))) != null)
                {
                    button.GetComponent<SpriteRenderer>().sprite = PlatformAssets.getAsset("GenericControllerLinuxButtonLabels").transform.Find(name.Substring(name.IndexOf("Axis"))).GetComponent<SpriteRenderer>().sprite;
                }
                else
                {
                    button.GetComponent<SpriteRenderer>().sprite = PlatformAssets.getAsset("GenericControllerButtonLabels").transform
                        .Find(name.Substring(name.IndexOf("Axis"))).GetComponent<SpriteRenderer>().sprite;
                }
            }
            else
            {
                //need to replace the label of the button as well as the character (for the trigger labels)
                button.transform.Find("Label").GetComponent<TextMesh>().characterSize = 0.02f;
                // The text is shrunk because the generic sprites carry a drawn label. Axis labels
                // take the text starting two characters after the last 's'.
                if (name.Contains("Axis"))
                {
                    button.transform.Find("Label").GetComponent<TextMesh>().text =
                        name.Substring(name.LastIndexOf("s") + 2);
                    button.GetComponent<SpriteRenderer>().sprite = PlatformAssets.getAsset("GenericControllerButtonLabels").transform.Find("GenericAxis").GetComponent<SpriteRenderer>().sprite;
                }
                else
                {
                    // Button numbers in the name count from zero and are shown from one. For
                    // example, "Joystick1Button3" reads "3" after the last 'n' and shows "4".
                    button.transform.Find("Label").GetComponent<TextMesh>().text =
                        (int.Parse(name.Substring(name.LastIndexOf("n") + 1)) + 1).ToString();
                    button.GetComponent<SpriteRenderer>().sprite = PlatformAssets.getAsset("GenericControllerButtonLabels").transform.Find("GenericButton").GetComponent<SpriteRenderer>().sprite;
                }
            }

            // Only generic controls return the object, with its sprite and label filled in.
            return button;
        }

        public override void enableInput()
        {
        }

        public override void requestProfileChange()
        {
        }

        /// <summary>
        /// One handler is cached per filename in an untyped table, and the cached object is cast
        /// back to SteamIOHandler&lt;T&gt;. A given filename must therefore always be requested
        /// with the same T.
        /// </summary>
        public override IIOHandler<T> getIOHandler<T>(string filename)
        {
            SteamIOHandler<T> handler;
            if (ioHandlers.Contains(filename))
            {
                handler = (SteamIOHandler<T>)ioHandlers[filename];
            }
            else
            {
                handler = new SteamIOHandler<T>(filename);
                ioHandlers.Add(filename, handler);
            }

            return handler;
        }

        /// <summary>
        /// Leaderboard handlers are cached by name, so the Steam lookup started in the constructor
        /// runs once per leaderboard.
        /// </summary>
        public override ILeaderboardHandler getLeaderboardHandler(string leaderboardName)
        {
            SteamLeaderboardsHandler handler;

            if (!leaderboardsHandlers.ContainsKey(leaderboardName))
            {
                // create new handler as it doesn't exist
                handler = new SteamLeaderboardsHandler(leaderboardName);

                // add it to the list of handlers
                leaderboardsHandlers.Add(leaderboardName, handler);
            }
            else
            {
                // get it from the list of handlers
                handler = leaderboardsHandlers[leaderboardName];
            }

            return handler;
        }

        /// <summary>
        /// Stat handlers are cached by name, so each stat's value is read from Steam only when its
        /// handler is first created. Later changes go through the cached local value.
        /// </summary>
        public override IStatHandler getStatHandler(string statName)
        {
            SteamStatHandler handler;

            if (statHandlers.ContainsKey(statName))
            {
                // get it from the list of handlers
                handler = statHandlers[statName];
            }
            else
            {
                // create new handler as it doesn't exist
                handler = new SteamStatHandler(statName);

                // add it to the list of handlers
                statHandlers.Add(statName, handler);
            }

            return handler;
        }

        /// <summary>
        /// Represents a Steam Stat
        /// </summary>
        public class SteamStatHandler : IStatHandler
        {
            private string _statName;
            private bool _done = false;
            private int _statValue;

            /// <summary>
            /// Seeds the local value from Steam's current stat, so addStat adds on top of the
            /// stored total.
            /// </summary>
            public SteamStatHandler(string statName)
            {
                _statName = statName;

                // init the value
                SteamUserStats.GetStat(statName, out _statValue);
            }

            /// <summary>
            /// Set the stat of the player to a value
            /// </summary>
            /// <param name="value">the value to store</param>
            public void setStat(int value)
            {
                // set the value locally
                _statValue = value;

                // then set the value online
                SteamUserStats.SetStat(statName, value);
                // Every call stores stats right away, so repeated setStat or addStat calls each
                // trigger a store.
                SteamUserStats.StoreStats();

                // the action is done
                _done = true;
            }

            /// <summary>
            /// Add a value to the existing stat
            /// </summary>
            /// <param name="value">the value to add</param>
            public void addStat(int value)
            {
                // add the value to the existing value
                _statValue += value;

                // and set the online value
                setStat(_statValue);
            }

            /// <summary>
            /// The stat name doubles as the achievement name.
            /// </summary>
            public void unlockAchievement()
            {
                SteamUserStats.SetAchievement(_statName);
                SteamUserStats.StoreStats();

                _done = true;
            }

            public bool done
            {
                get { return _done; }
            }

            public string statName
            {
                get { return _statName; }
            }

            public int statValue
            {
                get { return _statValue; }
            }
        }

        /// <summary>
        /// Represents a Steam Leaderboards
        /// </summary>
        public class SteamLeaderboardsHandler : ILeaderboardHandler
        {
            private string _leaderboardName;
            private int _score;
            private bool _done = false;

            /// <summary>
            /// Each CallResult delivers its Steam result during SteamAPI.RunCallbacks in the owning
            /// platform's Update.
            /// </summary>
            private CallResult<LeaderboardFindResult_t> findCallback;
            private CallResult<LeaderboardScoreUploaded_t> uploadCallback;
            /// <summary>
            /// Stays zero until OnLeaderboardFind fills it, and zero is the signal that the lookup
            /// has not finished.
            /// </summary>
            private SteamLeaderboard_t handler;
            /// <summary>
            /// Marks a score that arrived before the leaderboard was found, so the score is sent
            /// once the find result comes in.
            /// </summary>
            private bool uploadBufferd;

            public string leaderboardName
            {
                get { return _leaderboardName; }
            }

            public int score
            {
                get { return _score; }
            }

            public bool done
            {
                get { return _done; }
            }

            public SteamLeaderboardsHandler(string leaderboard)
            {
                _leaderboardName = leaderboard;

                findCallback = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFind);
                findCallback.Set(SteamUserStats.FindLeaderboard(leaderboard));
            }

            /// <summary>
            /// Uploads the score to the leaderboards if it's a better score, and raises the handler's "done" field.
            /// </summary>
            /// <param name="score"></param>
            public void uploadScore(int score)
            {
                _score = score;

                // If the leaderboard lookup has not returned yet, only the latest score is kept;
                // earlier buffered scores are replaced.
                if (handler.m_SteamLeaderboard == 0)
                {
                    uploadBufferd = true;
                    return;
                }

                // KeepBest has Steam keep the player's higher entry, and done is raised only when
                // Steam confirms the upload.
                uploadCallback = CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardUploaded);
                uploadCallback.Set(SteamUserStats
                    .UploadLeaderboardScore(handler, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, score, null, 0));
                uploadBufferd = false;
            }

            private void OnLeaderboardFind(LeaderboardFindResult_t leaderboardResult, bool IOFailure)
            {
                handler = leaderboardResult.m_hSteamLeaderboard;
                // Replays the buffered score through uploadScore, which now finds a handle and
                // sends it.
                if (uploadBufferd) uploadScore(score);
            }

            private void OnLeaderboardUploaded(LeaderboardScoreUploaded_t leaderboardResult, bool IOFailure)
            {
                _done = true;
            }
        }

        public class SteamIOHandler<T> : IIOHandler<T>
        {
            private T _slot;
            private bool _done = false;
            private string _filename;

            public SteamIOHandler(string filename)
            {
                // Save files live under the persistent data path as the given name plus ".sav".
                _filename = Application.persistentDataPath + "/" + filename + ".sav";
            }

            public void save(T slot)
            {
                _slot = slot;

                BinaryFormatter bf = new BinaryFormatter();
                // FileMode.Create replaces any existing save, and done is set only after
                // serialization returns.
                using (FileStream file = File.Open(_filename, FileMode.Create))
                {

                    bf.Serialize(file, _slot);
                    file.Close();
                }
                _done = true;
            }

            public void load()
            {

                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new SaveFileBinder();
                T temp = default(T);
                // A missing file loads as default(T) and still marks the handler done, so callers
                // should check file for the default value.
                if (File.Exists(_filename))
                {
                    using (FileStream file = File.Open(_filename, FileMode.Open))
                        {

                        temp = (T)bf.Deserialize(file);
                        file.Close();
                        }
                }

                _slot = temp;
                _done = true;
            }

            public void deleteFile()
            {
                // Deleting leaves the last loaded or saved value in file.
                File.Delete(_filename);

                _done = true;
            }

            public T file
            {
                get { return _slot; }
            }

            // A save file may hold only its own class and the values that class stores.
            private class SaveFileBinder : SerializationBinder
            {
                /// <summary>
                /// Matching is by full type name only, and the assembly name is ignored.
                /// </summary>
                private static readonly System.Type[] savedTypes = { typeof(T), typeof(Vector2), typeof(Vector3) };

                public override System.Type BindToType(string assemblyName, string typeName)
                {
                    foreach (System.Type type in savedTypes)
                    {
                        if (type.FullName == typeName)
                        {
                            return type;
                        }
                    }
                    // Any other type named in the stream stops deserialization with this
                    // exception, which propagates out of load.
                    throw new SerializationException("A save file cannot hold " + typeName);
                }
            }

            public bool done
            {
                get { return _done; }
            }

            public string filename
            {
                get { return _filename; }
            }
        }

        private IEnumerator setLanguagePreference()
        {
            // Waits for the permanent keys to finish loading before reading the stored language.
            yield return StartCoroutine(GameState.loadPermanentKeys());
            GameObject root = GameObject.Find("Root");
            if (root == null)
            {
                // Without a Root object, no localization message is sent.
                yield break;
            }

            // BroadcastMessage reaches OnLocalizeGame on Root and every object beneath it.
            root.BroadcastMessage("OnLocalizeGame", GameState.GetString("language"));
        }

        protected override void Update()
        {
            base.Update();

            if (initialized)
            {
                // Dispatches the overlay callback and the leaderboard find and upload results,
                // none of which arrive otherwise.
                SteamAPI.RunCallbacks();
            }
        }

        protected override void UpdateUser()
        {
        }

        protected override bool CheckProfileFromCurrentOliverController()
        {
            // Always true, so the current controller's profile is always accepted.
            return true;
        }
    }

}
