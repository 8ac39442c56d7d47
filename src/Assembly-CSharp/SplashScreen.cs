/*
 * Runs the opening splash screens in list order, then hands control to the main menu with its
 * theme music. Start either plays the first splash or, when the SkipSplashScreen flag is set,
 * moves every splash to z = 10, opens the menu at once and clears the flag. Each splash fades in
 * and is held for timeOnScreen seconds. Update then broadcasts a fade-out, and the resulting
 * finish message moves that splash aside and advances screenCounter to the next splash or, after
 * the last one, to the menu.
 */
using System;
using System.Collections.Generic;
using MelteLor;
using GUI;
using UnityEngine;

public class SplashScreen : MonoBehaviour
{
	private GameObject root;

	private float timeOnScreenCounter;

	private int screenCounter;

	private bool hasSkipped;

	private void Start()
	{
		Time.timeScale = 1f;
		this.root = GameObject.Find("Root");
		base.SendMessage("unsetFocus");
		if (GameState.GetBool("SkipSplashScreen"))
		{
			this.hasSkipped = true;
			this.skipSplashScreen();
		}
		else
		{
			this.playSplashScreen();
		}
	}

	private void Update()
	{
		if (this.timeOnScreenCounter > 0f)
		{
			this.timeOnScreenCounter -= Time.deltaTime;
			// Fires once per splash: after crossing zero the counter stays negative, so the
			// countdown stops. For example, 0.01 minus a 0.02 frame gives -0.01.
			if (this.timeOnScreenCounter < 0f)
			{
				base.BroadcastMessage("OnBlackScreenFadeOut", new object[]
				{
					1f,
					1f
				}, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private void playSplashScreen()
	{
		base.BroadcastMessage("OnBlackScreenFadeIn", new object[]
		{
			0.5f,
			0.5f
		}, SendMessageOptions.DontRequireReceiver);
		this.timeOnScreenCounter = this.timeOnScreen;
		// An empty SFX makes that splash silent.
		if (this.splashScreens[this.screenCounter].SFX != "")
		{
			this.root.GetComponent<SFXManager>().playSound(this.splashScreens[this.screenCounter].SFX, this.splashScreens[this.screenCounter].screen.gameObject);
		}
	}

	private void skipSplashScreen()
	{
		foreach (SplashScreen.Splash splash in this.splashScreens)
		{
			splash.screen.transform.position = new Vector3(0f, 0f, 10f);
		}
		base.BroadcastMessage("OnBlackScreenFadeIn", new object[]
		{
			1f,
			1f
		}, SendMessageOptions.DontRequireReceiver);
		this.root.GetComponent<SFXManager>().playMusic("Main_Theme", false, true);
		base.transform.Find("MainMenu").GetComponent<MainMenu>().OnLastSplash();
		GameState.SetBool("SkipSplashScreen", false);
	}

	private void OnBlackScreenFadeOutFinish()
	{
		// hasSkipped stops fade-out finishes from replaying splashes after a skip.
		if (!this.hasSkipped && this.screenCounter < this.splashScreens.Count)
		{
			this.splashScreens[this.screenCounter].screen.transform.position = new Vector3(0f, 0f, 10f);
			this.screenCounter++;
			if (this.screenCounter < this.splashScreens.Count)
			{
				this.playSplashScreen();
			}
			else if (this.activated)
			{
				base.BroadcastMessage("OnBlackScreenFadeIn", new object[]
				{
					1f,
					1f
				}, SendMessageOptions.DontRequireReceiver);
				this.root.GetComponent<SFXManager>().playMusic("Main_Theme", false, true);
				base.transform.GetComponentInChildren<MainMenu>().OnLastSplash();
				this.activated = false;
			}
		}
	}

	public List<SplashScreen.Splash> splashScreens = new List<SplashScreen.Splash>();

	public float timeOnScreen = 3f;

	private bool activated = true;

	[Serializable]
	public class Splash
	{
		public GameObject screen;

		public string SFX;
	}
}
