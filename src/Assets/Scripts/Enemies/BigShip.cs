/*
 * Drives the big ship's entrance and sinking from messages. OnBCEnterKraken starts the Enter
 * animation. Its finishing event flashes the screen, slows time and broadcasts the KrakenEnter
 * trigger under Root.
 */
using UnityEngine;
using MelteLor;

public class BigShip : MonoBehaviour {

	GameObject root;
	// Use this for initialization
	void Start () {
		root = GameObject.Find ("Root");		
	}

	// Update is called once per frame
	void Update () {

	}

	void OnBCEnterKraken(){
		transform.GetComponent<Animator> ().SetTrigger ("Enter");
	}

	void OnBCEnterKrakenFinish(){
		root.BroadcastMessage ("OnBlink", new object[] {0.05f, 0.1f, 1f, 1f});
		// The game now runs at 30% speed, and nothing in this class restores it.
		Time.timeScale = 0.3f;
		root.BroadcastMessage ("activateTrigger", "KrakenEnter");					
	}

	void OnDeath(){
		transform.GetComponent<Animator> ().SetTrigger ("Sink");
	}

	void OnBoatSmashAnimationSFX()
	{
		if (GetComponent<Renderer> ().isVisible)
			root.GetComponent<SFXManager> ().playSound ("Kraken_SmashBoat", gameObject);
	}
}
