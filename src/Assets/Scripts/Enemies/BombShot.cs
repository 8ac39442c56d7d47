/*
 * Spawns a full ring of bullets once in Start, each under Root with this object's scale and moving
 * outward at bulletSpeed along its own angle.
 */
using UnityEngine;
using MelteLor;

public class BombShot : MonoBehaviour {

	public GameObject bullet;
	public float angleStep;
	public float bulletSpeed;

	GameObject root;

	float bulletCount;
	float currentShotAngle;

	// Use this for initialization
	void Start () {
		root = GameObject.Find ("Root");

		// The count is a float: angleStep 30 gives 12 bullets at 0, 30, …, 330 degrees, while
		// angleStep 25 gives 14.4, so the loop fires 15 times.
		bulletCount = 360 / angleStep;

		for (int bullets = 0; bullets < bulletCount; bullets++) {

			GameObject temp = (GameObject) Instantiate (bullet, transform.position, transform.rotation);
			temp.transform.parent = root.transform;
			temp.transform.localScale = transform.localScale;
			temp.GetComponent<Rigidbody2D> ().velocity = new Vector2 (Mathf.Cos (currentShotAngle * Mathf.PI / 180) * bulletSpeed, Mathf.Sin (currentShotAngle * Mathf.PI / 180) * bulletSpeed);

			currentShotAngle += angleStep;
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
}
