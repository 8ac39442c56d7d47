/*
 * Moves an airship relative to the scrolling camera. For entryTime seconds it moves at the camera
 * speed plus entrySpeed. For stayTime seconds it wobbles around the camera speed, and afterwards
 * it leaves at the camera speed minus entrySpeed. entryTime and stayTime are counted down in
 * place, so each holds the time remaining. After OnDeath its horizontal motion stops, it falls
 * under deathFallAcceleration, and explode repeats.
 */
using UnityEngine;

public class SailorZeppelin : MonoBehaviour {

	public Vector2 wobblingSpeed;
	public float wobbleTimer;
	public Vector2 entrySpeed;
	public float turnAcceleration = 5;
	public float deathFallAcceleration = -10;
	public float entryTime;
	public float stayTime;
	public float timeBetweenExplosions = 0.2f;
	public int numberOfExplosions = 6;
	public GameObject explosionFX;

	private GameController root;
	private bool entering = true;
	private bool dead;
	private int explosionCounter;
	private float wobbleCounter;

	private Vector2 speed;

	// Use this for initialization
	void Start () {
		explosionCounter = numberOfExplosions;
		root = GameObject.Find ("Root").GetComponent<GameController> ();
		wobbleCounter = wobbleTimer;
	}
	
	// Update is called once per frame
	void Update () {
		//Moving
		if (!dead) {
			if (entering) {
				speed = root.mainCamera.speedVector + entrySpeed;

				entryTime -= Time.deltaTime;

				if (entryTime <= 0f) {
					entering = false;
				}
			} else {
				if (stayTime <= 0f) {
					speed = root.mainCamera.speedVector - entrySpeed;
				} else {
					stayTime -= Time.deltaTime;

					wobbleCounter -= Time.deltaTime;

					// Every wobbleTimer seconds, speed is reset to the camera speed plus
					// wobblingSpeed, and wobblingSpeed changes sign so the next reset pushes the
					// other way.
					if (wobbleCounter <= 0f) {
						speed = root.mainCamera.speedVector + wobblingSpeed;
						wobbleCounter = wobbleTimer;
						wobblingSpeed *= -1;
					}

					//Turning craft if needed
					if (root.mainCamera.speedVector.x != 0) {
						if (speed.x != root.mainCamera.speedVector.x) {
							// Between resets, each axis moves toward the camera speed by
							// turnAcceleration*deltaTime per frame, for example 5 * 0.02 = 0.1.
							// This happens only while that camera axis is nonzero.
							speed += new Vector2 (turnAcceleration*Time.deltaTime, 0) * (root.mainCamera.speedVector.x > speed.x ? 1 : -1);
						}
					}

					if (root.mainCamera.speedVector.y != 0) {
						if (speed.y != root.mainCamera.speedVector.y) {
							speed += new Vector2 (0, turnAcceleration*Time.deltaTime) * (root.mainCamera.speedVector.y > speed.y ? 1 : -1);
						}
					}
				}
			}
		} else {
			speed = new Vector2 (0, speed.y);
			speed += new Vector2 (0, deathFallAcceleration * Time.deltaTime);
		}

		transform.Translate((Vector3)speed * Time.deltaTime);
	}

	//Animation Events
	void explode(){
		if (GetComponent<Renderer> ().isVisible) {
			// With the default count the child pivots are used in the order "Explosion6" down to
			// "Explosion1", then the count wraps back; the counter advances only on visible
			// frames.
			GameObject pivot = transform.Find ("Explosion" + explosionCounter).gameObject;
			Instantiate (explosionFX, pivot.transform.position, pivot.transform.rotation);

			explosionCounter--;

			if (explosionCounter == 0) {
				explosionCounter = numberOfExplosions;
			}
		}
	}

	void OnDeath(){
		dead = true;

		// explode runs almost at once and then every timeBetweenExplosions seconds while this
		// component stays active.
		InvokeRepeating ("explode", 0.0001f, timeBetweenExplosions);
	}
}
