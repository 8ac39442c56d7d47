/*
 * Plays the chest-opening sound through Root's GlobalSFX on OnDeath, but only while some camera
 * renders it.
 */
using UnityEngine;

public class Chest : MonoBehaviour
{
	private GameObject root;
	
	// Use this for initialization
	void Start () 
	{
		root = GameObject.Find("Root");
	}

	void OnDeath ()
	{
		if(GetComponent<Renderer>().isVisible){
			root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("TreasureChest_Open",this.gameObject);
		}
	}
}
