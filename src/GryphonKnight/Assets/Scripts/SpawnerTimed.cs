using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A spawner that instantiate a given numbers of a given GameObject 
/// in a fix interval in the spawner' position
/// </summary>
public class SpawnerTimed : Spawner 
{
	//============================================
	// 
	// Attributes
	//
	//============================================
	#region Attributes

	// The object to be spawned
	public GameObject spawningObject;
	// The numer ob objects to be spawned
	public int numberOfObjects;
	// The delay elapsed before the first activation
	public float delay;
	// The time interval between elements spawn
	public float interval;
	// The current time till the next spawn
	private float timeTillSpawn;
	// The number of objects already spawned
	private int numberSpawned;
	// Indicates if spawner is activated
	private bool spawning;
	// All objects to be activated
	private List<GameObject> spawned;
	#endregion
	
	//============================================
	// 
	// Component life cycle
	// 
	//============================================
	#region Component life cycle

	// Call every interval to activates the spawned
	// object in a list instantiated beforehand
	void Update()
	{
		// checks if there is element to spawn
		if( timeTillSpawn <= 0 &&
			numberSpawned < numberOfObjects &&
			spawning &&
			spawned.Count > 0 )
		{
			// Activates current element
			spawned[numberSpawned].SetActive( true );
			// Resets the time till the next spawn
			timeTillSpawn = interval;
			// and increments the number of objects
			numberSpawned ++;
		}
		// update elapsed time
		timeTillSpawn -= Time.deltaTime;
	}
	#endregion

	//============================================
	// 
	// Methods
	//
	//============================================
	#region Methods
	// Instantiate the given GameObject in the spawner position X times
	// all instantiated object will start disabled to be enabled latter
	// in large time intervals
	protected override List<GameObject> spawn()
	{
		// Initialized list
		spawned = new List<GameObject>();
		// Loop for each element to be instantiated
		for( int i = 0; i < numberOfObjects; i++ )
		{
			// Selecting parent (the objects parent if set, otherwise the root)
			Transform parent = objectsParent != null ? objectsParent : root.transform;
			// Instantiate the object in the defined place
		    GameObject spawnedObject = Instantiate( spawningObject, spawnPosition.transform.position, spawnPosition.transform.rotation ) as GameObject;
		    // Set spawned object scale
		    spawnedObject.transform.localScale = spawnPosition.transform.localScale;
			// Adds as the spawner children
		    spawnedObject.transform.parent = parent;
		    // Desactivates it for latter activation
		    spawnedObject.SetActive( false );
			// Adds the object to the list of spawned objects
			spawned.Add( spawnedObject );
		}
		// Set up reset attributes
		numberSpawned = 0;
		spawning      = true;
		timeTillSpawn = delay;
		return spawned;
	}
	#endregion
}
