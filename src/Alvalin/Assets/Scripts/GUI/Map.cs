/*
 * Drives a world-map screen whose tokens are linked by up, down, left and right references and are
 * stepped between with input. Confirming a token opens a sub-stage picker or a difficulty menu, or
 * starts the stage at once. Start reads the beaten levels from game state and then either replaces
 * this map with nextMap or sets up token animations, completion marks and an optional story
 * slideshow. Loading is a chain of messages: OnStageChosen starts a fade out,
 * OnBlackScreenFadeOutFinish resets per-run state and fades the music, and Update counts down
 * delayToLoadLevel before loading. The profile view runs through the Exit animation,
 * OnExitingAnimationEnd, and the profile's return to this position.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using GUI;
using Platforms = MelteLor.Platforms;

public class Map : MonoBehaviour 
{
	/// <summary>
	/// Token data set in the inspector; the entry at index 1 is opened first, and tokenDict maps
	/// each token's GameObject back to its entry for neighbour navigation.
	/// </summary>
	public List<Token> mapTokens = new List<Token>();
	/// <summary>
	/// Level names that must all appear in LevelsBeaten, at any difficulty, for Start to replace
	/// this map with nextMap.
	/// </summary>
	public List<string> lvlsCompleteToChangeMap = new List<string>();
	/// <summary>
	/// Names of child token objects that play an Enter animation on first reveal instead of
	/// snapping in with FastIn.
	/// </summary>
	public List<string> tokenEnterList = new List<string>();
	
	public GameObject substageSelector;
	public GameObject difficultySetting;
	public GameObject confirmMenu;
	
	public GameObject nextMap;
	public string checkToPlaySlideShow;
	public GameObject storySlideShow;
	
	private GameObject root;
	private Animator animator;
	private Dictionary<GameObject, Token> tokenDict = new Dictionary<GameObject, Token>();
	/// <summary>
	/// Level name mapped to the difficulty number stored after its colon; TutorialStage has no
	/// suffix and is given 2.
	/// </summary>
	private Dictionary<string, int> levelsBeaten = new Dictionary<string, int>();
	
	bool loadLevel = false;
	string levelToLoad = "";
	
	bool isShowingProfile = false;
	/// <summary>
	/// Seconds left before levelToLoad is loaded; zero or less means no load is pending, which is
	/// why it starts at -1.
	/// </summary>
	float delayToLoadLevel = -1;
	Token currentToken;
	GameObject currentProfile;
	
	void Awake()
	{
        Platforms.Platform.instance.TryUnpause();
        // Each map visit resets extra lives and clears the chosen difficulty, so a fresh pick is
        // made through DifficultySettings.
        MelteLor.GameState.SetInt("ExtraLifes", GryphonKnight.GryphonKnight.STARTING_LIFES);
        MelteLor.GameState.DeleteKey("CurrentDifficulty");
		confirmMenu = (GameObject)Resources.Load("MapPauseMenu");
	}
	
	void Start () 
	{
		root = GameObject.Find("Root");
		root.BroadcastMessage("BCExtraLifeUpdate", GryphonKnight.GryphonKnight.STARTING_LIFES);
		root.BroadcastMessage("OnUpdateButtonLabel", SendMessageOptions.DontRequireReceiver);
		animator = GetComponent<Animator>();
		
		// Entries look like "Name:1", which becomes key Name with value 1. Each level name must be
		// unique because Add is used, and every entry other than TutorialStage needs a colon for
		// the index 1 lookup.
		foreach(string levelAndDifficulty in new List<string>(MelteLor.GameState.GetStringArray("LevelsBeaten")))
		{
			if (levelAndDifficulty == "TutorialStage")
			{
				levelsBeaten.Add(levelAndDifficulty, 2);
			}
			else
			{
				levelsBeaten.Add(levelAndDifficulty.Split (':')[0], int.Parse (levelAndDifficulty.Split (':')[1]));
			}
			
		}
				
		bool allLvlsBeaten = true;
		foreach(string lvl in lvlsCompleteToChangeMap)
		{
			if(!levelsBeaten.ContainsKey(lvl))
			{
				allLvlsBeaten = false;
			}
		}
		
		// With every required level beaten, the next map is spawned at the parent's position under
		// Root and this map's parent is destroyed, so none of the setup below runs.
		if(allLvlsBeaten && nextMap != null)
		{
			GameObject map = GameObject.Instantiate(nextMap, transform.parent.position, transform.rotation) as GameObject;
			map.transform.parent = root.transform;
			GameObject.Destroy(transform.parent.gameObject);
		}
		else
		{	
			
			// The slideshow is skipped for the key NotFirstTimeTutorial and once the flag named by
			// checkToPlaySlideShow is set; OnSlideShowFinish sets that flag.
			if(checkToPlaySlideShow != "NotFirstTimeTutorial" && 
				!MelteLor.GameState.GetBool(checkToPlaySlideShow, false) && 
				storySlideShow != null)
			{
				GameObject slideShow = GameObject.Instantiate(storySlideShow, 
					transform.position + new Vector3(0,0,-4.5f), 
					transform.rotation) as GameObject;
				slideShow.transform.parent = root.transform;
				
				// Input focus moves to the slideshow, and objectToReturn tells it where to hand
				// focus back.
				root.GetComponent<MelteLor.InputListener>().setFocus(slideShow);
				slideShow.GetComponent<SlideShow>().objectToReturn = root;
				
				slideShow.GetComponent<SlideShow>().startSlideShow();
			}
			
			currentToken = mapTokens[1];
			currentToken.openToken();
			
			root.BroadcastMessage("BCSquireUpdate", gameObject);
			
			List<int> tempArtifactList = new List<int>(MelteLor.GameState.GetIntArray("Artifact"));
			foreach(Token token in mapTokens)
			{
				tokenDict.Add(token.thisToken, token);
				// Tokens outside tokenEnterList appear at once with FastIn, and so do all tokens
				// once the slideshow flag is set. The rest wait for the Enter trigger from
				// OnSlideShowFinish or OnBlackScreenFadeInFinish.
				if(!tokenEnterList.Contains(token.thisToken.transform.name))
                {
					token.thisToken.GetComponent<Animator>().SetTrigger("FastIn");  
                }
                else if(MelteLor.GameState.GetBool(checkToPlaySlideShow, false)) 
                {
                    token.thisToken.GetComponent<Animator>().SetTrigger("FastIn");
                }
				
				if(tempArtifactList.Contains(token.artifactIndex))
				{
					if (token.thisToken.transform.Find("MagicalStoneToken") != null)
						token.thisToken.transform.Find("MagicalStoneToken").GetComponent<Animator>().SetBool("On", true);
				}
				
				// The mark shows the lowest difficulty across the token's sub-stages. Sub-stages
				// beaten at 2 and 1 give trigger "1", and any unbeaten sub-stage gives "-1". A
				// token with no sub-stages counts as complete with the Hard value.
				int minCompletionLevel = (int)Difficulty.Hard;
				bool allStageCompleted = true;
				
				foreach(string subStage in token.subStages)
				{
					if(levelsBeaten.ContainsKey(subStage))
					{
						if(levelsBeaten[subStage] < minCompletionLevel)
						{
							minCompletionLevel = levelsBeaten[subStage];
						}
					}
					else
					{
						allStageCompleted = false;
					}						
				}
				
				if(allStageCompleted)
				{
					if (token.thisToken.transform.Find("CompletionToken") != null)
						token.thisToken.transform.Find("CompletionToken").GetComponent<Animator>().SetTrigger(minCompletionLevel.ToString());
				}
				else
				{
					if (token.thisToken.transform.Find("CompletionToken") != null)
						token.thisToken.transform.Find("CompletionToken").GetComponent<Animator>().SetTrigger("-1");
				}
				
			}
			
			root.BroadcastMessage("OnBlackScreenFadeIn", new object[]{1.0f, 1.0f}, SendMessageOptions.DontRequireReceiver);
			
			// Saves after setup, so the lives and difficulty reset from Awake are written too.
			SaveSlots.save();
		}
	}	
	
	void Update()
	{
		// A closed profile is removed once it is exactly back at this map's position, and the map
		// then plays its Enter animation.
		if(!isShowingProfile && currentProfile != null && currentProfile.transform.position == transform.position)
		{
			GameObject.Destroy(currentProfile);
			animator.SetTrigger("Enter");
		}
		
		if(delayToLoadLevel > 0)
		{
			// The countdown only advances once the scene can be loaded, or at any time in the
			// editor, so the delay starts counting only when the scene is available.
			if(Application.CanStreamedLevelBeLoaded(levelToLoad) || Application.isEditor)
			{
				delayToLoadLevel -= Time.deltaTime;
				if(delayToLoadLevel < 0)
				{
                    // A stage name starting with MainScreen restarts through the platform layer
                    // instead of loading a scene.
                    if (levelToLoad.StartsWith("MainScreen"))
                    { 
						MelteLor.Platforms.Platform.instance.Restart();
                    }
                    else
                    {
                        Application.LoadLevel(levelToLoad);
                    }
					
				}
			}
		}
	}
	
	void loadLevelWithMusicFadeOut(float time)
	{
		root.SendMessage("stopAllMusic", time, SendMessageOptions.DontRequireReceiver);
		// The extra 0.1 s lets the music fade end before the load; with the 0.3 s used here, the
		// load comes about 0.4 s later.
		delayToLoadLevel = time + 0.1f;
	}
	
	/// <summary>
	/// Called directly or through DifficultySettings' broadcast; it only records the stage and
	/// starts the fade, and the load follows in OnBlackScreenFadeOutFinish.
	/// </summary>
	void OnStageChosen(string stage)
	{
		root.GetComponent<MelteLor.SFXManager>().playSound("GUI_EnterGame", gameObject);
		root.BroadcastMessage("OnBlackScreenFadeOut", new object[]{0.5f, 0.0f}, SendMessageOptions.DontRequireReceiver);
		root.SendMessage("unsetFocus");
		loadLevel = true;
		levelToLoad = stage;
	}
	
	void OnUp()
	{
		goToToken(currentToken.up);
	}
	
	void OnDown()		
	{
		goToToken(currentToken.down);
	}
	
	void OnLeft()		
	{
		goToToken(currentToken.left);
	}
	
	void OnRight()
	{
		goToToken(currentToken.right);
	}
	
	void OnConfirm()
	{
		root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("GUI_Selection", gameObject);
		// A token without a loadStage is logged and nothing opens.
		if(currentToken.loadStage == "")
		{
			Debug.LogErrorFormat("Selected token with empty load stage: {0}", currentToken.thisToken.name);
			return;
		}

		// The sub-stage picker appears only for tokens with more than one sub-stage whose
		// loadStage is already beaten. Otherwise a token with any sub-stages opens the difficulty
		// menu for loadStage, and a token with none starts loadStage at once.
		if(currentToken.subStages.Count > 1 && levelsBeaten.ContainsKey(currentToken.loadStage))
		{
			GameObject subStageSelect = GameObject.Instantiate(substageSelector, 
				new Vector3(0, 0, -3.0f),
				transform.rotation) as GameObject;
			SubStageSelect subStageSelectScript = subStageSelect.GetComponent<SubStageSelect>();
			subStageSelectScript.subStages = currentToken.subStages;
			subStageSelectScript.images = currentToken.subStagesImages;
			root.SendMessage("setFocus", subStageSelect);	
		}
		else if(currentToken.subStages.Count > 0)
		{
			GameObject difficultySet = GameObject.Instantiate(difficultySetting, 
				new Vector3(0, 0, -3.0f),
				transform.rotation) as GameObject;
			
			// Passing this map gives the difficulty menu the object to refocus on cancel.
			difficultySet.GetComponentInChildren<DifficultySettings>().setSubStage(currentToken.loadStage, gameObject);
			root.SendMessage("setFocus", difficultySet);	
		}
		else
		{
			OnStageChosen(currentToken.loadStage);
		}			
	}
	
	/// <summary>
	/// Y toggles the profile. Opening unsets focus and plays this map's Exit animation, whose end
	/// event spawns the profile. Closing plays the profile's Exit animation, and Update finishes
	/// the close once the profile is back in place.
	/// </summary>
	void OnContextY()
	{
		if(currentToken.profile != null && !isShowingProfile)
		{
			root.SendMessage("unsetFocus");
			animator.SetTrigger("Exit");
			root.GetComponent<MelteLor.SFXManager>().playSound("Open_Profile", gameObject);
		}
		else if(isShowingProfile)
		{
			isShowingProfile = false;
			root.SendMessage("unsetFocus");
			currentProfile.GetComponent<Animator>().SetTrigger("Exit");
			root.GetComponent<MelteLor.SFXManager>().playSound("Close_Profile", gameObject);
		}
	}

	void OnCancel()
	{
		// confirmMenu is loaded from Resources in Awake, so that prefab is used here whatever the
		// inspector held.
		GameObject confirmMenuObj = GameObject.Instantiate(confirmMenu, transform.position, transform.rotation) as GameObject;
		confirmMenuObj.transform.localPosition = new Vector3(0, 0, -3.0f);
		root.SendMessage("setFocus", confirmMenuObj);

        confirmMenuObj.GetComponent<PauseMenu>().SetMapAndShopPause(true, false);
	}
	
	void OnExitingAnimationEnd()
	{
		isShowingProfile = true;
		root.SendMessage("setFocus", gameObject);
		
		currentProfile = GameObject.Instantiate(currentToken.profile, 
			transform.position, 
			transform.rotation) as GameObject;
		currentProfile.transform.parent = root.transform;
	}
	
	void OnEnteringAnimationEnd()
	{
		root.SendMessage("setFocus", gameObject);
	}
	
	void OnBlackScreenFadeInFinish()
	{
		if(!MelteLor.GameState.GetBool("NotFirstTimeTutorial", false))
		{
			foreach(string token in tokenEnterList)
			{
				transform.Find(token).GetComponent<Animator>().SetTrigger("Enter");
			}
			root.GetComponent<MelteLor.SFXManager>().playSound("New_Region", gameObject);
			MelteLor.GameState.SetBool("NotFirstTimeTutorial", true);
		}
	}
	
	/// <summary>
	/// With a stage chosen, per-run values such as checkpoint and weapons are reset before loading
	/// it. Otherwise, as on the quit path, the main screen's stage name comes from the platform.
	/// </summary>
	void OnBlackScreenFadeOutFinish()
	{
		if(loadLevel)
		{
			root.BroadcastMessage("OnShowLoading");
			MelteLor.GameState.SetInt("checkpoint", 0);
			MelteLor.GameState.DeleteKey ("StageParameters");
			MelteLor.GameState.SetInt ("currentWeaponIndex", 0);
			MelteLor.GameState.SetIntArray ("ownedWeapons", new int[0]{});
			MelteLor.GameState.SetBool ("IsHit", false);
			loadLevelWithMusicFadeOut(0.3f);
		}
		else
		{
			levelToLoad = MelteLor.Platforms.Platform.instance.stages["MainScreen"];
			loadLevelWithMusicFadeOut(0.3f);
		}
		
		// Outside the editor, the stage bundle is requested here, and Update waits until the scene
		// can be loaded.
		if (!Application.isEditor)
		{
			BundleLoader.instance.loadStageBundle(levelToLoad);
		}
	}
	
	/// <summary>
	/// Runs only when the checked file exists. It marks every required level as beaten at
	/// difficulty 0 and reloads the map screen.
	/// </summary>
	void OnBeatStages()
	{
		if(File.Exists("C:/PinkBow"))
		{
			HashSet<string> levelsBeaten = new HashSet<string>(MelteLor.GameState.GetStringArray("LevelsBeaten"));
			levelsBeaten.UnionWith(lvlsCompleteToChangeMap);
			
			List<string> levelsBeatenWithDifficulty = new List<string>();
			foreach(string lvlBeat in levelsBeaten)
			{
				 levelsBeatenWithDifficulty.Add(lvlBeat + ":0");
			}
			root.SendMessage("unsetFocus");
			Application.LoadLevel("MapScreen");
			MelteLor.GameState.SetStringArray("LevelsBeaten", levelsBeatenWithDifficulty.ToArray());
		}
	}
	
	void OnAwardAllWeapons()
	{
		if(File.Exists("C:/PinkBow"))
		{
			// Same file check as OnBeatStages; stores weapon indices 0 to 7.
			List<int> tempWeapons = new List<int>(){0, 1, 2, 3, 4, 5, 6, 7};
			MelteLor.GameState.SetIntArray("Weapon", tempWeapons.ToArray());
		}
	}
	
	void OnAwardAllEquipment()
	{
		if(File.Exists("C:/PinkBow"))
		{
			// Fills the Weapon, Artifact, Squire and Consumable arrays with consecutive indices
			// from 0.
			List<int> tempWeapons = new List<int>(){0, 1, 2, 3, 4, 5, 6, 7};
			MelteLor.GameState.SetIntArray("Weapon", tempWeapons.ToArray());
			List<int> tempArtifact = new List<int>(){0, 1, 2, 3, 4, 5};
			MelteLor.GameState.SetIntArray("Artifact", tempArtifact.ToArray());
			List<int> tempSquire = new List<int>(){0, 1, 2, 3, 4, 5, 6};
			MelteLor.GameState.SetIntArray("Squire", tempSquire.ToArray());
			List<int> tempConsumable = new List<int>(){0, 1, 2, 3, 4, 5, 6, 7};
			MelteLor.GameState.SetIntArray("Consumable", tempConsumable.ToArray());
		}
	}
		
	void goToToken(GameObject nextToken)
	{
		// A neighbour is null at map edges, and movement is blocked while a profile is shown. A
		// non-null target must be the thisToken of some entry in mapTokens, or the dictionary
		// lookup throws.
		if(nextToken != null && !isShowingProfile)
		{
			root.GetComponent<MelteLor.SFXManager>().playSound("Select_Region", gameObject);
			currentToken.closeToken();
			tokenDict[nextToken].openToken();
			currentToken = tokenDict[nextToken];
			// The profile button labels show only for tokens that have a profile.
			if(currentToken.profile == null)
			{
				transform.parent.Find("Labels/ButtonLabelProfile").gameObject.SetActive(false);
				transform.parent.Find("Labels/LabelProfile").gameObject.SetActive(false);
			}
			else
			{
				transform.parent.Find("Labels/LabelProfile").gameObject.SetActive(true);
				GameObject buttonLabelProfile = transform.parent.Find("Labels/ButtonLabelProfile").gameObject;
				buttonLabelProfile.SetActive(true);
				buttonLabelProfile.SendMessage("OnUpdateButtonLabel", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	void quit()
	{
		root.SendMessage("unsetFocus");
        root.BroadcastMessage("OnBlackScreenFadeOut", new object[]{1.0f, 0.0f});
	}

	void subMenuClosed()
	{
		root.SendMessage("setFocus", root);
	}	

	void unpause()
	{
	}
	
	void OnSlideShowFinish()
	{
		// Only the first finish plays the Enter animations and sound, because the flag is set
		// right after.
		if(!MelteLor.GameState.GetBool(checkToPlaySlideShow, false))
		{
			foreach(string token in tokenEnterList)
			{
				transform.Find(token).GetComponent<Animator>().SetTrigger("Enter");
			}
			MelteLor.GameState.SetBool(checkToPlaySlideShow, true);
			root.GetComponent<MelteLor.SFXManager>().playSound("New_Region", gameObject);
		}
	}
	
	[Serializable]
	public class Token
	{
		public GameObject thisToken;
		public GameObject up;
		public GameObject down;
		public GameObject left;
		public GameObject right;
		public GameObject profile;
		public string loadStage;
		public List<string> subStages;
		public List<Sprite> subStagesImages;
		public int artifactIndex;
		
		/// <summary>
		/// Holds the highlight position saved by openToken; closeToken reuses it with only z
		/// changed, so it expects openToken to have run first.
		/// </summary>
		Vector3 tempPosition;
		
		public void openToken()
		{
			if(thisToken.GetComponent<Animator>() != null)
			{
				thisToken.GetComponent<Animator>().SetTrigger("Open");
			}
			tempPosition = thisToken.transform.Find("Highlight").position;
			// A z of -0.1 brings the highlight to the front, and closeToken sends it back to z 1.
			tempPosition.z = -0.1f;
			thisToken.transform.Find("Highlight").position = tempPosition;
		}
		
		public void closeToken()
		{
			if(thisToken.GetComponent<Animator>() != null)
			{
				thisToken.GetComponent<Animator>().SetTrigger("Close");
			}
			tempPosition.z = 1;
			thisToken.transform.Find("Highlight").position = tempPosition;
		}
	}
}
