/*
 * Spawns pelletAmount pellet objects, one every timeForEachPellet seconds with the first on the
 * first frame. Each one is passed this object through setFather so it can copy this object's
 * scale.
 */
using UnityEngine;
using MelteLor;

public class SailorStrongMultipleShot : MonoBehaviour {

	public GameObject pellets;
	public int pelletAmount = 3;
	public float timeForEachPellet = 0.1f;
	GameObject root;
	float timeCounter;

	// Use this for initialization
	void Start () {
		root = GameObject.Find ("Root");
	}
	
	// Update is called once per frame
	void Update () {

		timeCounter -= Time.deltaTime;

		if (pelletAmount > 0 & timeCounter <= 0) {
			GameObject temp = (GameObject) Instantiate (pellets, transform.position, transform.rotation);
			temp.transform.localScale = transform.localScale;
			// The message is sent before the new object's Start runs, so a receiver such as
			// BlunderbussShot has this scale before it fires.
			temp.SendMessage ("setFather", gameObject, SendMessageOptions.DontRequireReceiver);
			temp.transform.parent = root.transform;
			timeCounter = timeForEachPellet;

			pelletAmount--;
		}

	}

	public void setFather(GameObject father) {

		transform.localScale = father.transform.localScale;

	}

}
