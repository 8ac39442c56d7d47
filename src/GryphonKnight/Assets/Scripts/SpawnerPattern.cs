using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A spawner that instantiate a set a GameObjects 
/// matching a defined pattern
/// </summary>
public class SpawnerPattern : Spawner 
{
	//============================================
	// 
	// Attributes
	//
	//============================================
	#region Attributes
		
	// The object that has the transforms of all the spawned objects
	public GameObject pattern;
	// The element to be spawned that represents the pattern
	public List<GameObject> element; 
	// Define if the element should be a random item in the list 
	// of elements or if it should be set in a sequenced for each 
	// pattern index starting from zero and returning to zero in 
	// the end of the pattern if necessary
	public bool randomElements = false;
	private int elementIndex = 0;
	#endregion
	
	//============================================
	// 
	// Methods
	//
	//============================================
	#region Methods

	//--------------------------------------------
	// 
	// Pattern
	//
	//--------------------------------------------
	#region Pattern
	
	/// <summary>
	/// Spawn the GameObject in the spawner position or in the range of
	/// the defined pattern, but this method only do the instantiation
	/// the object properties should be set elsewhere
	/// </summary>
	/// <returns>
	/// The GameObject list all the spawned objects.
	/// </returns>
    protected override List<GameObject> spawn()
    {
        List<GameObject> spawnedObjects = new List<GameObject>();
	    // Loop for each transform group
	    foreach( Transform transformGroup in  pattern.transform ) 
	    {
            GameObject elementToSpawn;
            // Decides whether the element is a random one or should be set using a sequence
            if ( randomElements )
                elementToSpawn = element[UnityEngine.Random.Range( 0, element.Count )];
            else
            {
                elementToSpawn = element[elementIndex];
				elementIndex = (elementIndex + 1) >= element.Count ? 0 : (elementIndex + 1);
            }
            // Selecting parent (the objects parent if set, otherwise the root)
            Transform parent = objectsParent != null ? objectsParent : root.transform;
            // Instantiate element transformed by the given transform group
		    GameObject spawnedObject = Instantiate( elementToSpawn, new Vector3( spawnPosition.transform.position.x + transformGroup.position.x, spawnPosition.transform.position.y + transformGroup.position.y, spawnPosition.transform.position.z + transformGroup.position.z ), new Quaternion( 0,0,0,0 ) ) as GameObject;
		    // Set the spawned object localScale with the spawner scale
		    spawnedObject.transform.localScale = spawnPosition.transform.localScale;
		    // Spawns in the root game object so the rendering layer can be determined
		    spawnedObject.layer = this.gameObject.layer;
			spawnedObject.transform.parent = parent;

			// Adds the object to the spawner's spawn list
			spawnedObjects.Add( spawnedObject );
        }
		return spawnedObjects;
    }
	#endregion
    #endregion
}
