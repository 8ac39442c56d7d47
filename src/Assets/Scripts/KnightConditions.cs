/*
 * Applies timed conditions to the knight. onConditionChange, received as a message, slows him for
 * poison or flips his movement for psionic. Update counts each timer down and undoes the effect
 * once the timer reaches zero. A repeat hit while a condition is active only restarts its timer.
 */
using UnityEngine;

// On the knight: conditions sent by enemy projectiles, clouds and shields (onConditionChange)
public class KnightConditions : MonoBehaviour {

	public enum ConditionTypes {
		None,
		Poison,
		Psionic
	}

	// Poison slows the knight down, psionic inverts his controls
	public float poisonDuration = 3;
	public float poisonSpeedMultiplier = 0.5f;
	public float psionicDuration = 3;

	private GryphonKnight.GryphonKnight knight;
	private float poisonCounter;
	private float psionicCounter;
	private float speedBeforePoison;

	void Awake () {
		knight = GetComponentInParent<GryphonKnight.GryphonKnight>();
	}

	void Update () {
		if (poisonCounter > 0) {
			poisonCounter -= Time.deltaTime;
			if (poisonCounter <= 0) {
				knight.changeSpeed(speedBeforePoison);
			}
		}

		if (psionicCounter > 0) {
			psionicCounter -= Time.deltaTime;
			if (psionicCounter <= 0) {
				knight.invertSpeed();
			}
		}
	}

	void onConditionChange (ConditionTypes condition) {
		switch (condition) {
			case ConditionTypes.Poison:
				// The speed is saved only on the first hit so the base speed survives; a second
				// poison would otherwise save the already slowed value and never restore the full
				// speed.
				if (poisonCounter <= 0) {
					speedBeforePoison = Mathf.Abs(knight.moveSpeed);
					knight.changeSpeed(speedBeforePoison * poisonSpeedMultiplier);
				}
				poisonCounter = poisonDuration;
				break;

			case ConditionTypes.Psionic:
				if (psionicCounter <= 0) {
					knight.invertSpeed();
				}
				psionicCounter = psionicDuration;
				break;
		}
	}
}
