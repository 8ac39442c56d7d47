/*
 * Draws the prompt for one input action. It finds the action's binding through Rewired and shows
 * it as a gamepad glyph, a mouse sprite, an arrow-key sprite or a text key cap. `Awake` caches the
 * Rewired player and the "Root" object, and `OnUpdateButtonLabel` does the redraw. That method
 * resets the child objects and picks the controller type. It then either asks for a joystick glyph
 * or turns the bound element name into a sprite or a label. The inspector fields can pin the
 * controller type, the player or the map category, which changes which Rewired maps are searched.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using MelteLor;
using MelteLor.Platforms;
using Rewired;

namespace GUI {
public class ButtonLabel : MonoBehaviour
{
	[System.Serializable]
	public class GenericControllerImage {
		public Sprite genericButton;
		public Sprite genericAxis;
		public List<GenericAxisImage> axesImages;
		public List<GenericAxisImage> linuxAxesImages;
	}

    [System.Serializable]
    public class KeyboardImage
    {
        public Sprite start;
        public Sprite middle;
        public Sprite end;
        public Sprite upArrow;
        public Sprite downArrow;
        public Sprite leftArrow;
        public Sprite rightArrow;
    }
	
	[System.Serializable]
	public class GenericAxisImage {
		public string buttonName;
		public Sprite image;
	}

	[System.Serializable]
	public class Label360 {
		public string buttonName;
		public Sprite image;
	}

    [System.Serializable]
    public class MouseImage {
        public Sprite leftButton;
        public Sprite middleButton;
        public Sprite rightButton;
        public Sprite wheelUp;
        public Sprite wheelDown;
    }

    /// <summary>
    /// The player whose maps are searched. It falls back to the system player when the chosen one
    /// is not playing.
    /// </summary>
    Rewired.Player _player;

	/// <summary>
	/// Turns keyboard element names, with spaces already removed, into short key-cap text, such as
	/// "Alpha1" to "1" or "LeftShift" to "Shift". Names not listed are shown as they are.
	/// </summary>
	private readonly Dictionary<string, string> keyLabels = new Dictionary<string, string>() {
		{"Alpha0", "0"},
		{"Alpha1", "1"},
		{"Alpha2", "2"},
		{"Alpha3", "3"},
		{"Alpha4", "4"},
		{"Alpha5", "5"},
		{"Alpha6", "6"},
		{"Alpha7", "7"},
		{"Alpha8", "8"},
		{"Alpha9", "9"},
		{"AltGr", "AltGr"},
		{"Ampersand", "&"},
		{"Asterisk", "*"},
		{"At", "@"},
		{"BackQuote", "`"},
		{"Backslash", "\\"},
		{"Backspace", "Bksp"},
		{"Break", "Break"},
		{"CapsLock", "CpsLck"},
		{"Caret", "^"},
		{"Clear", "Clear"},
		{"Colon", ":"},
		{"Comma", ","},
		{"Delete", "Del"},
		{"Dollar", "$"},
		{"DoubleQuote", "\""},
		{"End", "End"},
		{"Equals", "="},
		{"Escape", "Esc"},
		{"Exclaim", "!"},
		{"F1", "F1"},
		{"F2", "F2"},
		{"F3", "F3"},
		{"F4", "F4"},
		{"F5", "F5"},
		{"F6", "F6"},
		{"F7", "F7"},
		{"F8", "F8"},
		{"F9", "F9"},
		{"F10", "F10"},
		{"F11", "F11"},
		{"F12", "F12"},
		{"F13", "F13"},
		{"F14", "F14"},
		{"F15", "F15"},
		{"Greater", ">"},
		{"Hash", "#"},
		{"Help", "Help"},
		{"Home", "Home"},
		{"Insert", "Ins"},
		{"Keypad0", "Kp0"},
		{"Keypad1", "Kp1"},
		{"Keypad2", "Kp2"},
		{"Keypad3", "Kp3"},
		{"Keypad4", "Kp4"},
		{"Keypad5", "Kp5"},
		{"Keypad6", "Kp6"},
		{"Keypad7", "Kp7"},
		{"Keypad8", "Kp8"},
		{"Keypad9", "Kp9"},
		{"KeypadDivide", "Kp /"},
		{"KeypadEnter", "KpEnter"},
		{"KeypadEquals", "Kp ="},
		{"KeypadMinus", "Kp -"},
		{"KeypadMultiply", "Kp *"},
		{"KeypadPeriod", "Kp ."},
		{"KeypadPlus", "Kp +"},
		{"LeftAlt", "Alt"},
		{"LeftApple", "Apple"},
		{"LeftBracket", "["},
		{"LeftControl", "Ctrl"},
		{"LeftParen", "("},
		{"LeftShift", "Shift"},
		{"LeftWindows", "Super"},
		{"Less", "<"},
		{"Menu", "Menu"},
		{"Minus", "-"},
		{"Numlock", "NumLck"},
		{"PageDown", "PgDown"},
		{"PageUp", "PgUp"},
		{"Pause", "Pause"},
		{"Period", "."},
		{"Plus", "+"},
		{"Print", "PrtSc"},
		{"Question", "?"},
		{"Quote", "\'"},
		{"Return", "Enter"},
		{"RightAlt", "RAlt"},
		{"RightApple", "RApple"},
		{"RightBracket", "]"},
		{"RightControl", "RCtrl"},
		{"RightParen", ")"},
		{"RightShift", "RShift"},
		{"RightWindows", "RSuper"},
		{"ScrollLock", "ScrLk"},
		{"Semicolon", ";"},
		{"Slash", "/"},
		{"Space", "Space"},
		{"SysReq", "SysReq"},
		{"Tab", "Tab"},
		{"Underscore", "_"}
	};
	/// <summary>
	/// Actions that can be bound to an axis as well as a button, so their lookup prefers a stick
	/// element over the first match.
	/// </summary>
	static readonly List<string> _movementActions = new List<string> {
		"Up",
		"Down",
		"Left",
		"Right",
		"Up_Alt",
		"Down_Alt",
		"Left_Alt",
		"Right_Alt"
	};

	#region Inspector Controlled Variables

	/// <summary>
	/// The Rewired action name looked up in the maps. It is also compared with "Cancel" and with
	/// the movement list.
	/// </summary>
	public string actionName;
	public int preset;

    [HideInInspector]
	public List<string> conflictables;
    public KeyboardImage keyboardImage;
    public MouseImage mouseImage;

    #endregion

	GameObject root;

    /// <summary>
    /// `Custom` means follow the live input type; any other value forces that type.
    /// </summary>
    public ControllerType FixedControllerType = ControllerType.Custom;
    /// <summary>
    /// When empty, a fixed default player is used.
    /// </summary>
    public string FixedPlayerName;
    /// <summary>
    /// When set, bindings are read from the map in this category with the "Default" layout, not
    /// from the first map that has the action.
    /// </summary>
    public string FixedCategoryName;

    [SerializeField]
    bool _dontShowEscapeAsCancel;

    /// <summary>
    /// The player is cached here so that the null guard in `OnUpdateButtonLabel` passes once this
    /// has run.
    /// </summary>
    void Awake() {
        CachePlayer();
        root = GameObject.Find("Root");
    }

    public void SetPlayerName(string playerName)
    {
        FixedPlayerName = playerName;

        CachePlayer();
    }

    void CachePlayer()
    {
        if (string.IsNullOrEmpty(FixedPlayerName))
        {
            _player = ReInput.players.GetPlayer("Oliver");
        }
        else
        {
            _player = ReInput.players.GetPlayer(FixedPlayerName);
        }

        if (!_player.isPlaying) {
            _player = ReInput.players.GetSystemPlayer();
        }
    }

    /// <summary>
    /// A pinned type wins. For the one named player handled here, the type comes from whether it
    /// owns any joystick. Everyone else follows the `InputListener` on "Root".
    /// </summary>
    ControllerType GetControllerType() {
        if (FixedControllerType != ControllerType.Custom) {
            return FixedControllerType;
        }

        if (FixedPlayerName == "Squire") {
            if (_player.controllers.joystickCount <= 0) {
                return ControllerType.Keyboard;
            } else {
                return ControllerType.Joystick;
            }
        }

        return root.GetComponent<InputListener>().CurrentControllerType;
    }

    int GetControllerId() {
        ControllerType controllerType = GetControllerType();
        return GetControllerId(controllerType);
    }

    /// <summary>
    /// The keyboard always uses id 0. Any other type gets the first assigned joystick's id, or -1
    /// when there is none, which sends the joystick lookup to the template maps.
    /// </summary>
    int GetControllerId(ControllerType controllerType) {
        if (controllerType == ControllerType.Keyboard) {
            return 0;
        }

        if (_player.controllers.joystickCount == 0) {
            return -1;
        }

        return _player.controllers.Joysticks[0].id;
    }

    /// <summary>
    /// The joystick lookup falls back to the template maps when no real joystick is present. For
    /// the keyboard, a mouse map binding is returned first if one exists, so a mouse-bound action
    /// shows as a mouse button. Everything else, and a keyboard action with no mouse binding, goes
    /// to the player's own maps, either the first one holding the action or the fixed category.
    /// </summary>
    ActionElementMap GetActionElementMap(ControllerType controllerType, int controllerId) {
        int joystickCount = _player.controllers.joystickCount;

        if (controllerType == ControllerType.Joystick) {
            if (controllerId < 0 || joystickCount == 0) {
                return GetActionElementMapFromJoystickTemplate();
            }
        }

        if (controllerType == ControllerType.Keyboard) {
            if (_dontShowEscapeAsCancel && actionName == "Cancel") {
                return GetCancelKeyOtherThanEscape(controllerId);
            } else {

                ActionElementMap keyboardActionElementMap = _player.controllers.maps
                    .GetFirstElementMapWithAction(ControllerType.Mouse, controllerId, actionName, true);

                if (keyboardActionElementMap != null) {
                    return keyboardActionElementMap;
                }
            }
        }

        if (string.IsNullOrEmpty(FixedCategoryName)) {
            // Movement actions use the stick-preferring search; other actions take the first
            // element bound to the action.
            if (IsMovementAction()) {
                return GetMovementActionElementMap(controllerType, controllerId);
            } else {
                return _player.controllers.maps.GetFirstElementMapWithAction(controllerType, controllerId, actionName, true);
            }
        } else {
            var map = _player.controllers.maps.GetMap(controllerType, controllerId, FixedCategoryName, "Default");
            if (IsMovementAction()) {
                return GetMovementActionElementMap(map);
            } else {
                return map.GetFirstElementMapWithAction(actionName);
            }
        }
    }

    /// <summary>
    /// This returns the first keyboard "Cancel" binding not named "ESC". If Escape is the only one,
    /// it returns null, and the label then ends up as an empty key cap.
    /// </summary>
    ActionElementMap GetCancelKeyOtherThanEscape(int controllerId) {
        var keyboardActionElementMaps = new List<ActionElementMap>();
        _player.controllers.maps.GetElementMapsWithAction(ControllerType.Keyboard, controllerId, 
            "Cancel", true, keyboardActionElementMaps);
        for (int i = 0; i < keyboardActionElementMaps.Count; i++) {
            if (keyboardActionElementMaps[i].elementIdentifierName != "ESC") {
                return keyboardActionElementMaps[i];
            }
        }

        return null;
    }

    /// <summary>
    /// The category name always ends up containing "Joystick": empty becomes "DefaultJoystick", and
    /// "Menu" becomes "MenuJoystick". If nothing is found there, the plain "Menu" category of the
    /// template is tried.
    /// </summary>
    ActionElementMap GetActionElementMapFromJoystickTemplate() {
        ActionElementMap actionElementMap = null;

        var categoryName = String.IsNullOrEmpty(FixedCategoryName) ?
            "DefaultJoystick" : FixedCategoryName;

        if (!categoryName.Contains("Joystick")) {
            categoryName = categoryName + "Joystick";
        }

        actionElementMap = GetActionElementMapFromJoystickTemplateCategory(categoryName);

        if (actionElementMap != null) {
            return actionElementMap;
        }

        return GetActionElementMapFromJoystickTemplateCategory("Menu");
    }

    bool IsMovementAction() {
        return _movementActions.Contains(actionName);
    }

    ActionElementMap GetActionElementMapFromJoystickTemplateCategory(string categoryName) {
        // Each platform uses its own template map `Guid`, and the first string is used for every
        // platform not listed.
        string joystickName = "d74a350e-fe8b-4e9e-bbcd-efff16d34115";

        if (Application.platform == RuntimePlatform.PS4) {
            joystickName = "cd9718bf-a87a-44bc-8716-60a0def28a9f";
        } else if (Application.platform == RuntimePlatform.Switch) {
            joystickName = "521b808c-0248-4526-bc10-f1d16ee76bf1";
        } else if (Application.platform == RuntimePlatform.XboxOne) {
            joystickName = "19002688-7406-4f4a-8340-8d25335406c8";
        }


        Guid joystickMapGuid = Guid.Parse(joystickName);
        var joystickMapInstance = ReInput.mapping.GetJoystickMapInstance(joystickMapGuid, categoryName, "Default");

        if (IsMovementAction()) {
            return GetMovementActionElementMap(joystickMapInstance); 
        } else {
            return joystickMapInstance.GetFirstElementMapWithAction(actionName, false);
        }
    }

    /// <summary>
    /// It returns the first element whose name contains "stick" in any case, such as "Left Stick X"
    /// ahead of "D-Pad Up". Otherwise it returns the first element, or null for a null or empty
    /// list.
    /// </summary>
    ActionElementMap TryToGetStickFromActionElementMapList(List<ActionElementMap> aemList) {
        if (aemList == null || aemList.Count == 0) {
            return null;
        }

        foreach (var item in aemList) {
            if (item.elementIdentifierName.ToLower().Contains("stick")) {
                return item;
            }
        }
        return aemList[0];
    }

    ActionElementMap GetMovementActionElementMap(
        ControllerType controllerType, int controllerId) {
        var aemList = new List<ActionElementMap>();
        _player.controllers.maps.GetElementMapsWithAction(controllerType, controllerId,
            actionName, true, aemList);
        return TryToGetStickFromActionElementMapList(aemList);
    }

    ActionElementMap GetMovementActionElementMap(ControllerMap map) {
        var aemList = new List<ActionElementMap>();
        map.GetElementMapsWithAction(actionName, false, aemList);
        return TryToGetStickFromActionElementMapList(aemList);
    }

    ActionElementMap GetActionElementMap() {
        ControllerType controllerType = GetControllerType();
        int controllerId = GetControllerId();

        return GetActionElementMap(controllerType, controllerId);
    }

    /// <summary>
    /// Keyboard names lose their spaces so they match the `keyLabels` keys; "Left Shift" becomes
    /// "LeftShift", shown as "Shift". With no binding it returns "", which `showKeyButton` draws as
    /// an empty narrow cap.
    /// </summary>
    string GetButtonNameForAction() {
        ControllerType controllerType = GetControllerType();
        int controllerId = GetControllerId();

        var actionElementMap = GetActionElementMap(controllerType, controllerId);

        if (actionElementMap == null) {
            return "";
        }

        if (controllerType == ControllerType.Keyboard) {
            return actionElementMap.elementIdentifierName.Replace(" ", "");
        }

        return actionElementMap.elementIdentifierName;
    }
		
    /// <summary>
    /// The glyph is chosen from the hardware `Guid` of the map that holds the binding. `Guid.Empty`
    /// is passed when the element has no map, and a missing binding clears the sprite.
    /// </summary>
    void SetJoystickGlyph() {
        var actionElementMap = GetActionElementMap();
        var spriteRenderer = gameObject.GetComponent<SpriteRenderer>();

        if (actionElementMap == null) {
            spriteRenderer.sprite = null;
            return;
        }

        int controllerId = GetControllerId();

        Guid hardwareGuid = Guid.Empty;

        if (actionElementMap.controllerMap != null) {
            hardwareGuid = actionElementMap.controllerMap.hardwareGuid;
        }

        spriteRenderer.sprite = PlatformAssets.GetGlyph(hardwareGuid, actionElementMap);
    }

    /// <summary>
    /// The reset runs first so that text or a key cap from an earlier binding does not stay visible
    /// after the prompt switches to a glyph. Every "Key" child is put on layer 15, then the "Key"
    /// root is put on this object's layer. Only `showKeyButton` moves the children back.
    /// </summary>
    void OnUpdateButtonLabel() {
        if (_player == null) {
            return;
        }

        transform.Find("Label").GetComponent<TextMesh>().text = "";
        transform.Find("Scanning").gameObject.layer = 15;
        GetComponent<SpriteRenderer>().enabled = true;

        foreach (Transform trans in transform.Find("Key").GetComponentsInChildren<Transform>(true)) {
            trans.gameObject.layer = 15;
        }

        transform.Find("Key").gameObject.layer = gameObject.layer;

        if (GetControllerType() == ControllerType.Joystick) {
            SetJoystickGlyph();
            return;
        }

        string buttonName = GetButtonNameForAction();

        // Names containing "Joy", or "xbox" in any case, go to the platform's gamepad button
        // handler. Names containing "Mouse" go to the mouse sprites, and everything else is
        // treated as a keyboard key.
        if (buttonName.Contains("Joy") || buttonName.IndexOf("xbox", StringComparison.InvariantCultureIgnoreCase) >= 0) {
			Platform.instance.getGamepadButton(buttonName, gameObject);
		} else if (buttonName.Contains("Mouse")) {
			showMouseButton(buttonName);
		} else {
			showKeyButton(buttonName);
		}
	}
	
    /// <summary>
    /// Both Unity-style and Rewired-style names are matched for each button. An unmatched name
    /// leaves the sprite as it was.
    /// </summary>
    void showMouseButton(string button) {
        switch(button) {
            case "Mouse0":
            case "LeftMouseButton":
                GetComponent<SpriteRenderer>().sprite = mouseImage.leftButton;
                break;
            case "Mouse1":
            case "RightMouseButton":
                GetComponent<SpriteRenderer>().sprite = mouseImage.rightButton;
                break;
            case "Mouse2":
            case "MouseButton3":
                GetComponent<SpriteRenderer>().sprite = mouseImage.middleButton;
                break;
            case "MouseWheelDown":
                GetComponent<SpriteRenderer>().sprite = mouseImage.wheelDown;
                break;
            case "MouseWheelUp":
                GetComponent<SpriteRenderer>().sprite = mouseImage.wheelUp;
                break;
        }
    }
	
	/// <summary>
	/// Arrow keys get their own sprites and no key cap. Any other key hides the sprite and shows
	/// the text on the "Key" cap, after moving its children onto this object's layer.
	/// </summary>
	void showKeyButton(string button) {
		if (button.Contains("Arrow")) {
			switch(button) {
				case "UpArrow":
					GetComponent<SpriteRenderer>().sprite = keyboardImage.upArrow;
					break;
				case "DownArrow":
					GetComponent<SpriteRenderer>().sprite = keyboardImage.downArrow;
					break;
				case "LeftArrow":
					GetComponent<SpriteRenderer>().sprite = keyboardImage.leftArrow;
					break;
				case "RightArrow":
					GetComponent<SpriteRenderer>().sprite = keyboardImage.rightArrow;
					break;
			}
		} else {
			transform.Find("Key").gameObject.SetActive(true);
        foreach (Transform trans in transform.Find("Key").GetComponentsInChildren<Transform>()) {
                trans.gameObject.layer = gameObject.layer;
            }

			string newButton;

			if (keyLabels.ContainsKey(button)) {
				GetComponent<SpriteRenderer>().enabled = false;
				transform.Find("Label").GetComponent<TextMesh>().text = keyLabels[button];
				newButton = keyLabels[button];
			} else {
				GetComponent<SpriteRenderer>().enabled = false;
				transform.Find("Label").GetComponent<TextMesh>().text = button;
				newButton = button;
			}
			
			// Text over 3 characters gets the wide cap: ends at ±0.18, middle scaled 32, small
			// text, as for "PgDown". Shorter text gets the narrow cap, with ends at ±0.09 and
			// middle scaled 13. There, a single character such as "1" keeps the large 0.02 text,
			// and two or three such as "Esc" drop to 0.009.
			if (newButton.Length > 3) {
				transform.Find("Label").GetComponent<TextMesh>().characterSize = 0.009f;
                transform.Find("Key/Start").localPosition = new Vector3(-0.18f, 0f, 0f);
                transform.Find("Key/End").localPosition = new Vector3(0.18f, 0f, 0f);
                transform.Find("Key/Middle").localScale = new Vector3(32f, 1f, 1f);
			} else {
				transform.Find("Label").GetComponent<TextMesh>().characterSize = 0.02f;
                transform.Find("Key/Start").localPosition = new Vector3(-0.09f, 0f, 0f);
                transform.Find("Key/End").localPosition = new Vector3(0.09f, 0f, 0f);
                transform.Find("Key/Middle").localScale = new Vector3(13f, 1f, 1f);
				if (newButton.Length > 1) {
					transform.Find("Label").GetComponent<TextMesh>().characterSize = 0.009f;
				}
			}
		}
	}
    }
}
