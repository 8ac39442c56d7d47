/*
 * Marks a shot puzzle solved when a visible puzzle shot enters its trigger: it plays the Solved
 * animation and a sound, makes a node's left path main, broadcasts a message under Root and stores
 * "shotPuzzleSolved" in the stage parameters. On Start, when shouldSave is set and that flag is
 * stored, it restores the solved state silently.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuzzleEnd : MonoBehaviour
{
	public string message;
	public bool shouldSave;
	public Node node;

	private GameObject root;

	/// <summary>
	/// Once set, later shots are still stopped and destroyed but trigger nothing else.
	/// </summary>
	private bool solved;

	void Start ()
	{
		root = GameObject.Find("Root");

		if(shouldSave)
		{
			List<string> stagePuzzles = new List<string>(MelteLor.GameState.GetStringArray("StageParameters"));

			if(stagePuzzles.Contains("shotPuzzleSolved"))
			{
				GetComponent<Animator>().SetTrigger("Solved");
				if(node != null)
				{
					node.leftIsMain = true;
				}
				solved = true;
			}
		}
	}

	void OnTriggerEnter2D (Collider2D other)
	{
		if(other != null && other.name == "PuzzleShot(Clone)" && GetComponent<Renderer>().isVisible)
		{
			other.gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(0,0);
			other.gameObject.GetComponent<Animator>().SetTrigger("Hit");
			// The one-second delay lets the Hit animation play before removal.
			Destroy(other.gameObject, 1);

			if(!solved)
			{
				if(GetComponent<Renderer>().isVisible)
				{
					root.GetComponent<MelteLor.SFXManager>().playSound("ShotPuzzle_Hit", gameObject);
				}

				GetComponent<Animator>().SetTrigger("Solved");

				if(node != null)
				{
					node.leftIsMain = true;
					// Sends all eight node direction flags in one array, with leftIsMain already
					// true.
					root.BroadcastMessage("OnSetGoHands", new object[]{node.canGoUp, node.canGoDown, node.canGoLeft, node.canGoRight, node.upIsMain, node.downIsMain, node.leftIsMain, node.rightIsMain});
				}

				// With DontRequireReceiver, no error is raised if nothing under Root handles the
				// message.
				root.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);

				// The flag is written whatever shouldSave holds.
				List<string> stagePuzzles = new List<string>(MelteLor.GameState.GetStringArray("StageParameters"));
				stagePuzzles.Add("shotPuzzleSolved");
				MelteLor.GameState.SetStringArray("StageParameters", stagePuzzles.ToArray());

				solved = true;
			}
		}
	}

	void puzzleEnd ()
	{
		print("PuzzleSolved");
	}
}
