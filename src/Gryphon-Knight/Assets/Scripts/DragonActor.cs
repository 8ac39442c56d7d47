/*
 * Plays the dragon's sound effects through the SFXManager on the scene object named Root, passing
 * one clip name with this object as the source. Most methods play their clip only while this
 * object's Renderer is visible, so nothing is heard while it is off-screen. setPivotPosition
 * instead moves the grandparent transform and always plays the appear sound.
 */
using UnityEngine;

public class DragonActor : MonoBehaviour {

	private GameObject root;

	// Use this for initialization
	void Start () 
	{
		// Looked up once by name. Every sound method uses it, so one called before Start would hit
		// a null reference.
		root = GameObject.Find("Root");
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}




	private void setPivotPosition(Vector3 position)
	{
		// Moves the transform two levels up, shifting everything below it. It throws if this
		// object has no grandparent.
		transform.parent.parent.localPosition = position;
		root.GetComponent<MelteLor.SFXManager>().playSound("Dragon_Appear" , gameObject);
	}


	private void OnPunchGroundAnimationSFX()
	{
		if(GetComponent<Renderer>().isVisible)
		{
			root.GetComponent<MelteLor.SFXManager>().playSound("Dragon_PunchGround" , gameObject);
		}

	}

	private void startQuakeSFX()
	{
		if(GetComponent<Renderer>().isVisible)
		{
			root.GetComponent<MelteLor.SFXManager>().playSound("Dragon_QuakeLoop" , gameObject , true);
		}
	}

	private void OnOrbShotAnimationSFX()
	{
		if(GetComponent<Renderer>().isVisible)
		{
			root.GetComponent<MelteLor.SFXManager>().playSound("Dragon_OrbShot" , gameObject);
		}
	}

	private void OnOverloadExplosionAnimationSFX()
	{
		if(GetComponent<Renderer>().isVisible)
		{
			root.GetComponent<MelteLor.SFXManager>().playSound("Dragon_Overload" , gameObject);
		}
	}

	private void OnNukeExplosionAnimationSFX()
	{
		if(GetComponent<Renderer>().isVisible)
		{
			root.GetComponent<MelteLor.SFXManager>().playSound("Dragon_NukeExplosion" , gameObject);
		}

	}

	private void OnHeadbuttAnimationSFX()
	{
		if(GetComponent<Renderer>().isVisible)
		{
			root.GetComponent<MelteLor.SFXManager>().playSound("Dragon_Headbutt" , gameObject);
		}
	}

	private void OnDeathAnimationSFX()
	{
		if(GetComponent<Renderer>().isVisible)
		{
			root.GetComponent<MelteLor.SFXManager>().playSound("Dragon_Death" , gameObject);	
		}
	}

	private void OnBreathAnimationSFX()
	{
	}


}
