/*
 * Starts a player leaving a map node when the player-bounds collider stays on this exit. While the
 * player holds the axis toward the side of the parent where the exit lies, a timer counts down.
 * Axis-change messages reset the timer whenever an axis changes sign. When the timer reaches zero,
 * leaveNode calls the parent Node's exitNode only if the player faces the same way. Otherwise it
 * waits for OnBCPlayerTurn to clear goingBackwards.
 */
using UnityEngine;

public class NodeExit : MonoBehaviour {
	public float speedx;
	public float speedy;
	public float timeToLeave;
	public bool shouldNotShowWay;

	private Vector2 newSpeed;
	private float horizontalAxis;
	private float verticalAxis;
	private float currentTimeToLeave;
	private bool goingBackwards;

	void Start () {
		newSpeed.x = speedx;
		newSpeed.y = speedy;

		currentTimeToLeave = timeToLeave;
	}

	void OnTriggerStay2D(Collider2D other)
    {
        if (other != null && other.tag == "PlayerBounds")
        {
			// The exit's position against its parent picks the direction that counts. An exit
			// right of the node only counts down while horizontalAxis is above 0.
			if (base.transform.position.x > base.transform.parent.position.x && horizontalAxis > 0) {
				currentTimeToLeave -= Time.deltaTime;
			}else if (base.transform.position.x < base.transform.parent.position.x && horizontalAxis < 0) {
				currentTimeToLeave -= Time.deltaTime;
			}else if (base.transform.position.y < base.transform.parent.position.y && verticalAxis < 0) {
				currentTimeToLeave -= Time.deltaTime;
			}else if (base.transform.position.y > base.transform.parent.position.y && verticalAxis > 0) {
				currentTimeToLeave -= Time.deltaTime;
			}
			// The timer isn't reset here, so once it reaches zero, leaveNode runs on every stay
			// frame until the player exits or turns.
			if (currentTimeToLeave <= 0) {
				leaveNode();
			}
		}
	}
	
	/// <summary>
	/// Values are compatible when they share a sign or are both zero. For example, 0.5 then 0.8
	/// keeps the timer, but 0.5 then -0.2 resets it.
	/// </summary>
	private bool AreAxesValuesCompatible(float currentValue, float newValue) {
		if (currentValue < 0 && newValue < 0) {
			return true;
		}else if (currentValue > 0 && newValue > 0) {
			return true;
		}else if (currentValue == 0 && newValue == 0) {
			return true;
		}
		return false;
	}
	
	private void OnHorizontalAxisChange(float newHorizontalAxisValue) {
		if (AreAxesValuesCompatible(horizontalAxis, newHorizontalAxisValue)) {
			return;
		}
		
		currentTimeToLeave = timeToLeave;
		horizontalAxis = newHorizontalAxisValue;
	}
	
	private void OnVerticalAxisChange(float newVerticalAxisValue) {
		if (AreAxesValuesCompatible(verticalAxis, newVerticalAxisValue)) {
			return;
		}
		
		currentTimeToLeave = timeToLeave;
		verticalAxis = newVerticalAxisValue;
	}

	void OnBCPlayerTurn() {
		if (goingBackwards) {
			goingBackwards = false;
		}
	}
	
	/// <summary>
	/// An exit left of the node needs the player facing left, and one right of it needs the player
	/// facing right.
	/// </summary>
	private void leaveNode() {
		// checks if its necessary to warm the player
		if (base.transform.position.x < base.transform.parent.position.x && GryphonKnight.GryphonKnight.instance.playerFacingRight) {
			// player must turn
			goingBackwards = true;
		}
		if (base.transform.position.x > base.transform.parent.position.x && !GryphonKnight.GryphonKnight.instance.playerFacingRight) {
			// player must turn
			goingBackwards = true;
		}

		if (!goingBackwards) {
			base.transform.parent.GetComponent<Node>().exitNode(this);
		}
	}
}
