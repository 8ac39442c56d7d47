/*
 * Hands the game's controllers out to two players as they press buttons, starting from a state
 * where every joystick and keyboard layout belongs to the system player. Start caches the players
 * and fills two ControllerAssignmentData records. Each frame Update gives the first free source
 * that presses a join action to Oliver, and the first free source that presses ToggleSquire
 * afterwards to Squire. Ownership is tracked in the data records and applied through Rewired:
 * joysticks move between players, while keyboard layouts are enabled or disabled per player
 * through tagged map-enabler rule sets. Connect and disconnect events use the same records to hand
 * a returning controller back to its owner.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using MelteLor;
using MelteLor.Platforms;

/// <summary>
/// Holds one player's claim on a controller; ControllerAssigned can be false while ControllerId
/// still holds the old id, which is how a disconnected controller is recognised when it comes back.
/// </summary>
public struct ControllerAssignmentData {
    public Player Player;
    public int ControllerId;
    public int CategoryId;
    public bool ControllerAssigned;
    public ControllerType ControllerType;

    /// <summary>
    /// ControllerType is left at its default here, so IsPlayerController relies on the -1 id check
    /// until a controller is really assigned.
    /// </summary>
    public static ControllerAssignmentData New(Player player) {
        return new ControllerAssignmentData {
            Player = player,
            ControllerId = -1,
            CategoryId = -1,
            ControllerAssigned = false
        };
    }
}

public class ControllerAssigner : MonoBehaviour {

    private const string TagKeyboardMenu = "KeyboardMenu";
    private const string TagKeyboardDefault = "KeyboardOliverMain";
    private const string TagKeyboardSecondary = "KeyboardOliverSecondary";
    private const string TagKeyboardSquire = "KeyboardSquire";

    private const int CategoryIdDefault = 0;
    private const int CategoryIdMenu = 1;
    private const int CategoryIdSecondary = 5;
    /// <summary>
    /// A source whose keyboard map has this category gets the squire rule set; any other keyboard
    /// category takes the default and secondary rule sets instead.
    /// </summary>
    private const int CategoryIdSquire = 6;

    /// <summary>
    /// Polled in this order by GetAnyButtonDown, so if two of these are pressed in the same frame
    /// the earlier name wins.
    /// </summary>
    private readonly string[] _actionsToAssignController = { "Start", "Shoot", "Turn", "Use", "ShootCrossbuster" };

    private Player _playerSystem;
    private Player _playerOliver;
    private Player _playerSquire;
    [SerializeField] private CoopActivator _coopActivator;

    private ControllerAssignmentData _playerOliverData;
    private ControllerAssignmentData _playerSquireData;

    public Player PlayerSystem {
        get { return _playerSystem; }
    }

    public Player PlayerOliver {
        get { return _playerOliver; }
    }

    public Player PlayerSquire {
        get { return _playerSquire; }
    }

    [Conditional("UNITY_EDITOR")]
    void HackSceneShortcut() {
        if(SceneManager.GetActiveScene().name != "StageShortcut"){
			return;
		}

        UnityEngine.Debug.LogWarning("Scene shortcut detected. Will assign keyboard to player Oliver.");

        var controller = _playerSystem.controllers.Keyboard;
        int menuCategoryId = 1;
        AssignControllerToPlayer(controller, menuCategoryId, ref _playerOliverData);
    }

	/// <summary>
	/// The order matters: CreatePlayerData stores the Player references that CachePlayers fetches,
	/// and everything goes to the system player before the connection listeners can start moving
	/// controllers.
	/// </summary>
	private void Start () {
		CachePlayers();
		CreatePlayerData();
		AssignAllControllersToSystemPlayer();
		AddEventListeners();
	}

    private void CreatePlayerData() {
        _playerOliverData = ControllerAssignmentData.New(_playerOliver);
        _playerSquireData = ControllerAssignmentData.New(_playerSquire);
    }

    private void CachePlayers() {
        _playerSystem = ReInput.players.SystemPlayer;
		_playerOliver = ReInput.players.GetPlayer(0);
		_playerSquire = ReInput.players.GetPlayer(1);
	}

    /// <summary>
    /// Nothing happens until Oliver is playing; then at most one join is handled per branch per
    /// frame, with Oliver always claimed before Squire.
    /// </summary>
    private void Update() {
        if(!_playerOliver.isPlaying) {
            return;
        }

        // With both players holding controllers, the only thing left to watch for is Squire
        // leaving.
        if(_playerOliverData.ControllerAssigned && _playerSquireData.ControllerAssigned) {
            CheckForSquireStartAction();
            return;
        }
        
        string actionName = GetAnyButtonDown();
        
        if(!_playerOliverData.ControllerAssigned && !string.IsNullOrEmpty(actionName)) {
            // Looks at which physical sources the system player read for this action, so it skips
            // a controller already owned by either player.
            IList<InputActionSourceData> actionSources = _playerSystem.GetCurrentInputSources(actionName);

            int index = GetNextAvailableSourceIndex(actionSources);

            if(index < 0){
                return;
            }

            AssignActionInputSourceToPlayer(actionSources[index], ref _playerOliverData);
            NotifyPlayerControllerConnection(true);
        }

        if(_playerOliverData.ControllerAssigned) {
            // ToggleSquire is read from the system player, so only controllers still owned by the
            // system can start co-op.
            if(!_playerSquireData.ControllerAssigned && _playerSystem.GetButtonDown("ToggleSquire")) {
                IList<InputActionSourceData> sources = _playerSystem.GetCurrentInputSources("ToggleSquire");

                int index = GetNextAvailableSourceIndex(sources);
                if(index > -1){
                    AddSquire(sources[index]);
                }
            }
        }
    }

    private string GetAnyButtonDown() {
        foreach (string actionName in _actionsToAssignController) {
            if (_playerSystem.GetButtonDown(actionName)) {
                return actionName;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Squire leaves with ToggleSquire on its own player; passing false lets the coop activator
    /// refuse the change.
    /// </summary>
    private void CheckForSquireStartAction() {
        if (_playerSquire.GetButtonDown("ToggleSquire")) {
            RemoveSquire(false);
        }
    }

    /// <summary>
    /// If co-op can't be toggled now, nothing is assigned and the source stays with the system
    /// player. The controller map that fired the action is also added to Squire so the layout that
    /// was pressed works at once.
    /// </summary>
    private void AddSquire(InputActionSourceData inputSource) {
        if(!_coopActivator.CanToggleCoop()){
            return;
        }

        AssignActionInputSourceToPlayer(inputSource, ref _playerSquireData);

        _playerSquire.isPlaying = true;
        _playerSquire.controllers.maps.AddMap(inputSource.controllerType, inputSource.controller.id, inputSource.controllerMap);
        _coopActivator.SetCoopEnabled(true, false);
    }

    /// <summary>
    /// When SetCoopEnabled returns false, the squire keeps its controller and nothing below runs. A
    /// disconnect passes true here.
    /// </summary>
    private void RemoveSquire(bool forceDisable) {
        if(!_coopActivator.SetCoopEnabled(false, forceDisable)){
            return;
        }

        if (_playerSquireData.ControllerType == ControllerType.Joystick)
        {
            RemoveSquireJoystick();
        }
        else
        {
            RemoveSquireKeyboard();
        }

        // ControllerType is kept, but with the id at -1 and the flag false, IsPlayerController no
        // longer matches Squire.
        _playerSquireData.ControllerAssigned = false;
        _playerSquireData.ControllerId = -1;
        _playerSquireData.CategoryId = -1;
        _playerSquire.isPlaying = false;
    }

    /// <summary>
    /// The joystick goes back to the system player so it can press ToggleSquire again to rejoin.
    /// </summary>
    private void RemoveSquireJoystick() {
        Platform.instance.stopGamepadRumble(Players.Squire);

        var controller = _playerSquire.controllers.GetController(ControllerType.Joystick, _playerSquireData.ControllerId);

        _playerSystem.controllers.AddController(controller, true);
    }

    /// <summary>
    /// Undoes AssignKeyboardToPlayer for Squire: whichever layout Squire took is switched off for
    /// Squire and given back to the system player.
    /// </summary>
    private void RemoveSquireKeyboard() {
        if(_playerSquireData.CategoryId == CategoryIdSquire) {
            ApplyRuleSetForPlayer(_playerSquire, TagKeyboardSquire, false);
            ApplyRuleSetForPlayer(_playerSystem, TagKeyboardSquire, true);

            if(_playerOliverData.ControllerType == ControllerType.Keyboard) {
                // Player Oliver is playing with keyboard, enable secondary controls again
                ApplyRuleSetForPlayer(_playerOliver, TagKeyboardSecondary, true);
            }
        } else {
            ApplyRuleSetForPlayer(_playerSquire, TagKeyboardDefault, false);
            ApplyRuleSetForPlayer(_playerSquire, TagKeyboardSecondary, false);
            ApplyRuleSetForPlayer(_playerSystem, TagKeyboardDefault, true);
            ApplyRuleSetForPlayer(_playerSystem, TagKeyboardSecondary, true);
        }
    }

    /// <summary>
    /// Returns the first source that neither player owns, or -1 for an empty list or when all are
    /// owned. For example, with sources [Oliver's joystick 3, joystick 5] it returns 1.
    /// </summary>
    private int GetNextAvailableSourceIndex(IList<InputActionSourceData> sources) {
        for (int i = 0; i < sources.Count; i++) {
            int controllerId = sources[i].controller.id;
            ControllerType controllerType = sources[i].controllerType;
            int controllerCategoryId = sources[i].controllerMap.categoryId;

            bool isPlayerOliverController = IsPlayerController(controllerId, controllerCategoryId, controllerType, _playerOliverData);
            bool isPlayerSquireController = IsPlayerController(controllerId, controllerCategoryId, controllerType, _playerSquireData);

            if(!isPlayerOliverController && !isPlayerSquireController){
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Puts every controller back with the system player. Co-op is forced off with sound muted, and
    /// each joystick is moved to the system player. Both players lose all rule sets, and the system
    /// player gets all of them except the squire keyboard layout. That layout stays off until
    /// Oliver takes the default keyboard layout.
    /// </summary>
    public void AssignAllControllersToSystemPlayer() {
        _coopActivator._muteSFX = true;
        _coopActivator.SetCoopEnabled(false, true);

        for (int i = 0; i < ReInput.controllers.joystickCount; i++) {
            var joystick = ReInput.controllers.Joysticks[i];

            _playerSystem.controllers.AddController(joystick, true);
        }

        EnableAllRuleSetsForPlayer(_playerOliver, false);
        EnableAllRuleSetsForPlayer(_playerSquire, false);
        EnableAllRuleSetsForPlayer(_playerSystem, true);
        ApplyRuleSetForPlayer(_playerSystem, TagKeyboardSquire, false);

        _playerOliverData.ControllerAssigned = false;
        _playerOliverData.ControllerId = -1;
        _playerOliverData.CategoryId = -1;
        _playerOliver.isPlaying = false;

        _playerSquireData.ControllerAssigned = false;
        _playerSquireData.ControllerId = -1;
        _playerSquireData.CategoryId = -1;
        _playerSquire.isPlaying = false;
    }

    /// <summary>
    /// All rules are changed first, and Apply runs once at the end.
    /// </summary>
    private void EnableAllRuleSetsForPlayer(Player player, bool enabled) {
        var enabler = player.controllers.maps.mapEnabler;

        foreach (var ruleSet in enabler.ruleSets) {
            foreach (var rule in ruleSet.rules) {
                rule.enable = enabled;
            }
        }

        enabler.Apply();
    }

    /// <summary>
    /// Only the first rule set with this tag is changed and applied; if no tag matches, nothing is
    /// applied.
    /// </summary>
    private void ApplyRuleSetForPlayer(Player player, string ruleSetTag, bool enabled) {
        var enabler = player.controllers.maps.mapEnabler;

        var ruleSets = enabler.ruleSets;
        for (int i = 0; i < ruleSets.Count; i++) {
            var ruleSet = ruleSets[i];

            if(ruleSet.tag != ruleSetTag){
                continue;
            }

            foreach (var rule in ruleSet.rules) {
                rule.enable = enabled;
            }

            enabler.Apply();

            return;
        }
    }

    private void AddEventListeners() {
        ReInput.ControllerConnectedEvent += ControllerConnectedCallback;
        ReInput.ControllerDisconnectedEvent += ControllerDisconnectedCallback;
    }

    /// <summary>
    /// Oliver keeps his id and type so ControllerConnectedCallback can hand the same controller
    /// back to him. Squire is removed with force, so the coop activator can't refuse.
    /// </summary>
    private void ControllerDisconnectedCallback(ControllerStatusChangedEventArgs args) {
        bool isPlayerOliverController = args.controllerId == _playerOliverData.ControllerId && args.controllerType == _playerOliverData.ControllerType;
        bool isPlayerSquireController = args.controllerId == _playerSquireData.ControllerId && args.controllerType == _playerSquireData.ControllerType;

        if(isPlayerOliverController) {
            _playerOliverData.ControllerAssigned = false;
            NotifyPlayerControllerConnection(false);
        } else if(isPlayerSquireController) {
            RemoveSquire(true);
        }
    }

    /// <summary>
    /// Checks are done in this order. A controller Oliver still owns goes back to Oliver, and one
    /// Squire owns goes back to Squire. If Oliver has lost his controller, any other controller
    /// that connects becomes his, and his recorded id is replaced. Anything else goes to the system
    /// player.
    /// </summary>
    private void ControllerConnectedCallback(ControllerStatusChangedEventArgs args) {
        bool isPlayerOliverController = IsPlayerController(args, _playerOliverData);
        bool isPlayerSquireController = IsPlayerController(args, _playerSquireData);

        if(isPlayerOliverController) {
            _playerOliverData.ControllerAssigned = true;
            _playerOliver.controllers.AddController(args.controller, true);
            NotifyPlayerControllerConnection(true);
        } else if(isPlayerSquireController) {
            _playerSquireData.ControllerAssigned = true;
            _playerSquire.controllers.AddController(args.controller, true);
        } else if(!_playerOliverData.ControllerAssigned && _playerOliverData.ControllerId > -1) {
            // Player Oliver controller reconnected.
            AssignControllerToOliver(args.controller);
        } else {
            _playerSystem.controllers.AddController(args.controller, true);
        }
    }

    /// <summary>
    /// Looks the Platform component up by object name on every call, so that object must exist in
    /// the scene whenever a player's controller changes.
    /// </summary>
    private void NotifyPlayerControllerConnection(bool connected) {
        var coopToggleHandler = GameObject.Find("PlatformAPI").GetComponent<Platform>();
        coopToggleHandler.PlayerControllerConnectionChanged(connected);
    } 

    /// <summary>
    /// Connection events carry no map category, so 0 is passed. For a keyboard this asks whether
    /// the player's category-0 keyboard map is enabled.
    /// </summary>
    private bool IsPlayerController(ControllerStatusChangedEventArgs args, ControllerAssignmentData data) {
        return IsPlayerController(args.controllerId, 0, args.controllerType, data);
    }

    /// <summary>
    /// Returns false only for a record that never had a controller; a disconnected one still
    /// matches by id. Keyboards match on an enabled map of that category, because one keyboard
    /// serves several players. Joysticks match on id, so joystick 4 matches data with ControllerId
    /// 4.
    /// </summary>
    private bool IsPlayerController(int controllerId, int categoryId, ControllerType controllerType, ControllerAssignmentData data) {
        if(!data.ControllerAssigned && data.ControllerId < 0){
            return false;
        }

        if(controllerType != data.ControllerType) {
            return false;
        }

        switch (controllerType) {
            case ControllerType.Keyboard:
                return IsKeyboardCategoryEnabledForPlayer(categoryId, data);
            case ControllerType.Joystick:
                return controllerId == data.ControllerId;
            default:
                return false;
        }
    }

    /// <summary>
    /// The first keyboard map with a matching category decides the result; if no map has that
    /// category, the result is false.
    /// </summary>
    private bool IsKeyboardCategoryEnabledForPlayer(int categoryId, ControllerAssignmentData data) {
        var maps = new List<ControllerMap>(3);            
        data.Player.controllers.maps.GetAllMaps(ControllerType.Keyboard, maps);

        foreach (var map in maps) {
            if(map.categoryId == categoryId){
                return map.enabled;
            }
        }

        return false;
    }

    /// <summary>
    /// Unlike the Update path, this also sets isPlaying and doesn't notify the platform. With no
    /// sources it logs an error and assigns nothing.
    /// </summary>
    public void AssignLastControllerToPlayerOliver(string actionName) {
        IList<InputActionSourceData> sources = _playerSystem.GetCurrentInputSources(actionName);

        if(sources.Count == 0) {
            UnityEngine.Debug.LogErrorFormat("No input sources found to assign to player. Action: {0}", actionName);
            return;
        }

        if(sources.Count > 1) {
            UnityEngine.Debug.LogWarningFormat("Multiple input sources found. Only the first one will be assigned. Action {0}", actionName);
        }

        AssignActionInputSourceToPlayer(sources[0], ref _playerOliverData);
        _playerOliver.isPlaying = true;
    }

    /// <summary>
    /// With updateData false, a record that is already assigned keeps its stored id and category,
    /// but the controller is still given to Oliver.
    /// </summary>
    private void AssignControllerToOliver(Controller controller, bool updateData = true) {
        int mapCategoryId = ReInput.mapping.GetMapCategoryId("DefaultJoystick");
        AssignControllerToPlayer(controller, mapCategoryId, ref _playerOliverData, updateData);

        NotifyPlayerControllerConnection(true);
    }

    private void AssignControllerToSquire(Controller controller) {
        int mapCategoryId = ReInput.mapping.GetMapCategoryId("DefaultJoystick");
        AssignControllerToPlayer(controller, mapCategoryId, ref _playerSquireData);
    }

    /// <summary>
    /// The category comes from the map of the element that fired the action, which picks the
    /// keyboard layout.
    /// </summary>
    private void AssignActionInputSourceToPlayer(InputActionSourceData sourceData, ref ControllerAssignmentData data) {
        var controller = sourceData.controller;
        int controllerCategoryId = sourceData.actionElementMap.controllerMap.categoryId;

        AssignControllerToPlayer(controller, controllerCategoryId, ref data);
    }

    /// <summary>
    /// The record is rewritten unless updateData is false and it is already assigned.
    /// </summary>
    private void AssignControllerToPlayer(Controller controller, int categoryId, ref ControllerAssignmentData data, bool updateData = true) {
        if(updateData || !data.ControllerAssigned) {
            data.ControllerAssigned = true;
            data.ControllerId = controller.id;
            data.ControllerType = controller.type;
            data.CategoryId = categoryId;
        }

        // A keyboard is shared by turning rule sets on and off. A joystick is handed over with
        // removeFromOtherPlayers true, so it leaves the system player.
        if(controller.type == ControllerType.Keyboard) {
            AssignKeyboardToPlayer(ref data, controller);
        } else {
            data.Player.controllers.AddController(controller, true);
        }
    }

    /// <summary>
    /// The squire keyboard layout moves from the system player to this player; if Squire takes it
    /// while Oliver uses a keyboard, Oliver's secondary keys are turned off. Any other layout moves
    /// the default and secondary sets to this player.
    /// </summary>
    private void AssignKeyboardToPlayer(ref ControllerAssignmentData data, Controller controller) {
        bool isPlayerOliver = data.Player == _playerOliver;

        if(data.CategoryId == CategoryIdSquire) {
            ApplyRuleSetForPlayer(data.Player, TagKeyboardSquire, true);
            ApplyRuleSetForPlayer(_playerSystem, TagKeyboardSquire, false);

            if(!isPlayerOliver && _playerOliverData.ControllerType == ControllerType.Keyboard) {
                // Player Oliver is already playing with keyboard, disable secondary controls
                ApplyRuleSetForPlayer(_playerOliver, TagKeyboardSecondary, false);
            }
        } else {
            ApplyRuleSetForPlayer(data.Player, TagKeyboardDefault, true);
            ApplyRuleSetForPlayer(data.Player, TagKeyboardSecondary, true);
            ApplyRuleSetForPlayer(_playerSystem, TagKeyboardDefault, false);
            ApplyRuleSetForPlayer(_playerSystem, TagKeyboardSecondary, false);

            // Only Oliver takes the menu keys. This is also the point where the system player is
            // given the squire keyboard layout, so a second keyboard player can then join through
            // it.
            if(isPlayerOliver) {
                ApplyRuleSetForPlayer(data.Player, TagKeyboardMenu, true);
                ApplyRuleSetForPlayer(_playerSystem, TagKeyboardMenu, false);
                ApplyRuleSetForPlayer(_playerSystem, TagKeyboardSquire, true);
            }
        }
    }
}
