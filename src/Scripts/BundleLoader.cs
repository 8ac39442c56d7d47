using UnityEngine;

// Stage scenes and DLC come in asset bundles. Every scene is built into the game, and no DLC bundle is installed.
public class BundleLoader : MonoBehaviour {

	public static BundleLoader instance;

	private void Awake() {
		instance = this;
	}

	// The callers then wait for Application.CanStreamedLevelBeLoaded(scene) and load it: a built-in scene needs nothing more.
	public void loadStageBundle(string scene) {
	}

	public AssetBundle getDLCAssetBundle(string id) {
		return null;
	}
}
