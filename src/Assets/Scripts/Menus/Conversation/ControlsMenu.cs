/*
 * Runs the controls menus: a chooser that opens keyboard or gamepad submenus for the "Oliver" or
 * "Squire" player, and the submenus themselves. A submenu builds one rebind row per configured
 * action, hands the rows to a Scroller and starts key capture through MelteLor.InputListener when
 * a row is picked. Each opened menu is parented under "Root" with a lastMenu reference, and the
 * root's "setFocus" message moves input focus. Going back saves that player's Rewired maps as XML
 * strings in GameState, returns focus to lastMenu and destroys the menu.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;

namespace GUI
{
    public class ControlsMenu : MonoBehaviour
    {
        /// <summary>
        /// Inspector description of one rebindable action: its name, preset, whether to hide it for
        /// Xbox-style pads, and the actions it may conflict with.
        /// </summary>
        [System.Serializable]
        public class ConfigButton
        {
            public string actionName;
            public int preset;
            public bool hideFromX360;
            public List<string> conflictables;
        }
        List<GameObject> buttonItems = new List<GameObject>();
        public GameObject lastMenu, confirmMenu, gamepadConfig, keyboardConfig, confirmButtonMenu;
        public List<ConfigButton> buttons, squireButtons;
        public GameObject buttonConfig;
        GameObject root, labelPivot, buttonToChange;
        string newButton;
        public bool IsSquireMenu;

        void Awake()
        {
            root = GameObject.Find("Root");
            labelPivot = transform.Find("Labels").gameObject;
        }

        /// <summary>
        /// Must be called after IsSquireMenu is set, because Instantiate has already run Awake but
        /// this method reads the flag. A name beginning with "Keyboard" selects keyboard maps; any
        /// other name selects joystick maps.
        /// </summary>
        public void InitializeButtons()
        {
            //get the config for this menu
            ControllerType style = ControllerType.Joystick;
            if (gameObject.name.StartsWith("Keyboard"))
            {
                style = ControllerType.Keyboard;
            }

            //forces showing xbox controls by default!
            bool xboxController = (UnityEngine.Input.GetJoystickNames().Length > 0 && UnityEngine.Input.GetJoystickNames()[0].Contains("Xbox") ||  UnityEngine.Input.GetJoystickNames().Length == 0);
            // Whatever the detection above gives, the flag ends up true here, so the filter below
            // keeps only buttons whose hideFromX360 is false.
            xboxController = true;
            string playerName = "Oliver";
            string FixedCategoryName = "Default";

            if (IsSquireMenu)
            {
                playerName = "Squire";
                FixedCategoryName = "Squire";
            }

            if (style == ControllerType.Joystick) //Gamepad
            {
                // The category name is built from the player and the device. For example, a squire
                // gamepad menu uses "SquireJoystick" and an Oliver keyboard menu uses "Default".
                FixedCategoryName += "Joystick";
            }

            // A menu with no buttons in either list (the chooser) builds no rows.
            if (buttons.Count == 0 && squireButtons.Count == 0)
            {
                return;
            }
            //generates only the btns defined as visible
            foreach (ConfigButton configButton in IsSquireMenu ? squireButtons : buttons)
            {
                if (!configButton.hideFromX360 || !xboxController)
                {
                    GameObject configItem = Instantiate(buttonConfig) as GameObject;
                    ButtonLabel buttonLabel = configItem.transform.Find("ButtonLabel").GetComponent<ButtonLabel>();
                    //INIT THE BUTTON
                    buttonLabel.preset = configButton.preset;
                    buttonLabel.actionName = configButton.actionName;
                    buttonLabel.conflictables = configButton.conflictables;
                    buttonLabel.FixedControllerType = style;
                    buttonLabel.FixedCategoryName = FixedCategoryName;
                    buttonLabel.SetPlayerName(playerName);
                    //REMAINING ATTRIB SETUP
                    configItem.name = configButton.actionName;
                    // Rows are parented under "Buttons" and recorded in buttonItems, which becomes
                    // the Scroller's item list below.
                    configItem.transform.parent = transform.Find("Buttons");
                    buttonItems.Add(configItem);
                }
            }

            //prepares the labels to be localized.
            BroadcastMessage("OnLocalizeGame", MelteLor.GameState.GetString("language"));
            //Updates the labels in the config button
            BroadcastMessage("OnUpdateButtonLabel", SendMessageOptions.DontRequireReceiver);

            //initializes the scroller
            if ((transform.Find("Buttons/Scroller") != null))
            {
                transform.Find("Buttons/Scroller").GetComponent<Scroller>().items = buttonItems;
                BroadcastMessage("OnUpdateButtonLabel");
            }
        }

        void Start()
        {
            BroadcastMessage("OnUpdateButtonLabel", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Focus is returned and the parent's labels re-shown before this menu saves and destroys
        /// itself.
        /// </summary>
        void MenuBack()
        {
            root.SendMessage("setFocus", lastMenu);
            lastMenu.SendMessage("reactivateLabels");
            SaveConfig();
            Destroy(gameObject);
        }

        void SaveConfig()
        {
            string playerName = IsSquireMenu ? "Squire" : "Oliver" ;
            Player player = ReInput.players.GetPlayer(playerName);
            // If the named player is not playing, the system player's maps are saved instead.
            if (!player.isPlaying)
            {
                player = ReInput.players.GetSystemPlayer();
            }

            PlayerSaveData pData = player.GetSaveData(true);
            for (int i = 0; i < pData.keyboardMapCount; i++)
            {
                KeyboardMap kData = pData.keyboardMapSaveData[i].keyboardMap;
                SaveControllerMap(kData);
            }

            for (int i = 0; i < pData.mouseMapCount; i++)
            {
                MouseMap mData = pData.mouseMapSaveData[i].keyboardMap;
                SaveControllerMap(mData);
            }

            // Keyboard and mouse maps are always saved; joystick maps are saved only when the
            // player has at least one joystick.
            if (player.controllers.joystickCount > 0)
            {
                for (int i = 0; i < pData.joystickMapCount; i++)
                {
                    JoystickMap jData = pData.joystickMapSaveData[i].joystickMap;
                    SaveControllerMap(jData);
                }
            }

            MelteLor.GameState.Save();

        }

        /// <summary>
        /// The key joins the controller type, category id and layout id. For example, Keyboard, 2
        /// and 0 give "Keyboard20". The map's XML is stored under that key after the key is
        /// registered as a STRING key.
        /// </summary>
        private void SaveControllerMap(ControllerMap map)
        {
            string saveString = string.Format("{0}{1}{2}", map.controllerType, map.categoryId, map.layoutId);
            string content = map.ToXmlString();
            MelteLor.GameState.AddPermanentKey(saveString, MelteLor.GameState.KeyType.STRING);
            MelteLor.GameState.SetString(saveString, content);
        }

        void MenuGamepad()
        {
            // The submenu is created at this menu's position, moved under Root and offset by -1 on
            // z. It gets this menu as lastMenu so its MenuBack returns focus here.
            GameObject _Config = Instantiate(gamepadConfig, transform.position, transform.rotation) as GameObject;
            labelPivot.SetActive(false);
            _Config.transform.parent = root.transform;
            _Config.transform.localPosition += new Vector3(0, 0, -1);
            //Pass references to the child:
            ControlsMenu controlsMenu = _Config.GetComponent<ControlsMenu>();
            controlsMenu.lastMenu = gameObject;
            controlsMenu.IsSquireMenu = IsSquireMenu;
            controlsMenu.InitializeButtons(); //INIT.
            root.SendMessage("setFocus", _Config);//Register Context
        }

        void MenuKeyboard()
        {
            GameObject _Config = Instantiate(keyboardConfig, transform.position, transform.rotation) as GameObject;
            labelPivot.SetActive(false);
            _Config.transform.parent = root.transform;
            _Config.transform.localPosition += new Vector3(0, 0, -1);
            //Pass references to the child:
            ControlsMenu controlsMenu = _Config.GetComponent<ControlsMenu>();
            controlsMenu.lastMenu = gameObject;
            controlsMenu.IsSquireMenu = IsSquireMenu;
            controlsMenu.InitializeButtons();
            root.SendMessage("setFocus", _Config);
        }

        void MenuOliver()
        {
            InstantiateControlsMenu(false);
        }

        void MenuSquire()
        {
            InstantiateControlsMenu(true);
        }

        /// <summary>
        /// Opens the confirmMenu prefab as a ControlsMenu for the chosen player and gives it focus.
        /// Unlike the gamepad and keyboard paths, InitializeButtons is not called here.
        /// </summary>
        private void InstantiateControlsMenu(bool isSquire)
        {
            labelPivot.SetActive(false);
            GameObject _Config = Instantiate(confirmMenu, transform.position, transform.rotation) as GameObject;
            _Config.transform.parent = root.transform;
            _Config.transform.localPosition += new Vector3(0, 0, -1);
            //Pass references to the child:
            ControlsMenu controlsMenu = _Config.GetComponent<ControlsMenu>();
            controlsMenu.lastMenu = gameObject;
            controlsMenu.IsSquireMenu = isSquire;
            root.SendMessage("setFocus", _Config);
        }

        /// <summary>
        /// Opens a confirmation dialog. Yes resets the bindings to default and No simply refocuses
        /// this menu; the dialog destroys itself after either.
        /// </summary>
        void OnContextX()
        {
            if (confirmMenu == null)
            {
                return;
            }
            GameObject _Config = Instantiate(confirmMenu, transform.position, transform.rotation) as GameObject;
            _Config.transform.parent = root.transform;
            _Config.transform.localPosition += new Vector3(0, 0, -0.5f);
            _Config.GetComponent<ConfirmMenu>().yesMethod = resetToDeafault;
            _Config.GetComponent<ConfirmMenu>().noMethod = subMenuClosed;
            root.SendMessage("setFocus", _Config);
        }

        /// <summary>
        /// Starts rebinding the chosen row. It hides this menu's labels, moves the row's "Scanning"
        /// child onto this menu's layer and every "Key" descendant to layer 15, blanks the label,
        /// and asks InputListener to capture a new key for that action and device.
        /// </summary>
        void OnScrollerItemSelected(GameObject keyObject)
        {
            if (buttons.Count == 0 && squireButtons.Count == 0)
            {
                return;
            }
            labelPivot.SetActive(false);
            buttonToChange = keyObject;
            Transform ButtonLabel = keyObject.transform.Find("ButtonLabel");
            ButtonLabel buttonComponent = ButtonLabel.GetComponent<ButtonLabel>();
            string actionName = buttonComponent.actionName;
            ButtonLabel.Find("Scanning").gameObject.layer = gameObject.layer;
            foreach (var item in ButtonLabel.Find("Key").GetComponentsInChildren<Transform>(true))
            {
                item.gameObject.layer = 15;
            }
            ButtonLabel.Find("Label").GetComponent<TextMesh>().text = "";
            ButtonLabel.GetComponent<SpriteRenderer>().enabled = false;
            root.GetComponent<MelteLor.InputListener>().changeKey(actionName, buttonComponent.FixedControllerType, IsSquireMenu);
        }

        void OnMenuAnimationEnded()
        {
            if ((transform.Find("Buttons/Scroller") != null))
            {
                transform.Find("Buttons/Scroller").GetComponent<Scroller>().updateSlots();
            }
        }

        void resetToDeafault()
        {
            root.GetComponent<MelteLor.InputListener>().resetToDefault();
            root.SendMessage("setFocus", gameObject);
        }

        void subMenuClosed()
        {
            root.SendMessage("setFocus", gameObject);
        }

        /// <summary>
        /// Ends a rebind without a change: it refreshes all labels under Root, takes focus back and
        /// shows this menu's labels again.
        /// </summary>
        void cancelButtonChange()
        {
            root.BroadcastMessage("OnUpdateButtonLabel");
            root.SendMessage("setFocus", gameObject);
            labelPivot.SetActive(true);
        }

        public void reactivateLabels()
        {
            labelPivot.SetActive(true);
        }

        /// <summary>
        /// Only menus with at least one configured button re-show their labels on this message.
        /// </summary>
        public void OnUpdateButtonLabel()
        {
            if (buttons.Count > 0 || squireButtons.Count > 0)
            {
                reactivateLabels();
            }
        }
    }
}
