using UnityEngine;
using MelteLor;

public class FlyShip : MonoBehaviour {
	GameObject root;
	// Use this for initialization
	void Start () {
		root = GameObject.Find ("Root");		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnDeath(){
		if (GetComponent<Renderer> ().isVisible) {
			root.GetComponent<SFXManager> ().playSound ("Explosion_01", gameObject);
		}
	}

	void OnShootAnimationEnd()
	{
		if (GetComponent<Renderer> ().isVisible) {
			root.GetComponent<SFXManager> ().playSound ("FlyShip_Shot", gameObject);
		}
	}
}
