/*
 * Runs a healing pickup that vanishes on a timer unless it is collected or pulled in first. Update
 * waits timeBeforeVanishAnimation seconds, sets Vanishing, then destroys the object
 * timeDuringVanishAnimation seconds later. goToKnight and goToSquire enable FlyHoming toward that
 * target and stop the timer. pick stops homing, plays the pickup sound and sends
 * OnKnightHPRecovery with healingPower to the knight.
 */
using UnityEngine;
using Enemy;

public class HealthUp : MonoBehaviour
{
    public int healingPower = 1;
	private GameObject root;

	//Animação de desaparecimento
	public float timeBeforeVanishAnimation = 5;
	public float timeDuringVanishAnimation = 2;
	private bool vanishing;


	private bool cantVanish;

	private bool _componentsCached;
	
	private Animator _animator;
	private FlyHoming _flyHoming;

	// Use this for initialization
	void Start ()
	{
		CacheComponents();
	}
	
	/// <summary>
	/// Caches lazily, so pick and the homing methods work even if they run before Start. The flag
	/// makes repeat calls do nothing.
	/// </summary>
	private void CacheComponents ()
	{
		if (_componentsCached) return;
		
		root = GameObject.Find("Root");

		_animator = GetComponent<Animator>();
		_flyHoming = GetComponent<FlyHoming>();
		
		_componentsCached = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(!cantVanish)
		{
			if(!vanishing)
			{
				timeBeforeVanishAnimation -= Time.deltaTime;
				
				if(timeBeforeVanishAnimation <= 0)
				{
		
					vanishing = true;
					_animator.SetBool("Vanishing", true);
				}
			}
			else if(_animator.GetBool("Vanishing"))
			{
				timeDuringVanishAnimation -= Time.deltaTime;
				
				if(timeDuringVanishAnimation <= 0)
				{
					Destroy(gameObject);
				}
			}
		}
	}

	public void pick()
	{
		CacheComponents();
		
		gameObject.tag = "Junk";
		_flyHoming.enabled = false;
		cantVanish = true;
		_animator.SetBool("Vanishing", false);

		_animator.SetTrigger("Picked");
		root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("GreenGem_Picked",this.gameObject);
		GryphonKnight.GryphonKnight.instance.SendMessage ("OnKnightHPRecovery", healingPower, SendMessageOptions.DontRequireReceiver);
		
	}

	public void goToKnight()
	{
		TryActivateHoming(false);        
	}
	
	public void goToSquire()
	{
        TryActivateHoming(true);
	}
	
	private void TryActivateHoming (bool goToSquire)
	{
		CacheComponents();

		//already enabled? process the command only once
		//this is called on every update, so use this method to guard
		if (_flyHoming.enabled) return;
		
		_flyHoming.GoToSquire = goToSquire;
		
		_flyHoming.enabled = true;

		_animator.SetBool("Vanishing", false);
		cantVanish = true;
	}
}
