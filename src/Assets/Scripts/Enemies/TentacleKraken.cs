/*
 * Runs a tentacle through a timed sequence. After timeToEnter seconds it triggers Enter and plays
 * a rise sound, after a further timeToAttack seconds it triggers Prepare, and once prepareDuration
 * runs out it triggers Attack. The remaining methods are animation events that spawn splash
 * effects at child pivots and play sounds only while the renderer is visible.
 */
using UnityEngine;
using MelteLor;

public class TentacleKraken : MonoBehaviour {

	public float timeToEnter = 2.0f;
	public float timeToAttack = 12.5f;
	public float prepareDuration = 1.5f;
	public GameObject splashFX;

	bool isPrepared = false;
	bool entered = false;
	GameObject splashFXPivot;
	GameObject attackSplashPivot;
	GameObject root;

	// Use this for initialization
	void Start () {
		root = GameObject.Find ("Root");
		// A child named SplashFXPivot must exist, otherwise Find returns null and reading
		// .gameObject throws.
		splashFXPivot = transform.Find("SplashFXPivot").gameObject;
	}

	// Update is called once per frame
	void Update () {

		if (entered) {
			
			if (!isPrepared) {
				timeToAttack -= Time.deltaTime;

				if (timeToAttack <= 0) {
					transform.GetComponent<Animator> ().SetTrigger ("Prepare");
					isPrepared = true;
				}
			}
			else{
				prepareDuration -= Time.deltaTime;

				// Once reached this condition stays true, so the Attack trigger is set again every
				// frame from then on.
				if (prepareDuration <= 0) {
					transform.GetComponent<Animator> ().SetTrigger ("Attack");
				}
			}
		} else {
			timeToEnter -= Time.deltaTime;

			if (timeToEnter <= 0) {
				transform.GetComponent<Animator> ().SetTrigger ("Enter");
				if (GetComponent<Renderer> ().isVisible)
					root.GetComponent<SFXManager> ().playSound ("Kraken_TentacleUp", gameObject);
				entered = true;
			}
		}
	}

	void OnDeath(){
		if (GetComponent<Renderer> ().isVisible)
			root.GetComponent<SFXManager> ().playSound ("Kraken_TentacleDeath", gameObject);
	}

	void onDeathAnimationEnd(){
		Destroy (gameObject,2);
	}

	void OnBCKrakenDefeated() {

		GetComponent<Enemy.Enemy> ().die(true);		

	}

	void OnAnimationSplashFX() {
		
		Instantiate (splashFX, splashFXPivot.transform.position, splashFXPivot.transform.rotation);

	}

	void OnAnimationAttackSplashFX() {

		// Expects five children named AttackSplashFXPivot0 to AttackSplashFXPivot4 and spawns one
		// splash at each.
		for (int attackSplashCounter = 0; attackSplashCounter < 5; attackSplashCounter++) {
			
			attackSplashPivot = transform.Find ("AttackSplashFXPivot" + attackSplashCounter).gameObject;

			Instantiate (splashFX, attackSplashPivot.transform.position, attackSplashPivot.transform.rotation);
			
		}

	} 

	void OnTentacleAttackAnimationSFX()
	{
		if (GetComponent<Renderer> ().isVisible)
			root.GetComponent<SFXManager> ().playSound ("Kraken_TentacleAttack", gameObject);
	}

	void OnTentacleAttackAnimationHitWaterSFX()
	{
		if (GetComponent<Renderer> ().isVisible)
			root.GetComponent<SFXManager> ().playSound ("Kraken_TentacleAttackHitWater", gameObject);
	}

}
