using UnityEngine;

public class Barrier : MonoBehaviour {

	public float timeUp = 2f;
	public float timeDown = 5f;

	private float timeCounter;

	//true is up
	private bool upOrDown = true;

	// Use this for initialization
	void Start () {
		timeCounter = timeDown;
	}
	
	// Update is called once per frame
	void Update () {
		timeCounter -= Time.deltaTime;

		if (timeCounter <= 0f) {
			if (upOrDown) {
				transform.GetComponent<Animator> ().SetTrigger ("PirateUp");
				timeCounter = timeUp;
				upOrDown = false;
			} else {
				transform.GetComponent<Animator> ().SetTrigger ("PirateDown");
				timeCounter = timeDown;
				upOrDown = true;
			}
		}
	}
}
