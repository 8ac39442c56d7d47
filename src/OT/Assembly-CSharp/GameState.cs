/*
 * Keeps typed key/value game settings in memory and moves the registered ("permanent") subset to
 * and from an options file through a platform IO handler. Keys and values go in through the Set
 * methods or AddPermanentKeys, which also records defaults, and come out through the Get methods,
 * which fall back to a default when the key is missing. Save copies every registered key that has
 * a value into an OptionsFile and hands it to the handler. The loadPermanentKeys coroutine must
 * have run for a handler to exist; until then Save writes nothing. Clear wipes everything, drops
 * the handler and re-registers the recorded defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MelteLor.Platforms;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

namespace MelteLor {
	public static class GameState{
		/// <summary>
		/// Each member picks one of the per-type dictionaries below; Save uses the registered type
		/// to choose which dictionary to read a key from.
		/// </summary>
		public enum KeyType{INT, FLOAT, STRING, BOOL, STRING_ARRAY, INT_ARRAY, FLOAT_ARRAY, VECTOR2, VECTOR3, VECTOR2_ARRAY, VECTOR3_ARRAY}
		private const string OPTIONS_FILENAME = "options_de";
		
		/// <summary>
		/// Flat name-to-value container written to the options file; keys must be strings because
		/// they become serialization entry names.
		/// </summary>
		[Serializable]
		public class OptionsFile : ISerializable{
			public Hashtable values = new Hashtable ();
			
			public OptionsFile(){
				
			}
			
			/// <summary>
			/// Writes each entry under its key with the value's runtime type, so an int stays an
			/// int and a Vector3[] stays a Vector3[] when read back.
			/// </summary>
			public void GetObjectData (SerializationInfo info, StreamingContext context)
			{
				foreach(DictionaryEntry o in values){
					info.AddValue((string)o.Key, o.Value, o.Value.GetType());
				}
			}
			
			/// <summary>
			/// Deserialization constructor: copies every stored entry back into the hashtable by
			/// name, with values as the formatter rebuilt them.
			/// </summary>
			public OptionsFile(SerializationInfo info, StreamingContext context){
				SerializationInfoEnumerator e = info.GetEnumerator();
				while(e.MoveNext()){
					SerializationEntry o = e.Current;
					values[o.Name] = o.Value;
				}
			}
			
		}
		
		/// <summary>
		/// One dictionary per value type; Set methods never touch the other dictionaries, so the
		/// same key can hold values of several types at once.
		/// </summary>
		private static readonly Dictionary<string, int> intValues = new Dictionary<string, int> ();
		private static readonly Dictionary<string, float> floatValues = new Dictionary<string, float> ();
		private static readonly Dictionary<string, string> stringValues = new Dictionary<string, string> ();
		private static readonly Dictionary<string, bool> boolValues = new Dictionary<string, bool> ();
		private static readonly Dictionary<string, string[]> stringArrayValues = new Dictionary<string, string[]> ();
		private static readonly Dictionary<string, int[]> intArrayValues = new Dictionary<string, int[]> ();
		private static readonly Dictionary<string, float[]> floatArrayValues = new Dictionary<string, float[]> ();
		private static readonly Dictionary<string, Vector2> vector2Values = new Dictionary<string, Vector2> ();
		private static readonly Dictionary<string, Vector2[]> vector2ArrayValues = new Dictionary<string, Vector2[]> ();
		private static readonly Dictionary<string, Vector3> vector3Values = new Dictionary<string, Vector3> ();
		private static readonly Dictionary<string, Vector3[]> vector3ArrayValues = new Dictionary<string, Vector3[]> ();
		/// <summary>
		/// Registered key to type; only keys in here are written by Save, and removing one in
		/// DeleteKey triggers a save.
		/// </summary>
		private static readonly Dictionary<string, KeyType> permanentKeys = new Dictionary<string, KeyType>();

		private static IIOHandler<OptionsFile> handler;
		/// <summary>
		/// Parallel lists: index i of keys, types and values describe one default, recorded once
		/// per key by AddPermanentKeys so Clear can restore it.
		/// </summary>
		private static List<object> defaultValues = new List<object> ();
		private static List<string> defaultKeys = new List<string> ();
		private static List<KeyType> defaultTypes = new List<KeyType> ();

		/// <summary>
		/// False from Clear until loadPermanentKeys finishes reading the file.
		/// </summary>
		private static bool _permanentKeysLoaded = false;
		private static bool _loadingKeys = false;

		public static bool permanentKeysLoaded{
			get{
				return _permanentKeysLoaded;
			}
		}
		
		public static bool loadingKeys{
			get{
				return _loadingKeys;
			}
		}

		/// <summary>
		/// Returns the handler, or null before loadPermanentKeys has run or after Clear.
		/// </summary>
		public static IIOHandler<OptionsFile> Save(){
			OptionsFile file = new OptionsFile ();
			
            // Registered keys with no stored value are skipped rather than written as defaults.
            foreach(KeyValuePair<string, KeyType> pair in permanentKeys){
				if(!HasKey(pair.Key)){
					continue;
				}
				switch(pair.Value){
				case KeyType.INT:
					file.values [pair.Key] = intValues [pair.Key];
					break;
				case KeyType.FLOAT:
					file.values.Add(pair.Key, floatValues[pair.Key]);
					break;
				case KeyType.STRING:
					file.values.Add(pair.Key, stringValues[pair.Key]);
					break;
				case KeyType.BOOL:
					file.values.Add(pair.Key, boolValues[pair.Key]);
					break;
				case KeyType.STRING_ARRAY:
					file.values.Add(pair.Key, stringArrayValues[pair.Key]);
					break;
				case KeyType.INT_ARRAY:
					file.values.Add(pair.Key, intArrayValues[pair.Key]);
					break;
				case KeyType.FLOAT_ARRAY:
					file.values.Add(pair.Key, floatArrayValues[pair.Key]);
					break;
				case KeyType.VECTOR2:
					file.values.Add(pair.Key, vector2Values[pair.Key]);
					break;
				case KeyType.VECTOR2_ARRAY:
					file.values.Add(pair.Key, vector2ArrayValues[pair.Key]);
					break;
				case KeyType.VECTOR3:
					file.values.Add(pair.Key, vector3Values[pair.Key]);
					break;
				case KeyType.VECTOR3_ARRAY:
					file.values.Add(pair.Key, vector3ArrayValues[pair.Key]);
					break;
				}
			}
			// Without a handler nothing is written, but the in-memory values are untouched.
			if(handler == null){
				return handler;
			}
			// Skips writing when nothing changed, e.g. handler.file {a:3, b:true} and new {a:3,
			// b:true} match in count and every value; setting a to 4 makes object.Equals(4, 3)
			// false and the file is saved. Arrays compare by reference, so a new array with equal
			// contents counts as a change.
			if(handler.file != null && handler.file.values.Count == file.values.Count){
				bool same = true;
				foreach(DictionaryEntry p in file.values){
					if(!handler.file.values.ContainsKey(p.Key) || !object.Equals(p.Value, handler.file.values[p.Key])){
						same = false;
						break;
					}
				}
				if(same){
					return handler;
				}
			}
			handler.save(file);
			return handler;
		}

		/// <summary>
		/// Registers or retypes a key without giving it a value; Save ignores it until some Set
		/// call stores one.
		/// </summary>
		public static void AddPermanentKey(string key, KeyType type){
			permanentKeys [key] = type;
		}

		/// <summary>
		/// types must have at least as many entries as keys; pairs are matched by index.
		/// </summary>
		public static void AddPermanentKeys(string[] keys, KeyType[] types){
			for(int i=0;i<keys.Length;i++){
				permanentKeys[keys[i]] = types[i];
			}
		}
		
		/// <summary>
		/// Registers keys, remembers their defaults and stores each default only where no value of
		/// any type exists yet, so values loaded earlier are kept.
		/// </summary>
		public static void AddPermanentKeys(string[] keys, KeyType[] types, object[] values){
			for(int i=0;i<keys.Length;i++){
				// Only the first default given for a key is remembered; later calls still retype
				// the key below.
				if(!defaultKeys.Contains(keys[i])){
					defaultKeys.Add(keys[i]);
					defaultTypes.Add(types[i]);
					defaultValues.Add(values[i]);
				}
				permanentKeys[keys[i]] = types[i];
				// Each value must be of the type named in types[i], or the cast throws
				// InvalidCastException.
				if(!HasKey(keys[i])){
					switch(types[i]){
					case KeyType.INT:
						SetInt(keys[i], (int)values[i]);
						break;
					case KeyType.FLOAT:
						SetFloat(keys[i], (float)values[i]);
						break;
					case KeyType.STRING:
						SetString(keys[i], (string)values[i]);
						break;
					case KeyType.BOOL:
						SetBool(keys[i], (bool)values[i]);
						break;
					case KeyType.STRING_ARRAY:
						SetStringArray(keys[i], (string[])values[i]);
						break;
					case KeyType.INT_ARRAY:
						SetIntArray(keys[i], (int[])values[i]);
						break;
					case KeyType.FLOAT_ARRAY:
						SetFloatArray(keys[i], (float[])values[i]);
						break;
					case KeyType.VECTOR2:
						SetVector2(keys[i], (Vector2)values[i]);
						break;
					case KeyType.VECTOR2_ARRAY:
						SetVector2Array(keys[i], (Vector2[])values[i]);
						break;
					case KeyType.VECTOR3:
						SetVector3(keys[i], (Vector3)values[i]);
						break;
					case KeyType.VECTOR3_ARRAY:
						SetVector3Array(keys[i], (Vector3[])values[i]);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Removes the key from every type dictionary, since it may sit in more than one.
		/// </summary>
		public static void DeleteKey(string key){
			if(intValues.ContainsKey(key)) intValues.Remove(key);
			if(floatValues.ContainsKey(key)) floatValues.Remove(key);
			if(stringValues.ContainsKey(key)) stringValues.Remove(key);
			if(boolValues.ContainsKey(key)) boolValues.Remove(key);
			if(stringArrayValues.ContainsKey(key)) stringArrayValues.Remove(key);
			if(intArrayValues.ContainsKey(key)) intArrayValues.Remove(key);
			if(floatArrayValues.ContainsKey(key)) floatArrayValues.Remove(key);
			if(vector2Values.ContainsKey(key)) vector2Values.Remove(key);
			if(vector2ArrayValues.ContainsKey(key)) vector2ArrayValues.Remove(key);
			if(vector3Values.ContainsKey(key)) vector3Values.Remove(key);
			if(vector3ArrayValues.ContainsKey(key)) vector3ArrayValues.Remove(key);
			// Only registered keys cause a save, so the file drops the key too.
			if(permanentKeys.ContainsKey(key)){
				permanentKeys.Remove(key);
				Save ();
			}
		}

		/// <summary>
		/// True if any type holds the key, regardless of the type it is registered under.
		/// </summary>
		public static bool HasKey(string key){
			return intValues.ContainsKey(key) ||
					floatValues.ContainsKey(key) ||
					stringValues.ContainsKey(key) ||
					boolValues.ContainsKey(key) ||
					stringArrayValues.ContainsKey(key) ||
					intArrayValues.ContainsKey(key) ||
					floatArrayValues.ContainsKey(key) ||
					vector2Values.ContainsKey(key) ||
					vector2ArrayValues.ContainsKey(key) ||
					vector3Values.ContainsKey(key) ||
					vector3ArrayValues.ContainsKey(key);
		}


		#region setters
		/// <summary>
		/// Setters only change memory; nothing reaches the file until Save is called.
		/// </summary>
		public static void SetInt(string key, int value){
			intValues [key] = value;
		}
		
		public static void SetFloat(string key, float value){
			floatValues [key] = value;
		}
		
		public static void SetString(string key, string value){
			stringValues [key] = value;
		}

		public static void SetBool(string key, bool value){
			boolValues [key] = value;
		}
		
		public static void SetStringArray(string key, string[] value){
			stringArrayValues [key] = value;
		}
		
		public static void SetIntArray(string key, int[] value){
			intArrayValues [key] = value;
		}
		
		public static void SetFloatArray(string key, float[] value){
			floatArrayValues [key] = value;
		}
		
		public static void SetVector2(string key, Vector2 value){
			vector2Values [key] = value;
		}
		
		public static void SetVector2Array(string key, Vector2[] value){
			vector2ArrayValues [key] = value;
		}
		
		public static void SetVector3(string key, Vector3 value){
			vector3Values [key] = value;
		}
		
		public static void SetVector3Array(string key, Vector3[] value){
			vector3ArrayValues [key] = value;
		}
		#endregion

		#region getters
		/// <summary>
		/// Missing keys give 0, 0.0f, "", false or a zero vector; a value stored under another type
		/// counts as missing here.
		/// </summary>
		public static int GetInt(string key){
			if (!intValues.ContainsKey (key)){
				return 0;
			}
			return intValues [key];
		}
		
		public static float GetFloat(string key){
			if (!floatValues.ContainsKey (key)){
				return 0.0f;
			}
			return floatValues [key];
		}
		
		public static string GetString(string key){
			if (!stringValues.ContainsKey (key)){
				return "";
			}
			return stringValues [key];
		}
		
		public static bool GetBool(string key){
			if (!boolValues.ContainsKey (key)){
				return false;
			}
			return boolValues [key];
		}
		
		/// <summary>
		/// Missing array keys give a new empty array each call; a stored array is returned as the
		/// same instance, so changing its elements changes the stored value.
		/// </summary>
		public static string[] GetStringArray(string key){
			if (!stringArrayValues.ContainsKey (key)){
				return new string[0];
			}
			return stringArrayValues [key];
		}
		
		public static int[] GetIntArray(string key){
			if (!intArrayValues.ContainsKey (key)){
				return new int[0];
			}
			return intArrayValues [key];
		}
		
		public static float[] GetFloatArray(string key){
			if (!floatArrayValues.ContainsKey (key)){
				return new float[0];
			}
			return floatArrayValues [key];
		}
		
		public static Vector2 GetVector2(string key){
			if (!vector2Values.ContainsKey (key)){
				return Vector2.zero;
			}
			return vector2Values [key];
		}
		
		public static Vector2[] GetVector2Array(string key){
			if (!vector2ArrayValues.ContainsKey (key)){
				return new Vector2[0];
			}
			return vector2ArrayValues [key];
		}
		
		public static Vector3 GetVector3(string key){
			if (!vector3Values.ContainsKey (key)){
				return Vector3.zero;
			}
			return vector3Values [key];
		}
		
		public static Vector3[] GetVector3Array (string key){
			if (!vector3ArrayValues.ContainsKey (key)){
				return new Vector3[0];
			}
			return vector3ArrayValues [key];
		}
		#endregion

		#region getters with defaults
		/// <summary>
		/// Same lookups as above, but the caller's default is returned unchanged when the key is
		/// missing, and it is not stored.
		/// </summary>
		public static int GetInt(string key, int defaultValue){
			if(!intValues.ContainsKey(key)){
				return defaultValue;
			}
			return intValues[key];
		}
		
		public static float GetFloat(string key, float defaultValue){
			if(!floatValues.ContainsKey(key)){
				return defaultValue;
			}
			return floatValues[key];
		}
		
		public static string GetString(string key, string defaultValue){
			if(!stringValues.ContainsKey(key)){
				return defaultValue;
			}
			return stringValues[key];
		}
		
		public static bool GetBool(string key, bool defaultValue){
			if(!boolValues.ContainsKey(key)){
				return defaultValue;
			}
			return boolValues[key];
		}
		
		public static string[] GetStringArray(string key, string[] defaultValue){
			if(!stringArrayValues.ContainsKey(key)){
				return defaultValue;
			}
			return stringArrayValues[key];
		}
		
		public static int[] GetIntArray(string key, int[] defaultValue){
			if(!intArrayValues.ContainsKey(key)){
				return defaultValue;
			}
			return intArrayValues[key];
		}
		
		public static float[] GetFloatArray(string key, float[] defaultValue){
			if(!floatArrayValues.ContainsKey(key)){
				return defaultValue;
			}
			return floatArrayValues[key];
		}
		
		public static Vector2 GetVector2(string key, Vector2 defaultValue){
			if(!vector2Values.ContainsKey(key)){
				return defaultValue;
			}
			return vector2Values[key];
		}
		
		public static Vector2[] GetVector2Array(string key, Vector2[] defaultValue){
			if(!vector2ArrayValues.ContainsKey(key)){
				return defaultValue;
			}
			return vector2ArrayValues[key];
		}
		
		public static Vector3 GetVector3(string key, Vector3 defaultValue){
			if(!vector3Values.ContainsKey(key)){
				return defaultValue;
			}
			return vector3Values[key];
		}
		
		public static Vector3[] GetVector3Array(string key, Vector3[] defaultValue){
			if(!vector3ArrayValues.ContainsKey(key)){
				return defaultValue;
			}
			return vector3ArrayValues[key];
		}
		#endregion
		
		/// <summary>
		/// Resets to the state right after defaults were registered: all values gone, then the
		/// defaults stored again.
		/// </summary>
		public static void Clear(){
			Debug.Log ("CLEAR");
			handler = null;
			intValues.Clear ();
			floatValues.Clear ();
			stringValues.Clear ();
			boolValues.Clear ();
			stringArrayValues.Clear ();
			intArrayValues.Clear ();
			floatArrayValues.Clear ();
			vector2Values.Clear ();
			vector2ArrayValues.Clear ();
			vector3Values.Clear ();
			vector3ArrayValues.Clear ();
			permanentKeys.Clear ();
			// defaultValues holds one entry per defaultKeys entry, so this branch restores both
			// registrations and default values.
			if(defaultValues.Count > 0){
				AddPermanentKeys (defaultKeys.ToArray(), defaultTypes.ToArray(), defaultValues.ToArray());
			}else if(defaultKeys.Count > 0){
				AddPermanentKeys (defaultKeys.ToArray(), defaultTypes.ToArray());
			}
			// Set last because the AddPermanentKeys calls above do not touch the flag.
			_permanentKeysLoaded = false;
		}

		/// <summary>
		/// Coroutine: a second call while one is running ends at once, so only one load fills the
		/// dictionaries at a time.
		/// </summary>
		public static IEnumerator loadPermanentKeys(){
			if(_loadingKeys){
				yield break;
			}
			// Creates a fresh handler each run; it becomes the one Save writes through.
			handler = Platform.instance.getIOHandler<OptionsFile> (OPTIONS_FILENAME);
			handler.load ();
			_loadingKeys = true;
			_permanentKeysLoaded = false;
			// Polls once per frame until the handler reports done; the flags stay in the loading
			// state meanwhile.
			while(!handler.done){
				yield return new WaitForEndOfFrame();
			}
			// A null file leaves the current values, including registered defaults, as they are.
			if(handler.file != null){
				foreach(DictionaryEntry p in handler.file.values){
					// Each value is routed by its exact runtime type; values of any other type are
					// skipped. Loaded keys overwrite defaults but are not registered, so Save
					// writes only those also added with AddPermanentKey(s).
					if(p.Value.GetType() == typeof(int)){
						intValues[(string)p.Key] = (int)p.Value;
					}else if(p.Value.GetType() == typeof(float)){
						floatValues[(string)p.Key] = (float)p.Value;
					}else if(p.Value.GetType() == typeof(string)){
						stringValues[(string)p.Key] = (string)p.Value;
					}else if(p.Value.GetType() == typeof(bool)){
						boolValues[(string)p.Key] = (bool)p.Value;
					}else if(p.Value.GetType() == typeof(string[])){
						stringArrayValues[(string)p.Key] = (string[])p.Value;
					}else if(p.Value.GetType() == typeof(int[])){
						intArrayValues[(string)p.Key] = (int[])p.Value;
					}else if(p.Value.GetType() == typeof(float[])){
						floatArrayValues[(string)p.Key] = (float[])p.Value;
					}else if(p.Value.GetType() == typeof(Vector2)){
						vector2Values[(string)p.Key] = (Vector2)p.Value;
					}else if(p.Value.GetType() == typeof(Vector2[])){
						vector2ArrayValues[(string)p.Key] = (Vector2[])p.Value;
					}else if(p.Value.GetType() == typeof(Vector3)){
						vector3Values[(string)p.Key] = (Vector3)p.Value;
					}else if(p.Value.GetType() == typeof(Vector3[])){
						vector3ArrayValues[(string)p.Key] = (Vector3[])p.Value;
					}
				}
			}
			// Only now does permanentKeysLoaded turn true.
			_loadingKeys = false;
			_permanentKeysLoaded = true;
		}
		
	}
}
