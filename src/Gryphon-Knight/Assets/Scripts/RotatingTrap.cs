/*
 * Spins the object around z at rotationSpeed degrees per second, in a direction picked at random
 * in Start, and keeps a rotation sound playing on it. OnDeath fades that sound out and plays a
 * destruction sound while the object is visible.
 */
using UnityEngine;

public class RotatingTrap : MonoBehaviour 
{
	public float rotationSpeed;

	private GameObject root;

	// Use this for initialization
	void Start () 
	{
		root = GameObject.Find("Root");

		// The integer Random.Range excludes its maximum, so it returns 0 or 1, a one-in-two chance
		// of spinning the other way.
		if(Random.Range(0,2) == 0)
		{
			rotationSpeed = -rotationSpeed;
		}

		root.GetComponent<MelteLor.SFXManager>().playSound("Dragon_OrbRotate" , gameObject , true);
		root.GetComponent<MelteLor.SFXManager>().setSFXVol("Dragon_OrbRotate" , gameObject , 100 , 0.1f);

	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.Rotate(new Vector3(0,0,rotationSpeed * Time.deltaTime));
	}

	private void OnDeath()
	{
		// root is still null if OnDeath arrives before Start has run.
		if(root != null && GetComponent<Renderer>().isVisible)
		{
			root.GetComponent<MelteLor.SFXManager>().setSFXVol("Dragon_OrbRotate" , gameObject , 0 , 0.3f);
			root.GetComponent<MelteLor.SFXManager>().playSound("Dragon_OrbDestroyed" , gameObject);
		}
	}
}
