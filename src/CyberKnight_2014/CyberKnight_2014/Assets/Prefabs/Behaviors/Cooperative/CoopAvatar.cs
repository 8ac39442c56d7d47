/*
 * Moves the second player's squire each frame from the "Squire" player's raw axes plus the
 * camera's own motion, clamped inside the camera bounds. It fires a projectile at most every
 * shotInterval while the knight has input. Touched collectables go to the knight, while enemies
 * and hazards cost squire power and start a short invulnerability. GryphonKnight.instance and its
 * mainCamera must exist every frame Update runs.
 */
using UnityEngine;
using Rewired;

// The second player's squire: flies with the "Squire" player's input inside the camera, shoots,
// picks collectables for the knight and loses squire power when hit
public class CoopAvatar : MonoBehaviour {

	public Sprite UiSprite;
	public GameObject projectile;
	public float shotInterval = 0.3f;
	public float invulnerabilityTime = 1;
	public float speed;

	private Player player;
	private Squire squire;
	private GameObject root;
	private float shotCounter;
	private float invulnerabilityCounter;

	public bool IsInvulnerable { get { return invulnerabilityCounter > 0; } }

	void Awake () {
		player = ReInput.players.GetPlayer("Squire");
		squire = GetComponent<Squire>();
		root = GameObject.Find("Root");
	}

	void Update () {
		GryphonKnight.GryphonKnight knight = GryphonKnight.GryphonKnight.instance;
		MainCameraBahavior mainCamera = knight.mainCamera;

		Vector2 move = new Vector2(player.GetAxisRaw("Right") - player.GetAxisRaw("Left"), player.GetAxisRaw("Up") - player.GetAxisRaw("Down"));
		// Adding the camera's speedVector keeps the squire in place on screen while the camera
		// scrolls: with no input and speedVector (2, 0), it moves 2 units right per second along
		// with it. A negative speed, as CoopConditions sets for psionic, reverses only the input
		// part.
		Vector3 position = transform.position + (Vector3)(move * speed + mainCamera.speedVector) * Time.deltaTime;
		position.x = Mathf.Clamp(position.x, mainCamera.leftBound, mainCamera.rightBound);
		position.y = Mathf.Clamp(position.y, mainCamera.bottomBound, mainCamera.topBound);
		transform.position = position;

		if (invulnerabilityCounter > 0) {
			invulnerabilityCounter -= Time.deltaTime;
		}

		shotCounter -= Time.deltaTime;
		// shotCounter keeps falling while no shot is fired, so the first press after a pause
		// shoots at once.
		if (player.GetButton("Shoot") && shotCounter <= 0 && knight.inputEnabled) {
			GameObject shot = (GameObject)Instantiate(projectile, transform.position, transform.rotation);
			shot.layer = gameObject.layer;
			shot.transform.parent = root.transform;
			shotCounter = shotInterval;
		}
	}

	void OnTriggerEnter2D (Collider2D other) {
		if (other.tag == "Collectable") {
			GryphonKnight.GryphonKnight.instance.pickCollectable(other);
		} else if (TagManager.IsEnemyOrHazard(other.tag)) {
			TakeDamageIfNotInvulneerable();
		}
	}

	public void TakeDamageIfNotInvulneerable () {
		if (IsInvulnerable) {
			return;
		}

		// Damage and the invulnerability window start together, so the next hit inside
		// invulnerabilityTime returns early above.
		squire.losePower();
		invulnerabilityCounter = invulnerabilityTime;
		GryphonKnight.GryphonKnight.instance.mainCamera.shake(0.2f, Players.Squire);
	}
}
