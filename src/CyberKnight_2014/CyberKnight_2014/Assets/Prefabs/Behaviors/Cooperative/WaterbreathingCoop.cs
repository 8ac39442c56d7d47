/*
 * Tints the parent's sprites when this trigger touches named zone colliders, but only while the
 * GryphonKnight instance carries a WaterbreathingArtifact. colorOnWater and colorOnSand apply the
 * artifact's underwater and undersand colors, colorOff restores white, and the artifact's own
 * sprite is skipped each time.
 */
using UnityEngine;

public class WaterbreathingCoop : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter2D(Collider2D other){
		// Without the artifact, no zone changes any color.
		if (GryphonKnight.GryphonKnight.instance.GetComponentInChildren<GryphonKnight.WaterbreathingArtifact> () != null) {
			if (other.name == "colorOnWater") {
				// The artifact is fetched by its instantiated clone name, so it must be a direct
				// child named Waterbreathing(Clone).
				GryphonKnight.WaterbreathingArtifact waterbreathing = GryphonKnight.GryphonKnight.instance.transform.Find ("Waterbreathing(Clone)").GetComponent<GryphonKnight.WaterbreathingArtifact> ();
				foreach (SpriteRenderer child in transform.parent.GetComponentsInChildren<SpriteRenderer>()){
					if (child.name != "Waterbreathing(Clone)") {
						child.color = waterbreathing.underwaterColor;
					}
				}
			}
			if (other.name == "colorOnSand") {	
				GryphonKnight.WaterbreathingArtifact waterbreathing = GryphonKnight.GryphonKnight.instance.transform.Find ("Waterbreathing(Clone)").GetComponent<GryphonKnight.WaterbreathingArtifact> ();
				foreach (SpriteRenderer child in transform.parent.GetComponentsInChildren<SpriteRenderer>()){
					if (child.name != "Waterbreathing(Clone)") {
						child.color = waterbreathing.undersandColor;
					}
				}
			}
			if (other.name == "colorOff") {
				foreach (SpriteRenderer child in transform.parent.GetComponentsInChildren<SpriteRenderer>()){
					if (child.name != "Waterbreathing(Clone)") {
						// Opaque white leaves each sprite's texture colors untinted.
						child.color = new Color(1f,1f,1f,1f);
					}
				}
			}
		}
	}
}
