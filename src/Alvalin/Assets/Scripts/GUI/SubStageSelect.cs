/*
 * Shows a two-part stage picker for a map token, which Map fills with subStages and images before
 * Start runs. It marks the difficulties each part was beaten on and fills in gold and time
 * leaderboard values from game state. Left and right select subStages[0] or subStages[1].
 * Confirming opens a difficulty menu for the selected part and passes this object along, so
 * cancelling there returns here. The code reads subStages 0 and 1 and images 0 to 3.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Platforms = MelteLor.Platforms;

public class SubStageSelect : MonoBehaviour 
{
	public List<string> subStages;
	public List<Sprite> images;
	public List<Sprite> completeImages;
	public GameObject difficultySetting;
	
	GameObject root;
	/// <summary>
	/// Starts on the first part; only OnLeft and OnRight change it.
	/// </summary>
	string currentSubStage;
	
	void Start () 
	{
		List<string> levelsBeaten = new List<string>(MelteLor.GameState.GetStringArray("LevelsBeaten"));
		
		root = GameObject.Find("Root");
		
		currentSubStage = subStages[0];
		SetChildSprite("Buttons/Part1/Image", images[0]);
		SetChildSprite("Buttons/Part2/Image", images[3]);
		
		for(int i = 0; i < levelsBeaten.Count; ++i)
		{
			// Entries without a colon are skipped. The marks add up: a value at or above each
			// Difficulty threshold lights that mark, so a Hard clear also lights Easy and Normal.
			string[] levelStage = levelsBeaten[i].Split(':');
			if(levelStage.Length >= 2)
			{
				string level = levelStage[0];
				int stage = int.Parse(levelStage[1]);
				
				if(level == subStages[0])
                {
					if(stage >= (int)Difficulty.Easy)
						SetChildSprite("Buttons/Part1/CompleteEasy", completeImages[(int)Difficulty.Easy]);
				
					if(stage >= (int)Difficulty.Normal)
						SetChildSprite("Buttons/Part1/CompleteNormal", completeImages[(int)Difficulty.Normal]);
				
					if(stage >= (int)Difficulty.Hard)
						SetChildSprite("Buttons/Part1/CompleteHard", completeImages[(int)Difficulty.Hard]);
				}
				
				if(level == subStages[1])
                {
					if(stage >= (int)Difficulty.Easy)
						SetChildSprite("Buttons/Part2/CompleteEasy", completeImages[(int)Difficulty.Easy]);
				
					if(stage >= (int)Difficulty.Normal)
						SetChildSprite("Buttons/Part2/CompleteNormal", completeImages[(int)Difficulty.Normal]);
				
					if(stage >= (int)Difficulty.Hard)
						SetChildSprite("Buttons/Part2/CompleteHard", completeImages[(int)Difficulty.Hard]);
				}
			}
		}
		
		updateGoldLeaderboard();
		updateTimeLeaderboard();
		
		// Switches on the child named after each sub-stage, so the prefab needs a child for every
		// stage name used, or Find returns null.
		transform.Find("Buttons/Part1/" + subStages[0]).gameObject.SetActive(true);
		transform.Find("Buttons/Part2/" + subStages[1]).gameObject.SetActive(true);
		
		BroadcastMessage("OnUpdateButtonLabel", SendMessageOptions.DontRequireReceiver);
	}
	
	private void SetChildSprite(string childPath, Sprite sprite)
    {
		Transform t = transform.Find(childPath);
		if(t == null)
        {
			Debug.LogErrorFormat("Unable to find child transform at path {0}", childPath);
			return;
		}
		t.GetComponent<SpriteRenderer>().sprite = sprite;
	}
	
	void updateGoldLeaderboard()
	{
		// Entries are "name:value"; the text after the colon is shown as is, and if a name
		// repeats, the last match wins.
		List<string>  goldLeaderboard = new List<string>(MelteLor.GameState.GetStringArray("LeaderboardGold"));
		for(int i = 0; i < goldLeaderboard.Count; ++i)
		{
			
			if(goldLeaderboard[i].Split(':')[0] == subStages[0])
			{
				transform.Find("Buttons/Part1/Leaderboards/GoldValue").GetComponent<TextMesh>().text = 
					goldLeaderboard[i].Split(':')[1];	
			} 
			
		}
		
		for(int i = 0; i < goldLeaderboard.Count; ++i)
		{
			
			if(goldLeaderboard[i].Split(':')[0] == subStages[1])
			{
				transform.Find("Buttons/Part2/Leaderboards/GoldValue").GetComponent<TextMesh>().text = 
					goldLeaderboard[i].Split(':')[1];	
			} 
			
		}
	}
	
	void updateTimeLeaderboard()
	{
		List<string> time = new List<string>(MelteLor.GameState.GetStringArray("LeaderboardTime"));
		for(int i = 0; i < time.Count; ++i)
		{
			
			if(time[i].Split(':')[0] == subStages[0])
			{
				// The value is whole seconds. For example, 3725 gives 1 hour, 2 minutes and 5
				// seconds, shown as 01:02:05; the integer division already floors.
				int totalSeconds = int.Parse(time[i].Split(':')[1]);
				
				int hours = Mathf.FloorToInt(totalSeconds / 3600);
				int minutes = Mathf.FloorToInt((totalSeconds % 3600) / 60);
				int seconds = Mathf.FloorToInt((totalSeconds % 3600) % 60);
				transform.Find("Buttons/Part1/Leaderboards/TimeValue").GetComponent<TextMesh>().text = 
					hours.ToString("00") + ":" +
					minutes.ToString("00") + ":" +
					seconds.ToString("00");	
			} 
			
		}
		
		for(int i = 0; i < time.Count; ++i)
		{
			
			if(time[i].Split(':')[0] == subStages[1])
			{
				int totalSeconds = int.Parse(time[i].Split(':')[1]);
				
				int hours = Mathf.FloorToInt(totalSeconds / 3600);
				int minutes = Mathf.FloorToInt((totalSeconds % 3600) / 60);
				int seconds = Mathf.FloorToInt((totalSeconds % 3600) % 60);
				transform.Find("Buttons/Part2/Leaderboards/TimeValue").GetComponent<TextMesh>().text = 
					hours.ToString("00") + ":" +
					minutes.ToString("00") + ":" +
					seconds.ToString("00");					
			} 
			
		}
	}
	
	void OnCancel()
	{
		// Hands focus back to Root before removing this picker.
		root.SendMessage("setFocus", root);
		GameObject.Destroy(gameObject);
	}
	
	void OnConfirm()
	{
		root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("GUI_Selection", gameObject);
	
		
		GameObject difficultySet = GameObject.Instantiate(difficultySetting, 
			transform.position + new Vector3(0, 0, -1.0f),
			transform.rotation) as GameObject;
			
		// Passing this object lets DifficultySettings.OnCancel return focus to this picker.
		difficultySet.GetComponentInChildren<DifficultySettings>().setSubStage(currentSubStage, gameObject);
		root.SendMessage("setFocus", difficultySet);	
	}
	
	void OnLeft()
	{
		root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("GUI_Move", gameObject);
		currentSubStage = subStages[0];
		transform.Find("Buttons/Part1/Image").GetComponent<SpriteRenderer>().sprite = images[0];
		transform.Find("Buttons/Part2/Image").GetComponent<SpriteRenderer>().sprite = images[3];
	}
	
	void OnRight()
	{
		root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("GUI_Move", gameObject);
		currentSubStage = subStages[1];
		// Selecting the second part swaps both images to entries 1 and 2, and OnLeft restores 0
		// and 3.
		transform.Find("Buttons/Part1/Image").GetComponent<SpriteRenderer>().sprite = images[1];
		transform.Find("Buttons/Part2/Image").GetComponent<SpriteRenderer>().sprite = images[2];
	}
}
