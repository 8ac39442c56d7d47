/*
 * Lorraine's cutscene behaviour, called through animation events and messages. Its methods flip
 * her facing, set Animator triggers and bools for finding, searching and giving the weapon, throw
 * random loot from the chest, and manage her sounds. The chest search sound is shared by several
 * methods. It is started in OnChestSearchStartSFX, stopped when the search finishes or she reaches
 * water, and has its volume set to 0 on death.
 */
using UnityEngine;
using MelteLor;
using System.Collections.Generic;

public class LorraineActor : MonoBehaviour {
	
	public List<GameObject> loot1 = new List<GameObject>();
	public List<GameObject> loot2 = new List<GameObject>();

	GameObject root;
	bool dead = false;

	// Use this for initialization
	void Start () {
		root = GameObject.Find ("Root");
	}

	// Update is called once per frame
	void Update () {
		
	}

	void findWeaponOnCutscene() {
		transform.localScale = new Vector3(1, 1, 1);
		GetComponent<Animator> ().SetTrigger ("FindWeaponCutscene");
	}

	void giveWeaponOnCutscene() {
		GetComponent<Animator> ().SetBool ("SearchChest", false);
		// Uses the SFXManager on the GlobalSFX child, not the one on Root used elsewhere in this
		// class.
		root.transform.Find ("GlobalSFX").GetComponent<SFXManager> ().playSound ("GiveWeaponTeleport", gameObject);
		GetComponent<Animator> ().SetTrigger ("GiveWeaponCutscene");
	}
		
	void startSearchOnCutscene() {
		GetComponent<Animator> ().SetBool ("SearchChest", true);
		// A negative x scale mirrors her sprite, and findWeaponOnCutscene sets it back to 1.
		transform.localScale = new Vector3(-1, 1, 1);
	}

	void lowHerHandOnCutscene() {
		GetComponent<Animator> ().SetBool ("Defeated", false);
	}

	void OnSearchAnimationLoopEvent1() {
		// The int Random.Range excludes its upper bound, so every entry of loot1 can be chosen,
		// but the list must not be empty.
		var randomLootIndex = Random.Range (0, loot1.Count);

		var facePivot = transform.position + new Vector3 (0.1f, 0, -0.01f);

		var lootSpawn = Instantiate (loot1 [randomLootIndex], facePivot, transform.rotation);
		Destroy (lootSpawn, 5);
	}

	void OnSearchAnimationLoopEvent2() {
		var randomLootIndex = Random.Range (0, loot2.Count);

		var facePivot = transform.position + new Vector3 (0.1f, 0, -0.01f);

		var lootSpawn = Instantiate (loot2 [randomLootIndex], facePivot, transform.rotation);
		Destroy (lootSpawn, 5);
	}

	void OnDeath(){
		dead = true;
		root.GetComponent<SFXManager> ().setSFXVol ("Lorraine_SearchChest", gameObject, 0, 1.0f);
	}

	void OnChestSearchStartSFX() {
		// The sound is stopped before it is played, so each search start begins it afresh.
		root.GetComponent<SFXManager> ().stopSFX ("Lorraine_SearchChest", gameObject);
		root.GetComponent<SFXManager> ().playSound ("Lorraine_SearchChest", gameObject, true);
		root.GetComponent<SFXManager> ().setSFXVol ("Lorraine_SearchChest", gameObject, 100, 0.1f);
	}

	void OnChestSearchFinishSFX() {
		root.GetComponent<SFXManager> ().stopSFX ("Lorraine_SearchChest", gameObject);
	}

	void OnLorraineJumpSFX() {
		if (GetComponent<Renderer> ().isVisible)
			root.GetComponent<SFXManager> ().playSound ("Lorraine_Jump", gameObject);
	}

	void OnLorraineLandSFX() {

		if (GetComponent<Renderer> ().isVisible)
			root.GetComponent<SFXManager> ().playSound ("Lorraine_JumpLand", gameObject);
	}

	void OnSharkJumpSFX() {

		if (GetComponent<Renderer> ().isVisible)
			root.GetComponent<SFXManager> ().playSound ("Lorraine_SharkJump", gameObject);
	}

	void onReachWater() {
		root.GetComponent<SFXManager> ().stopSFX ("Lorraine_SearchChest", gameObject);
	}
}
