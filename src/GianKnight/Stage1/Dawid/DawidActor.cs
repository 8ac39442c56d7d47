/*
 * Plays Dawid's animation triggers and, from animation events, the matching sound effects through
 * an SFXManager reached from a GameObject named "Root". Start caches Root, so the sound handlers
 * rely on Start having run first. Each handler except giveWeapon plays its sound only while this
 * object's Renderer is visible to a camera, so events that fire off screen stay silent.
 */
using UnityEngine;

public class DawidActor : MonoBehaviour {

	private GameObject root;

	// Use this for initialization
	void Start () {
		// GameObject.Find returns null when no active object named "Root" exists, and every sound
		// call below would then throw.
		root = GameObject.Find ("Root");
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void mount(){
		GetComponent<Animator> ().SetTrigger ("Mount");
	}

	public void giveWeapon(){
		GetComponent<Animator> ().SetTrigger ("GiveWeapon");
		// Unlike the other handlers, this one reads the SFXManager from the "GlobalSFX" child of
		// Root rather than from Root itself, and it plays without the visibility check.
		this.root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager> ().playSound ("GiveWeaponTeleport", this.gameObject);
	}

	//Animation Event SFX

	void OnSummonAnimationSFX(){
		//Play sound Summon
		if (GetComponent<Renderer> ().isVisible) {
			root.GetComponent<MelteLor.SFXManager> ().playSound ("Dawid_Summon", this.gameObject);
		}
	}

	void OnShootAnimationSFX(){
		//Play sound Shoot
		if (GetComponent<Renderer> ().isVisible) {
			root.GetComponent<MelteLor.SFXManager> ().playSound ("Dawid_Slingshot", this.gameObject);
		}
	}

	void OnStoneReleasedAnimationSFX(){
		//Play sound StoneReleased
		if (GetComponent<Renderer> ().isVisible) {
			root.GetComponent<MelteLor.SFXManager> ().playSound ("Dawid_StoneReleased", this.gameObject);
		}
	}

	void OnLionJumpAnimationSFX(){
		//Play sound LionJumpUp
		if (GetComponent<Renderer> ().isVisible) {
			root.GetComponent<MelteLor.SFXManager> ().playSound ("Dawid_LionJumpUp", this.gameObject);
		}
	}

	void OnLionJumpLandAnimationSFX(){
		//Play sound LionJumpLand
		if (GetComponent<Renderer> ().isVisible) {
			root.GetComponent<MelteLor.SFXManager> ().playSound ("Dawid_LionJumpLand", this.gameObject);
		}
	}

	void OnJumpToLionAnimationSFX(){
		//Play sound JumpToLion
		if (GetComponent<Renderer> ().isVisible) {
			root.GetComponent<MelteLor.SFXManager> ().playSound ("Dawid_JumpToLion", this.gameObject);
		}
	}

	void OnLionBiteAnimationSFX(){
		//Play sound LionBite
		if (GetComponent<Renderer> ().isVisible) {
			root.GetComponent<MelteLor.SFXManager> ().playSound ("Dawid_LionBite", this.gameObject);
		}
	}

	void OnDeath(){
		//Play sound Death
		if (GetComponent<Renderer> ().isVisible) {
			root.GetComponent<MelteLor.SFXManager> ().playSound ("Dawid_Death", this.gameObject);
		}
	}

}
