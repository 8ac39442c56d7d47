/*
 * Drives an emperor character's animator from animation events. When credits is set, Start jumps
 * to the cutscene trigger. The release and scream sounds play only while the renderer is visible.
 */
using MelteLor;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Emperor : MonoBehaviour
{
	public bool credits;

	GameObject root;

	void Start()
	{
		root = GameObject.Find("Root");
		if (credits)
		{
			GetComponent<Animator>().SetTrigger("Cutscene");
		}
	}

	void Update()
	{

	}

	void emperorReleased()
	{
		GetComponent<Animator>().SetTrigger("Release");
		if (GetComponent<Renderer>().isVisible )
		{
			root.GetComponent<SFXManager>().playSound("Emperor_Release", gameObject);
		}
	}

	void emperorScream()
	{
		GetComponent<Animator>().SetTrigger("Stop");
	}

	/// <summary>
	/// The scream sound comes from this separate event, while emperorScream only sets the Stop
	/// trigger.
	/// </summary>
	void emperorStopSFX()
	{
		if (GetComponent<Renderer>().isVisible )
		{
			root.GetComponent<SFXManager>().playSound("Emperor_Scream", gameObject);
		}
	}
}
