/*
 * Moves the raven in straight, timed glides, picks the frogmoth mouth anchors by difficulty and
 * lets a frogmoth tongue carry it. moveRavenToPosition sets a constant velocity, which Update
 * applies each frame until the timer runs out. At that point the raven snaps to the target, takes
 * its final facing and tells Root it is in place. While the tongue holds the raven, Update follows
 * the tongue's KnightTongue child instead.
 */
using UnityEngine;
using System;

public class Raven : MonoBehaviour
{
	public GameObject frogmothMouthPivotEasy;
	public GameObject frogmothOutMouthPivotEasy;
	public GameObject frogmothMouthPivotMedium;
	public GameObject frogmothOutMouthPivotMedium;
	public GameObject frogmothMouthPivotHard;
	public GameObject frogmothOutMouthPivotHard;
	private GameObject frogmothMouthPivot;
	private GameObject frogmothOutMouthPivot;

	private GameObject root;

	private int finalScale = 1;
	private int initialScale = 1;

	private float timeToReach;
	private Vector2 currentVelocity;
	private Vector2 destination;
	private bool moving;

	private bool tookByTongue;
	private GameObject tonguePivot;

	private bool once = true;

	void Start () 
	{
		root = GameObject.Find("Root");

		// Difficulty 0 uses the easy anchors, 1 uses the medium ones, and any other value uses the
		// hard ones.
		int currentDifficulty = MelteLor.GameState.GetInt("CurrentDifficulty");

		switch(currentDifficulty)
		{
			case 0:
			frogmothMouthPivot = frogmothMouthPivotEasy;
			frogmothOutMouthPivot = frogmothOutMouthPivotEasy;
			break;
			case 1:
			frogmothMouthPivot = frogmothMouthPivotMedium;
			frogmothOutMouthPivot = frogmothOutMouthPivotMedium;
			break;
			default:
			frogmothMouthPivot = frogmothMouthPivotHard;
			frogmothOutMouthPivot = frogmothOutMouthPivotHard;
			break;
		}
	}
	
	void Update ()
	{
		if(!tookByTongue)
		{
			// Snapping to the destination discards any overshoot left by the last frame's step.
			if((timeToReach <= 0)  && moving)
			{
				transform.position = new Vector3(destination.x,destination.y,transform.position.z);

				GetComponent<Animator>().SetTrigger("Stop");
				transform.localScale = new Vector3(finalScale,1,1);

				root.SendMessage("activateTrigger", "ravenOnPosition");

				moving = false;
			}
			else if(moving)
			{
				timeToReach -= Time.deltaTime;
				transform.Translate(currentVelocity * Time.deltaTime);
			}
		}
		else
		{
			// A destroyed tongue pivot compares equal to null, which releases the raven.
			if(tonguePivot == null)
			{
				tookByTongue = false;
			}
			else
			{
				transform.position = tonguePivot.transform.position;
			}
		}
	}

	void moveRavenToPosition (Vector2 position, float time, bool startLookingLeft, bool finishLookingLeft)
	{
		if(startLookingLeft)
		{
			initialScale = 1;
		}
		else
		{
			initialScale = -1;
		}

		if(finishLookingLeft)
		{
			finalScale = 1;
		}
		else
		{
			finalScale = -1;
		}

		transform.localScale = new Vector3(initialScale,1,1);

		destination = position;
		// The velocity covers the distance in exactly time seconds; moving from (0, 0) to (3, 1)
		// in 0.5 s gives (6, 2) per second.
		currentVelocity = (position - (Vector2)transform.position) / time;
		moving = true;
		timeToReach = time;
	}

	void outOfFrogmothMouth (float time)
	{
		bool lookingLeftStart = false;
		bool lookingLeftEnd = false;

		// Facing follows the mouth pivot's parent: a positive x scale faces left at both ends of
		// the glide, and anything else faces right.
		if(frogmothMouthPivot.transform.parent.transform.localScale.x > 0)
		{
			lookingLeftStart = true;
			lookingLeftEnd = true;
		}

		transform.position = frogmothMouthPivot.transform.position;

		moveRavenToPosition(frogmothOutMouthPivot.transform.position, time, lookingLeftStart, lookingLeftEnd);
	}

	void OnTriggerEnter2D (Collider2D other)
	{
		// once lets only the first tongue contact grab the raven.
		if(other.name.Contains("Frogmoth_Tongue") && once)
		{
			tookByTongue = true;
			root.GetComponent<MelteLor.SFXManager>().playSound("RavenSwallow", gameObject);
			tonguePivot = other.gameObject.transform.Find("KnightTongue").gameObject;
			once = false;
		}
	}

	void tongueRecoil ()
	{
		if(tookByTongue)
		{
			moveRavenToPosition(tonguePivot.transform.parent.transform.position, 0.25f, true, true);
			tookByTongue = false;
		}
	}
}
