/*
 * An enemy that moves each frame by speed. On death it plays a sound if visible, falls under
 * deathFallAcceleration, and repeatedly spawns explosion effects at child markers named
 * "Explosion" followed by a number.
 */
using MelteLor;
using UnityEngine;

public class KiteNinja : MonoBehaviour
{
	public GameObject explosionFX;
	public float deathFallAcceleration = -10f;
	public float timeBetweenExplosions = 0.2f;
	public int numberOfExplosions = 6;

	/// <summary>
	/// Counts down from numberOfExplosions to 1, picking markers Explosion6 to Explosion1 with the
	/// default of 6, then wraps back to the top.
	/// </summary>
	int explosionCounter;
	bool dead;
	GameObject root;
	Vector2 speed;

	void Start ()
	{
		root = GameObject.Find("Root");
		this.explosionCounter = this.numberOfExplosions;
	}

	void Update ()
	{
		if(dead){
			// Horizontal speed is zeroed and vertical speed accumulates. With -10, after 0.5
			// seconds speed.y is about -5.
			speed = new Vector2(0f, speed.y);
			speed += new Vector2(0f, deathFallAcceleration * Time.deltaTime);
		}
		transform.Translate(speed * Time.deltaTime);
	}

	void explode ()
	{
		if(GetComponent<Renderer>().isVisible ){
			// Finds the child marker named "Explosion" plus the current counter.
			var gameObject = transform.Find("Explosion" + explosionCounter).gameObject;
			Instantiate(explosionFX, gameObject.transform.position , gameObject.transform.rotation);
			this.explosionCounter--;
			if (this.explosionCounter == 0)
			{
				this.explosionCounter = this.numberOfExplosions;
			}
		}
	}

	void OnDeath ()
	{

		if (GetComponent<Renderer>().isVisible)
		{
			root.GetComponent<SFXManager>().playSound("NinjaMedium_Death", gameObject);
		}
		dead = true;
		// The first call comes almost immediately, then one every timeBetweenExplosions. Calls
		// made while off screen do nothing, so the counter does not advance.
		base.InvokeRepeating("explode", 0.0001f, this.timeBetweenExplosions);
	}

	void OnShootKunaiSFX ()
	{
		if (GetComponent<Renderer>().isVisible )
		{
			root.GetComponent<SFXManager>().playSound("NinjaMedium_ThrowKunai", gameObject);
		}
	}
		
}
