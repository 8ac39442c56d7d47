using UnityEngine;

// On the knight's hurt collider (a child tagged Player): what touches it reaches the knight
public class KnightHurtBox : MonoBehaviour {

	void OnTriggerEnter2D (Collider2D other) {
		transform.parent.GetComponent<GryphonKnight.GryphonKnight>().hurtBoxEnter(other);
	}

	void OnTriggerStay2D (Collider2D other) {
		transform.parent.GetComponent<GryphonKnight.GryphonKnight>().hurtBoxStay(other);
	}
}
