/*
 * A cannon that cycles through the exit/entry pairs in redirectSequence and fires out of the
 * current exit when a puzzle shot reaches the current entry. A projectile hit calls activate,
 * which advances the index and starts the deactivate animation. OnDeactivateAnimationFinish then
 * shows only the new Exit and Entry children, and OnActivateAnimationFinish moves the shot pivot
 * onto the exit. A PuzzleEntry on the entry calls activateShootAnimation, and that animation's
 * events, OnShootAnimation and OnShootAnimationEnd, spawn the shot and restore the collider.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class RedirectCannon : MonoBehaviour
{
	/// <summary>
	/// Child indices: exit selects the child "Exit{n}" and the shot direction, and entry selects
	/// the child "Entry{n}".
	/// </summary>
	[Serializable]
	public class RedirectState
	{
		public int exit;
		public int entry;
	}
	/// <summary>
	/// The list must hold at least one entry, because every lookup indexes it with
	/// currentRedirectState.
	/// </summary>
	public List<RedirectState> redirectSequence = new List<RedirectState>();

	public float shotSpeed;
	public GameObject projectile;
	private GameObject shotPivot;

	private GameObject root;

	/// <summary>
	/// ID of the latest spawned shot; OnTriggerEnter2D ignores it so a fresh shot does not
	/// retrigger its own cannon.
	/// </summary>
	private int spawnedBulletId;
	public bool randomStart;

	private int currentRedirectState;

	void Start ()
	{
		root = GameObject.Find("Root");
		shotPivot = transform.Find("ShotPivot").gameObject;

		if(randomStart)
		{
			currentRedirectState = UnityEngine.Random.Range(0, redirectSequence.Count);
		}
	}

	void entryAnimationFinish ()
	{
		transform.Find("Exit"+redirectSequence[currentRedirectState].exit).GetComponent<Renderer>().enabled = true;
		transform.Find("Entry"+redirectSequence[currentRedirectState].entry).GetComponent<Renderer>().enabled = true;
		transform.Find("Entry"+redirectSequence[currentRedirectState].entry).GetComponent<Collider2D>().enabled = true;
	}

	void OnTriggerEnter2D (Collider2D other)
	{
		if(other.gameObject.GetInstanceID() == spawnedBulletId)
		{
			return;
		}
		if(other != null && other.name == "PuzzleShot(Clone)" && GetComponent<Renderer>().isVisible)
		{
			other.gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(0,0);
			other.gameObject.GetComponent<Animator>().SetTrigger("Hit");
			Destroy(other.gameObject, 1);
		}

		if(other != null && other.tag == "Projectile" && GetComponent<Renderer>().isVisible)
		{
			activate();
		}
	}

	void OnReset ()
	{
		if(randomStart)
		{
			// Range(0, Count) gives 0 to Count-1. Subtracting one and then applying activate's
			// increment yields a random state in the same range; with Count 3 and a roll of 0, for
			// example, the state ends at 0. Without randomStart, -1 plus the increment restarts
			// the sequence at state 0.
			currentRedirectState = UnityEngine.Random.Range(0, redirectSequence.Count)-1;
			activate();
		}
		else
		{
			currentRedirectState = -1;
			activate();
		}
	}

	void activate()
	{
		if(GetComponent<Renderer>().isVisible)
		{
			root.GetComponent<MelteLor.SFXManager>().playSound("ShotPuzzle_Change", gameObject);
		}
		GetComponent<Animator>().SetBool("Activated", false);
		// While the cannon's collider is off, the HitDecoy collider is on; the activate-finish and
		// shoot-end events swap them back.
		GetComponent<Collider2D>().enabled = false;
		transform.Find("HitDecoy").GetComponent<Collider2D>().enabled = true;

		currentRedirectState++;
		if(currentRedirectState >= redirectSequence.Count)
		{
			currentRedirectState = 0;
		}
	}

	void OnDeactivateAnimationFinish ()
	{
		foreach(Transform child in transform)
		{
			if(child.GetComponent<Renderer>() != null)
			{
				child.GetComponent<Renderer>().enabled = false;
			}

			// HitDecoy keeps its collider, so the swap made in activate stays in force until the
			// activate animation finishes.
			if(child.GetComponent<Collider2D>() != null && child.name != "HitDecoy")
			{
				child.GetComponent<Collider2D>().enabled = false;
			}
		}

		transform.Find("Exit"+redirectSequence[currentRedirectState].exit).GetComponent<Renderer>().enabled = true;
		transform.Find("Entry"+redirectSequence[currentRedirectState].entry).GetComponent<Renderer>().enabled = true;
		transform.Find("Entry"+redirectSequence[currentRedirectState].entry).GetComponent<Collider2D>().enabled = true;

		GetComponent<Animator>().SetBool("Activated", true);
	}

	void activateShootAnimation ()
	{
		GetComponent<Animator>().SetTrigger("Shoot");
		GetComponent<Collider2D>().enabled = false;
		transform.Find("HitDecoy").GetComponent<Collider2D>().enabled = true;
	}

	void OnShootAnimationEnd ()
	{
		GetComponent<Collider2D>().enabled = true;
		transform.Find("HitDecoy").GetComponent<Collider2D>().enabled = false;
	}

	void OnActivateAnimationFinish ()
	{
		GetComponent<Collider2D>().enabled = true;
		transform.Find("HitDecoy").GetComponent<Collider2D>().enabled = false;
		// The shot pivot sits on the current exit, 0.02 further along z.
		shotPivot.transform.position = new Vector3(transform.Find("Exit"+redirectSequence[currentRedirectState].exit).transform.position.x, transform.Find("Exit"+redirectSequence[currentRedirectState].exit).transform.position.y, transform.Find("Exit"+redirectSequence[currentRedirectState].exit).transform.position.z + 0.02f);
	}

	public void OnShootAnimation ()
	{
		if(GetComponent<Renderer>().isVisible)
		{
			root.GetComponent<MelteLor.SFXManager>().playSound("ShotPuzzle_Shoot", gameObject);
		}


		GameObject shot = (GameObject)Instantiate(projectile, shotPivot.transform.position, transform.Find("Exit"+redirectSequence[currentRedirectState].exit).transform.rotation);
		spawnedBulletId = shot.GetInstanceID();
		shot.transform.parent = root.transform;

		// Exit 0 fires up, and each step turns 45° clockwise. Diagonals use 0.7 per axis, so a
		// shotSpeed of 10 gives about 9.9 in total.
		switch(redirectSequence[currentRedirectState].exit)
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
