using UnityEngine;

public class UnderwaterSailorSubmerged : MonoBehaviour {

	private GameObject root;

	// Use this for initialization
	void Start () {
		root = GameObject.Find ("Root");
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	//Animation Event SFX

	void OnShootSFX(){
		//Play sound shooting
		if (GetComponent<Renderer> ().isVisible) {
			root.GetComponent<MelteLor.SFXManager> ().playSound ("Submerged_Shot", this.gameObject);
		}
	}

	void OnDeath(){
		//Play sound dying
		if (GetComponent<Renderer> ().isVisible) {
			root.GetComponent<MelteLor.SFXManager> ().playSound ("Submerged_Death", this.gameObject);
		}
	}
}
