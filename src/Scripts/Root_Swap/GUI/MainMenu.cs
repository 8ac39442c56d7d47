/*
 * Title-screen controller that publishes resolution and DLC lists to GameState and runs the splash
 * and start sequences with Animator triggers and timers in Update. It opens the profile, options,
 * extras and credits menus and gives them focus; the Menu-prefixed handlers match the names
 * MenuCursor sends. Entering a game is a chain. A black-screen fade-out is broadcast with map or
 * tutorial set and the stage bundle loading. OnBlackScreenFadeOutFinish then starts a music fade
 * and a delay, and Update loads the scene once it can be streamed.
 */
using MelteLor;
using MelteLor.Platforms;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GUI {

    public class MainMenu : MonoBehaviour
    {
        public int version;
        /// <summary>
        /// Passed to the profile menu together with version.
        /// </summary>
        public int minimunSaveVersion;

        public List<Vector2> windowedResolutions;

        public float delayToEnterAnimation;
        public float delayToSpawnProfileMenu;
        public GameObject profileMenu;
        public GameObject optionsMenu;
        public GameObject extrasMenu;
        public GameObject openingSlideShow;
        public GameObject creditsMainMenu;

        public GameObject cursor;

        public float timeToStartFadeOutBeforeProfileMenu;
        

        private GameObject root;
        /// <summary>
        /// map and tutorial choose which scene the pending load opens; map wins if both are set.
        /// </summary>
        private bool map;
        private bool tutorial;
        private bool lastSplash;
        private bool spawnProfile;
        /// <summary>
        /// Lets GameOut fire once per countdown; it is reset when the profile menu spawns.
        /// </summary>
        private bool gameOutOnce = true;

        private float delayToSpawnProfileMenuCounter;
        /// <summary>
        /// Positive while a scene load is pending; set by loadLevelWithMusicFadeOut.
        /// </summary>
        private float delayToLoadLevel;
        private bool showingCredits = false;

        private InputListener _inputListener;

        void Awake()
        {
            root = GameObject.Find("Root");
            _inputListener = root.GetComponent<InputListener>();

            List<string> windowedresolutions = new List<string>();
            foreach(Vector2 res in windowedResolutions)
            {
                // A Vector2 of (1280, 720) becomes "1280x720", the form OptionsMenu splits on 'x'.
                windowedresolutions.Add(res.x + "x" + res.y);
            }
            GameState.SetStringArray("windowedResolutions", windowedresolutions.ToArray());
        }

        void Start()
        {
            GameObject platformAPI = GameObject.Find("PlatformAPI");

            // If no PlatformAPI object exists, one is created with a Steam component; an existing
            // one is only initialised.
            if(platformAPI == null)
            {
                GameObject newPlatformAPI = new GameObject("PlatformAPI");
                newPlatformAPI.AddComponent<Steam>();
            }
            else
            {
                Platform.instance.init();
            }
            // Keeps this joystick button from counting as Cancel.
            _inputListener.ignoreKeyButton("Cancel", "Joystick1Button7");

            delayToSpawnProfileMenuCounter = delayToSpawnProfileMenu;

            List<string> activeDLCs = new List<string>();
            // A DLC counts as active when its asset bundle is found; the published list may be
            // empty.
            if (BundleLoader.instance.getDLCAssetBundle("BackersDLC") != null)
            {
                activeDLCs.Add("BackersDLC");
            }
            if (BundleLoader.instance.getDLCAssetBundle("CollectorsDLC") != null)
            {
                activeDLCs.Add("CollectorsDLC");
            }
            GameState.SetStringArray("ActiveDLCS", activeDLCs.ToArray());
        }

        void OnDestroy()
        {
            _inputListener = null;
        }
        
        void Update()
        {
            // Set by OnLastSplash; after delayToEnterAnimation seconds, the FinishSplash trigger
            // fires once.
            if (lastSplash)
            {
                delayToEnterAnimation -= Time.deltaTime;
                if (delayToEnterAnimation <= 0)
                {
                    GetComponent<Animator>().SetTrigger("FinishSplash");
                    lastSplash = false;
                }
            }

            if (spawnProfile)
            {
                delayToSpawnProfileMenuCounter -= Time.deltaTime;

                // With delayToSpawnProfileMenu at 2 and timeToStartFadeOutBeforeProfileMenu at
                // 0.5, GameOut fires when 0.5 s remain and the profile menu spawns at 0.
                if(delayToSpawnProfileMenuCounter <= timeToStartFadeOutBeforeProfileMenu && gameOutOnce)
                {
                    GetComponent<Animator>().SetTrigger("GameOut");
                    gameOutOnce = false;
                }

                if (delayToSpawnProfileMenuCounter <= 0)
                {
                    spawnProfile = false;
                    gameOutOnce = true;
                    // The counter and flag are restored, so a later MenuStart repeats the same
                    // timing.
                    delayToSpawnProfileMenuCounter = delayToSpawnProfileMenu;
                    spawnProfileMenu();
                }
                

                
            }

            if(delayToLoadLevel > 0)
            {
                // The countdown runs only while either scene can be streamed, so a load still in
                // progress holds it.
                if(Application.CanStreamedLevelBeLoaded("MapScreen") || Application.CanStreamedLevelBeLoaded("TutorialStage"))
                {
                    delayToLoadLevel -= Time.deltaTime;

                    // Loading happens on the frame the counter drops strictly below zero.
                    if (delayToLoadLevel < 0)
                    {
                        if(map)
                        {
                            Application.LoadLevel("MapScreen");

                        }else if(tutorial)
                        {
                            Application.LoadLevel("TutorialStage");
                        }
                        
                    }
                }
            }
            
        }

        private void loadLevelWithMusicFadeOut(float time)
        {
            root.SendMessage("stopAllMusic", time, SendMessageOptions.DontRequireReceiver);
            // Adds 0.1 s after the music fade; with 0.30 the countdown lasts 0.4 s.
            delayToLoadLevel = time + 0.1f;
        }
        
        private void MenuStart()
        {
            // Focus is dropped, so no menu takes input during the start animation and the
            // countdown.
            root.SendMessage("unsetFocus");
            GetComponent<Animator>().SetTrigger("StartGame");
            spawnProfile = true;
        }

        private void spawnProfileMenu()
        {
            // Root is told to repeat axis input as buttons for the submenu; the same call precedes
            // each submenu below.
            root.SendMessage("setAxisToButtonRepeat", true);
            GameObject newMenu = (GameObject)Instantiate(profileMenu, transform.position, transform.rotation);
            newMenu.transform.parent = root.transform;
            newMenu.transform.localPosition += new Vector3(0, 0, -2);
            // The profile menu receives this object to return to and both save version numbers.
            newMenu.GetComponent<SaveSlots>().lastMenu = this.gameObject;
            newMenu.GetComponent<SaveSlots>().version = version;
            newMenu.GetComponent<SaveSlots>().minimunVersion = minimunSaveVersion;
            root.SendMessage("setFocus", newMenu);
        }

        private void continueGame()
        {
            // A save that has beaten TutorialStage goes to MapScreen; any other save starts the
            // opening slideshow.
            List<string> levelsBeaten = new List<string>(GameState.GetStringArray("LevelsBeaten"));

            if (levelsBeaten.Contains("TutorialStage"))
            {
                // The object array carries two float arguments for the fade; the load itself
                // follows once the fade-out finishes.
                root.BroadcastMessage("OnBlackScreenFadeOut", new object[] { 0.5f, 0f }, SendMessageOptions.DontRequireReceiver);
                root.SendMessage("unsetFocus");
                map = true;
                BundleLoader.instance.loadStageBundle("MapScreen");
            }else{
                startNewGame();
            }
            
        }
        private void startNewGame()
        {
            // Placed 3.5 units forward of the menu and given focus directly through the
            // InputListener instead of through Root.
            GameObject newMenu = (GameObject)Instantiate(openingSlideShow, (transform.position + new Vector3(0, 0, -3.5f)), transform.rotation);
            root.GetComponent<SFXManager>().playMusic("Main_Theme_Cutscene", false, true);
            _inputListener.setFocus(newMenu);
            newMenu.GetComponent<SlideShow>().objectToReturn = root;
            newMenu.GetComponent<SlideShow>().startSlideShow();
            
        }
        private void MenuOptions()
        {
            root.SendMessage("setAxisToButtonRepeat", true);
            GameObject newMenu = (GameObject)Instantiate(optionsMenu, transform.position, transform.rotation);
            newMenu.transform.parent = root.transform;
            newMenu.transform.localPosition += new Vector3(0, 0, -2);
            newMenu.GetComponent<OptionsMenu>().lastMenu = this.gameObject;
            root.SendMessage("setFocus", newMenu);
        }
        private void MenuExtra()
        {
            root.SendMessage("setAxisToButtonRepeat", true);
            GameObject newMenu = (GameObject)Instantiate(extrasMenu, transform.position, transform.rotation);
            // The new menu is not parented, so this offset is applied in world space.
            newMenu.transform.localPosition += new Vector3(0, 0, -2);
            newMenu.GetComponent<CostumeMenu>().lastMenu = this.gameObject;
            root.SendMessage("setFocus", newMenu);
        }

        private void MenuCredits()
        {
            root.SendMessage("setAxisToButtonRepeat", true);
            GameObject newMenu = (GameObject)Instantiate(creditsMainMenu, transform.position, transform.rotation);
            newMenu.transform.parent = root.transform;
            // The credits sit 6 units forward and get this object through setLastMenu.
            newMenu.transform.localPosition += new Vector3(0, 0, -6);
            newMenu.transform.Find("TextPivot").GetComponent<ScrollingCredits>().setLastMenu(this.gameObject);
            // While showingCredits is set, a finished fade-out starts no level load and Logo_Glow
            // stays silent.
            showingCredits = true;
            root.BroadcastMessage("OnBlackScreenFadeOut", new object[] { 0.30f, 0f }, SendMessageOptions.DontRequireReceiver);
            root.SendMessage("setFocus", newMenu);
        }
        private void creditsEnded()
        {
            root.BroadcastMessage("OnBlackScreenFadeIn", new object[] { 0.30f, 0f }, SendMessageOptions.DontRequireReceiver);
            showingCredits = false;
        }
        private void MenuQuit()
        {
            Application.Quit();
        }
        /// <summary>
        /// Reached after any broadcast fade-out; only a pending map or tutorial entry, outside the
        /// credits, starts loading.
        /// </summary>
        private void OnBlackScreenFadeOutFinish()
        {
            if (map || tutorial)
            {
                if (!showingCredits)
                {
                    loadLevelWithMusicFadeOut(0.30f);
                }
                
            }
        }
        private void OnSlideShowLastSlideFinish()
        {
            
            // Same fade-and-load chain as continueGame, targeting TutorialStage.
            root.BroadcastMessage("OnBlackScreenFadeOut", new object[] { 0.5f, 0f }, SendMessageOptions.DontRequireReceiver);
            root.SendMessage("unsetFocus");
            tutorial = true;
            BundleLoader.instance.loadStageBundle("TutorialStage");
        }
        private void OnMainMenuEnterAnimationEvent()
        {
            // Re-enables platform input and returns focus to Root.
            Platform.instance.enableInput();
            
            root.SendMessage("setFocus", root);

            if (transform.Find("Cursor").gameObject.activeSelf)
            {
                // Puts the cursor at z 0.95 and keeps its x and y.
                transform.Find("Cursor").position = new Vector3(transform.Find("Cursor").position.x, transform.Find("Cursor").position.y, 0.95f);
            }
        }
        public void OnLastSplash()
        {
            lastSplash = true;
        }
        public void resetMainMenu()
        {
            // Fires the Reset trigger; the Animator's states decide what it restores.
            GetComponent<Animator>().SetTrigger("Reset");
        }
        private void OnLogoGlowSFX()
        {
            if (!showingCredits)
            {
                root.GetComponent<SFXManager>().playSound("Logo_Glow", this.gameObject);
            }
        }
        private void OnLogoRumpfSFX()
        {
            root.GetComponent<SFXManager>().playSound("Logo_Rumpf", this.gameObject);
        }
        private void OnAquilaScreamSFX()
        {
            root.GetComponent<SFXManager>().playSound("Aquila_Scream", this.gameObject);
        }

        private void OnContextX()
        {
            // Forwards this input to the platform as a profile change request.
            Platform.instance.requestProfileChange();
        }
    }
}
