using UnityEngine;
using MelteLor;

public class WeaponPrize : MonoBehaviour {

	GameObject root;

	// Use this for initialization
	void Start () {
		root=GameObject.Find("Root");
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	private void weaponPrizeEnter(){
		this.GetComponent<Animator> ().SetTrigger ("Enter");
		root.GetComponent<SFXManager> ().stopAllMusic ();
		root.transform.Find ("GlobalSFX").GetComponent<SFXManager> ().playSound ("WeaponPrize_Enter", this.gameObject);
	}
}
