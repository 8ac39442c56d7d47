/*
 * A dropped power-up counts down, starts its Vanishing animation, and is destroyed
 * timeDuringVanishAnimation seconds later. If pick or a homing call sets cantVanish first, Update
 * stops entirely. Components are cached lazily so those public calls still work if they arrive
 * before Start.
 */
using UnityEngine;

public class PowerUp : MonoBehaviour {

	public int power = 1;
	public float timeBeforeVanishAnimation = 5;
	public float timeDuringVanishAnimation = 2;

	GameObject root;

	bool vanishing = false;
	bool cantVanish;
	bool _componentsCached;
	Enemy.FlyHoming _flyHoming;

	Animator _animator;

	void Start () {
		CacheComponents();
	}

	void CacheComponents()
	{
		if (_componentsCached) return;

		root = GameObject.Find ("Root");
		_animator = GetComponent<Animator>();
		_flyHoming = GetComponent<Enemy.FlyHoming>();
		_componentsCached = true;
	}

	// Update is called once per frame
	void Update () {
		if (cantVanish)
			return;

		if (!vanishing) {
			timeBeforeVanishAnimation -= Time.deltaTime;
			if (timeBeforeVanishAnimation <= 0) {
				vanishing = true;
				_animator.SetBool ("Vanishing", true);
			}
		} else {
			// The countdown pauses whenever the Vanishing bool is cleared.
			if (_animator.GetBool ("Vanishing")) {
				timeDuringVanishAnimation -= Time.deltaTime;

				if (timeDuringVanishAnimation <= 0) {
					Destroy (gameObject);
				}
			}
		}
	}

	public void pick() {
		CacheComponents();
		gameObject.tag = "Junk";
		cantVanish = true;
		_flyHoming.enabled = false;

		_animator.SetBool("Vanishing", false);
		_animator.SetTrigger("Picked");

		root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("OrangeGem_Picked", gameObject);
	}

	public void goToKnight()
	{
		TryActivateHoming (false);
	}

	public void goToSquire()
	{
		TryActivateHoming (true);
	}

	void TryActivateHoming(bool goToSquire)
	{
		CacheComponents ();

		// Only the first homing call takes effect, so a later goToKnight or goToSquire cannot
		// change the target.
		if (_flyHoming.enabled)
			return;

		_flyHoming.GoToSquire = goToSquire;
		_flyHoming.enabled = true;
		_animator.SetBool("Vanishing", false);
		cantVanish = true;
	}
}
