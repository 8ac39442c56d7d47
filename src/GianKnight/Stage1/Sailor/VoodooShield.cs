using UnityEngine;

public class VoodooShield : MonoBehaviour {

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
			root.GetComponent<MelteLor.SFXManager> ().playSound ("VoodooPirate_ShieldOff", this.gameObject);
		}

		Destroy (this.gameObject, 1.5f);
	}

	void voodooSailorTeleporting(){
		transform.GetComponent<Animator>().SetTrigger("Teleport");
	}

}
