/*
 * Runs a sailor who rises out of the water, falls back and submerges again, and can shoot
 * projectiles. emerge starts a cycle by clearing submerged. Update then drives the Rigidbody2D
 * upward at jumpSpeed until it is jumpHight above originalPosition, triggers "Falling", and drives
 * it down at fallingSpeed. When it passes originalPosition it snaps back and calls submerge, or
 * triggers "DeathSubmerge" if OnDeath has set dead. deathWhileSubmerging destroys the object only
 * once dead. In credits mode the sailor neither turns nor shoots.
 */
using UnityEngine;

public class SailorSubmerged : MonoBehaviour {

	public GameObject projectile;
	public GameObject smokeFX;
	public GameObject splashFX;

	public bool credits;
	public float jumpHight = 1f;
	public float fallingSpeed = 1f;
	public float jumpSpeed = 2f;
	public bool male = true;

	private GameObject shotPivot;
	private GameObject root;

	private bool submerged = true;
	private bool goingUp = true;
	private bool facingRight = false;
	private Vector3 originalPosition;

	private bool dead;

	private bool frameskip;

	// Use this for initialization
	void Start () {
		shotPivot = transform.Find ("ShotPivot").gameObject;
		frameskip = false;
		root = GameObject.Find ("Root");
		originalPosition = transform.position;

		GetComponent<Animator> ().SetBool ("Credits", credits);//This is for running anim
	}
	
	// Update is called once per frame
	void Update () {
		if (!credits){
			//Mirror the Sailor Submerged
			if (GryphonKnight.GryphonKnight.instance.transform.position.x > transform.position.x && !facingRight && !dead) {
				Vector3 scale = transform.localScale;
				scale.x = -scale.x;
				transform.localScale = scale;
				facingRight = true;
			} else if (GryphonKnight.GryphonKnight.instance.transform.position.x < transform.position.x && facingRight && !dead) {
				Vector3 scale = transform.localScale;
				scale.x = -scale.x;
				transform.localScale = scale;
				facingRight = false;
			}
		}

		// emerge clears frameskip, so the first Update after emerging only sets it back to true
		// and the jump starts one frame later.
		if (frameskip) {
			//This is handled when not visible due to doing jump animation problems
			if (!submerged) {
				// The velocity is set only while the sailor is visible; off screen the Rigidbody2D
				// keeps the velocity it was last given.
				if (GetComponent<Renderer> ().isVisible) {
					if (goingUp) {
						//Jump Up
						GetComponent<Rigidbody2D> ().velocity = new Vector2 (0, jumpSpeed);

						// Example: with originalPosition.y 0 and jumpHight 1, the fall begins on
						// the first visible frame where y exceeds 1.
						if (transform.position.y > (originalPosition.y + jumpHight)) {
							goingUp = false;

							GetComponent<Animator> ().SetTrigger ("Falling");
						}
					} else {
						//Fall Down
						GetComponent<Rigidbody2D> ().velocity = new Vector2 (0, -fallingSpeed);

						if (transform.position.y < originalPosition.y) {
							// Snapping back removes the distance overshot below the start height
							// during the last frame of the fall.
							transform.position = originalPosition;

							if (!dead) {
								submerge ();
							} else {
								GetComponent<Animator> ().SetTrigger ("DeathSubmerge");
							}
						}
					}
				}
			}
		} else {
			frameskip = true;
		}
	}

	public void emerge(){
		goingUp = true;
		submerged = false;
		frameskip = false;

		Instantiate (splashFX, originalPosition, transform.rotation);

		//Play sound emerging
		if (GetComponent<Renderer> ().isVisible) {
			root.GetComponent<MelteLor.SFXManager> ().playSound ("Submerged_OutWater", this.gameObject);
		}
	}

	public void submerge(){
		GetComponent<Animator> ().SetTrigger ("Submerge");
		GetComponent<Rigidbody2D> ().velocity = new Vector2 (0, 0);
		submerged = true;

		//Play sound submerging
		if (GetComponent<Renderer> ().isVisible) {
			root.GetComponent<MelteLor.SFXManager> ().playSound ("Submerged_InWater", this.gameObject);
		}
	}

	public void shoot(){
		//Do not if not active
		if (GetComponent<Renderer> ().isVisible && !credits) {
			GameObject cannonball = (GameObject)Instantiate (projectile, shotPivot.transform.position, shotPivot.transform.rotation);
			// DontRequireReceiver lets a projectile prefab without a setFather method spawn
			// without raising an error.
			cannonball.SendMessage ("setFather", gameObject, SendMessageOptions.DontRequireReceiver);
			Instantiate (smokeFX, shotPivot.transform.position, shotPivot.transform.rotation);
			cannonball.transform.parent = root.transform;

			//Play sound shooting
			if (GetComponent<Renderer> ().isVisible) {
				root.GetComponent<MelteLor.SFXManager> ().playSound ("Submerged_Shot", this.gameObject);
			}
		}
	}

	void OnDeath(){
		// Doubling makes a dead sailor sink faster, for example from 1 to 2; each further OnDeath
		// call doubles it again.
		fallingSpeed *= 2;

		//Play sound dying
		if (GetComponent<Renderer> ().isVisible) {
			if (male) {
				root.GetComponent<MelteLor.SFXManager> ().playSound ("Submerged_Death", this.gameObject);
			} else {
				root.GetComponent<MelteLor.SFXManager> ().playSound ("SubmergedFemale_Death", this.gameObject);
			}
		}

		dead = true;
	}

	void deathWhileSubmerging(){
		if (dead) {
			Destroy (this.gameObject);
		}
	}
}
