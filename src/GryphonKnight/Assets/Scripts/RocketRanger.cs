using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using MelteLor;

public class RocketRanger : MonoBehaviour
{
	GameObject root;
	public int moneyValue = 150;
	bool hasBeenSeen = false;
	bool released = false;
	public float flySpeed = 2f;

	void Start()
	{
		root = GameObject.Find("Root");
	}
	
	void Update()
	{
		if(this.GetComponent<Renderer>().isVisible)
		{
			if(!hasBeenSeen) root.GetComponent<SFXManager>().playSound("RocketRanger_Loop", this.gameObject,true);
			hasBeenSeen = true;
		}else if(hasBeenSeen && !released)
		{
			root.GetComponent<SFXManager>().stopSFX("RocketRanger_Loop", this.gameObject);
			hasBeenSeen = false;
		}
	}
	
	void rocketRangerReleased()
	{
		released = true;
		root.GetComponent<SFXManager>().stopSFX("RocketRanger_Loop", this.gameObject);
		if(this.GetComponent<Renderer>().isVisible)root.GetComponent<SFXManager>().playSound("RocketRanger_Free", this.gameObject);
		GryphonKnight.GryphonKnight.instance.SendMessage("OnKill", new object[]{transform.position, moneyValue, true, true});
		Achievement.addToCollection( AchievementConstants.ST_FIND_ALL_CAMEOS, "RocketRanger" );
		checkBestiaryStats();
		// Add found enemies list
		HashSet<string> foundList = new HashSet<string>( GameState.GetStringArray( "Compendium" ) );
		foundList.Add( "RocketRangerFound" );
		GameState.SetStringArray( "Compendium", new List<string>( foundList ).ToArray() );
	}
	
	void checkBestiaryStats ()
	{
		// Raises all enemies kills
		string[] bestiarySaveData = GameState.GetStringArray ("EnemyKills");
		// Loops through all kills and find the boss kills
		for (int index = 0; index < bestiarySaveData.Length; index ++) 
		{
			// If this is RocketRanger
			if (bestiarySaveData [index].Contains ("RocketRangerFound")) 
			{
				// Raises the given enemy kill by one
				int kills = int.Parse (bestiarySaveData [index].Split (':') [1]) + 1;
				// Instantiate it againg in the entry
				bestiarySaveData [index] = bestiarySaveData [index].Split (':') [0] + ":" + kills;
				// Set the new data in the save state
				GameState.SetStringArray ("EnemyKills", bestiarySaveData);
				return;
			}
		}
		// If no entry was found, this is the first time the player has found this enemy, so add a new entry
		List<string> bestiarySaveDataList = new List<string> (GameState.GetStringArray ("EnemyKills"));
		bestiarySaveDataList.Add ("RocketRangerFound:1");
		GameState.SetStringArray ("EnemyKills", bestiarySaveDataList.ToArray ());
	}
	
	void OnReleaseAnimationEnd()
	{
		if( this.GetComponent<Renderer>().isVisible)
		{
			root.GetComponent<SFXManager>().playSound("RocketRanger_Away", this.gameObject);
		}
		GetComponent<Rigidbody2D>().velocity = new Vector2(0,flySpeed);
	}
}
