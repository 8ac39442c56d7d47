/*
 * On OnDeath, plays an item sound if visible, sets the parent's Fall trigger, and adds the Eyas
 * cameo to the collection achievement.
 */
using UnityEngine;
using MelteLor;

public class EyasBlock : MonoBehaviour 
{
	GameObject root;
	void Start()
	{
		root = GameObject.Find("Root");
	}
	
	void Update () 
	{
	
	}

	void OnDeath()
	{
		if(this.GetComponent<Renderer>().isVisible)root.GetComponent<SFXManager>().playSound("Cameo_EyasItem", this.gameObject);
		transform.parent.GetComponent<Animator>().SetTrigger( "Fall" );
		Achievement.addToCollection( AchievementConstants.ST_FIND_ALL_CAMEOS, "Eyas" );
	}
}
