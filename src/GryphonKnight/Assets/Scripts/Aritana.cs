using UnityEngine;
using System.Collections.Generic;
using MelteLor;

public class Aritana : MonoBehaviour
{
	GameObject root;
	public int moneyValue = 150;
	public float timeOnScreen = 3f;
	public float speed = -2f;
	[HideInInspector]
	bool once = true;
	// Use this for initialization
	void Start()
	{
		root = GameObject.Find( "Root" );
	}
	
	// Update is called once per frame
	void Update()
	{
		if(this.GetComponent<Renderer>().isVisible)
		{
			timeOnScreen -= Time.deltaTime;
			if(timeOnScreen <= 0 && once)
			{
				this.GetComponent<Animator>().SetTrigger("Run");
				// Set achievement to incremental list
				Achievement.addToCollection( AchievementConstants.ST_FIND_ALL_CAMEOS, "Aritana" );
				// Add found enemies list
				HashSet<string> foundList = new HashSet<string>( GameState.GetStringArray( "Compendium" ) );
				foundList.Add( "AritanaFound" );
				checkBestiaryStats();
				GameState.SetStringArray( "Compendium", new List<string>( foundList ).ToArray() );
				once = false;
				GryphonKnight.GryphonKnight.instance.SendMessage("OnKill", new object[]{transform.position, moneyValue, true, true});
			}
		}else if (!once)
		{
			Destroy( gameObject, 0.2f );
		}
	}
	
	void checkBestiaryStats()
	{
		// Raises all enemies kills
		string[] bestiarySaveData = GameState.GetStringArray( "EnemyKills" );
		// Loops through all kills and find the boss kills
		for( int index = 0; index < bestiarySaveData.Length; index++ )
		{
			// If this is Aritana
			if( bestiarySaveData[index].Contains( "AritanaFound" ) )
			{
				// Raises the given enemy kill by one
				int kills = int.Parse( bestiarySaveData[index].Split( ':' )[1] ) + 1;
				// Instantiate it againg in the entry
				bestiarySaveData[index] = bestiarySaveData[index].Split( ':' )[0] + ":" + kills;
				// Set the new data in the save state
				GameState.SetStringArray( "EnemyKills", bestiarySaveData );
				return;
			}
		}

		// If no entry was found, this is the first time the player has found this enemy, so add a new entry
		List<string> bestiarySaveDataList = new List<string>( GameState.GetStringArray( "EnemyKills" ) );
		bestiarySaveDataList.Add( "AritanaFound:1" );
		GameState.SetStringArray( "EnemyKills", bestiarySaveDataList.ToArray() );
	}
	
	/// <summary>
	/// Animation Event.
	/// </summary>
	void OnRunAnimationEvent()
	{
		GetComponent<Rigidbody2D>().velocity = new Vector2(speed,0);
		
		if(this.GetComponent<Renderer>().isVisible)
		{
			root.GetComponent<SFXManager>().playSound("Cameo_Aritana", this.gameObject);
		}
	}
}
