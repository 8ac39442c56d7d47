/*
 * On Awake, switches the knight to its alternate sprites when the saved KnightSkin value is 1; any
 * other value leaves the defaults.
 */
using UnityEngine;
using MelteLor;

public class KnightAlternateCostume : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		updateCostume ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void updateCostume(){
		int chose = GameState.GetInt("KnightSkin");
			if (chose == 1) {
				// Assumes all four named children exist, each with a SpriteRenderer.
				transform.Find("GryphonBody").GetComponent<SpriteRenderer>().enabled = false;
				transform.Find("KnightBody").GetComponent<SpriteRenderer>().enabled = false;
				transform.Find("GryphonBody_Alternate").GetComponent<SpriteRenderer>().enabled = true;
				transform.Find("KnightBody_Alternate").GetComponent<SpriteRenderer>().enabled = true;
			}
	}
}
