using UnityEngine;

// On the coop avatar: scripted moves (pushes from barriers and bosses), the avatar's input is off meanwhile
public class CoopAnimator : MonoBehaviour {

	private CoopAvatar avatar;
	private Vector3 destination;
	private Vector3 velocity;
	private float timeToReach;
	private bool moving;

	void Awake () {
		avatar = GetComponent<CoopAvatar>();
	}

	void Update () {
		if (!moving) {
			return;
		}

		timeToReach -= Time.deltaTime;
		if (timeToReach <= 0) {
			transform.position = new Vector3(destination.x, destination.y, transform.position.z);
			moving = false;
			avatar.enabled = true;
		} else {
			transform.position += velocity * Time.deltaTime;
		}
	}

	public void moveToPosition (Vector3 position, float time) {
		destination = position;
		velocity = (position - transform.position) / time;
		velocity.z = 0;
		timeToReach = time;
		moving = true;
		avatar.enabled = false;
	}
}
