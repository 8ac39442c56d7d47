using UnityEngine;

// The Knight Shadow's energy ray; the Enemy.DeathRay beside it grows, powers down and removes it
public class ShadowRay : MonoBehaviour {

	// Powers the ray down now
	public void die() {
		GetComponent<Enemy.DeathRay>().duration = 0;
	}
}
