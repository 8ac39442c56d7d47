/*
 * Gives a projectile a fixed velocity once, in Start, chosen by the shootTurn of the Cannon on its
 * father object; on OnDeath it stops moving and plays an explosion sound.
 */
using UnityEngine;

public class Cannonball : MonoBehaviour {

	public float SpeedHorizontal;
	public float SpeedVertical;
	public GameObject father;

	private GameObject root;

	// Use this for initialization
	void Start () {
		root = GameObject.Find ("Root");

		// father must already be set when Start runs. With SpeedHorizontal 10 and SpeedVertical
		// 10, case 1 gives (7.7, 7.7). Any other shootTurn, such as the Cannon's initial -1,
		// leaves the prefab's velocity unchanged.
		switch (father.GetComponent<Cannon> ().shootTurn) {
		case 0:
			this.GetComponent<Rigidbody2D> ().velocity = new Vector2 (SpeedHorizontal, 0);
			break;
		case 1:
			this.GetComponent<Rigidbody2D> ().velocity = new Vector2 (SpeedHorizontal * 0.77f, SpeedVertical * 0.77f);
			break;
		case 2:
			this.GetComponent<Rigidbody2D> ().velocity = new Vector2 (0,SpeedVertical);
			break;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void setFather(GameObject father){
		this.father = father;
	}

	void OnDeath(){
		this.GetComponent<Rigidbody2D> ().velocity = new Vector2 (0,0);

		//Play sound dying
		if (GetComponent<Renderer> ().isVisible) {
			root.GetComponent<MelteLor.SFXManager> ().playSound ("Explosion_02", this.gameObject);
		}
	}
}
