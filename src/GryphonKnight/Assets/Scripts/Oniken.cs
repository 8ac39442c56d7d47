using UnityEngine;
using System.Collections.Generic;
using MelteLor;

public class Oniken : MonoBehaviour
{
	GameObject root;
	public int moneyValue = 150;
	// Use this for initialization
	void Start()
	{
		root = GameObject.Find("Root");
	}
	
	// Update is called once per frame
	void Update()
	{
	}
	
	void OnTriggerEnter2D(Collider2D other)
	{
		if(other!=null)
		{
			if(other.tag == "Projectile" || other.tag == "SquireProjectile")
			{
				if (GetComponent<Renderer>().isVisible)
				{
					GetComponent<Animator>().SetTrigger("Activate");
					root.GetComponent<SFXManager>().playSound("CameoZaku_Button", this.gameObject);
					foreach(Collider2D collider in GetComponents<Collider2D>())
					{
						collider.enabled = false;
					}
					Achievement.addToCollection( AchievementConstants.ST_FIND_ALL_CAMEOS, "Oniken" );
					// Add found enemies list
					HashSet<string> foundList = new HashSet<string>( GameState.GetStringArray( "Compendium" ) );
					foundList.Add( "OnikenFound" );
					checkBestiaryStats();
					GameState.SetStringArray( "Compendium", new List<string>( foundList ).ToArray() );
					GryphonKnight.GryphonKnight.instance.SendMessage("OnKill", new object[]{transform.position + new Vector3(0f,0f,-0.1f), moneyValue, true, true});
				}
			}
		}
	}
	
	void OnTeleportAnimationEvent()
	{
		root.GetComponent<SFXManager>().playSound("CameoZaku_Teleport", this.gameObject);
	}
	
	void OnCloseTimeMachineAnimationEvent()
	{
		root.GetComponent<SFXManager>().playSound("CameoZaku_CloseTimeMachine", this.gameObject);
	}
	
	void checkBestiaryStats ()
	{
		// Raises all enemies kills
		string[] bestiarySaveData = GameState.GetStringArray ("EnemyKills");
		// Loops through all kills and find the boss kills
		for (int index = 0; index < bestiarySaveData.Length; index ++) 
		{
			// If this is Oniken
			if (bestiarySaveData [index].Contains ("OnikenFound")) 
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
		bestiarySaveDataList.Add ("OnikenFound:1");
		GameState.SetStringArray ("EnemyKills", bestiarySaveDataList.ToArray ());
	}
}
