using UnityEngine;

public class DestructionFX : MonoBehaviour {

	public GameObject explosionFX;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnDestructionFXAnimationEvent(){
		Instantiate (explosionFX, transform.Find ("FXPivot").transform.position, transform.rotation);
	}
}
