using UnityEngine;
using System.Collections.Generic;
using MelteLor;
using MelteLor.Platforms;

namespace GUI
{
	/// <summary>
	/// The pause menu.
	/// </summary>
	public class PauseMenu : MonoBehaviour
	{
		/// <summary>
		/// The confirm menu game object.
		/// </summary>
		public GameObject confirmMenu;

        /// <summary>
        /// The confirm menu for going to a menu when you have low health that says you lose the money
        /// </summary>
        public GameObject confirmMenuLoseMoney;


        /// <summary>
        /// The options menu game object.
        /// </summary>
        public GameObject optionsMenu;
		
		/// <summary>
		/// The howToPlayMenu menu game object.
		/// </summary>
		public GameObject howToPlayMenu;
		
		/// <summary>
		/// The cursor game object.
		/// </summary>
		public GameObject cursor;

        /// <summary>
        /// Flag to know if this is accessed from the map screen
        /// </summary>
        public bool mapPause;
        
        /// <summary>
        /// Flag to know if this is accessed from the shop screen
        /// </summary>
        public bool shopPause;

		/// <summary>
		/// The root game object.
		/// </summary>
		private GameObject root;
		
		/// <summary>
		/// The label pivot.
		/// </summary>
		private GameObject labelPivot;

		/// <summary>
		/// The delay to load level.
		/// </summary>
		float delayToLoadLevel = 0f;

		/// <summary>
		/// The last frame time.
		/// </summary>
		float lastFrameTime = 0f;

        /// <summary>
        /// Ads a flag if to go to tutorial map or normal game when pause is on map
        /// </summary>
        bool specialTutorialMenu = false;
		
		/// <summary>
		/// Awake this instance.
		/// </summary>
		void Awake()
		{
			optionsMenu = (GameObject) Resources.Load("OptionsMenu");
		}
		
		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start()
		{
            root = GameObject.Find("Root");
			transform.parent = root.transform;
			labelPivot = transform.Find("Labels").gameObject;

			root.SendMessage("setAxisToButtonRepeat", true);

			BroadcastMessage("OnUpdateButtonLabel", SendMessageOptions.DontRequireReceiver);
			root.BroadcastMessage("OnPauseMenuOpen", SendMessageOptions.DontRequireReceiver);
		}

		[System.Diagnostics.Conditional("UNITY_SWITCH")]
		void SetupSwitchControllersItem()
		{
			GameObject MenuButtonSwitchControllers = transform.Find("Buttons/Controllers").gameObject;
			MenuButtonSwitchControllers.SetActive(true);
			MenuCursor mCursor = cursor.GetComponent<MenuCursor>();
			mCursor.cursorOptions.Add(MenuButtonSwitchControllers);

			for (int i = 0; i < mCursor.cursorOptions.Count; i++)
			{
				Transform curTransorm = mCursor.cursorOptions[i].transform;
				Vector3 cursorPos = curTransorm.localPosition;
				cursorPos.y = 0.6f - (0.3f * i);
				curTransorm.localPosition = cursorPos;
			}

			Transform firstCursorTransform = mCursor.cursorOptions[0].transform;
			Vector3 firstCursorPos = cursor.transform.position;
			firstCursorPos.y = firstCursorTransform.position.y;
			cursor.transform.position = firstCursorPos;
		}

        /// <summary>
        /// Called from the map screen. 
        /// </summary>
        /// <param name="map">True if it was called from the Map</param>
        /// <param name="shop">True if it was called from the Shop</param>
        public void SetMapAndShopPause(bool map, bool shop)
        {
            mapPause = map;
            shopPause = shop;
            if (mapPause)
            {
                SetBackToMapItemText();
            }
            else
            {
                List<string> listOfLevelsCompleted = new List<string>(MelteLor.GameState.GetStringArray("LevelsBeaten"));
                // if we have already beaten the tutorial, leaving from the pause goes to the map as usual
                if (listOfLevelsCompleted.Contains("TutorialStage"))
                {
                    return;
                }
                specialTutorialMenu = true;
                SetBackToMapItemText();
            }
        }

        /// <summary>
        /// Sets the back to map item text.
        /// </summary>
        private void SetBackToMapItemText()
        {
            TextMesh itemCursorText = cursor.GetComponent<MenuCursor>().cursorOptions[3].GetComponent<TextMesh>();
            Transform backtoMapObject = transform.Find("Buttons/MainMenu");
            if(backtoMapObject == null)
            {
                return;
            }
            TextMesh originalButtonText = backtoMapObject.GetComponent<TextMesh>();
            itemCursorText.text = originalButtonText.text;
        }

		/// <summary>
		/// Update this instance.
		/// </summary>
		void Update()
		{
			if(delayToLoadLevel > 0f)
			{
				if (!mapPause && !specialTutorialMenu)
				{
					if (!Application.CanStreamedLevelBeLoaded("MapScreen"))
					{
						return;
					}
				}
				
				float currFrameTime = Time.realtimeSinceStartup;
				float dT = currFrameTime - lastFrameTime;
				
				delayToLoadLevel -= (dT);
				
				if(delayToLoadLevel <= 0f)
				{
                    if (!mapPause && !specialTutorialMenu)
                    {
                        Application.LoadLevel("MapScreen");
                    }
                    else
                    {
                        GameState.SetBool("SkipSplashScreen", true);
                        Platform.instance.Restart();
                    }
				}
			}
		}
		
		/// <summary>
		/// Starts the delay before loading the next level.
		/// </summary>
		/// <param name="time">delay for loading next stage</param>
		void loadLevelWithMusicFadeOut(float time)
		{
			delayToLoadLevel = time + 0.1f;
			lastFrameTime = Time.realtimeSinceStartup;
			
			//the map screen bundle is only needed when the game is not restarted
		    if (!mapPause && !specialTutorialMenu)
	        {
                BundleLoader.instance.loadStageBundle("MapScreen");
	        }
		}

		/// <summary>
		/// Options the sub menu to close pause menu.
		/// </summary>
		void MenuBack()
		{
			Destroy(this.gameObject);
			root.SendMessage("setFocus", root);
			root.BroadcastMessage("unpause");
		}
		
		/// <summary>
		/// Instantiate the options menu.
		/// </summary>
		void MenuOptions()
		{
			GameObject optMenu = (GameObject)Instantiate(optionsMenu, transform.position, transform.rotation);
			labelPivot.SetActive(false);

			optMenu.transform.parent = root.transform;
			optMenu.transform.localPosition += new Vector3(0f, 0f, -2f);
			optMenu.GetComponent<OptionsMenu>().lastMenu = this.gameObject;
			root.SendMessage("setFocus", optMenu);
		}
		
		/// <summary>
		/// Instantiate the how to Play menu.
		/// </summary>
		void MenuHowToPlay()
		{
			GameObject howToPlayInstance = (GameObject)Instantiate(howToPlayMenu, transform.position, transform.rotation);
			labelPivot.SetActive(false);
			
			howToPlayInstance.transform.parent = root.transform;
			howToPlayInstance.transform.localPosition += new Vector3(0f, 0f, -2f);
			howToPlayInstance.GetComponent<HowToPlay>().lastMenu = this.gameObject;
			root.SendMessage("setFocus", howToPlayInstance);
		}
		
		/// <summary>
		/// Instantiate the exit menu.
		/// </summary>
		void MenuQuit()
		{
            GameObject confirmMenuInstance;
            if (!mapPause && !shopPause)
            {
                if (GryphonKnight.GryphonKnight.instance.HP > (2 * GryphonKnight.GryphonKnight.instance.damageRatio))
                {
                    confirmMenuInstance = (GameObject)Instantiate(confirmMenu, transform.position, transform.rotation);
                }
                else
                {
                    confirmMenuInstance = (GameObject)Instantiate(confirmMenuLoseMoney, transform.position, transform.rotation);
                }
            }
            else
            {
                confirmMenuInstance = (GameObject)Instantiate(confirmMenu, transform.position, transform.rotation);
            }
			confirmMenuInstance.transform.parent = root.transform;
			confirmMenuInstance.transform.localPosition += new Vector3(0f, 0f, -2f);
			confirmMenuInstance.GetComponent<ConfirmMenu>().yesMethod = quit;
			confirmMenuInstance.GetComponent<ConfirmMenu>().noMethod = subMenuClosed;
			root.SendMessage("setFocus", confirmMenuInstance);
		}

        /// <summary>
        /// Instantiate the map menu.
        /// </summary>
        void MenuMap()
        {
            GameObject confirmMenuInstance;
            if(!mapPause && !shopPause)
            {
                if (GryphonKnight.GryphonKnight.instance.HP > (2 * GryphonKnight.GryphonKnight.instance.damageRatio))
                {
                    confirmMenuInstance = (GameObject)Instantiate(confirmMenu, transform.position, transform.rotation);
                }
                else
                {
                    confirmMenuInstance = (GameObject)Instantiate(confirmMenuLoseMoney, transform.position, transform.rotation);
                }
            }else
            {
                confirmMenuInstance = (GameObject)Instantiate(confirmMenu, transform.position, transform.rotation);
            }
            confirmMenuInstance.transform.parent = root.transform;
            confirmMenuInstance.transform.localPosition += new Vector3(0f, 0f, -2f);
            confirmMenuInstance.GetComponent<ConfirmMenu>().yesMethod = backToMenu;
            confirmMenuInstance.GetComponent<ConfirmMenu>().noMethod = subMenuClosed;
            root.SendMessage("setFocus", confirmMenuInstance);
        }

        /// <summary>
        /// Called by the Switch menu subject when the button is selected
        /// </summary>
		void MenuControllers()
		{
		}
		
		/// <summary>
		/// Fired when black screen has finished fade out.
		/// </summary>
		void OnBlackScreenFadeOutFinish()
		{
			loadLevelWithMusicFadeOut(0.3f);
		}

		/// <summary>
		/// Takes the money when the game exits.
		/// </summary>
		void takeMoney()
		{
			if (GryphonKnight.GryphonKnight.instance.HP <= (2 * GryphonKnight.GryphonKnight.instance.damageRatio))
			{
				GryphonKnight.GryphonKnight.instance.deathLoseMoney();
			}else
			{
				GameState.SetInt("permanentMoney", GryphonKnight.GryphonKnight.instance.money);
			}
		}

        /// <summary>
        /// Backs to menu.
        /// </summary>
        void backToMenu()
        {
            if(!mapPause && !shopPause)
            {
                takeMoney();
            }
            subMenuClosed();
            root.SendMessage("unsetFocus");
            root.GetComponent<MelteLor.SFXManager>().fadeOutAllSound();
            root.BroadcastMessage("OnBlackScreenFadeOut", new object[] { 1f, 0f });
        }

		/// <summary>
		/// Exit the game.
		/// </summary>
		void quit()
		{
            if (!mapPause && !shopPause)
            {
                takeMoney();
            }
            root.SendMessage("unsetFocus");
			Application.Quit();
		}
		
		/// <summary>
		/// Method called by a submenu to signal that it has been closed.
		/// </summary>		
		void subMenuClosed()
		{
			root.SendMessage("setFocus", this.gameObject);
		}

		/// <summary>
		/// Reactivates the labels.
		/// </summary>
		public void reactivateLabels()
		{
			labelPivot.SetActive(true);
		}
	}
}
