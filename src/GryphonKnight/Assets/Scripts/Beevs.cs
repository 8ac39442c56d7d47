/*
 * Plays a looping trap sound only while the sprite is on screen, until OnRelease stops the loop,
 * plays a release sound if visible, sets the Release trigger and adds this cameo to the collection
 * achievement.
 */
using UnityEngine;
using MelteLor;

public class Beevs : MonoBehaviour 
{
	GameObject root;
	/// <summary>
	/// Tracks whether the loop is playing, so Update starts or stops the sound only when visibility
	/// changes instead of every frame.
	/// </summary>
	bool SFXisLooping = false;
	bool released = false;
	void Start()
	{
		root = GameObject.Find("Root");
	}
	
	void Update () 
	{
		if(!released)
		{
			if(this.GetComponent<Renderer>().isVisible)StartLoopSFX();
			else StopLoopSFX();
		}
	}
	
	public void OnRelease()
	{
		released = true;
		StopLoopSFX();
		if(this.GetComponent<Renderer>().isVisible)root.GetComponent<SFXManager>().playSound("Sandworm_BlockDeath", this.gameObject);
		GetComponent<Animator>().SetTrigger("Release");
		Achievement.addToCollection( AchievementConstants.ST_FIND_ALL_CAMEOS, "Beevs" );
	}
	
	void OnFindTVSFX()
	{
		if(this.GetComponent<Renderer>().isVisible)root.GetComponent<SFXManager>().playSound("Cameo_BeevsTV", this.gameObject);
	}
	
	void StartLoopSFX()
	{
		if(!SFXisLooping)
		{
			root.GetComponent<SFXManager>().playSound("Cameo_BeevsTrap", this.gameObject,true);
			SFXisLooping = true;
		}
	}
	
	void StopLoopSFX()
	{
		if(SFXisLooping)
		{
			root.GetComponent<SFXManager>().stopSFX("Cameo_BeevsTrap", this.gameObject);
			SFXisLooping = false;
		}
	}
}
