using UnityEngine;

public class VoodooSkull : MonoBehaviour {

	private GameObject root;

	// Use this for initialization
	void Start () {
		root = GameObject.Find ("Root");
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	//Animation Events SFX
	void OnDeath(){
		//Play sound dying
		if (GetComponent<Renderer> ().isVisible) {
			root.GetComponent<MelteLor.SFXManager> ().playSound ("VoodooSkull_Death", this.gameObject);
		}
	}
}
