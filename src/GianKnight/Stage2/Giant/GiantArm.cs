using UnityEngine;

public class GiantArm : MonoBehaviour {

	private GameObject root;

	// Use this for initialization
	void Start () {
		root = GameObject.Find ("Root");
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	//Animation Events
	void OnPrepareAnimationEnd(){
		//This object is a pivot in the arm rotation
		transform.parent.parent.parent.SendMessage ("allowArmRotation", SendMessageOptions.DontRequireReceiver);
	}

	void OnAttackAnimationEnd(){
		transform.parent.parent.parent.SendMessage ("allowArmReturn", SendMessageOptions.DontRequireReceiver);
	}

	void OnTrapAnimationEvent(){
		transform.parent.parent.parent.SendMessage ("trapActive", SendMessageOptions.DontRequireReceiver);
	}

	void OnArmAttackSFX(){
		//Play sound arm attacks
		if (GetComponent<Renderer> ().isVisible) {
			root.GetComponent<MelteLor.SFXManager> ().playSound ("Giant_Spear", this.gameObject);
		}
	}
}
