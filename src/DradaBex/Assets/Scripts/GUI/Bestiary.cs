/*
 * Runs the bestiary screen: a menu Scroller lists lore categories, and picking one instantiates
 * that category's lore objects and fades the screen out. When the fade-out finishes, the menu is
 * swapped for a second Scroller showing those lores, which move onto this object's layer before
 * the screen fades back in. Cancelling fades out again and destroys the lores, so the next
 * finished fade-out restores the menu. A fade-out that finishes with the menu already shown starts
 * loading the map screen.
 */
using UnityEngine;
using System.Collections.Generic;
using GUI;
using MelteLor;

public class Bestiary : MonoBehaviour
{
	[System.Serializable]
	public class LoreList
	{
		public GameObject title;
		public List<GameObject> lores;
	}

	public List<LoreList> loreList;
	public bool revealAll = false;
	public GameObject pauseMenu;

	GameObject root;
	GameObject scroller;
	GameObject menu;
	float delayToLoadLevel = 0;
	/// <summary>
	/// Maps each category's title object to its lore prefabs; Start fills it from loreList, and a
	/// repeated title makes Dictionary.Add throw.
	/// </summary>
	Dictionary<GameObject, List<GameObject>> lores = new Dictionary<GameObject, List<GameObject>>();
	List<GameObject> showingLore;
	GameObject loreTitle;
	GameObject upArrow;
	GameObject downArrow;

	void Awake()
	{
		// Time.timeScale carries over between scenes, so it is set back to normal speed here.
		Time.timeScale = 1;
		pauseMenu = (GameObject)Resources.Load ("BestiaryPauseMenu");
	}

	void Start()
	{
		root = GameObject.Find("Root");
		root.BroadcastMessage("OnBlackScreenFadeIn", new object[2] { 1f, 1f}, SendMessageOptions.DontRequireReceiver);
		scroller = transform.Find("Scroller").gameObject;
		menu = transform.Find("Menu").gameObject;
		upArrow = transform.Find("UpArrow").gameObject;
		downArrow = transform.Find("DownArrow").gameObject;

		root.GetComponent<InputListener>().ignoreKeyButton("Start", "Return");

		foreach (LoreList item in loreList) {
			lores.Add(item.title, item.lores);
		}
		menu.GetComponent<Scroller>().initialize();
	}

	void Update()
	{
		// The countdown advances only once the map scene can be loaded, so with a 0.3 fade the
		// load comes at least 0.4 s after the call.
		if (delayToLoadLevel > 0f && Application.CanStreamedLevelBeLoaded("MapScreen"))
		{
			delayToLoadLevel -= Time.deltaTime;
			if (delayToLoadLevel <= 0f) {
				Application.LoadLevel("MapScreen");
			}
		}
		// Arrows show only while the lore scroller is active and has items out of view.
		upArrow.SetActive(scroller.active && scroller.GetComponent<Scroller>().hidingItemsAbove);
		downArrow.SetActive(scroller.active && scroller.GetComponent<Scroller>().hidingItemsBelow);
	}

	void loadLevelWithMusicFadeOut(float time)
	{
		root.SendMessage("stopAllMusic", time, SendMessageOptions.DontRequireReceiver);
		delayToLoadLevel = time + 0.1f;
        BundleLoader.instance.loadStageBundle("MapScreen");
	}

	// The menu's scroller lists the loreList entries in order; choosing one shows its lores
	void OnScrollerItemSelected(GameObject item)
	{
		int index = menu.GetComponent<Scroller>().items.IndexOf(item);
		if (index >= 0) OnShowLore(loreList[index].title);
	}

	void OnShowLore(GameObject loreTitle)
	{
		showingLore = new List<GameObject>();
		this.loreTitle = loreTitle;
		foreach (GameObject loreItem in lores[loreTitle]) 
		{
			GameObject lore = (GameObject)Instantiate(loreItem, transform.position, transform.rotation);
			foreach(Transform loreT in lore.GetComponentsInChildren<Transform>(true))
			{
				// Layer 15 holds the new lores until the fade-out ends, when
				// OnBlackScreenFadeOutFinish moves them to this object's layer.
				loreT.gameObject.layer = 15;
			}
			showingLore.Add(lore);
		}
		root.BroadcastMessage("OnBlackScreenFadeOut", new object[2] { .5f, 0f});
	}

	void OnStartButton()
	{
		GameObject pauseMenu = (GameObject) Instantiate(this.pauseMenu, transform.position, transform.rotation);
		// The pause menu sits at z -3, and the labels stay hidden until unpause shows them.
		pauseMenu.transform.localPosition = new Vector3(0, 0, -3);
		transform.Find("Labels").gameObject.SetActive(false);
		root.SendMessage("setFocus", pauseMenu);
		pauseMenu.GetComponent<GUI.PauseMenu>().SetMapAndShopPause(false, true);
	}

	void unpause()
	{
		transform.Find("Labels").gameObject.SetActive(true);
	}

	void OnBlackScreenFadeOutFinish()
	{
		if (showingLore != null) {
			menu.SetActive(false);
			root.BroadcastMessage("OnUpdateButtonLabel", SendMessageOptions.DontRequireReceiver);
			scroller.GetComponent<Scroller>().items = showingLore;
			scroller.SetActive(true);
			// AudioSources under the scroller are destroyed as it is shown.
			foreach(AudioSource aSource in scroller.GetComponentsInChildren<AudioSource>())
			{
				Destroy(aSource);
			}
			loreTitle.SetActive(true);
			foreach (GameObject item in showingLore) {
				foreach(Transform itemT in item.GetComponentsInChildren<Transform>(true))
				{
					itemT.gameObject.layer = gameObject.layer;
				}
			}
			scroller.GetComponent<Scroller>().initialize();
			root.BroadcastMessage("OnBlackScreenFadeIn", new object[2] { .5f, 0f});
		} else {
			if (!menu.active) {
				menu.SetActive(true);
				foreach(AudioSource aSource in menu.GetComponentsInChildren<AudioSource>())
				{
					Destroy(aSource);
				}
				scroller.SetActive(false);
				loreTitle.SetActive(false);
				root.BroadcastMessage("OnBlackScreenFadeIn", new object[2] { .5f, 0f});
			} else {
				root.BroadcastMessage("OnShowLoading");
				loadLevelWithMusicFadeOut(0.3f);
			}
		}
	}

	void OnCancel()
	{
		if (showingLore != null) {
			root.BroadcastMessage("OnBlackScreenFadeOut", new object[2] { .5f, 0f});
			foreach (GameObject lore in showingLore) {
				// Destruction waits 0.5 s, the length of the fade-out, and clearing showingLore
				// makes the finished fade-out return to the menu.
				Destroy(lore, .5f);
			}
			showingLore = null;
		}
	}

	void OnGodMode()
	{
		// revealAll is set only if a fixed local file exists; nothing else in this class changes
		// it.
		if (System.IO.File.Exists("C:/PinkBow"))
		{
			revealAll = true;
		}
	}

	void OnSlideShowFinish()
	{
		// Re-registers the Start and Return ignore after a slide show ends, as Start does on load.
		root.GetComponent<InputListener>().ignoreKeyButton("Start", "Return");
	}
}
