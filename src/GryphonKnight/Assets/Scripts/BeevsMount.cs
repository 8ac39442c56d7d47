/*
 * On death, releases the linked Beevs through OnRelease, then destroys itself.
 */
using UnityEngine;
using MelteLor;

public class BeevsMount : MonoBehaviour 
{
	public GameObject beevs;
	void Start()
	{
		
	}
	
	void Update () 
	{
	
	}

	void OnDeath()
	{
		beevs.GetComponent<Beevs>().OnRelease();
		Destroy(this.gameObject);
	}
}
