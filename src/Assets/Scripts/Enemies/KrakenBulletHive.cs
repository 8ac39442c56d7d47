/*
 * Moves a hive to targetPosition over timeToReachPosition seconds. After timeToShoot seconds it
 * releases one bullet object, hides itself and is destroyed two seconds later. The dead flag, set
 * either by that timer or by OnDeath, means the bullet is spawned at most once and never after the
 * hive is killed.
 */
using UnityEngine;
using MelteLor;

public class KrakenBulletHive : MonoBehaviour {

	public GameObject bullet;
	public float timeToReachPosition = 1.0f;
	public float timeToShoot;
	public Vector3 targetPosition;

	GameObject root;
	bool dead = false;

	float timeToShootCounter;

	// Use this for initialization
	void Start () {
		root = GameObject.Find ("Root");		

		timeToShootCounter = timeToShoot;
		// Velocity is distance over time, so a target 3 units away with 1 s gives 3 units/s and
		// arrives on schedule.
		GetComponent<Rigidbody2D> ().velocity = (Vector2)(targetPosition - transform.position) / timeToReachPosition;
	}

	// Update is called once per frame
	void Update () {


		timeToShootCounter -= Time.deltaTime;

		if (timeToShootCounter < 0) {

			if (!dead) {
				GameObject temp = (GameObject)Instantiate (bullet, transform.position, transform.rotation);

				if (GetComponent<Renderer> ().isVisible)
					root.GetComponent<SFXManager> ().playSound ("Kraken_BulletHiveExplosion", gameObject);

				temp.transform.parent = root.transform;
				temp.transform.localScale = transform.localScale;
				GetComponent<Renderer> ().enabled = false;
				dead = true;
			}
			Destroy (gameObject, 2);
		}

		if (timeToReachPosition <= 0) {
			GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
			transform.position = targetPosition;
		}

		timeToReachPosition -= Time.deltaTime;

	}

	void OnDeath(){
		dead = true;

		if (GetComponent<Renderer> ().isVisible)
			root.GetComponent<SFXManager> ().playSound ("Kraken_BulletHiveDeath", gameObject);
	}

	void OnBCKrakenDefeated() {

		GetComponent<Enemy.Enemy> ().die(true);	

	}
}
