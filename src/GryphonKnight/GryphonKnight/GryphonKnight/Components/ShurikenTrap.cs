/*
 * A blade trap that exists only at chosen difficulty levels. Awake destroys it when
 * "CurrentDifficulty" is not listed. Update counts delayToStart down while the Animator is
 * disabled, then enables it. Animation events play the up and down sounds only while the trap is
 * visible.
 */
using System;
using System.Collections.Generic;
using MelteLor;
using UnityEngine;

public class ShurikenTrap : MonoBehaviour
{
	public List<int> difficulties = new List<int>{0,1,2};
	public float delayToStart;
	GameObject root;

	void Awake ()
	{
		// An empty list is treated as all three levels 0, 1 and 2.
		if (difficulties.Count == 0)
		{
			difficulties = new List<int>{0,1,2};
		}
		if (!difficulties.Contains(GameState.GetInt("CurrentDifficulty")))
		{
			Destroy(this.gameObject);
		}
	}

	void Start ()
	{
		root = GameObject.Find("Root");
	}

	void Update()
	{
		// Once the delay is used up or the Animator is already enabled, the else branch sets it
		// enabled on every later frame.
		if (delayToStart > 0f && !GetComponent<Animator>().enabled)
		{
			delayToStart -= Time.deltaTime;
		}
		else
		{
			GetComponent<Animator>().enabled = true;
		}
	}

	void OnUpAnimationEvent ()
	{
		if(GetComponent<Renderer>().isVisible ){
			root.GetComponent<SFXManager>().playSound("BladeTrap_Up", gameObject);
		}
	}

	void OnDownAnimationEvent ()
	{
		if(GetComponent<Renderer>().isVisible ){
			root.GetComponent<SFXManager>().playSound("BladeTrap_Down", gameObject);
		}
	}
}
