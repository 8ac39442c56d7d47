/*
 * Moves a root attack forward in steps driven by its animation. Each loop-end event shifts it by
 * 1.9 × localScale.x toward negative x (toward positive x when the scale is −1), then waits
 * timeBetweenLoops before Update plays a sound and triggers the next loop. After an
 * OnBCTreantDefeated message it disables its collider and destroys itself at the next loop end.
 */
using UnityEngine;

public class RootProjectile : MonoBehaviour
{
	public float timeBetweenLoops;
	private float timeBetweenLoopsCounter;

	private bool rootLoopWaiting;
	private Vector3 newPosition;

	private bool deSpawn;

	private GameObject root;

	private void Awake()
	{
		root = GameObject.Find("Root");
	}

	// Use this for initialization
	void Start ()
	{
		timeBetweenLoopsCounter = timeBetweenLoops;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (rootLoopWaiting)
		{
			timeBetweenLoopsCounter -= Time.deltaTime;

			if(timeBetweenLoopsCounter < 0)
			{
				if (GetComponent<Renderer>().isVisible)
				{
					root.GetComponent<MelteLor.SFXManager>().playSound("Treant_Root", gameObject);
				}
				GetComponent<Animator>().SetTrigger("Go");
				timeBetweenLoopsCounter = timeBetweenLoops;
				rootLoopWaiting = false;
			}
		}
	}

	private void OnRootLoopAnimationStart()
	{

	}

	private void OnRootLoopAnimationEnd()
	{
		if (deSpawn)
		{
			Destroy(this.gameObject);
		}
		else
		{
			rootLoopWaiting = true;
			newPosition = transform.position;
			newPosition.x -= transform.localScale.x * 1.9f;
			transform.position = newPosition;
		}
	}

	private void OnBCTreantDefeated()
	{
		deSpawn = true;
		GetComponent<Collider2D>().enabled = false;
	}
}
