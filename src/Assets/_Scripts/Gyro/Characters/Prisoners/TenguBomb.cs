/*
 * Runs a bomb thrown along x toward its scale's sign, falling under its own gravity until it
 * touches a player-tagged or Floor collider. Explode stops it, disables its collider, plays the
 * explosion sound when visible and triggers Hit. OnHitAnimationEnd then destroys it.
 */
using UnityEngine;


public class TenguBomb : MonoBehaviour
{
	public float horizontalSpeed = 3;
	public float fallingSpeed;
	public float gravity = 3;

	private GameObject root;
	private GameObject tenguFather;
	
	private bool hit;

	private Rigidbody2D rigidBody;

	private bool exploded;

	// Use this for initialization
	void Start () {
		root = GameObject.Find("Root");
		rigidBody = GetComponent<Rigidbody2D>();
		rigidBody.velocity = new Vector2(horizontalSpeed * transform.localScale.x, fallingSpeed);
	}
	
	// Update is called once per frame
	void Update () {
		if(!exploded)
		{
			// Manual gravity: with gravity 3 and fallingSpeed starting at 0, vertical speed
			// reaches -3 after one second.
			fallingSpeed -= gravity*Time.deltaTime;
			rigidBody.velocity = new Vector2(horizontalSpeed * transform.localScale.x, fallingSpeed);
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		// Only player-tagged or Floor colliders pass the check below; every other contact is
		// ignored.
		if((gameObject == null)||(other == null))
		{
			return;
		}
		// Check what the projectile hit
		if (!TagManager.IsPlayer (other.tag) && other.tag != "Floor")
		{
			return;
		}
		bool knight = other.transform.parent.GetComponent<GryphonKnight.GryphonKnight>() != null;
		
		Explode();

	}

	void Explode()
	{
		rigidBody.velocity = new Vector2 (0,0);
		GetComponent<Collider2D> ().enabled = false;
		exploded = true;
		if(GetComponent<Renderer>().isVisible){
			root.GetComponent<MelteLor.SFXManager>().playSound("Explosion_04",this.gameObject);
		}
		GetComponent<Animator>().SetTrigger("Hit");
	}

	void OnHitAnimationEnd()
	{
		Destroy(gameObject);
	}
}
