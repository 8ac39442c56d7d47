using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using GUI;
using MelteLor;

/// <summary>
/// Defines the magical stone and its behaviors
/// </summary>
public class MagicalStone : MonoBehaviour 
{
	//============================================
	// 
	// Attributes
	//
	//============================================
	#region Attributes
	
	public Inventory inventory;
	public int itemIndex;
	public GameObject popup;
	public GameObject loreSlideShow;
	GameObject SFXArea;
	GameObject root;
	bool gainedByDirectActivation = false;
	#endregion
	//============================================
	// 
	// Component Life Cycle
	//
	//============================================
	#region Component Life Cycle
	
	/// <summary>
	/// Initialization method
	/// Get references and perform game state verification
	/// </summary>
	void Start()
	{
		// Gets curren inventory
		List<int> items = new List<int>( GameState.GetIntArray( inventory.name ) );
		// If the item has already been taken, destroy itself
		if( items.Contains( itemIndex ) )
			Destroy( gameObject );
		// Root game object caching for performance
		root = GameObject.Find( "Root" );
		// Caches SFX area gameobject for performance 
		SFXArea = transform.Find( "SFXArea" ).gameObject;
	}
	
	/// <summary>
	/// Performs object updates each frame
	/// </summary>
	void Update()
	{
	}
	#endregion
	
	//============================================
	// 
	// Triggers
	//
	//============================================
	#region Triggers
	
	/// <summary>
	/// Event triggered on player collision
	/// Triggers the stone events
	/// </summary>
	void OnTriggerEnter2D( Collider2D other ) 
	{
		if( other != null && other.tag == "Player" )
		{
			// Play sound as soon as the item is grabbed
			root.transform.Find( "GlobalSFX" ).GetComponent<SFXManager>().playSound( "MagicalStone_Taken", gameObject );
			// Disable sound
	        SFXArea.GetComponent<Collider2D>().enabled = false;
	        SFXArea.SendMessage("turnOffSFX", SendMessageOptions.DontRequireReceiver);
			// Triggers animation
			transform.GetComponent<Animator>().SetTrigger( "Activate" );
			// Disables collider to avoid further collision triggering
			GetComponent<Collider2D>().enabled = false;
			// Changes the tag of the object so it won't cause bugs when loading game
			gameObject.tag = "Junk";
			// Broadcasts item award
			root.BroadcastMessage( "On" + inventory.name + "Awarded", itemIndex, SendMessageOptions.DontRequireReceiver );
			unlockAchievement();
		}
	}
	#endregion

	//============================================
	// 
	// Direct Activation
	//
	//============================================
	#region Direct Activation

	public void awardSpecterCrossbuster()
	{
		gainedByDirectActivation = true;
		transform.GetComponent<Animator>().SetTrigger( "Activate" );
		List<int> weaponList = new List<int>();
		weaponList.Add( 0 );
		weaponList.Add( 1 );
		weaponList.Add( 2 );
		weaponList.Add( 3 );
		weaponList.Add( 4 );
		weaponList.Add( 5 );
		weaponList.Add( 6 );
		weaponList.Add( 7 );
		weaponList.Add( 8 );
		List<int> gotWeapons = weaponList;

		// Add found enemies list
		HashSet<string> weaponFoundList = new HashSet<string>( GameState.GetStringArray( "Compendium" ) );
		weaponFoundList.Add( "WeaponFound8" );
		GameState.SetStringArray( "Compendium", new List<string>( weaponFoundList ).ToArray() );

		GameState.SetIntArray( "Weapon", gotWeapons.ToArray() );
	}
	#endregion
	
	//============================================
	// 
	// Messages Sending
	//
	//============================================
	#region Messages Sending

	/// <summary>
	/// Handles item award through the popup system
	/// </summary>
	void showPopup()
	{
		if( gainedByDirectActivation )
			root.transform.Find( "GlobalSFX" ).GetComponent<SFXManager>().playSound( "GiveWeaponTeleport", gameObject );
		// Updates popup associetad item
		popup.GetComponent<PopUp>().item = inventory.existingItems[itemIndex];
		// Set lore slide show reference
		popup.GetComponent<PopUp>().loreSlideShow = loreSlideShow;
		// Displays popup
		root.SendMessage( "OnPopUp", popup );
	}
	
	/// <summary>
	/// Unlocks object's achievement
	/// </summary>
	void unlockAchievement()
	{
		if( Application.loadedLevelName.Contains( "Forest" ) )
			Achievement.unlockAchievement( AchievementConstants.AC_FIND_FOREST_ARTIFACT );
		else if( Application.loadedLevelName.Contains( "Desert" ) )
			Achievement.unlockAchievement( AchievementConstants.AC_FIND_DESERT_ARTIFACT );
		else if( Application.loadedLevelName.Contains( "Magic" ) )
			Achievement.unlockAchievement( AchievementConstants.AC_FIND_MAGIC_ARTIFACT );
		else if( Application.loadedLevelName.Contains( "War" ) )
			Achievement.unlockAchievement( AchievementConstants.AC_FIND_WAR_ARTIFACT );
		else if( Application.loadedLevelName.Contains( "Sea" ) )
			Achievement.unlockAchievement( AchievementConstants.AC_FIND_SEA_ARTIFACT );
		else if( Application.loadedLevelName.Contains( "Temple" ) )
			Achievement.unlockAchievement( AchievementConstants.AC_FIND_TEMPLE_ARTIFACT );
		else if( Application.loadedLevelName.Contains( "Ninja" ) )
			Achievement.unlockAchievement( AchievementConstants.AC_FIND_NINJA_ARTIFACT );
	}
	#endregion
}
