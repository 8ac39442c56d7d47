/*
 * Mirrors the knight's poison and psionic conditions on the coop avatar by scaling or negating its
 * speed, and Update undoes each one when its timer runs out. TrySetCondition ignores any condition
 * while the avatar is invulnerable, and a repeat only restarts the timer.
 */
using UnityEngine;

// On the coop avatar: the knight's conditions, applied to the avatar's speed
public class CoopConditions : MonoBehaviour {

	public float poisonDuration = 3;
	public float poisonSpeedMultiplier = 0.5f;
	public float psionicDuration = 3;

	private CoopAvatar avatar;
	private float poisonCounter;
	private float psionicCounter;
	private float speedBeforePoison;

	void Awake () {
		avatar = GetComponent<CoopAvatar>();
	}

	void Update () {
		if (poisonCounter > 0) {
			poisonCounter -= Time.deltaTime;
			if (poisonCounter <= 0) {
				// Sign keeps a psionic inversion in place: speed 2.73 poisoned to 1.365, then
				// inverted to -1.365, is restored to -2.73; when psionic ends it becomes 2.73.
				avatar.speed = speedBeforePoison * Mathf.Sign(avatar.speed);
			}
		}

		if (psionicCounter > 0) {
			psionicCounter -= Time.deltaTime;
			if (psionicCounter <= 0) {
				avatar.speed = -avatar.speed;
			}
		}
	}

	public void TrySetCondition (KnightConditions.ConditionTypes condition) {
		if (avatar.IsInvulnerable) {
			return;
		}

		switch (condition) {
			case KnightConditions.ConditionTypes.Poison:
				if (poisonCounter <= 0) {
					speedBeforePoison = Mathf.Abs(avatar.speed);
					avatar.speed *= poisonSpeedMultiplier;
				}
				poisonCounter = poisonDuration;
				break;

			case KnightConditions.ConditionTypes.Psionic:
				if (psionicCounter <= 0) {
					avatar.speed = -avatar.speed;
				}
				psionicCounter = psionicDuration;
				break;
		}
	}
}
