using UnityEngine;

public class GiantActor : MonoBehaviour {

	private GameObject root;

	// Use this for initialization
	void Start () {
		root = GameObject.Find ("Root");
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	//Animation Event SFX
	void OnDeathAnimationSFX(){
		//Play sound DeathAnimation
		if (GetComponent<Renderer> ().isVisible) {
			root.GetComponent<MelteLor.SFXManager> ().playSound ("Giant_Death", this.gameObject);
		}
	}

	void OnShieldHitGroundSFX(){
		//Play sound ShieldHitGround
		if (GetComponent<Renderer> ().isVisible) {
			root.GetComponent<MelteLor.SFXManager> ().playSound ("Giant_ShieldGround", this.gameObject);
		}
	}
}
