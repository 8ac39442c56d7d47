/*
 * An element puzzle. Five element-hit messages each light one element. Entering the gong's node
 * plays each lit element's light-up trigger once. A strong projectile hit broadcasts message from
 * Root when all five are lit, node.isInNode holds and canActivate is set. If StageParameters
 * already lists message at Start, the broadcast is sent at once with byStageParam true. The
 * byparam flag on hits suppresses the puzzle-solved sound and, for earth, the immediate light-up.
 */
using System;
using System.Collections.Generic;
using MelteLor;
using UnityEngine;

public class Gong : MonoBehaviour
{
	public Node node;
	public MainCameraBahavior mainCamera;
	public string message;

	/// <summary>
	/// The element flags record hits. The once flags make each element's trigger play only on the
	/// first node entry after it is lit.
	/// </summary>
	bool elementAir, elementEarth, elementFire, elementVoid, elementWater;
	bool onceAir, onceEarth, onceFire, onceVoid, onceWater;

	Animator animator;
	GameObject root;
	bool canActivate;
	bool activeByParam;

	void Start()
	{
		root = GameObject.Find("Root");
		animator = transform.GetComponent<Animator>();
		// The stage parameter array is copied into a List only to use Contains, which matches the
		// exact string.
		if (new List<string>(GameState.GetStringArray("StageParameters")).Contains(message))
		{
			activeByParam = true;
			activate(true);
		}
	}

	void Update()
	{
	}

	void OnBCEnterNode(Node nodeReached)
	{
		if (nodeReached == node)
		{
			var sfx = false;
			if (elementAir && !onceAir)
			{
				animator.SetTrigger("Air");
				sfx = true;
				onceAir = true;
			}
			if (elementEarth && !onceEarth)
			{
				animator.SetTrigger("Earth");
				sfx = true;
				onceEarth = true;
			}
			if (elementFire && !onceFire)
			{
				animator.SetTrigger("Fire");
				sfx = true;
				onceFire = true;
			}
			if (elementVoid && !onceVoid)
			{
				animator.SetTrigger("Void");
				sfx = true;
				onceVoid = true;
			}
			if (elementWater && !onceWater)
			{
				animator.SetTrigger("Water");
				sfx = true;
				onceWater = true;
			}
			if (sfx)
			{
				root.GetComponent<SFXManager>().playSound("Element_LightUp", gameObject);
			}
			// canActivate is set here on entry with all five lit, or by the earth handler. The
			// other hit handlers only play the solved sound.
			if (checkComplete(false, false))
			{
				canActivate = true;
			}
		}
	}

	void OnBCAirElementHit(bool byparam)
	{
		elementAir = true;
		checkComplete(true, byparam);
	}

	void OnBCEarthElementHit(bool byparam)
	{
		elementEarth = true;
		if (!byparam)
		{
			animator.SetTrigger("Earth");
			if (GetComponent<SpriteRenderer>().isVisible)
			{
				root.GetComponent<SFXManager>().playSound("Element_LightUp", gameObject);
			}
		}
		if (checkComplete(true, byparam))
		{
			canActivate = true;
		}
	}
	
	void OnBCFireElementHit(bool byparam)
	{
		elementFire = true;
		checkComplete(true, byparam);
	}
	
	void OnBCVoidElementHit(bool byparam)
	{
		elementVoid = true;
		checkComplete(true, byparam);
	}
	
	void OnBCWaterElementHit(bool byparam)
	{
		elementWater = true;
		checkComplete(true, byparam);
	}

	bool checkComplete(bool shouldPlaySFX, bool byparam)
	{
		var result = elementAir && elementEarth && elementFire && elementVoid && elementWater;
		// The solved sound plays only when asked and not from a stage parameter. Node-entry checks
		// pass false, so entering the node again never replays it.
		if (result && shouldPlaySFX && !byparam)
		{
			root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("Contextual_StagePuzzleSolved", gameObject);
		}
		return result;
	}

	public void OnTriggerEnter2D (Collider2D other)
    {
		if (other != null)
		{
			if (other.tag == "Projectile" || other.tag == "SquireProjectile"){
				if (GetComponent<Renderer>().isVisible )
				{
					// A strong ring needs the Projectile tag, a name without "Coop" or "Partial",
					// and an object that is not the crossbuster clone. Other hits from the two
					// tags ring weakly. Hits are ignored entirely while the gong's renderer is not
					// visible.
					if (other.tag != "SquireProjectile" && !other.gameObject.name.Contains("Coop") && other.gameObject.name != "CrossbusterProjectile(Clone)" && !other.gameObject.name.Contains("Partial"))
					{
						animator.SetTrigger("Strong");
						root.GetComponent<SFXManager>().playSound("Gong_Strong", gameObject);
						// Nothing here clears canActivate, so every qualifying strong hit
						// broadcasts again.
						if (checkComplete(false, false) && node.isInNode && canActivate)
						{
							activate(false);
						}
					}
					else
					{
						animator.SetTrigger("Weak");
						root.GetComponent<SFXManager> ().playSound ("Gong_Weak", gameObject);
					}
				}

			}
		}
    }

	void activate(bool byStageParam)
	{
		root.BroadcastMessage(message, byStageParam, SendMessageOptions.DontRequireReceiver);
	}
}
