/*
 * Options screen that keeps the video resolution and the windowed setting in GameState and applies
 * them on exit. Each setting has an "Original" copy that serves as the rollback point. When
 * MenuBack finds the resolution changed, applyResolution sets the new one and opens a confirm
 * menu: its yes callback keeps the resolution and its no callback restores the originals. Focus
 * returns to lastMenu through Root's setFocus. MenuBack's unchanged branch and both confirm
 * callbacks destroy this menu.
 */
using MelteLor;
using System;
using UnityEngine;

namespace GUI
{
    public class OptionsMenu : MonoBehaviour {

        private GameObject root;
        private GameObject labelPivot;

        public GameObject controlsMenu;
        public GameObject confirmResolutionMenu;

        public GameObject lastMenu;

        private void Start()
        {
            root = GameObject.Find("Root");
            labelPivot = transform.Find("Labels").gameObject;
            // Registers both keys as permanent before the labels are refreshed from them.
            GameState.AddPermanentKeys(new string[] { "video_resolution", "windowed" }, new GameState.KeyType[] { GameState.KeyType.STRING, GameState.KeyType.STRING });
            BroadcastMessage("OnUpdateButtonLabel", SendMessageOptions.DontRequireReceiver);
            // The current screen size, e.g. "1920x1080", becomes both the working and the original
            // value, so MenuBack sees a change only if another resolution is picked.
            GameState.SetString("video_resolution", Screen.width + "x" + Screen.height);
            GameState.SetString("video_resolutionOriginal", GameState.GetString("video_resolution"));
        }
	
        private void MenuBack()
        {
            // Saved first, so the chosen values persist even before the resolution is confirmed.
            GameState.Save();
            root.SendMessage("setFocus", lastMenu);
            root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("GUI_Save", root);
            lastMenu.SendMessage("reactivateLabels", SendMessageOptions.DontRequireReceiver);
            if(GameState.GetString("video_resolution") != GameState.GetString("video_resolutionOriginal"))
            {
                applyResolution();
            }else{
                // "No" means fullscreen; a change to windowed alone is applied at once, without
                // confirmation.
                Screen.fullScreen = GameState.GetString("windowed") == "No";
                GameState.SetString("windowedOriginal", GameState.GetString("windowed"));
                Destroy(this.gameObject);
            }
        }

        private void MenuControls()
        {
            // The options labels are hidden while the controls menu is open; that menu gets this
            // object as lastMenu, to which reactivateLabels can be sent.
            GameObject newMenu = (GameObject)Instantiate(controlsMenu, transform.position, transform.rotation);
            labelPivot.SetActive(false);
            newMenu.transform.parent = root.transform;
            newMenu.transform.localPosition += new Vector3(0, 0, -2);
            newMenu.GetComponent<ControlsMenu>().lastMenu = this.gameObject;
            root.SendMessage("setFocus", newMenu);
        }

        private void applyResolution()
        {
            // "1280x720" splits into "1280" and "720"; a value without exactly this form makes the
            // indexing or int.Parse throw.
            string[] dim = GameState.GetString("video_resolution").Split('x');
            Screen.SetResolution(int.Parse(dim[0]), int.Parse(dim[1]), GameState.GetString("windowed") == "No");
            GameObject newMenu = (GameObject)Instantiate(confirmResolutionMenu, transform.position, transform.rotation);
            newMenu.transform.parent = root.transform;
            newMenu.transform.localPosition += new Vector3(0, 0, -2);
            // The confirm menu calls back into this object, so this menu stays alive until one of
            // the callbacks destroys it.
            newMenu.GetComponent<ConfirmMenu>().noMethod = new ConfirmMenu.Method(restoreResolution);
            newMenu.GetComponent<ConfirmMenu>().yesMethod = new ConfirmMenu.Method(saveResolution);
            root.SendMessage("setFocus", newMenu);
        }


        private void saveResolution()
        {
            GameState.SetString("video_resolutionOriginal", GameState.GetString("video_resolution"));
            root.SendMessage("setFocus", lastMenu);
            lastMenu.SendMessage("reactivateLabels", SendMessageOptions.DontRequireReceiver);
            GameState.SetString("windowedOriginal", GameState.GetString("windowed"));
            Destroy(this.gameObject);
        }

        /// <summary>
        /// Puts the originals back into the working keys and onto the screen, then saves, because
        /// MenuBack already saved the rejected values.
        /// </summary>
        private void restoreResolution()
        {
            GameState.SetString("video_resolution", GameState.GetString("video_resolutionOriginal"));
            GameState.SetString("windowed", GameState.GetString("windowedOriginal"));
            string[] dim = GameState.GetString("video_resolutionOriginal").Split('x');
            Screen.SetResolution(int.Parse(dim[0]), int.Parse(dim[1]), GameState.GetString("windowed") == "No");
            root.SendMessage("setFocus", lastMenu);
            lastMenu.SendMessage("reactivateLabels", SendMessageOptions.DontRequireReceiver);
            GameState.Save();
            Destroy(this.gameObject);
        }

        public void reactivateLabels()
        {
            labelPivot.SetActive(true);
        }

    }
}
