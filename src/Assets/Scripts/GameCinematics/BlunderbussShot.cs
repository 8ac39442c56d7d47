/*
 * Fires one fan of pellets in Start and then destroys itself. setFather must run before that Start
 * for the pellets to get the shooter's scale.
 */
using UnityEngine;
using MelteLor;

public class BlunderbussShot : MonoBehaviour {

	public GameObject pellets;
	public float speed = 1;
	public float openingDegree = 27.5f;
	public int pelletAmount = 0;
	public float xVariation = 0.2f;
	GameObject root;

	float ratio;

	// Use this for initialization
	void Start () {

		// This is the spacing between pellets: openingDegree 27.5 with 5 pellets gives 11, so the
		// angles are z+27.5, 16.5, 5.5, -5.5 and -16.5.
		ratio = (openingDegree * 2 / pelletAmount);
		root = GameObject.Find ("Root");
		for (int index = 0; index < pelletAmount; index++) {
			GameObject temp = (GameObject) Instantiate (pellets, transform.position, transform.rotation);
			temp.transform.localScale = transform.localScale;
			temp.transform.parent = root.transform;

			// The horizontal part gets random jitter and is multiplied by -lossyScale.x, so a
			// mirrored shooter fires the other way.
			temp.GetComponent<Rigidbody2D> ().velocity = new Vector2
			 ( (Mathf.Cos ((Mathf.PI / 180) * (transform.eulerAngles.z + openingDegree - ratio * index)) + Random.Range(-xVariation, xVariation)) * -transform.lossyScale.x  * speed,
			 Mathf.Sin ((Mathf.PI / 180) * (transform.eulerAngles.z + openingDegree - ratio * index)) * speed);
		}

		Destroy (gameObject);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void setFather(GameObject father) {

		transform.localScale = father.transform.lossyScale;

	}
}
