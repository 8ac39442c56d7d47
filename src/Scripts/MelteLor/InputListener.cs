/*
 * Turns Rewired input into Unity messages sent to a focus GameObject each frame, and lets the
 * player rebind actions while the game runs. Awake builds the key lookup and a snapshot of the
 * default buttons. Start picks the Rewired player and restores the saved preset. Update waits
 * until GameState's permanent keys are loaded, then loads saved controller maps once and polls
 * axes and keys, broadcasting the names listed on each Key and Axis. Rebinding starts in
 * changeKey, which creates InputMapper instances. Their callbacks update the key lists, take the
 * new button away from other keys, show a conflict dialog when needed and restore focus. The
 * define keeps the Conditional LoadInputMaps call compiled in.
 */
#define UNITY_STANDALONE

using UnityEngine;
using System;
using System.Collections.Generic;
using Rewired;

namespace MelteLor {
    public class InputListener : MonoBehaviour {

        /// <summary>
        /// An action whose name is also the Rewired action name polled in listenKeys. When a rebind
        /// finishes, the new element name is written to buttons[0] for a joystick and to buttons[1]
        /// for keyboard or mouse. broadcasts go out once on press and with "Released" appended on
        /// release. turboBroadcasts go out on every frame the action is held.
        /// </summary>
        [System.Serializable]
        public class Key {
            public string name;
            public List<string> buttons;
            public List<string> broadcasts;
            public List<string> turboBroadcasts;
        }

        /// <summary>
        /// A virtual axis built from two Rewired actions: keyNegative is subtracted and keyPositive
        /// is added. broadcast is sent with the new value whenever it changes. positiveBroadcasts
        /// or negativeBroadcasts fire as repeating button presses while the axis is pushed past the
        /// button deadzone.
        /// </summary>
        [System.Serializable]
        public class Axis {
            public string name;
            public string keyNegative;
            public string keyPositive;
            public string broadcast;
            public List<string> positiveBroadcasts;
            public List<string> negativeBroadcasts;
            /// <summary>
            /// Seconds of held deflection since the last repeat. It is set negative after the first
            /// press so that the first repeat waits longer.
            /// </summary>
            [HideInInspector]
            public float timeToRepeat = 0;
            [HideInInspector]
            public float value = 0;
            /// <summary>
            /// Equals value when |value| is above GAMEPAD_AXIS_TO_BUTTON_DEADZONE, otherwise 0. The
            /// zero to non-zero change marks a fresh press.
            /// </summary>
            [HideInInspector]
            public float buttonValue = 0;
        }

        public class TmpKey {
            public string keyName;
            public int preset;
            public List<string> conflictables;
        }

        /// <summary>
        /// Repeat timing for axis buttons. A first press sets timeToRepeat to -0.7, so the first
        /// repeat fires after 0.9 s of hold. Each later repeat restarts at 0.01 times the repeat
        /// count, so repeats get faster. For example, after the 5th press only 0.15 s more is
        /// needed.
        /// </summary>
        public static readonly float TIME_TO_AXIS_TO_BUTTON = .2f;
        public static readonly float TIME_TO_AXIS_ACCELERATION = .01f;
        public static readonly float FIRST_AXIS_TO_BUTTON_DELAY = .7f;
        /// <summary>
        /// Raw values at or below 0.25 are dropped from an axis value. Button behaviour needs more
        /// than 0.5, so a raw 0.4 moves the axis but never fires a press.
        /// </summary>
        public static readonly float GAMEPAD_DEADZONE = 0.25f;
        public static readonly float GAMEPAD_AXIS_TO_BUTTON_DEADZONE = GAMEPAD_DEADZONE + 0.25f;
        // buttons that cannot be replaced
        public static readonly List<string> KEYS_FORBIDDEN_TO_OVERRIDE = new List<string> {
            "Confirm",
            "Cancel",
            "ContextXGUI",
            "ContextYGUI"
        };

        /// <summary>
        /// Applied in place to every key's buttons by setDefaultKeys on the Linux player. Each name
        /// is looked up once, so paired entries swap instead of chaining: "Joy1 Axis 5+" becomes
        /// "Joy1 Axis 5-" and stays that way.
        /// </summary>
        private static readonly Dictionary<string, string> linux360ButtonMap = new Dictionary<string, string> {
            {"Joy1 Axis 6-", "Joystick1Button11" },
            {"Joy1 Axis 6+", "Joystick1Button12" },
            {"Joy1 Axis 7+", "Joystick1Button13" },
            {"Joy1 Axis 7-", "Joystick1Button14" },
            {"Joy1 Axis 10+", "Joy1 Axis 6+" },
            {"Joy1 Axis 9+", "Joy1 Axis 3+" },
            {"Joy1 Axis 5+", "Joy1 Axis 5-" },
            {"Joy1 Axis 5-", "Joy1 Axis 5+" },
            {"Joystick1Button8", "Joystick1Button9" },
            {"Joystick1Button9", "Joystick1Button10" }
        };

        /// <summary>
        /// Same single-lookup replacement as the Linux table, applied on the macOS player.
        /// </summary>
        private static readonly Dictionary<string, string> osx360ButtonMap = new Dictionary<string, string> {
            {"Joy1 Axis 4-", "Joy1 Axis 3-" },
            {"Joy1 Axis 4+", "Joy1 Axis 3+" },
            {"Joy1 Axis 5+", "Joy1 Axis 4+" },
            {"Joy1 Axis 5-", "Joy1 Axis 4-" },
            {"Joy1 Axis 10+", "Joy1 Axis 6+" },
            {"Joy1 Axis 9+", "Joy1 Axis 5+" },
            {"Joy1 Axis 6+", "Joystick1Button8" },
            {"Joy1 Axis 6-", "Joystick1Button7" },
            {"Joy1 Axis 7+", "Joystick1Button5" },
            {"Joy1 Axis 7-", "Joystick1Button6" },
            {"Joystick1Button0", "Joystick1Button16" },
            {"Joystick1Button1", "Joystick1Button17" },
            {"Joystick1Button2", "Joystick1Button18" },
            {"Joystick1Button3", "Joystick1Button19" },
            {"Joystick1Button4", "Joystick1Button13" },
            {"Joystick1Button5", "Joystick1Button14" },
            {"Joystick1Button6", "Joystick1Button10" },
            {"Joystick1Button7", "Joystick1Button9" },
            {"Joystick1Button8", "Joystick1Button11" },
            {"Joystick1Button9", "Joystick1Button12"}
        };

        private static readonly Dictionary<string, string> ps4ButtonMap = new Dictionary<string, string> {
            {"Joy1 Axis 9+", "Joy1 Axis 8+" },
            {"Joy1 Axis 10+", "Joy1 Axis 3-" },
            {"Mouse0", "None" }
        };

        public int numberOfPresets;

        public List<Key> keys;
        /// <summary>
        /// Maps a key name to the same Key object held in keys, filled in setDefaultKeys. Editing
        /// keyMap[name].buttons therefore also edits the entry in keys. If two keys share a name,
        /// the later one wins.
        /// </summary>
        public Dictionary<string, Key> keyMap = new Dictionary<string, Key>();
        public List<Axis> axes;

        /// <summary>
        /// Per action name, the key-code strings that IsInputSourceValid refuses to count as a
        /// press of that action.
        /// </summary>
        private Dictionary<string, HashSet<string>> ignoredButton = new Dictionary<string, HashSet<string>>();

        /// <summary>
        /// Set once checkInitialization has loaded the saved maps and changed keys. It is never
        /// reset.
        /// </summary>
        private bool initialized = false;
        private bool paused = false;

        /// <summary>
        /// When false, held axes never build up repeat time, so each deflection fires its button
        /// broadcasts only once.
        /// </summary>
        private bool axisToButtonRepeat = true;

        /// <summary>
        /// Preset 0 means a joystick; any other value means keyboard and mouse. It is persisted as
        /// "InputPreset".
        /// </summary>
        private int _currentPreset;
        public int currentPreset {
            get {
                return _currentPreset;
            }
        }

        private ControllerType _currentControllerType;
        public ControllerType CurrentControllerType {
            get {
                return _currentControllerType;
            }
        }

        /// <summary>
        /// focus receives every key broadcast. lastFocus keeps what unsetFocus cleared so that
        /// resumeFocus can restore it.
        /// </summary>
        private GameObject focus;
        private GameObject lastFocus;
        private bool focusSet = false;

        /// <summary>
        /// Real-time stamps taken each Update. Their difference is the frame delta used for axis
        /// repeats, so repeats ignore Time.timeScale.
        /// </summary>
        private float currentTime;
        private float lastTime;
        /// <summary>
        /// A single counter shared by all axes. It is reset whenever any axis starts a fresh press.
        /// </summary>
        private int numOfReapeats;

        /// <summary>
        /// Holds copies of each key's buttons after the platform remap, at the same indices as
        /// keys. resetToDefault pairs the two lists by index.
        /// </summary>
        private List<Key> defaultKeys;
        /// <summary>
        /// Names of keys whose buttons have been saved under "ChangedKey" plus the key name. It is
        /// loaded in checkInitialization and added to by freeButton.
        /// </summary>
        private HashSet<string> changedKeys;

        private TmpKey keyToChange;

        /// <summary>
        /// Focus starts on this object so broadcasts have a target before anything else sets it.
        /// Registering "ChangedKeys" here lets checkInitialization read it once GameState reports
        /// permanent keys loaded.
        /// </summary>
        void Awake() {
            setFocus(gameObject);
            setDefaultKeys();
            GameState.AddPermanentKeys(new string[] { "ChangedKeys" }, new GameState.KeyType[] { GameState.KeyType.STRING_ARRAY });
        }

        /// <summary>
        /// InitRewired must run first because it assigns _player, which the later enable-state
        /// changes and polling use. The forced label update lets UI labels show the restored
        /// preset.
        /// </summary>
        private void Start() {
            InitRewired();
            var savedPreset = GameState.GetInt("InputPreset", 0);
            SetCurrentPresetAndControllerType(savedPreset);
            BroadcastUpdateButtonLabelIfNeeded(true);
            SwitchReplaceSkipDialogBroadcasts();
        }

        /// <summary>
        /// Only on the Switch, swaps the dialog roles of Shoot and Turn. Each replacement runs on a
        /// different key, so the two swaps do not undo each other.
        /// </summary>
        private void SwitchReplaceSkipDialogBroadcasts() {
            if (Application.platform != RuntimePlatform.Switch) {
                return;
            }

            foreach (var key in keys) {
                if (key.name == "Shoot") {
                    TryReplaceKeyBroadcast(key, "OnNextDialogLine", "OnSkipSpeech");
                } else if (key.name == "Turn") {
                    TryReplaceKeyBroadcast(key, "OnSkipSpeech", "OnNextDialogLine");
                }
            }
        }

        /// <summary>
        /// Replaces every matching entry in place. When the broadcast is absent, nothing changes.
        /// </summary>
        private void TryReplaceKeyBroadcast(Key key, string originalBroadcast, string newBroadcast) {
            for (int i = 0; i < key.broadcasts.Count; i++) {
                if (key.broadcasts[i] == originalBroadcast) {
                    key.broadcasts[i] = newBroadcast;
                }
            }
        }

        /// <summary>
        /// Needs a GameObject tagged "InputRoot" that carries a ControllerAssigner. The main menu
        /// is detected by a MainMenu component among this object's children; there every controller
        /// goes to the system player. Elsewhere the Oliver player is used.
        /// </summary>
        private void InitRewired() {
            var rewiredRoot = GameObject.FindGameObjectWithTag("InputRoot");
            _controllerAssigner = rewiredRoot.GetComponent<ControllerAssigner>();

            var mainMenu = base.GetComponentInChildren<GUI.MainMenu>();
            _isMainMenu = mainMenu != null;

            if (_isMainMenu) {
                _player = _controllerAssigner.PlayerSystem;
                _controllerAssigner.AssignAllControllersToSystemPlayer();
            } else {
                _player = _controllerAssigner.PlayerOliver;
            }

            AddRewiredMapsToPermanentKeys();
            SetReturnAndEscapeEnabledStates();
        }

        /// <summary>
        /// Enables the fixed Rewired elements only when the inspector key lists contain the
        /// matching button names. Keys other than Start and Cancel are ignored.
        /// </summary>
        private void SetReturnAndEscapeEnabledStates() {
            foreach (var key in keys) {
                if (key.name == "Start") {
                    var startHasReturn = key.buttons.Contains("Return");
                    SetReturnEnabledAsStartMenu(startHasReturn);
                } else if (key.name == "Cancel") {
                    var cancelHasEscape = key.buttons.Contains("Escape");
                    SetEscapeEnabledAsCancel(cancelHasEscape);

                    var cancelHasJoystickStart = key.buttons.Contains("Joystick1Button7");
                    SetJoystickStartEnabledAsCancel(cancelHasJoystickStart);
                }
            }
        }

        /// <summary>
        /// These names follow the type, category id and layout id format that
        /// LoadControllerMapsFromXml reads, for example Keyboard with category 0 and layout 0 gives
        /// "Keyboard00".
        /// </summary>
        private static void AddRewiredMapsToPermanentKeys() {
            GameState.AddPermanentKey("Keyboard00", GameState.KeyType.STRING);
            GameState.AddPermanentKey("Keyboard60", GameState.KeyType.STRING);
            GameState.AddPermanentKey("Mouse00", GameState.KeyType.STRING);
            GameState.AddPermanentKey("Mouse60", GameState.KeyType.STRING);
            GameState.AddPermanentKey("Joystick70", GameState.KeyType.STRING);
            GameState.AddPermanentKey("Joystick80", GameState.KeyType.STRING);
        }

        /// <summary>
        /// 0 selects Joystick; any other value, including a negative one, selects Keyboard.
        /// </summary>
        private void SetCurrentPresetAndControllerType(int preset) {
            _currentPreset = preset;
            if (_currentPreset == 0) {
                _currentControllerType = ControllerType.Joystick;
            } else {
                _currentControllerType = ControllerType.Keyboard;
            }
        }

        /// <summary>
        /// The times are updated before the early returns so the delta always covers one frame.
        /// While a mapper is listening and no conflict is open, polling stops. The first frame
        /// after it ends only restores focus. During a conflict, both checks fail and polling
        /// continues, so the confirmation dialog, which holds focus, still gets input.
        /// </summary>
        void Update() {
            checkInitialization();
            lastTime = currentTime;
            currentTime = Time.realtimeSinceStartup;
            if (inputMapper != null && _conflictData == null) {
                changingInput = true;
                return;
            }
            if (changingInput && _conflictData == null) {
                changingInput = false;
                resumeFocus();
                return;
            }
            if (focusSet && GameState.permanentKeysLoaded) {
                listenAxes(focus);
                listenKeys(focus);
            }

        }

        /// <summary>
        /// Does nothing until GameState has loaded its permanent keys. After that it runs once.
        /// Each saved key name must exist in keyMap, because the indexer is used directly when its
        /// buttons are replaced with the saved list.
        /// </summary>
        private void checkInitialization() {
            if (initialized) {
                return;
            }
            if (!GameState.permanentKeysLoaded) {
                return;
            }
            LoadInputMaps();
            for (int i = 0; i < GameState.GetStringArray("ChangedKeys").Length; ++i) {
                GameState.AddPermanentKeys(new string[] { "ChangedKey" + GameState.GetStringArray("ChangedKeys")[i] }, new GameState.KeyType[] { GameState.KeyType.STRING_ARRAY });
            }

            changedKeys = new HashSet<string>(GameState.GetStringArray("ChangedKeys"));
            if (changedKeys != null) {
                foreach (string keyName in changedKeys) {
                    keyMap[keyName].buttons = new List<string>(GameState.GetStringArray("ChangedKey" + keyName));
                }
                BroadcastUpdateButtonLabelIfNeeded(true);
            }

            initialized = true;
        }

        private Player _lastActivePlayer;

        /// <summary>
        /// inputMapper is the active rebind listener. mouseInputMapper runs beside it only for
        /// keyboard rebinds, so a mouse button can also be chosen.
        /// </summary>
        private Rewired.InputMapper inputMapper;
        private Rewired.InputMapper mouseInputMapper;
        /// <summary>
        /// True while a rebind is in progress. Update uses the change back to false to run
        /// resumeFocus exactly once.
        /// </summary>
        private bool changingInput = false;
        private bool _isMainMenu;

        private ControllerAssigner _controllerAssigner;
        private Player _player;

        /// <summary>
        /// A joystick rebind needs at least one joystick on the chosen player and uses the first
        /// one's id; otherwise it returns without starting. Keyboard rebinds also start a mouse
        /// listener with id 0. The current focus is saved in _prevFocus and then cleared, so no
        /// game broadcasts fire while the player picks an input.
        /// </summary>
        public void changeKey(string actionName, ControllerType controllerType, bool isSquire) {
            int controllerId = 0;
            string categoryName = GetCategoryName(isSquire, controllerType);

            if (controllerType == ControllerType.Joystick) {
                var player = GetPlayerByCategory(categoryName);
                if (player.controllers.joystickCount == 0) {
                    return;
                }
                controllerId = player.controllers.Joysticks[0].id;
            }

            inputMapper = CreateAndStartInputMapper(actionName, controllerType, controllerId, categoryName);
            inputMapper.CanceledEvent += OnInputMapperCanceled;

            if (controllerType == ControllerType.Keyboard) {
                mouseInputMapper = CreateAndStartInputMapper(actionName, ControllerType.Mouse, controllerId, categoryName);
            }

            _prevFocus = focus;
            unsetFocus();
        }

        /// <summary>
        /// For example, (true, Joystick) gives "SquireJoystick" and (false, Keyboard) gives
        /// "Default". Mouse also gives a plain "Squire" or "Default".
        /// </summary>
        private static string GetCategoryName(bool isSquire, ControllerType controllerType) {
            var categoryName = isSquire ? "Squire" : "Default";
            if (controllerType == ControllerType.Joystick) {
                categoryName += "Joystick";
            }
            return categoryName;
        }

        /// <summary>
        /// Finds the map for this player, controller and category in layout "Default", and marks
        /// the element now bound to the action for replacement. Conflicts are checked across all
        /// players except for joysticks. Mouse X and Y are ignored so that moving the mouse cannot
        /// become the binding. Listening starts immediately.
        /// </summary>
        private InputMapper CreateAndStartInputMapper(string actionName, ControllerType controllerType, int controllerId, string categoryName) {
            var controllerMap = GetPlayerByCategory(categoryName).controllers.maps.GetMap(controllerType, controllerId, categoryName, "Default");
            if (controllerMap == null) {
                Debug.LogErrorFormat("Controller map not found. Category={0} Controller type={1}", categoryName, controllerType);
                return null;
            }
            var actionElementMap = controllerMap.GetFirstElementMapWithAction(actionName);
            var context = new InputMapper.Context() {
                actionName = actionName,
                controllerMap = controllerMap,
                actionElementMapToReplace = actionElementMap
            };
            bool allowConflictsWithAllPlayers = controllerType != ControllerType.Joystick;
            var newInputMapper = new InputMapper() {
                options = {
                    checkForConflicts = true,
                    checkForConflictsWithAllPlayers = allowConflictsWithAllPlayers,
                    checkForConflictsWithSelf = true,
                    defaultActionWhenConflictFound = InputMapper.ConflictResponse.Replace,
                    ignoreMouseXAxis = true,
                    ignoreMouseYAxis = true,
                    isElementAllowedCallback = IsElementAllowedAsInput
                }
            };
            newInputMapper.InputMappedEvent += OnInputMappedCallback;
            newInputMapper.ConflictFoundEvent += OnConflictFoundCallback;
            newInputMapper.StoppedEvent += OnInputMapperStoppedCallback;
            newInputMapper.Start(context);
            return newInputMapper;
        }

        /// <summary>
        /// Both mappers subscribe to this event. A stop from either one clears and drops the main
        /// mapper, which lets Update leave the rebind state.
        /// </summary>
        private void OnInputMapperStoppedCallback(InputMapper.StoppedEventData obj) {
            TryClearInputMapper(inputMapper);
            inputMapper = null;
        }

        /// <summary>
        /// In the main menu, this always returns the system player. Otherwise a "Squire" prefix
        /// picks Squire and anything else picks Oliver, falling back to the system player when that
        /// one is not playing.
        /// </summary>
        private Player GetPlayerByCategory(string categoryName) {
            if (_isMainMenu) {
                return ReInput.players.SystemPlayer;
            }

            var playerName = categoryName.StartsWith("Squire") ? "Squire" : "Oliver";
            var player = ReInput.players.GetPlayer(playerName);
            if (!player.isPlaying) {
                return ReInput.players.SystemPlayer;
            }
            return player;
        }

        private Rewired.InputMapper.ConflictFoundEventData _conflictData;
        private GameObject _prevFocus;
        /// <summary>
        /// Stores the pending conflict, which blocks further input through IsElementAllowedAsInput.
        /// The dialog shows the first user-assignable conflict, or -1 and an empty name when there
        /// is none. Focus moves to the dialog through this object's own setFocus. The focus saved
        /// by changeKey stays in _prevFocus.
        /// </summary>
        private void OnConflictFoundCallback(InputMapper.ConflictFoundEventData data) {
            _conflictData = data;
            var inputMapperConfimartion = GameObject.FindGameObjectWithTag("InputRoot").GetComponent<InputMapperConfirmation>();

            int conflictCategory = -1;
            string conflictAction = string.Empty;

            for (int i = 0; i < data.conflicts.Count; i++) {
                if (data.conflicts[i].isUserAssignable) {
                    conflictCategory = data.conflicts[i].controllerMap.categoryId;
                    conflictAction = data.conflicts[i].action.name;
                    break;
                }
            }

            var confirmationDialog = inputMapperConfimartion.ShowWindow(conflictCategory, conflictAction);
            confirmationDialog.transform.parent = base.transform;
            confirmationDialog.yesMethod = InputMapperConflictReplace;
            confirmationDialog.noMethod = InputMapperConflictCancel;

            base.gameObject.SendMessage("setFocus", confirmationDialog.gameObject);
        }

        /// <summary>
        /// Gives Rewired the player's answer and then restores the focus saved before the rebind.
        /// </summary>
        private void InputMapperConflictReplace() {
            _conflictData.responseCallback(InputMapper.ConflictResponse.Replace);
            ClearInputMapperconflictData();
        }

        private void InputMapperConflictCancel() {
            _conflictData.responseCallback(InputMapper.ConflictResponse.Cancel);
            ClearInputMapperconflictData();
        }

        /// <summary>
        /// Clearing _conflictData makes Update and IsElementAllowedAsInput treat the rebind as an
        /// ordinary one again.
        /// </summary>
        private void ClearInputMapperconflictData() {
            base.gameObject.SendMessage("setFocus", _prevFocus);
            _prevFocus = null;
            _conflictData = null;
        }

        /// <summary>
        /// Subscribed only on the main mapper. It refreshes labels and stops the paired mouse
        /// listener too.
        /// </summary>
        private void OnInputMapperCanceled(InputMapper.CanceledEventData data) {
            BroadcastUpdateButtonLabelIfNeeded(true);
            TryClearInputMapper(mouseInputMapper);
            mouseInputMapper = null;
        }

        /// <summary>
        /// Escape on the keyboard cancels the rebind: the main mapper is cleared and Escape is
        /// rejected as a binding.
        /// </summary>
        private bool IsElementAllowedAsInput(ControllerPollingInfo info) {
            if (info.controllerType == ControllerType.Keyboard && info.keyboardKey == KeyCode.Escape) {
                TryClearInputMapper(inputMapper);
                inputMapper = null;
                return false;
            }

            if (_conflictData != null) {
                // do not accept inputs until conflict resolution
                // if we don't have this check it will cause a crash because inputMapper still listen to inputs
                return false;
            }

            return true;
        }

        /// <summary>
        /// The element name goes into slot 0 for a joystick and slot 1 otherwise, so a keyboard
        /// rebind of "Shoot" to a key X sets keyMap["Shoot"].buttons[1] to X. Non-joystick keys
        /// need at least two entries. The same button is then taken from other keys, labels are
        /// refreshed and the mapper is cleared.
        /// </summary>
        private void OnInputMappedCallback(InputMapper.InputMappedEventData data) {
            string actionName = data.inputMapper.mappingContext.actionName;
            string buttonName = data.actionElementMap.elementIdentifierName;

            Debug.LogWarningFormat("Input changed. Action {0}, element {1}", actionName, buttonName);

            int ind = data.inputMapper.mappingContext.controllerMap.controllerType == ControllerType.Joystick ? 0 : 1;

            if (keyMap.ContainsKey(actionName)) {
                keyMap[actionName].buttons[ind] = buttonName;
            }
            RemoveActionFromMouseOrKeyboard(data);
            freeButton(actionName, buttonName);
            BroadcastUpdateButtonLabelIfNeeded(true);
            TryClearInputMapper(inputMapper);
            inputMapper = null;
        }

        private void TryClearInputMapper(InputMapper mapper) {
            if (mapper == null) {
                return;
            }
            mapper.Clear();
        }

        /// <summary>
        /// Keyboard and mouse share one binding per action: mapping one deletes that action's
        /// button maps from the other. Joystick maps are left alone.
        /// </summary>
        private void RemoveActionFromMouseOrKeyboard(InputMapper.InputMappedEventData data) {
            switch (data.inputMapper.mappingContext.controllerMap.controllerType) {
                case ControllerType.Joystick:
                    break;
                case ControllerType.Keyboard:
                    RemoveActionFromController(data.inputMapper.mappingContext.actionName, ControllerType.Mouse);
                    break;
                case ControllerType.Mouse:
                    RemoveActionFromController(data.inputMapper.mappingContext.actionName, ControllerType.Keyboard);
                    break;
            }
        }

        /// <summary>
        /// Edits the "Default" category map of controller 0 on the current _player only.
        /// </summary>
        private void RemoveActionFromController(string actionName, ControllerType controllerType) {
            var defaultPlayer = _player.controllers.maps;
            defaultPlayer.GetMap(controllerType, 0, "Default", "Default").DeleteButtonMapsWithAction(actionName);
        }

        /// <summary>
        /// keyName must already be in keyMap. Adding the same broadcast twice makes it fire twice.
        /// </summary>
        public void addKeyBroadcast(string keyName, string broadcast) {
            keyMap[keyName].broadcasts.Add(broadcast);
        }

        public void unignoreKeyButton(string keyName, string buttonName) {
            if (ignoredButton.ContainsKey(keyName)) {
                ignoredButton[keyName].Remove(buttonName);
            }
        }

        /// <summary>
        /// Ignored names are compared with the key code strings of current input sources in
        /// IsInputSourceValid.
        /// </summary>
        public void ignoreKeyButton(string keyName, string buttonName) {
            if (!ignoredButton.ContainsKey(keyName)) {
                ignoredButton[keyName] = new HashSet<string>();
            }
            ignoredButton[keyName].Add(buttonName);
        }

        /// <summary>
        /// Restores the buttons by index from the snapshot taken in Awake, deletes each saved map
        /// XML and loads Rewired defaults. Oliver and Squire are reset only outside the main menu;
        /// the system player is always reset. The ChangedKeys record is then removed and saved.
        /// </summary>
        public void resetToDefault() {
            for (int i = 0; i < keys.Count; ++i) {
                keys[i].buttons = new List<string>(defaultKeys[i].buttons);
            }

            DeleteSavedControllerMap("Keyboard00");
            DeleteSavedControllerMap("Keyboard60");
            DeleteSavedControllerMap("Mouse00");
            DeleteSavedControllerMap("Mouse60");
            DeleteSavedControllerMap("Joystick70");
            DeleteSavedControllerMap("Joystick80");

            if (!_isMainMenu) {
                LoadDefaultMapsForPlayer("Oliver");
                LoadDefaultMapsForPlayer("Squire");
            }
            LoadDefaultMapsForPlayer("System");

            GameState.DeleteKey("ChangedKeys");
            GameState.Save();
            BroadcastUpdateButtonLabelIfNeeded(true);
        }

        private void LoadDefaultMapsForPlayer(string playerName) {
            var player = ReInput.players.GetPlayer(playerName);
            player.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
            player.controllers.maps.LoadDefaultMaps(ControllerType.Mouse);
            player.controllers.maps.LoadDefaultMaps(ControllerType.Joystick);
        }


        private void DeleteSavedControllerMap(string keyName) {
            if (GameState.HasKey(keyName)) {
                GameState.DeleteKey(keyName);
            }
        }

        /// <summary>
        /// Any other key that holds the new button gets its first occurrence set to "None", and its
        /// new list is persisted, unless its name is on the forbidden list. For example, if Turn
        /// holds the button just given to Shoot, Turn's entry becomes "None".
        /// </summary>
        private void freeButton(string action, string button) {
            foreach (var checkKey in keys) {
                if (checkKey.name == action || KEYS_FORBIDDEN_TO_OVERRIDE.Contains(checkKey.name)) {
                    continue;
                }

                if (checkKey.buttons.Contains(button)) {
                    checkKey.buttons[checkKey.buttons.IndexOf(button)] = "None";
                    changedKeys.Add(checkKey.name);

                    GameState.SetStringArray("ChangedKey" + checkKey.name, checkKey.buttons.ToArray());
                    GameState.AddPermanentKeys(new string[] { "ChangedKey" + checkKey.name }, new GameState.KeyType[] { GameState.KeyType.STRING_ARRAY });
                }

            }
        }

        /// <summary>
        /// Broadcasts go to root, not the focus field. If a value-change handler clears focus, the
        /// method returns at once, skipping the remaining axes and the label update for this frame.
        /// </summary>
        private void listenAxes(GameObject root) {
            bool broadcasted = false;
            for (int i = 0; i < axes.Count; ++i) {
                Axis axis = axes[i];
                float oldValue = axis.value;
                float oldButtonValue = axis.buttonValue;
                updateAxisValue(axis);

                if (axisToButtonRepeat && axis.buttonValue != 0) {
                    if (axis.negativeBroadcasts.Count > 0 || axis.positiveBroadcasts.Count > 0) {
                        axis.timeToRepeat += currentTime - lastTime;
                    }
                }

                // A press fires on the frame the axis first crosses the button deadzone, or once
                // the accumulated hold time passes 0.2 s. Releasing the axis zeroes buttonValue,
                // so the next push starts a fresh press.
                if (axis.buttonValue != 0 && (oldButtonValue == 0 || axis.timeToRepeat > TIME_TO_AXIS_TO_BUTTON)) {
                    axis.timeToRepeat = 0 + (TIME_TO_AXIS_ACCELERATION * numOfReapeats);

                    if (oldButtonValue == 0) {
                        numOfReapeats = 0;
                        axis.timeToRepeat = -FIRST_AXIS_TO_BUTTON_DELAY;
                    }

                    if (axis.buttonValue < 0) {
                        for (int j = 0; j < axis.negativeBroadcasts.Count; ++j) {
                            string broadcast = axis.negativeBroadcasts[j];
                            root.BroadcastMessage(broadcast, SendMessageOptions.DontRequireReceiver);
                        }
                    } else {
                        for (int j = 0; j < axis.positiveBroadcasts.Count; ++j) {
                            string broadcast = axis.positiveBroadcasts[j];
                            root.BroadcastMessage(broadcast, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                    ++numOfReapeats;
                }

                // Fires on every change, including the return to 0, so receivers see the release
                // as a value of 0.
                if (axis.value != oldValue) {
                    root.BroadcastMessage(axis.broadcast, axis.value, SendMessageOptions.DontRequireReceiver);
                    broadcasted = true;
                    if (focusSet == false) {
                        return;
                    }
                }
            }
            if (broadcasted) {
                BroadcastUpdateButtonLabelIfNeeded();
            }
        }

        /// <summary>
        /// Custom is never assigned as the current type, so the first unforced call always
        /// broadcasts.
        /// </summary>
        private ControllerType _lastControllerTypeBroadcasted = ControllerType.Custom;


        /// <summary>
        /// Sends "OnUpdateButtonLabel" to this object and its children when forced or when the
        /// controller type changed since the last call. The last type is recorded either way.
        /// </summary>
        private void BroadcastUpdateButtonLabelIfNeeded(bool force = false) {
            if (force || _currentControllerType != _lastControllerTypeBroadcasted) {
                base.BroadcastMessage("OnUpdateButtonLabel", SendMessageOptions.DontRequireReceiver);
            }
            _lastControllerTypeBroadcasted = _currentControllerType;
        }

        /// <summary>
        /// An action with no ignore set is always valid. Otherwise at least one current source must
        /// have a key code outside the set: with "Space" ignored, a press coming only from Space is
        /// rejected, and so is an action with no current sources.
        /// </summary>
        private bool IsInputSourceValid(string actionName) {
            HashSet<string> ignored;
            if (!ignoredButton.TryGetValue(actionName, out ignored)) {
                return true;
            }

            var sources = _player.GetCurrentInputSources(actionName);
            bool someInputSourceValid = false;
            foreach (var inputSource in sources) {
                var key = inputSource.actionElementMap.keyCode.ToString();
                someInputSourceValid |= !ignored.Contains(key);
            }
            return someInputSourceValid;
        }

        private bool GetButton(string actionName) {
            return _player.GetButton(actionName) && IsInputSourceValid(actionName);
        }

        private bool GetButtonDown(string actionName) {
            return _player.GetButtonDown(actionName) && IsInputSourceValid(actionName);
        }

        private bool GetButtonUp(string actionName) {
            return _player.GetButtonUp(actionName) && IsInputSourceValid(actionName);
        }

        /// <summary>
        /// Axes have no ignore filter; the raw value is returned unchanged.
        /// </summary>
        private float GetAxisRaw(string actionName) {
            return _player.GetAxisRaw(actionName);
        }

        public void SetReturnEnabledAsStartMenu(bool enabled) {
            TrySetKeyboardElementEnabled("Default", 6, enabled);
        }

        public void SetEscapeEnabledAsStartMenu(bool enabled) {
            TrySetKeyboardElementEnabled("Default", 5, enabled);
        }

        private void SetEscapeEnabledAsCancel(bool enabled) {
            TrySetKeyboardElementEnabled("Menu", 0, enabled);
        }

        /// <summary>
        /// Does nothing without a joystick. It toggles a fixed button-map position in the first
        /// joystick's "Menu" map.
        /// </summary>
        public void SetJoystickStartEnabledAsCancel(bool enabled) {
            if (_player.controllers.joystickCount == 0) {
                return;
            }
            var joystick = _player.controllers.Joysticks[0];
            _player.controllers.maps.GetMap<JoystickMap>(joystick.id, "Menu", "Default").ButtonMaps[4].enabled = enabled;
        }

        /// <summary>
        /// Does nothing when the player has no keyboard. Otherwise it toggles one button map by its
        /// position in the keyboard map of the given category.
        /// </summary>
        private void TrySetKeyboardElementEnabled(string categoryName, int elementIndex, bool enabled) {
            if (!_player.controllers.hasKeyboard) {
                return;
            }
            int controllerId = _player.controllers.Keyboard.id;
            _player.controllers.maps.GetMap<KeyboardMap>(controllerId, categoryName, "Default").ButtonMaps[elementIndex].enabled = enabled;
        }

        /// <summary>
        /// A held action updates the input method each frame. Its press broadcasts fire only on the
        /// down frame, while turbo broadcasts fire every held frame, the down frame included. A
        /// release sends each name with "Released" appended. Any handler that clears focus ends the
        /// whole pass immediately.
        /// </summary>
        private void listenKeys(GameObject root) {
            bool broadcasted = false;
            for (int i = 0; i < keys.Count; ++i) {
                Key key = keys[i];
                if (GetButton(key.name)) {
                    SetCurrentInputMethod();
                    if (GetButtonDown(key.name)) {
                        broadcasted = true;
                        if (focusSet == false) {
                            return;
                        }
                        for (int j = 0; j < key.broadcasts.Count; ++j) {
                            string broadcast = key.broadcasts[j];
                            focus.BroadcastMessage(broadcast, SendMessageOptions.DontRequireReceiver);
                            if (focusSet == false) {
                                return;
                            }
                        }
                    }
                    for (int j = 0; j < key.turboBroadcasts.Count; ++j) {
                        string broadcast = key.turboBroadcasts[j];
                        focus.BroadcastMessage(broadcast, SendMessageOptions.DontRequireReceiver);
                        if (focusSet == false) {
                            return;
                        }

                    }
                } else if (GetButtonUp(key.name)) {
                    SetCurrentInputMethod();
                    for (int j = 0; j < key.broadcasts.Count; ++j) {
                        string broadcast = key.broadcasts[j];
                        focus.BroadcastMessage(broadcast + "Released", SendMessageOptions.DontRequireReceiver);
                        if (focusSet == false) {
                            return;
                        }

                    }
                    for (int j = 0; j < key.turboBroadcasts.Count; ++j) {
                        string broadcast = key.turboBroadcasts[j];
                        focus.BroadcastMessage(broadcast + "Released", SendMessageOptions.DontRequireReceiver);
                        if (focusSet == false) {
                            return;
                        }

                    }
                }
            }

            if (broadcasted) {
                BroadcastUpdateButtonLabelIfNeeded();
            }

        }

        /// <summary>
        /// Keyboard or mouse gives preset 1 and anything else gives 0. The result is written to
        /// GameState on every frame a key is held or released.
        /// </summary>
        private void SetCurrentInputMethod() {
            var command = _player.controllers.GetLastActiveController();
            var controllerType = command.type;
            int preset = 0;
            if (controllerType == ControllerType.Keyboard || controllerType == ControllerType.Mouse) {
                preset = 1;
            }
            SetCurrentPresetAndControllerType(preset);
            GameState.SetInt("InputPreset", _currentPreset);
        }

        /// <summary>
        /// Each side counts only past the 0.25 deadzone. For example, a raw negative of 0.6 and a
        /// positive of 0.1 give a value of -0.6 and a buttonValue of -0.6. A negative of 0.4 alone
        /// gives a value of -0.4 and a buttonValue of 0.
        /// </summary>
        private void updateAxisValue(Axis axis) {
            axis.value = 0;
            var axisValue = GetAxisRaw(axis.keyNegative);
            if (Mathf.Abs(axisValue) > GAMEPAD_DEADZONE) {
                axis.value -= axisValue;
            }

            axisValue = GetAxisRaw(axis.keyPositive);
            if (Mathf.Abs(axisValue) > GAMEPAD_DEADZONE) {
                axis.value += axisValue;
            }

            axis.buttonValue = Mathf.Abs(axis.value) > GAMEPAD_AXIS_TO_BUTTON_DEADZONE ? axis.value : 0;
        }

        /// <summary>
        /// Calls to this method compile only when one of these symbols is defined. The define at
        /// the top of the file provides UNITY_STANDALONE.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_STANDALONE")]
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        private void LoadInputMaps() {
            LoadKeyboardMaps();
            LoadMouseMaps();
            LoadJoystickMaps();
        }

        /// <summary>
        /// For each map the player already has, a saved XML under type plus category id plus layout
        /// id replaces it. When the saved map has fewer element maps, the tail is copied from the
        /// current map by index. For example, a saved map with 10 elements against a current one
        /// with 12 gains elements 10 and 11, so bindings that exist only in the current map survive
        /// an older save.
        /// </summary>
        private void LoadControllerMapsFromXml(string playerName, ControllerType controllerType, int controllerId) {
            var player = ReInput.players.GetPlayer(playerName);
            var maps = player.controllers.maps.GetAllMaps(controllerType);
            var name = controllerType.ToString();

            foreach (var map in maps) {
                string keyName = string.Format("{0}{1}{2}", name, map.categoryId, map.layoutId);
                if (GameState.HasKey(keyName)) {
                    string mapXml = GameState.GetString(keyName);
                    var _map = ControllerMap.CreateFromXml(controllerType, mapXml);


                    if (_map.elementMapCount < map.elementMapCount) {

                        for (int i = _map.elementMapCount; i < map.elementMapCount; i++) {
                            ActionElementMap aMap = map.AllMaps[i];

                            _map.CreateElementMap(aMap.actionId, aMap.axisContribution, aMap.keyCode, aMap.modifierKey1, aMap.modifierKey2, aMap.modifierKey3);
                        }
                    }

                    player.controllers.maps.AddMap(controllerType, controllerId, _map);
                }
            }
        }

        /// <summary>
        /// The main menu loads only the system player; gameplay loads both Oliver and Squire.
        /// </summary>
        private void LoadKeyboardMaps() {
            if (_isMainMenu) {
                LoadControllerMapsFromXml("System", ControllerType.Keyboard, 0);
                return;
            }
            LoadControllerMapsFromXml("Oliver", ControllerType.Keyboard, 0);
            LoadControllerMapsFromXml("Squire", ControllerType.Keyboard, 0);
        }

        private void LoadMouseMaps() {
            if (_isMainMenu) {
                LoadControllerMapsFromXml("System", ControllerType.Mouse, 0);
                return;
            }
            LoadControllerMapsFromXml("Oliver", ControllerType.Mouse, 0);
            LoadControllerMapsFromXml("Squire", ControllerType.Mouse, 0);
        }

        private void LoadJoystickMaps() {
            if (_isMainMenu) {
                LoadJoystickMapsForPlayer("System");
                return;
            }
           
            LoadJoystickMapsForPlayer("Oliver");
            LoadJoystickMapsForPlayer("Squire");
        }

        /// <summary>
        /// Loads saved maps once per joystick currently assigned to the player, using each
        /// joystick's own id.
        /// </summary>
        private void LoadJoystickMapsForPlayer(string playerName) {
            var player = ReInput.players.GetPlayer(playerName);
            int joystickCount = player.controllers.joystickCount;
            if (joystickCount == 0) {
                return;
            }
            for (int i = 0; i < joystickCount; ++i) {
                var joystick = player.controllers.Joysticks[i];
                LoadControllerMapsFromXml(playerName, ControllerType.Joystick, joystick.id);
            }

        }

        /// <summary>
        /// Runs in Awake, before any saved bindings are loaded, so the snapshot holds the inspector
        /// buttons after the platform remap. The snapshot Keys carry only button lists, at the same
        /// indices as keys.
        /// </summary>
        private void setDefaultKeys() {
            defaultKeys = new List<Key>();
            for (int i = 0; i < keys.Count; ++i) {
                keyMap[keys[i].name] = keys[i];
                if (Application.platform == RuntimePlatform.LinuxPlayer) {
                    for (int j = 0; j < keys[i].buttons.Count; ++j) {
                        if (linux360ButtonMap.ContainsKey(keys[i].buttons[j])) {
                            keys[i].buttons[j] = linux360ButtonMap[keys[i].buttons[j]];
                        }
                    }
                } else if (Application.platform == RuntimePlatform.OSXPlayer) {
                    for (int j = 0; j < keys[i].buttons.Count; ++j) {
                        if (osx360ButtonMap.ContainsKey(keys[i].buttons[j])) {
                            keys[i].buttons[j] = osx360ButtonMap[keys[i].buttons[j]];
                        }
                    }
                }
                Key key = new Key();
                defaultKeys.Add(key);
                key.buttons = new List<string>(keys[i].buttons);
            }
        }

        /// <summary>
        /// Passing null leaves no target, so polling stops until a non-null focus is set. This is
        /// also reached through SendMessage from the conflict dialog code.
        /// </summary>
        public void setFocus(GameObject focus) {
            Debug.LogFormat("Setting focus game object: {0}", focus);
            this.focus = focus;
            focusSet = (focus != null);
        }

        /// <summary>
        /// The cleared focus is kept for resumeFocus. A second call before resumeFocus stores null
        /// there, so resumeFocus would then leave focus unset.
        /// </summary>
        public void unsetFocus() {
            Debug.Log("Unset focus");
            lastFocus = focus;
            focus = null;
            focusSet = false;
        }

        /// <summary>
        /// Restores the focus kept by unsetFocus and forgets it, so a second call leaves focus
        /// null.
        /// </summary>
        public void resumeFocus() {

            focus = lastFocus;
            lastFocus = null;
            focusSet = (focus != null);
        }

        public void setAxisToButtonRepeat(bool repeat) {
            axisToButtonRepeat = repeat;
        }
         
        /// <summary>
        /// Asks the assigner to give Oliver the last controller used for "Confirm", then polls
        /// Oliver from now on.
        /// </summary>
        public void GetControllerUsedAndAssignToPlayer() {
            _controllerAssigner.AssignLastControllerToPlayerOliver("Confirm");
            _player = ReInput.players.GetPlayer("Oliver");
        }
    }
}
