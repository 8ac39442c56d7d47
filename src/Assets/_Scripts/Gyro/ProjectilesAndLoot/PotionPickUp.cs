/*
 * Runs a potion pickup that picks a random potionList entry on Start and passes it to the
 * Animator's Function parameter. It shares HealthUp's vanish timer and FlyHoming switching: once
 * homing or pick sets cantVanish, it is no longer destroyed. pick makes the knight spawn and use
 * the chosen potion, and records the pickup for the all-potion-drops achievement.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using MelteLor;
using Enemy;

public class PotionPickUp : MonoBehaviour
{
	private bool vanishing;
	private bool cantVanish;
	public List<int> potionList = new List<int> ();

	public float timeBeforeVanishAnimation = 5;
	public float timeDuringVanishAnimation = 2;

	private int chosenPotion;
	private Animator _animator;
	private FlyHoming _flyHoming;

	private bool _componentsCached;

	void Start ()
	{
		CacheComponents ();
		
		// The integer range excludes the upper bound, so with three entries chosenPotion is 0, 1
		// or 2. An empty list makes the lookup below throw.
		chosenPotion = UnityEngine.Random.Range (0, potionList.Count);
		_animator.SetInteger ("Function", potionList [chosenPotion]);
	}

	private void CacheComponents ()
	{
		if (_componentsCached) return;

		_animator = GetComponent<Animator> ();
		_flyHoming = GetComponent<FlyHoming>();
		
		_componentsCached = true;
	}

	// Update is called once per frame
	void Update ()
	{
		if (!cantVanish) {
			if (!vanishing) {
				timeBeforeVanishAnimation -= Time.deltaTime;
				
				if (timeBeforeVanishAnimation <= 0) {
					vanishing = true;
					_animator.SetBool ("Vanishing", true);
				}
			} else if (_animator.GetBool ("Vanishing")) {
				timeDuringVanishAnimation -= Time.deltaTime;
				
				if (timeDuringVanishAnimation <= 0) {
					Destroy (gameObject);
				}
			}
		}
	}

	public void pick ()
	{
		CacheComponents ();

		gameObject.tag = "Junk";
		cantVanish = true;
		_flyHoming.enabled = false;
		_animator.SetBool ("Vanishing", false);

		_animator.SetTrigger ("Picked");

	    GryphonKnight.GryphonKnight knight = GryphonKnight.GryphonKnight.instance;
		knight.spawnAndUsePotion(potionList [chosenPotion]);
		// The key uses the list index, not the potion value, so index 1 records "pickup1".
		Achievement.addToCollection(AchievementConstants.ST_ALL_POTIONS_DROPS, "pickup" + chosenPotion);
	}

	public void goToKnight ()
	{
		TryActivateHoming (false);
	}

	public void goToSquire ()
	{
		TryActivateHoming (true);
	}

	private void TryActivateHoming (bool goToSquire)
	{
		CacheComponents();

		//already enabled? process the command only once
		//this is called on every update, so use this method to guard
		if (_flyHoming.enabled) return;

		_flyHoming.GoToSquire = goToSquire;

		_flyHoming.enabled = true;

		_animator.SetBool ("Vanishing", false);
		cantVanish = true;
	}
}
