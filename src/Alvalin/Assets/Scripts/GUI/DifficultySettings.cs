/*
 * Lets the player pick a difficulty for a chosen stage with up and down input, highlighting one
 * button and showing its description at a time, then stores the pick and announces the stage. Map
 * and SubStageSelect call setSubStage right after creating the menu. OnConfirm broadcasts the
 * stage stored there, and OnCancel returns focus to the menu stored there. The lists buttons,
 * selectedSprites, deselectedSprites and descriptions are indexed in parallel by the Difficulty
 * value cast to int.
 */
using UnityEngine;
using System.Collections.Generic;
using Platforms = MelteLor.Platforms;

public class DifficultySettings : MonoBehaviour 
{
	public List<GameObject> buttons;
	public List<Sprite> selectedSprites;
	public List<Sprite> deselectedSprites;
	public List<GameObject> descriptions;

	GameObject root;
	/// <summary>
	/// Index into all four parallel lists; it stays between Easy and Hard because OnUp and OnDown
	/// stop at those ends.
	/// </summary>
	int currentDifficulty;
	string currentSubStage;
	GameObject lastMenu;

	
	void Start () 
	{
		root = GameObject.Find("Root");
		// Starts on Normal; only Normal's button and description are switched on here, and the
		// other entries keep whatever sprite and visibility the prefab gave them.
		currentDifficulty = (int)Difficulty.Normal;
		buttons[currentDifficulty].GetComponent<SpriteRenderer>().sprite = selectedSprites[currentDifficulty];
		descriptions[currentDifficulty].GetComponent<MeshRenderer>().enabled = true;
		BroadcastMessage("OnUpdateButtonLabel", SendMessageOptions.DontRequireReceiver);
	}
	
	void OnCancel()
	{
		root.SendMessage("setFocus", lastMenu);
		// Destroys the parent, so the whole menu instance goes and not just this child; the
		// openers find this component with GetComponentInChildren.
		GameObject.Destroy(gameObject.transform.parent.gameObject);
	}
	
	void OnConfirm()
	{
		root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("GUI_Selection", gameObject);

        // Stored before the broadcast so whatever handles OnStageChosen, such as Map, can read the
        // chosen difficulty from game state.
        MelteLor.GameState.SetInt("CurrentDifficulty", currentDifficulty);
        root.BroadcastMessage("OnStageChosen", currentSubStage);
	}

	void OnUp()
	{
		// Up moves toward Easy. From Normal, one press deselects Normal and selects Easy, and a
		// second press does nothing.
		if(currentDifficulty != (int)Difficulty.Easy)
		{
			root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("GUI_Move", gameObject);
			descriptions[currentDifficulty].GetComponent<MeshRenderer>().enabled = false;
			buttons[currentDifficulty].GetComponent<SpriteRenderer>().sprite = deselectedSprites[currentDifficulty];
			currentDifficulty--;
			buttons[currentDifficulty].GetComponent<SpriteRenderer>().sprite = selectedSprites[currentDifficulty];
			descriptions[currentDifficulty].GetComponent<MeshRenderer>().enabled = true;
		}
	}
	
	void OnDown()
	{
		if(currentDifficulty != (int)Difficulty.Hard)
		{
			root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("GUI_Move", gameObject);
			descriptions[currentDifficulty].GetComponent<MeshRenderer>().enabled = false;
			buttons[currentDifficulty].GetComponent<SpriteRenderer>().sprite = deselectedSprites[currentDifficulty];
			currentDifficulty++;
			buttons[currentDifficulty].GetComponent<SpriteRenderer>().sprite = selectedSprites[currentDifficulty];
			descriptions[currentDifficulty].GetComponent<MeshRenderer>().enabled = true;
		}
	}

	public void setSubStage(string subStage, GameObject lastM)
	{
		currentSubStage = subStage;
		lastMenu = lastM;
	}
}
