using UnityEngine;

public class ChestLoot : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnChestLootAnimationEvent(){
		transform.parent = GameObject.Find ("BigShipPivot/BigShip").transform;
	}
}
