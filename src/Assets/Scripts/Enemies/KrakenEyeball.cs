using UnityEngine;

public class KrakenEyeball : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnDeath(){
		transform.parent.parent.SendMessage ("OnDeath",SendMessageOptions.DontRequireReceiver);
		GameObject.Find ("BigShip").SendMessage ("OnDeath",SendMessageOptions.DontRequireReceiver);
	}

	void OnHit(){
		transform.parent.parent.SendMessage ("OnHit",SendMessageOptions.DontRequireReceiver);
	}
}
