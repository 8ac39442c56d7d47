/*
 * Plays the shadow knight in scripted scenes. moveToPosition and moveToPositionBack set a
 * straight-line velocity and a timer, which Update counts down before snapping the knight to its
 * destination. Message-style methods trigger animator flags, energy FX, screen-shake-style jitter
 * and sounds. Update also runs a delayed turn, a delayed Revive after OnDeath, and the jitter
 * while shaking is set.
 */
using UnityEngine;

public class KnightShadowActor : MonoBehaviour {

	public GameObject shadowEnergyFX;
    public float shakeAmount = 0.05f;
	public GameObject shadowEnergyRayFX;
	public float deathDelay = 0.33f;

	private float timeToReach;
	private Vector2 currentVelocity;
	private Vector2 destination;
	private bool moving;
	private bool skipMessage;
	private bool lastEnergyLoop;
	private float timeToTurn;
	private float deathDelayCounter;
	private GameObject shadowEnergyFXInstance;
    private GameObject root;
    private bool shaking;
    private Vector3 originalPos;

	void Start () {
        root = GameObject.Find("Root");
	}

	void Update () {
		// Snaps exactly onto the destination when the timer runs out, removing any leftover error
		// from the frame steps.
		if (timeToReach <= 0f && moving) {
			transform.position = new Vector3(destination.x, destination.y, transform.position.z);
			moving = false;
		}
		else if (moving) {
			timeToReach -= Time.deltaTime;
			transform.Translate((Vector3)currentVelocity * Time.deltaTime);
		}

		if (timeToTurn > 0f) {
			timeToTurn -= Time.deltaTime;
			// The flip and Turn trigger fire once, when the 0.6 second delay set by moveToPosition
			// crosses zero.
			if (timeToTurn <= 0f) {
				GetComponent<Animator>().SetTrigger("Turn");
				transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
			}
		}

		if (deathDelayCounter > 0f) {
			deathDelayCounter -= Time.deltaTime;
			if (deathDelayCounter < 0f) {
				// Revive fires deathDelay seconds after OnDeath.
				GetComponent<Animator>().SetTrigger("Revive");
			}
		}

        if (shaking) {
			// Jitters around the local position saved by startShake. insideUnitSphere also moves
			// z, and stopShake puts the saved position back.
			transform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;
		}
	}

	void OnDeath() {
		deathDelayCounter = deathDelay;
	}

	void OnDeathAnimationEvent() {
		if (GetComponent<Renderer>().isVisible) {
			root.GetComponent<MelteLor.SFXManager>().playSound("KnightSpecter_Death", gameObject);
		}
	}

	void startShake() {
		originalPos = transform.localPosition;
		shaking = true;
		root.GetComponent<MelteLor.SFXManager>().playSound("SpecterOliver_RumbleEnergyLoop", gameObject, true);
	}

	void stopShake() {
		transform.localPosition = originalPos;
		shaking = false;
        root.GetComponent<MelteLor.SFXManager>().setSFXVol("SpecterOliver_RumbleEnergyLoop", gameObject, 0, 0.1f);
	}

	void stopScript() {

	}
	
	void resumeScript() {
		
	}

	public void moveToPosition(Vector2 position, float time, bool facingRight) {
		GetComponent<Animator>().SetBool("GoUp", false);
		GetComponent<Animator>().SetBool("GoDown", false);
		GetComponent<Animator>().SetBool("GoBack", false);
		destination = position;

		// The knight counts as facing right when its x scale is -1, so a turn is scheduled only
		// when that does not match facingRight.
		if ((transform.localScale.x != -1 && facingRight) || (transform.localScale.x == -1 && !facingRight)) {
			timeToTurn = 0.6f;
		}

		// Velocity is the offset divided by time. For example, 2 units in 0.5 seconds gives 4
		// units per second.
		currentVelocity = (position - (Vector2)transform.position) / time;
		moving = true;
		timeToReach = time;
	}

	public void moveToPositionBack(Vector2 position, float time) {
		GetComponent<Animator>().SetBool("GoUp", false);
		GetComponent<Animator>().SetBool("GoDown", false);
		GetComponent<Animator>().SetBool("GoBack", true);
		destination = position;
		currentVelocity = (position - (Vector2)transform.position) / time;
		moving = true;
		timeToReach = time;
	}

	void hurt() {
		if (GetComponent<Renderer>().isVisible) {
            root.GetComponent<MelteLor.SFXManager>().playSound("KnightSpecter_Hurt", gameObject);
        }
		GetComponent<Animator>().SetTrigger("Hit");
	}

	void startEnergyRay() {
		GetComponent<Animator>().SetBool("EnergyShot", true);
	}

	void endEnergyRay() {
		GetComponent<Animator>().SetBool("EnergyShot", false);
		if (shadowEnergyFXInstance != null) {
			shadowEnergyFXInstance.GetComponent<Animator>().SetTrigger("Out");
		}
		// Destroying the FX after 2 seconds leaves time for its Out animation to play.
		Destroy(shadowEnergyFXInstance, 2f);
	}

	void OnEnergyAnimationEvent() {
		shadowEnergyFXInstance = (GameObject)Instantiate(shadowEnergyFX, transform.position + new Vector3(0f, 0f, -0.5f), transform.rotation);
	}

	void shootWeapon() {

	}

	void transformToDragon() {
		GetComponent<Animator>().SetBool("HitLoop", true);
        startShake();
		GameObject instance = (GameObject)Instantiate(shadowEnergyRayFX, transform.position + new Vector3(0f, 0f, -0.5f), transform.rotation);
        instance.transform.parent = transform;
	}

	public void dragonStonesArrived() {
		root.BroadcastMessage("OnBlink", new object[] {1f, 0.4f, 0.6f, 1f});
		// Blinks the screen, then removes the knight half a second later.
		Destroy(gameObject, 0.5f);
	}
}
