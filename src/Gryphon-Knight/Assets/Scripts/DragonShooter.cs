/*
 * Moves this object to targetPosition at a constant velocity over timeToReachPosition seconds,
 * then makes it an active enemy. On arrival it snaps into place, retags itself, enables
 * RotatingTrap and both colliders, and fires the Animator's Arrive trigger. It then disables
 * itself, so the switch runs only once.
 */
using UnityEngine;

public class DragonShooter : MonoBehaviour 
{
	public float timeToReachPosition = 1.0f;
	public Vector3 targetPosition;

	// Use this for initialization
	void Start () 
	{
		if(targetPosition == Vector3.zero)
		{
			targetPosition = transform.position;
		}

		// Example: a target 3 units away with 1.5 s gives 2 units per second.
		GetComponent<Rigidbody2D>().velocity = (targetPosition - transform.position)/timeToReachPosition;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(timeToReachPosition <= 0)
		{
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			transform.position = targetPosition;
			tag = "Enemy";
			GetComponent<RotatingTrap>().enabled = true;
			GetComponent<Animator>().SetTrigger("Arrive");
			GetComponent<DragonShooter>().enabled = false;	
			GetComponent<CircleCollider2D>().enabled = true;
			GetComponent<EdgeCollider2D>().enabled = true;
		}
		
		timeToReachPosition -= Time.deltaTime;
	}

	private void OnDeath()
	{

	}

	private void OnBCDragonDefeated()
	{
		GetComponent<Enemy.Enemy>().die(true);
	}


}
