/*
 * Drives the game-over screen. On start it asks Root to fade in from black. MenuRetry fades back
 * to black, and when that fade reports it has finished, the music is stopped, the MapScreen bundle
 * is requested and the level loads after a short delay. MenuQuit flags the splash screen to be
 * skipped and restarts through the platform layer.
 */
using UnityEngine;

namespace GUI {
public class GameOver : MonoBehaviour {

	GameObject root;
	float delayToLoadLevel = 0;


	// Use this for initialization
	void Start () {
		root = GameObject.Find("Root");
		root.BroadcastMessage("OnBlackScreenFadeIn", new object[] { 1f, 1f }, SendMessageOptions.DontRequireReceiver);
	}
	
	// Update is called once per frame
	void Update () {
		// The countdown only advances once the level can be loaded, so a slow bundle load holds
		// the switch back.
		if (delayToLoadLevel > 0 && Application.CanStreamedLevelBeLoaded("MapScreen")) {
			delayToLoadLevel -= Time.deltaTime;
			if (delayToLoadLevel <= 0) {
				Application.LoadLevel("MapScreen");
			}
		}
	}
	
	void loadLevelWithMusicFadeOut(float time) {
		root.SendMessage("stopAllMusic", time, SendMessageOptions.DontRequireReceiver);
		// The extra 0.1 seconds lets the music fade-out finish before the level changes.
		delayToLoadLevel = time + 0.1f;
		BundleLoader.instance.loadStageBundle("MapScreen");
	}
	

	void MenuRetry() {
		// The fade-out's finish comes back through OnBlackScreenFadeOutFinish, which starts the
		// load.
		root.BroadcastMessage("OnBlackScreenFadeOut", new object[] { 1f, 0f });
		root.SendMessage("unsetFocus");
	}
	
	void OnBlackScreenFadeOutFinish() {
		loadLevelWithMusicFadeOut(0.3f);
	}
	
	void MenuQuit() {
		MelteLor.GameState.SetBool("SkipSplashScreen", true);
		MelteLor.Platforms.Platform.instance.Restart();
	}
}
}
