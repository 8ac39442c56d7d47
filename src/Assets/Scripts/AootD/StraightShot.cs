using UnityEngine;

// Moves the Knight Shadow's shot straight along x (speed's sign is the direction);
// the Enemy.EnemyProjectile beside it, with speed and gravity 0, handles the hit and the removal off screen
public class StraightShot : MonoBehaviour {

	public float speed = 5;

	void Update () {
		transform.position += new Vector3(speed * Time.deltaTime, 0, 0);
	}
}
