/*
 * Fires a stream of projectiles, one every rateOfFire seconds starting on the first frame,
 * sweeping the shot angle back and forth between minAngle and maxAngle. Projectiles come from the
 * list either at random or in round-robin order, and each is parented under Root with this
 * emitter's scale. With doubleHelix each shot gets a twin mirrored across the horizontal axis.
 * Once the quota is spent it notifies the object given to setFather and destroys itself, and the
 * Kraken broadcast messages remove it early.
 */
using UnityEngine;
using MelteLor;
using System.Collections.Generic;

public class MachineGunShot : MonoBehaviour {

	public List<GameObject> projectiles;
	public bool randomProjectile;
	public int bulletQuantity;
	public float maxAngle;
	public float minAngle;
	public float angleStep;
	public float rateOfFire;
	public float bulletSpeed;
	public bool doubleHelix;
	public string SFX = "";

	float currentShotAngle;
	bool increasingAngle = true;
	int bulletCount;
	float ROFCounter;
	GameObject root;
	GameObject father;

	int projectileIndex;

	// Use this for initialization
	void Start () {
		currentShotAngle = minAngle;
		root = GameObject.Find ("Root");		
		ROFCounter = 0;
	}
	
	// Update is called once per frame
	void Update () {

		ROFCounter -= Time.deltaTime;

		if (ROFCounter <= 0) {

			GameObject temp;
			if (randomProjectile) {
				temp = projectiles [Random.Range (0, projectiles.Count)];
			} else {
				// The round-robin index wraps to 0 after the last entry, and the list must not be
				// empty in either mode.
				temp = projectiles [projectileIndex];

				projectileIndex++;
				if (projectileIndex >= projectiles.Count) {
					projectileIndex = 0;
				}
			}

			if (SFX != "")
				root.GetComponent<SFXManager> ().playSound (SFX, gameObject);

			GameObject projectileShot = (GameObject) Instantiate (temp, transform.position, transform.rotation);

			projectileShot.transform.parent = root.transform;
			projectileShot.transform.localScale = transform.localScale;

			if(projectileShot.GetComponent<Rigidbody2D> () != null)
				projectileShot.GetComponent<Rigidbody2D> ().velocity = new Vector2 (Mathf.Cos (currentShotAngle * Mathf.PI / 180) * bulletSpeed, Mathf.Sin (currentShotAngle * Mathf.PI / 180) * bulletSpeed);

			projectileShot.transform.Rotate (new Vector3 (0, 0, currentShotAngle));

			if (doubleHelix) {
				GameObject temp2 = (GameObject)Instantiate (temp, transform.position, transform.rotation);

				temp2.transform.parent = root.transform;
				temp2.transform.localScale = transform.localScale;

				if (temp2.GetComponent<Rigidbody2D> () != null)
					temp2.GetComponent<Rigidbody2D> ().velocity = new Vector2 (Mathf.Cos (currentShotAngle * Mathf.PI / 180) * bulletSpeed, -Mathf.Sin (currentShotAngle * Mathf.PI / 180) * bulletSpeed);

				temp2.transform.Rotate (new Vector3 (0, 0, currentShotAngle));
			}

			bulletCount++;

			// The check comes after the increment, so bulletQuantity 3 fires four shots before
			// destruction.
			if (bulletCount > bulletQuantity) {
				if (father != null) {
					father.SendMessage("OnBCShotFinished", SendMessageOptions.DontRequireReceiver);
				}
				Destroy (gameObject);
			}

			// With min 0, max 30 and step 10 the angles run 0, 10, 20, 30, 20, 10, 0, 10 and so
			// on.
			if(increasingAngle){
				if(currentShotAngle < maxAngle)
					currentShotAngle += angleStep;
				if(currentShotAngle >= maxAngle){
					increasingAngle = false;
				}
			}else{
				if(currentShotAngle > minAngle)
					currentShotAngle -= angleStep;
				if(currentShotAngle <= minAngle){
					increasingAngle = true;
				}
			}

			ROFCounter = rateOfFire;
		}

	}

	void OnBCKrakenDefeated() {

		Destroy (gameObject);	

	}

	void OnBCStopKrakenProjectiles() {

		Destroy(gameObject);

	}

	public void setFather(GameObject fatherSE) {

		father = fatherSE;

	}
}
