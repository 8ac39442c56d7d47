/*
 * A fixed cannon that fires a new shot when a projectile hits it while visible. A hit sets the
 * Animator's Shoot trigger and swaps the cannon's collider for the HitDecoy child's collider. The
 * animation then calls OnShootAnimation, which spawns the shot through activate, and
 * OnShootAnimationEnd swaps the colliders back. shotCannon selects both the numbered child whose
 * rotation orients the shot and the direction of the shot's velocity.
 */
using UnityEngine;

public class PuzzleCannon : MonoBehaviour
{
	public int shotCannon;

	public float shotSpeed;
	public GameObject projectile;
	private GameObject shotPivot;

	private GameObject root;

	/// <summary>
	/// Instance ID of the last spawned shot, so the cannon ignores the trigger that its own new
	/// shot raises at the muzzle.
	/// </summary>
	private int spawnedBulletId;

	void Start ()
	{
		shotPivot = transform.Find("ShotPivot").gameObject;
		root = GameObject.Find("Root");
	}

	void entryAnimationFinish ()
	{
		transform.Find(shotCannon.ToString()).GetComponent<Renderer>().enabled = true;
	}

	void OnTriggerEnter2D (Collider2D other)
	{
		if(other.gameObject.GetInstanceID() == spawnedBulletId)
		{
			return;
		}

		if(other != null && other.tag == "Projectile" && GetComponent<Renderer>().isVisible)
		{
			GetComponent<Animator>().SetTrigger("Shoot");
			GetComponent<Collider2D>().enabled = false;
			transform.Find("HitDecoy").GetComponent<Collider2D>().enabled = true;
		}

		if(other != null && other.name == "PuzzleShot(Clone)" && GetComponent<Renderer>().isVisible)
		{
			other.gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(0,0);
			other.gameObject.GetComponent<Animator>().SetTrigger("Hit");
			Destroy(other.gameObject, 1);
		}
	}

	void OnShootAnimation ()
	{
		activate();
	}

	void OnShootAnimationEnd ()
	{
		GetComponent<Collider2D>().enabled = true;
		transform.Find("HitDecoy").GetComponent<Collider2D>().enabled = false;
	}

	void activate ()
	{
		if(GetComponent<Renderer>().isVisible)
		{
			root.GetComponent<MelteLor.SFXManager>().playSound("ShotPuzzle_Shoot", gameObject);
		}

		GameObject shot = (GameObject)Instantiate(projectile, shotPivot.transform.position, transform.Find(shotCannon.ToString()).transform.rotation);
		shot.transform.parent = root.transform;

		spawnedBulletId = shot.GetInstanceID();

		// Index 0 points up, and each step turns 45° clockwise. Diagonals use 0.7 per axis, so a
		// shotSpeed of 10 gives (7, 7), about 9.9 in total. An index outside 0–7 leaves the
		// velocity as it was when the shot was instantiated.
		switch(shotCannon)
		{
			case 0:
				shot.GetComponent<Rigidbody2D>().velocity = new Vector2(0, shotSpeed);
				break;
			case 1:
				shot.GetComponent<Rigidbody2D>().velocity = new Vector2(shotSpeed*0.7f, shotSpeed*0.7f);
				break;
			case 2:
				shot.GetComponent<Rigidbody2D>().velocity = new Vector2(shotSpeed, 0);
				break;
			case 3:
				shot.GetComponent<Rigidbody2D>().velocity = new Vector2(shotSpeed*0.7f, -shotSpeed*0.7f);
				break;
			case 4:
				shot.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -shotSpeed);
				break;
			case 5:
				shot.GetComponent<Rigidbody2D>().velocity = new Vector2(-shotSpeed*0.7f, -shotSpeed*0.7f);
				break;
			case 6:
				shot.GetComponent<Rigidbody2D>().velocity = new Vector2(-shotSpeed, 0);
				break;
			case 7:
				shot.GetComponent<Rigidbody2D>().velocity = new Vector2(-shotSpeed*0.7f, shotSpeed*0.7f);
				break;
		}
	}
}
