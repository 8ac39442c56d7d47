/*
 * Plays the gorilla's sound effects by name through the SFXManager on the object named Root, found
 * in Start. Each handler plays one clip and only while this object's renderer is visible, so
 * off-screen animation stays silent.
 */
using UnityEngine;

public class GorillaActor : MonoBehaviour {

	private GameObject root;

	// Use this for initialization
	void Start () {
		root = GameObject.Find("Root");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnChestPoundAnimationSFX1() {
		// isVisible is true while any camera renders this renderer, scene view cameras included.
		if (GetComponent<Renderer>().isVisible)
			root.GetComponent<MelteLor.SFXManager>().playSound("Gorilla_ChestPound1", gameObject);
	}

	void OnChestPoundAnimationSFX2() {
		if (GetComponent<Renderer>().isVisible)
			root.GetComponent<MelteLor.SFXManager>().playSound("Gorilla_ChestPound2", gameObject);
	}

	void OnChestPoundAnimationSFX3() {
		if (GetComponent<Renderer>().isVisible)
			root.GetComponent<MelteLor.SFXManager>().playSound("Gorilla_ChestPound3", gameObject);
	}

	void OnRoarAnimationSFX() {
		if (GetComponent<Renderer>().isVisible)
			root.GetComponent<MelteLor.SFXManager>().playSound("Gorilla_Roar", gameObject);
	}

	void OnFlyingKickAnimationSFX() {
		if (GetComponent<Renderer>().isVisible)
			root.GetComponent<MelteLor.SFXManager>().playSound("Gorilla_FlyingKick", gameObject);
	}

	void OnJumpAnimationSFX() {
		if (GetComponent<Renderer>().isVisible)
			root.GetComponent<MelteLor.SFXManager>().playSound("Gorilla_Jump", gameObject);
	}

	void OnJumpLandAnimationSFX() {
		if (GetComponent<Renderer>().isVisible)
			root.GetComponent<MelteLor.SFXManager>().playSound("Gorilla_JumpLand", gameObject);
	}

	void OnHurtAnimationSFX() {
		if (GetComponent<Renderer>().isVisible)
			root.GetComponent<MelteLor.SFXManager>().playSound("Gorilla_Hurt", gameObject);
	}

	void OnPunchAnimationSFX() {
		if (GetComponent<Renderer>().isVisible)
			root.GetComponent<MelteLor.SFXManager>().playSound("Gorilla_Punch", gameObject);
	}
}
