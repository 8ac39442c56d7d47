using UnityEngine;

public class Cannon : MonoBehaviour {

	public int shootTurn = -1;
	public GameObject smokeFX;

	private float timeToOpen;

	private GameObject shotPivot;
	private bool isOpen;

	private GameObject root;

	// Use this for initialization
	void Start () {
		shotPivot = transform.Find ("ShotPivot").gameObject;
		root = GameObject.Find ("Root");
	}
	
	// Update is called once per frame
	void Update () {
		//If the cannon is shown to the player, it should update its animation
		if (GetComponent<Renderer> ().isVisible) {
			timeToOpen += Time.deltaTime;

			transform.GetComponent<Animator> ().SetFloat ("OpenCounter", timeToOpen);
		}
	}

	//Animation Events
	void shootSpecific(){
		if (isOpen) {
			
			shootTurn++;

			if (shootTurn > 2) {
				shootTurn = 0;
			}

			switch (shootTurn) {
			case 0:
				transform.GetComponent<Animator> ().SetTrigger ("ShootHorizontal");
				break;
			case 1:
				transform.GetComponent<Animator> ().SetTrigger ("ShootDiagonal");
				break;
			case 2:
				transform.GetComponent<Animator> ().SetTrigger ("ShootVertical");
				break;
			}
		}
	}

	void OnOpenAnimationEnd(){
		isOpen = true;
	}

	void OnShootAnimationEnd(){
		Instantiate (smokeFX, shotPivot.transform.position, shotPivot.transform.rotation);
		//Play sound shooting
		if (GetComponent<Renderer> ().isVisible) {
			root.GetComponent<MelteLor.SFXManager> ().playSound ("ShipCannon_Shot01", this.gameObject);
		}
	}

	void OnDeath(){
		//Play sound dying
		if (GetComponent<Renderer> ().isVisible) {
			root.GetComponent<MelteLor.SFXManager> ().playSound ("Explosion_03", this.gameObject);
		}
	}
}
