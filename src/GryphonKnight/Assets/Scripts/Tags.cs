using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
///	A static manager class that handles the possible game object tags
/// </summary>
public static class TagManager
{
	//============================================
	// 
	// Attributes
	//
	//============================================
	#region Attributes
	
	// Enemy tags
	private static List<string> _enemyTags = new List<string>( 4 )
	{
		"Enemy",
		"EnemyProjectile",
		"Hazard",
		"HazardProjectile"
	};
	#endregion
	
	//============================================
	// 
	// Methods
	//
	//============================================
	#region Methods

	/// <summary>
	/// Indicates if the given tag is a player reference
	/// </summary>
	public static bool IsPlayer( string tag )
	{
		return ( tag == "Player" );
	}

	/// <summary>
	/// Indicates if the given tag is a collectable reference
	/// </summary>
	public static bool IsCollectable( string tag )
	{
		return ( tag == "Collectable" );
	}
	
	/// <summary>
	/// Indicates if the given tag is a enemy or hazard reference
	/// </summary>
	public static bool IsEnemyOrHazard( string tag )
	{
		return _enemyTags.Contains( tag );
	}

	/// <summary>
	/// Indicates if the given tag is a player bounds reference
	/// </summary>
	public static bool IsPlayerBounds( string tag )
	{
		return ( tag == "PlayerBounds" );
	}
	#endregion
}
