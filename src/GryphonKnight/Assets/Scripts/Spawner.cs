using System;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;
using UnityEngine;
using MelteLor;

/// <summary>
/// Base Spawner
/// </summary>
public abstract class Spawner : MonoBehaviour
{
	//============================================
	// 
	// Attributes
	//
	//============================================
	#region Attributes

	// Defines if it is a spawner activated by crossing BCNodes 
	public bool nodeSpawn = false;
	//  If it is a one shot spawner, spawns only once  
	public bool oneShot            = false; 
	// Keeps the spawned enemies when camera leave the screen
	public bool keepSpawnedOnReset = false;
	// The difficulties where this will spawn
	public List<int> difficulties = new List<int>{ 0, 1, 2 };
	
	// Defines the direction where the spawner should be crossed to activate
	public bool activateFromLeft  = true;
	public bool activateFromRight = true;
	public bool activateFromDown  = true;
	public bool activateFromUp    = true;
	
	// Spawner options
	public List<TransformOption> transformOptions;
	public List<ScriptOption> scriptOptions;
	
	// The object where the spawned object should be grouped
	public Transform objectsParent;
	
	// The root object, cached for enhanced efficiency
	protected GameObject root;
	// The spawner position, cached for enhanced efficiency
	protected Transform spawnPosition;
	// Define if the spawner can be activated
	bool activeSpawner = false;
	
	// All spawned objects
	private List<GameObject> _spawnedObjects;
	
	#endregion
	
	//============================================
	// 
	// Component life cycle
	// 
	//============================================
	#region Component life cycle

	protected abstract List<GameObject> spawn();
	
	// Retrieves the spawned objects
	public List<GameObject> spawnedObjects
	{
		get{ return _spawnedObjects; }
	}
	// Use this for initialization
	void Awake()
	{
		// Defaults to all difficulties if none has been set
		if( difficulties.Count == 0 )
			difficulties = new List<int>(){ 0, 1, 2 };
		// Removes it if the spawner isn't set to all difficulties or this specific one isn't set
		if( !difficulties.Contains( GameState.GetInt( "CurrentDifficulty" ) ) )
			UnityEngine.Object.Destroy( gameObject );
	}

	// Caches the root object and the spawn position
	void Start()
	{

		root          = GameObject.Find( "Root" );
		spawnPosition = transform.Find( "SpawnPosition" );
	}
	#endregion

	//============================================
	// 
	// Methods
	//
	//============================================
	#region Methods

	//--------------------------------------------
	// 
	// Activation 
	//
	//--------------------------------------------
	#region Activation

	// Activates the spawner
	public List<GameObject> activate()
	{
		// Disable spawner activation unless the standby script reactives it
		activeSpawner = false;
		// Spawn objects
		_spawnedObjects = spawn();
		// Try to set object properties
		setSpawnedProperties();
		// Disable spawner if it's a one shot spawner
		if( oneShot ) gameObject.GetComponent<Collider2D>().enabled = false;
		return _spawnedObjects;
	}
	
	// Detects when object has camera has entered
	void OnTriggerEnter2D( Collider2D other )
	{
		if( other.tag == "MainCamera" && activeSpawner )
		{
			Vector2 vector = other.transform.position - transform.position;
			// Only activates if it's time to activate, if it is not shaking or is a node spawner 
			if      ( vector.x < 0 && activateFromLeft  ) activate();
			else if ( vector.x > 0 && activateFromRight ) activate();
			else if ( vector.y < 0 && activateFromDown  ) activate();
			else if ( vector.y > 0 && activateFromUp    && !other.GetComponent<MainCameraBahavior>().isShaking || nodeSpawn ) activate();
		}
	}
	#endregion
	
	//--------------------------------------------
	// 
	// Reseting spawner when camera is in a node
	//
	//--------------------------------------------
	#region Reseting spawner when camera is in a node

	// When the camera starts entering a node and
	// this isn't an oneShot spawner
	void OnBCLeftNode()
	{
		if( !oneShot && !activeSpawner )
		{
			// Reactivates spawning process
			activeSpawner = true;
		}
	}
	
	// When the camera finished entering a node 
	// and this isn't an oneShot spawner
	void OnBCEnterNode()
	{
		if( !activeSpawner && !oneShot )
		{
			// Destroy offscreen objects
			if( !keepSpawnedOnReset )
			{	// Destroy offscreen spawned objects
				foreach( GameObject gameObject in spawnedObjects )
					if( gameObject != null )
						if( !gameObject.GetComponent<SpriteRenderer>().isVisible )
							UnityEngine.Object.Destroy( gameObject );
			}
			// Clear spawned objects
			spawnedObjects.Clear();
		}
	}
	#endregion

	//--------------------------------------------
	// 
	// Activate spawner on game start
	//
	//--------------------------------------------
	#region Activate spawner on game start

	// When game starts activates the spawners,
	// they can also be reactivated by saving
	void OnStartGame()
	{
		activeSpawner = true;
	}
	#endregion

	//--------------------------------------------
	// 
	//  Objects properties
	//
	//--------------------------------------------
	#region Objects properties

	// Set the properties defined by the spawner
	void setSpawnedProperties()
	{
		// Loop for each spawned spawnedObjects
		foreach( GameObject spawnedObject in spawnedObjects )
		{
			// Loop for each transform option
			foreach( TransformOption option in transformOptions )
			{
				// Set option based on the current option type
				switch( option.property )
				{
					case TransformOption.TransformProperty.LOCAL_POSITION:	spawnedObject.transform.localPosition = option.value; break;
					case TransformOption.TransformProperty.LOCAL_SCALE:		spawnedObject.transform.localScale    = option.value; break;
					case TransformOption.TransformProperty.ROTATION:		spawnedObject.transform.localEulerAngles = option.value; break;
					case TransformOption.TransformProperty.POSITION:		spawnedObject.transform.position      = option.value; break;
				}
			}
			//
			// Loop for each script option
			//
			foreach( ScriptOption option in scriptOptions )
			{
				// Get script object
				Component script = spawnedObject.GetComponent( option.scriptClassName );
				// Raises an exception if the script isn't found
				if( script == null ) throw new ArgumentException( "Script not found in spawned object: " + option.scriptClassName );
				// Gets field info
				FieldInfo field = script.GetType().GetField( option.property, BindingFlags.Instance | BindingFlags.Public );
				if( field == null ) throw new ArgumentException( "Field not found in script " + option.scriptClassName + ": " + option.property );
				//solve the problem of using a comma in decimal separator 
				string valueToParse = option.value;
				if( field.FieldType == typeof( float ) )
				{
					//get current culture group separator
					string currentCultureDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
					//get current culture decimal separator 
					string valueDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
					//replace the string to avoid the comma to produce some bug
					valueToParse = valueToParse.Replace( currentCultureDecimalSeparator, valueDecimalSeparator );
					//debug to show  the  current replacement
					Debug.LogFormat( "Number decimal separator updated: {0} -> {1}", option.value, valueToParse );
				}
				// Parses value
				field.SetValue( script, field.FieldType.GetMethod( "Parse", new System.Type[]{ typeof( string ) } ).Invoke( null, new string[] { valueToParse } ) );
			}
		}
	}
	#endregion
	#endregion
	
	//============================================
	// 
	// Option classes
	//
	//============================================
	#region Option classes

	// A transform option defines a property to be set from the given spawner
	// one of these options will be selected and passed with a given value
	[Serializable]
	public class TransformOption
	{
		// The property to be set
    	public TransformProperty property;
		// The default value for this property
    	public Vector3 value;
		
		// This enum lists all transform property that can be set from the spawner. Each field is self describable
    	public enum TransformProperty{ LOCAL_SCALE, POSITION, LOCAL_POSITION, ROTATION }
	}

	// A spawner option defines a property from a given script to be set from the given spawner
	// based on the existing script the user will be able to set any property of that given script
	// if successfully selected
	[Serializable]
	public class ScriptOption
	{
		// The class name that should be the target, should always be the name of the script
    	public string scriptClassName;
		// The property name from the target spawner class, the user can set any property 
		// omiting the specifier, and also having control of it's access type or declaring it's
		// type as something not supported by this editor, since it will fallback to a string option
    	public string property;
		// Value given for the specified property
    	public string value;
	}
	#endregion
}
