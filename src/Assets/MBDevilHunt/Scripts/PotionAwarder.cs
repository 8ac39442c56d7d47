using System.Collections.Generic;
using UnityEngine;
using MelteLor;

public class PotionAwarder : MonoBehaviour {

	void Awake () {
		//sets the consumable GameState prefs so that the first consumable is equipped with a quantity of 5. 
		List<int> consumablesArray=new List<int>(){0}; //list of consumable that can be owned in the game
		GameState.SetIntArray("Consumable",consumablesArray.ToArray()); //data is saved as an int array
		GameState.SetInt("Consumable0quantity",5); //consumable 0 corresponds to the first consumable in the list
		GameState.SetInt("equipedConsumable",0); //the first equipped consumable slot

		BroadcastMessage ("BCUpdateInventories");
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
