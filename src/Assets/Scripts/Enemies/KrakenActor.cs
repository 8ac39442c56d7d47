using UnityEngine;
using MelteLor;

public class KrakenActor : MonoBehaviour {

	GameObject root;
	// Use this for initialization
	void Start () {
		root = GameObject.Find ("Root");		
	}

	// Update is called once per frame
	void Update () {

	}

	void OnDeath(){
		if (GetComponent<Renderer> ().isVisible)
			root.GetComponent<SFXManager> ().playSound ("Kraken_Death", gameObject);
	}

	void OnCloseEyesAnimationSFX()
	{
		if (GetComponent<Renderer> ().isVisible)
			root.GetComponent<SFXManager> ().playSound ("Kraken_CloseEyes", gameObject);
	}
}
