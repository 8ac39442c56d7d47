using UnityEngine;
using System.Collections.Generic;
using MelteLor;

public class ShovelKnight : MonoBehaviour
{
	GameObject root;
	public int moneyValue = 50;
	public float timeToShowGem = 3f;
	bool sfxLoop = false;
	bool alternate = true;
	// Use this for initialization
	void Start()
	{
		root = GameObject.Find("Root");
	}
	
	// Update is called once per frame
	void Update()
	{
		if(this.GetComponent<Renderer>().isVisible)
		{
			if(timeToShowGem>0)
			{
				timeToShowGem-= Time.deltaTime;
				if(timeToShowGem<= 0)
				{
					GetComponent<Animator>().SetTrigger("GemFound");
					root.GetComponent<SFXManager>().playSound("ShovelKnight_GemAppear", this.gameObject);
				}
			}
		}
	}
	
	void OnTriggerEnter2D(Collider2D other)
	{
		if(other!= null)
		{
			if(other.tag == "PlayerBounds")
			{
				GryphonKnight.GryphonKnight.instance.SendMessage("OnKill", new object[]{transform.position, moneyValue, true, true});
				Achievement.addToCollection( AchievementConstants.ST_FIND_ALL_CAMEOS, "ShovelKnight" );
				root.GetComponent<SFXManager>().playSound("ShovelKnight_Gem", this.gameObject);
				checkBestiaryStats();
				// Add found enemies list
				HashSet<string> foundList = new HashSet<string>( GameState.GetStringArray( "Compendium" ) );
				foundList.Add( "ShovelKnightFound" );
				GameState.SetStringArray( "Compendium", new List<string>( foundList ).ToArray() );
				transform.GetComponent<Animator>().SetTrigger("GemGet");
			}
		}
	}
	
	void checkBestiaryStats ()
	{
		// Raises all enemies kills
		string[] bestiarySaveData = GameState.GetStringArray ("EnemyKills");
		// Loops through all kills and find the boss kills
		for (int index = 0; index < bestiarySaveData.Length; index ++) 
		{
			// If this is ShovelKnight
			if (bestiarySaveData [index].Contains ("ShovelKnightFound")) 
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
		bestiarySaveDataList.Add ("ShovelKnightFound:1");
		GameState.SetStringArray ("EnemyKills", bestiarySaveDataList.ToArray ());
	}
	
	void OnDigAnimationEvent()
	{
		if(this.GetComponent<Renderer>().isVisible)
		{
			if(alternate)
			{
				root.GetComponent<SFXManager>().playSound("ShovelKnight_Dig01", this.gameObject);
				alternate = false;
			}
			else
			{
				root.GetComponent<SFXManager>().playSound("ShovelKnight_Dig02", this.gameObject);
				alternate = true;
			}
		}
	}
}
