/*
 * Moves the knight along straight timed paths for scripted scenes, taking it off camera-following
 * during the move and restoring the earlier state on arrival; it also runs a timed hurt animation
 * loop. startMove fixes a constant velocity so Update covers the distance in the given time, and
 * arrive then puts the knight exactly on the destination, keeping its current z.
 */
using UnityEngine;

namespace GryphonKnight
{
	// On the knight beside GryphonKnight: scripted moves for cutscenes, bosses and barriers
	public class KnightActor : MonoBehaviour {

		private GryphonKnight knight;
		private Animator anim;
		private Vector3 destination;
		private Vector3 velocity;
		private float timeToReach;
		private bool moving;
		private bool wasFollowingCamera;
		private bool turnCollidersOn;
		private float hurtLoopCounter;

		void Awake () {
			knight = GetComponent<GryphonKnight>();
			anim = GetComponent<Animator>();
		}

		void Update () {
			if (moving) {
				// Example: 3 units in 1.5 s moves 2 units per second, and the frame in which time
				// runs out goes straight to the destination.
				timeToReach -= Time.deltaTime;
				if (timeToReach <= 0f) {
					arrive();
				} else {
					transform.position += velocity * Time.deltaTime;
				}
			}

			if (hurtLoopCounter > 0f) {
				hurtLoopCounter -= Time.deltaTime;
				// A new startHurtLoopKnight call restarts this countdown.
				if (hurtLoopCounter <= 0f) {
					anim.SetBool("HitLoop", false);
				}
			}
		}

		// Puts the knight there at once
		public void moveToPosition (Vector3 position) {
			destination = position;
			// If no move is running, arrive only sets the position and leaves camera-following and
			// colliders as they were.
			arrive();
		}

		public void moveToPosition (Vector3 position, float time) {
			moveToPosition(position, time, knight.playerFacingRight, false);
		}

		public void moveToPosition (Vector3 position, float time, bool facingRight, bool goBack) {
			startMove(position, time, facingRight, goBack, false);
		}

		public void moveToPositionAndTurnColliderOn (Vector3 position, float time, bool facingRight) {
			startMove(position, time, facingRight, false, true);
		}

		public void startHurtLoopKnight (bool takeDamage, float duration) {
			anim.SetBool("HitLoop", true);
			hurtLoopCounter = duration;
			if (takeDamage) {
				knight.TakeDamageIfNotInvencible();
			}
		}

		void hideKnight () {
			foreach (Renderer knightRenderer in GetComponentsInChildren<Renderer>()) {
				knightRenderer.enabled = false;
			}
		}

		// Moves in world space (velocity = distance / time), off the camera's scroll until it arrives
		private void startMove (Vector3 position, float time, bool facingRight, bool goBack, bool collidersOn) {
			// Only the first of overlapping moves records the following state, so chaining moves
			// does not lose it.
			if (!moving) {
				wasFollowingCamera = knight.FollowingCamera;
			}
			knight.stopFollowingCamera();
			knight.setVelocity(Vector2.zero);

			if (facingRight != knight.playerFacingRight) {
				knight.turnKnight();
			}

			anim.SetBool("GoUp", false);
			anim.SetBool("GoDown", false);
			anim.SetBool("GoBack", goBack);

			destination = position;
			velocity = (position - transform.position) / time;
			// z is zeroed, so a move never changes the knight's depth.
			velocity.z = 0f;
			timeToReach = time;
			turnCollidersOn = collidersOn;
			moving = true;
		}

		private void arrive () {
			transform.position = new Vector3(destination.x, destination.y, transform.position.z);
			if (!moving) {
				return;
			}

			moving = false;
			anim.SetBool("GoBack", false);
			if (wasFollowingCamera) {
				knight.followCamera();
			}
			if (turnCollidersOn) {
				// Re-enables the colliders on the knight and its children, as asked for by
				// moveToPositionAndTurnColliderOn.
				foreach (Collider2D knightCollider in GetComponentsInChildren<Collider2D>()) {
					knightCollider.enabled = true;
				}
			}
		}
	}
}
