using UnityEngine;
using MelteLor;

public class PiratePiranha : MonoBehaviour {
	GameObject root;
	// Use this for initialization
	void Start () {
		root = GameObject.Find ("Root");		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnDeath()
	{
		root.GetComponent<SFXManager> ().playSound ("Piranha_Death", gameObject);
	}
}
