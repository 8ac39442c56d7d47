/*
 * Pages through a list of how-to-play panels with left and right input and stops at both ends of
 * the list. The page being left is moved 11 units back along local z, and the new page is placed
 * at its local origin.
 */
using UnityEngine;
using System.Collections.Generic;
using Platforms = MelteLor.Platforms;

public class PauseHowToPlay : MonoBehaviour 
{
	public List<GameObject> howToPlayList = new List<GameObject>();

	int currentIndex = 0;
	GameObject root;

	void Start()
	{
		root = GameObject.Find("Root");
	}

	void OnRight()
	{
		if(currentIndex < howToPlayList.Count - 1)
		{
			root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("GUI_Move", gameObject);
			// The offset is added to the current position; a page sitting at the origin ends up at
			// z -11.
			howToPlayList[currentIndex].gameObject.transform.localPosition += new Vector3(0.0f, 0.0f, -11.0f);
			currentIndex++;
			howToPlayList[currentIndex].gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		}
	}

	void OnLeft()
	{
		if(currentIndex > 0)
		{
			root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("GUI_Move", gameObject);
			howToPlayList[currentIndex].gameObject.transform.localPosition += new Vector3(0.0f, 0.0f, -11.0f);
			currentIndex--;
			howToPlayList[currentIndex].gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		}
	}
}
