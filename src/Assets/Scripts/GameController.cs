/*
 * Sits on Root and drives a stage's flow through Unity messages. It starts running on
 * OnBCPlayerReady, pauses into instantiated menus, and uses the black screen's fade-out callback
 * to sequence death, game over and stage end. levelToLoad and gameOver are the shared state: death
 * sets levelToLoad to the current stage, OnGameOver clears it, and endStage sets the next scene.
 * So each fade-out either shows the game-over menu or starts a load, which Update holds until the
 * scene can be streamed and a short delay has passed.
 */
using UnityEngine;
using System.Collections.Generic;
using MelteLor;
using MelteLor.Platforms;
using GUI;

public class GameController : MonoBehaviour {

	public MainCameraBahavior mainCamera;
	public GameObject inventoryMenu;

	private GameObject pauseMenu;
	private int startingMoney;
	private bool gameOver;
	private string levelToLoad;
	private float delayToLoadLevel;

	public bool GameRunning { get; private set; }
	public GameObject CurrentMenuInstance { get; private set; }

	void Awake() {
		Time.timeScale = 1;
		// Loads the PauseMenu resource, which StageScene registers.
		pauseMenu = (GameObject)Resources.Load("PauseMenu");
	}

	void Start() {
		// Baseline for the gold leaderboard, which records money won during this stage.
		startingMoney = GameState.GetInt("permanentMoney");
		BroadcastMessage("OnBlackScreenFadeIn", new object[]{ 1f, 1f }, SendMessageOptions.DontRequireReceiver);
	}

	void Update() {
		// The countdown does not advance until the scene can be streamed, so the load waits for
		// the bundle as well as the delay.
		if (delayToLoadLevel > 0 && Application.CanStreamedLevelBeLoaded(levelToLoad)) {
			delayToLoadLevel -= Time.deltaTime;
			if (delayToLoadLevel <= 0) {
				Application.LoadLevel(levelToLoad);
			}
		}
	}

	void OnBCPlayerReady() {
		GameRunning = true;
		SendMessage("setFocus", gameObject);
		BroadcastMessage("OnStartGame", SendMessageOptions.DontRequireReceiver);
	}

	public void OnStartButton() {
		if (!GameRunning) {
			return;
		}
		openMenu(pauseMenu);
		CurrentMenuInstance.transform.localPosition = new Vector3(0f, 0f, -3f);
		CurrentMenuInstance.GetComponent<PauseMenu>().SetMapAndShopPause(false, false);
	}

	void OnSelectButton() {
		if (!GameRunning) {
			return;
		}
		openMenu(inventoryMenu);
	}

	void OnPopUp(GameObject popUpMenu) {
		openMenu(popUpMenu);
		CurrentMenuInstance.transform.position -= new Vector3(0f, 0f, 8.5f);
	}

	void openMenu(GameObject menu) {
		// Clearing GameRunning keeps Start and Select from opening a second menu over this one.
		GameRunning = false;
		Platform.instance.TryPause();
		CurrentMenuInstance = Instantiate(menu, transform.position, transform.rotation);
		// under Root, so that Root's broadcasts (OnItemChosen, the lore slideshow's OnSlideShowFinish) reach it
		CurrentMenuInstance.transform.parent = transform;
		SendMessage("setFocus", CurrentMenuInstance);
	}

	void unpause() {
		Platform.instance.TryUnpause();
		CurrentMenuInstance = null;
		GameRunning = true;
		SendMessage("setFocus", gameObject);
	}

	void BCPlayerDeath() {
		GameRunning = false;
		// After the fade-out the same stage reloads, unless OnGameOver has cleared levelToLoad
		// first.
		levelToLoad = Application.loadedLevelName;
	}

	void OnGameOver() {
		gameOver = true;
		levelToLoad = null;
	}

	void OnBlackScreenFadeOutFinish() {
		if (gameOver) {
			gameOver = false;
			// after this broadcast, or the screen would take the death fade-out for its own
			Invoke("showGameOver", 0f);
		} else if (levelToLoad != null) {
			loadLevelWithMusicFadeOut(0.3f);
		}
	}

	void showGameOver() {
		Time.timeScale = 1;
		CurrentMenuInstance = transform.Find("GameOver").gameObject;
		CurrentMenuInstance.SetActive(true);
		SendMessage("setFocus", CurrentMenuInstance);
	}

	void loadLevelWithMusicFadeOut(float time) {
		SendMessage("stopAllMusic", time, SendMessageOptions.DontRequireReceiver);
		// For a 0.3 s music fade, the load comes 0.4 s later.
		delayToLoadLevel = time + 0.1f;
		BundleLoader.instance.loadStageBundle(levelToLoad);
	}

	// a node exit that sends the camera nowhere is the end of a stage without a boss
	void OnBCExitNode(NodeExit exit) {
		if (exit.speedx == 0 && exit.speedy == 0) {
			endStage();
		}
	}

	// called by the stage's closing cutscene
	public void endStage() {
		endStage("MapScreen");
	}

	public void endStage(string nextScene) {
		GameRunning = false;
		string stage = Application.loadedLevelName;
		int money = GryphonKnight.GryphonKnight.instance.money;

		if (stage == "TutorialStage") {
			List<string> levelsBeaten = new List<string>(GameState.GetStringArray("LevelsBeaten"));
			if (!levelsBeaten.Contains(stage)) {
				levelsBeaten.Add(stage);
				GameState.SetStringArray("LevelsBeaten", levelsBeaten.ToArray());
			}
		} else {
			// Forest stages keep the highest difficulty beaten, while the tutorial is stored as a
			// bare name so it is never parsed as a "stage:value" entry.
			recordBest("LevelsBeaten", stage, GameState.GetInt("CurrentDifficulty"), false);
		}
		recordBest("LeaderboardGold", stage, money - startingMoney, false);
		recordBest("LeaderboardTime", stage, Mathf.RoundToInt(Time.timeSinceLevelLoad), true);
		GameState.SetInt("permanentMoney", money);
		SaveSlots.save();

		BroadcastMessage("BCStageBeaten");
		SendMessage("unsetFocus");
		BroadcastMessage("OnBlackScreenFadeOut", new object[]{ 1f, 0f });
		// Set last, so the load starts only when the fade-out above reports it has finished.
		levelToLoad = nextScene;
	}

	// keeps one "stage:value" entry per stage, the best value
	void recordBest(string key, string stage, int value, bool lowerIsBetter) {
		List<string> entries = new List<string>(GameState.GetStringArray(key));
		// Entries are matched on the part before the colon.
		int index = entries.FindIndex(entry => entry.Split(':')[0] == stage);
		if (index < 0) {
			entries.Add(stage + ":" + value);
		} else {
			int best = int.Parse(entries[index].Split(':')[1]);
			// Example: a time of 95 against a stored 120 replaces it, since lower is better, while
			// gold of 40 against a stored 60 keeps 60.
			if (lowerIsBetter ? value < best : value > best) {
				entries[index] = stage + ":" + value;
			}
		}
		GameState.SetStringArray(key, entries.ToArray());
	}
}
