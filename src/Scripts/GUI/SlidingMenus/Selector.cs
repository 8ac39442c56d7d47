using UnityEngine;
using System.Collections.Generic;
using MelteLor;

namespace GUI 
{
	/// <summary>
	/// Generic class to allow user to select numbered or named options. The user specifies
	/// the template for the selector (how many numbers or strings it will have, max/min values etc.).
	/// </summary>
	public class Selector : MonoBehaviour
	{
		#region TYPES
		
		/// <summary>
		/// Selector types.
		/// </summary>
		public enum SelectorType
		{
			NUMERIC,	// Contains numbers only
			STRING,		// Contains only strings
            OBJECTS,    // Contains only objects
		}
        #endregion

		#region MEMBERS

        /// <summary>
        /// The time to deactivate arrow.
        /// </summary>
        public static readonly float TIME_TO_DEACTIVATE_ARROW = 0.2f;

        public bool wrap = true;

		public bool selected;
        /// <summary>
        /// The selector game object.
        /// </summary>
        public GameObject selectorObject;
        /// <summary>
        /// The type of Selector.
        /// </summary>
        public SelectorType type;
		/// <summary>
		/// The prefs key for the Selector.
		/// </summary>
		public string prefsKey;
		/// <summary>
		/// The fill key for the Selector (the list of options will be pulled out of this key).
		/// Applicable to STRING or OBJ selectors
		/// </summary>
		public string prefsFillKey;
		/// <summary>
		/// The activation arrow to the left sprite.
		/// </summary>
		public Sprite activationLeftArrowSprite;
		/// <summary>
		/// The activation arrow to the right sprite.
		/// </summary>
		public Sprite activationRightArrowSprite;

		/// <summary>
		/// The list of string options.
		/// </summary>
		public List<string> stringOptions;

		/// <summary>
		/// The initial value.
		/// Applicable to NUMBER selectors.
		/// </summary>
		public int initialValue;

		/// <summary>
		/// The minimum value.
		/// Applicable to NUMBER selectors.
		/// </summary>
        public int minValue;

		/// <summary>
		/// The max value.
		/// Applicable to NUMBER selectors.
		/// </summary>
        public int maxValue;


		/// <summary>
		/// The step for applying each value increment
		/// Applicable to NUMBER selectors.
		/// </summary>
        public int step;
		
		/// <summary>
		/// The index of the current selection.
		/// All selectors should implement this.
		/// </summary>
		private int currentIndex;
		
		/// <summary>
		/// The current value.
		/// Specific to NUMBER selectors.
		/// </summary>
		private int currentValue;

        /// <summary>
        /// The current game object.
        /// Applicable to OBJ selectors.
        /// </summary>
        private Transform currentSelectedObject;
		
		/// <summary>
		/// The root game object.
		/// </summary>
		private GameObject root;
		
		/// <summary>
		/// The default left arrow sprite.
		/// </summary>
		private Sprite defaultLeftArrowSprite;
		
		/// <summary>
		/// The default right arrow sprite.
		/// </summary>
		private Sprite defaultRightArrowSprite;

        
        /// <summary>
        /// The current time.
        /// </summary>
        private float currentTime;

		#endregion


		#region METHOD
		
		/// <summary>
		/// Start() hook.
		/// </summary>
		void Start() 
		{
			// Looked up by name once. Every arrow press later needs it for the "GlobalSFX" child
			// and for the OnChangeOption message.
			root = GameObject.Find("Root");
			
			defaultLeftArrowSprite = selectorObject.transform.Find("Left").GetComponent<SpriteRenderer>().sprite;
			defaultRightArrowSprite = selectorObject.transform.Find("Right").GetComponent<SpriteRenderer>().sprite;
			
			// A non-empty fill key replaces any options set in the inspector with the list stored
			// in GameState.
			if(prefsFillKey != null && prefsFillKey != "")
			{
                stringOptions = new List<string>(GameState.GetStringArray(prefsFillKey));
			}

			// This runs for every type, NUMERIC included, so stringOptions must be non-null even
			// when only numbers are used.
			currentIndex = stringOptions.IndexOf(GameState.GetString(prefsKey));
			// A stored value missing from the options falls back to the first option rather than
			// leaving the index at -1.
			currentIndex = (currentIndex == -1) ? 0 : currentIndex;
			
			switch(type)
			{
				case SelectorType.NUMERIC:
					// When prefsKey has never been set, initialValue is both shown and used as the
					// starting value.
					selectorObject.transform.Find("Value").GetComponent<TextMesh>().text = GameState.GetInt(prefsKey, initialValue).ToString();
					currentValue = GameState.GetInt(prefsKey, initialValue);
					// store original value for difference check
					GameState.SetInt(prefsKey +  "Original", currentValue);
					break;
				case SelectorType.STRING:
					selectorObject.transform.Find("Value").GetComponent<TextMesh>().text = stringOptions[currentIndex];
					GameState.SetString(prefsKey +  "Original", stringOptions[currentIndex]);
					break;
                case SelectorType.OBJECTS:
                    // Each option string must exactly match the name of a child under "Value".
                    // Find returns null for a missing child, and the next line then throws.
                    currentSelectedObject = selectorObject.transform.Find("Value").Find(stringOptions[currentIndex]);
                    // A z of -1 brings the selected object forward. Deselected objects are pushed
                    // back to z 1 before they are hidden.
                    currentSelectedObject.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
                    currentSelectedObject.gameObject.SetActive(true);
                    GameState.SetString(prefsKey + "Original", stringOptions[currentIndex]);
                    break;
				default:
					break;
			}
		}

        /// <summary>
        /// Used to deactivate the arrows after delay.
        /// </summary>
        void Update()
        {
            // Real time is used, so the arrow highlight still clears while Time.timeScale is zero.
            // The default sprites are reapplied every frame once 0.2 s have passed since the last
            // press.
            float dT = Time.realtimeSinceStartup - currentTime;
            if (dT > TIME_TO_DEACTIVATE_ARROW)
            {
                selectorObject.transform.Find("Right").GetComponent<SpriteRenderer>().sprite = defaultRightArrowSprite;
                selectorObject.transform.Find("Left").GetComponent<SpriteRenderer>().sprite = defaultLeftArrowSprite;
            }
        }
		
		/// <summary>
		/// Handler for when the user selects '<'.
		/// </summary>
		void OnLeft()
		{
			// Presses are ignored unless this selector is the selected one, so no sound,
			// highlight, change or notification happens.
			if(selected)
			{
                root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playUniqueSound("GUI_Move", this.gameObject);
                currentTime = Time.realtimeSinceStartup;
                // The opposite arrow is reset at once. Without this, quick alternating presses
                // within 0.2 s would leave both arrows highlighted.
                selectorObject.transform.Find("Right").GetComponent<SpriteRenderer>().sprite = defaultRightArrowSprite;
                selectorObject.transform.Find("Left").GetComponent<SpriteRenderer>().sprite = activationLeftArrowSprite;

				switch(type)
				{
					case SelectorType.NUMERIC:
						currentValue -= step;
						
						// Wrapping jumps straight to maxValue and does not carry the overshoot.
						// With min 0, max 10, step 3, a value of 1 becomes -2 and then 10. Without
						// wrap it clamps to 0.
						if(currentValue < minValue && wrap)
						{	
							currentValue = maxValue;
						}else if (currentValue < minValue)
						{
							currentValue = minValue;
						}
						
						selectorObject.transform.Find("Value").GetComponent<TextMesh>().text = currentValue.ToString();
						GameState.SetInt(prefsKey, currentValue);
						break;
					case SelectorType.STRING:
						currentIndex--;
						
						if(currentIndex < 0 && wrap)
						{
							// With 3 options, moving left from index 0 wraps to 2. Without wrap it
							// stays at 0.
							currentIndex = (stringOptions.Count - 1);
						}else if (currentIndex < 0)
						{
							currentIndex = 0;
						}
		
						selectorObject.transform.Find("Value").GetComponent<TextMesh>().text = stringOptions[currentIndex];
						GameState.SetString(prefsKey, stringOptions[currentIndex]);
						break;
                    case SelectorType.OBJECTS:
                        currentIndex--;

                        if (currentIndex < 0 && wrap)
                        {
                            currentIndex = (stringOptions.Count - 1);
                        }
                        else if (currentIndex < 0)
                        {
                            currentIndex = 0;
                        }

                        // swap the active selected object
                        currentSelectedObject.localPosition = new Vector3(0.0f, 0.0f, 1.0f);
                        // The old object is hidden before the new one is looked up, so exactly one
                        // child of "Value" is active after the swap.
                        currentSelectedObject.gameObject.SetActive(false);
                        currentSelectedObject = selectorObject.transform.Find("Value").Find(stringOptions[currentIndex]);
                        currentSelectedObject.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
                        currentSelectedObject.gameObject.SetActive(true);

                        GameState.SetString(prefsKey, stringOptions[currentIndex]);

                        break;
					default:
						break;
				}

				// inform sliding menu of value change
				root.SendMessage("OnChangeOption", prefsKey, SendMessageOptions.DontRequireReceiver);
			}	
		}
		
		/// <summary>
		/// Handler for when the user selects '>'.
		/// </summary>
		void OnRight()
		{
			if(selected)
			{
                root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playUniqueSound("GUI_Move", this.gameObject);
                currentTime = Time.realtimeSinceStartup;
                selectorObject.transform.Find("Left").GetComponent<SpriteRenderer>().sprite = defaultLeftArrowSprite;
                selectorObject.transform.Find("Right").GetComponent<SpriteRenderer>().sprite = activationRightArrowSprite;

				switch(type)
				{
					case SelectorType.NUMERIC:
						currentValue += step;
						
						// With min 0, max 10, step 3, a value of 9 becomes 12 and then wraps to 0,
						// or clamps to 10 without wrap.
						if(currentValue > maxValue && wrap)
						{	
							currentValue = minValue;
						}else if (currentValue > maxValue)
						{
							currentValue = maxValue;
						}
						
						selectorObject.transform.Find("Value").GetComponent<TextMesh>().text = currentValue.ToString();
						GameState.SetInt(prefsKey, currentValue);
						break;
					case SelectorType.STRING:
						currentIndex++;
						
						if(currentIndex >= stringOptions.Count && wrap)
						{
							currentIndex = 0;
						}else if (currentIndex >= stringOptions.Count)
						{
							currentIndex = (stringOptions.Count - 1);
						}
		
						selectorObject.transform.Find("Value").GetComponent<TextMesh>().text = stringOptions[currentIndex];
						GameState.SetString(prefsKey, stringOptions[currentIndex]);
						break;
                    case SelectorType.OBJECTS:
                        currentIndex++;

                        if (currentIndex >= stringOptions.Count && wrap)
                        {
                            currentIndex = 0;
                        }
                        else if (currentIndex >= stringOptions.Count)
                        {
                            currentIndex = (stringOptions.Count - 1);
                        }

                        // swap the active selected object
                        currentSelectedObject.localPosition = new Vector3(0.0f, 0.0f, 1.0f);
                        currentSelectedObject.gameObject.SetActive(false);
                        currentSelectedObject = selectorObject.transform.Find("Value").Find(stringOptions[currentIndex]);
                        currentSelectedObject.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
                        currentSelectedObject.gameObject.SetActive(true);

                        GameState.SetString(prefsKey, stringOptions[currentIndex]);

                        break;
					default:
						break;
				}

				// inform sliding menu of value change
				root.SendMessage("OnChangeOption", prefsKey, SendMessageOptions.DontRequireReceiver);
			}	
		}
		
		/// <summary>
		/// Method signalling that the fill options for this Selector have changed.
		/// </summary>
		/// <param name="prefsFillKey">The prefs fill key which has changed.</param>
		void OnupdateSelectorFill(string prefsFillKey)
		{
			// The parameter shadows the field, so "this." is required. Without it the comparison
			// would always be true.
			if(this.prefsFillKey == prefsFillKey)
			{
				// get the string of the current selection
				string curSelection = stringOptions[currentIndex];
				
				// update the string options
                stringOptions = new List<string>(GameState.GetStringArray(prefsFillKey));

				// find the new index of the current selection
				if(stringOptions.Contains(curSelection) == true)
				{
					// If the previous selection survives the refill, only its index is remapped.
					// The display and prefs already hold that value, so no change is sent.
					currentIndex = stringOptions.IndexOf(curSelection);
				}else
				{
					// The replacement list must contain at least one option. Otherwise indexing at
					// 0 throws.
					currentIndex = 0;
					if(type == SelectorType.OBJECTS)
					{
						// swap the active selected object
						currentSelectedObject.localPosition = new Vector3(0.0f, 0.0f, 1.0f);
						currentSelectedObject.gameObject.SetActive(false);
						currentSelectedObject = selectorObject.transform.Find("Value").Find(stringOptions[currentIndex]);
						currentSelectedObject.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
						currentSelectedObject.gameObject.SetActive(true);
					}else
					{
						selectorObject.transform.Find("Value").GetComponent<TextMesh>().text = stringOptions[currentIndex];
					}
					GameState.SetString(prefsKey, stringOptions[currentIndex]);
					
					// inform sliding menu of value change
					root.SendMessage("OnChangeOption", prefsKey, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		#endregion
	}
}
