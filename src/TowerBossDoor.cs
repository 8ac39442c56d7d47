/*
 * Controls the hatch that opens once both the green and the blue side puzzles are complete. Start
 * restores progress from the StageParameters array and opens the hatch immediately if both sides
 * are done. During play, completeGreenSide and completeBlueSide mark each side, checkIfAllOpen
 * arms open, and the hatch opens when OnBCEnterNode reports the door's own node. The open
 * animation's events shake the camera while it runs and unlock the node at its end.
 */
using System.Collections.Generic;
using UnityEngine;

public class TowerBossDoor : MonoBehaviour
{
	public Node node;
	public MainCameraBahavior mainCamera;

	private bool blueComplete;
	private bool greenComplete;
	private bool open;

	private GameObject root;

	void Start ()
	{
		root = GameObject.Find("Root");
		int solvedPuzzles = 0;

		List<string> stagePuzzles = new List<string>(MelteLor.GameState.GetStringArray("StageParameters"));

		if(stagePuzzles.Contains("completeGreenSide"))
		{
			transform.Find("GreenComplete").GetComponent<Renderer>().enabled = true;
			// A finished side is no longer the node's main direction.
			node.leftIsMain = false;
			greenComplete = true;
			solvedPuzzles ++;
		}

		if(stagePuzzles.Contains("shotPuzzleSolved"))
		{
			transform.Find("BlueComplete").GetComponent<Renderer>().enabled = true;
			node.rightIsMain = false;
			blueComplete = true;
			solvedPuzzles ++;
		}

		if(solvedPuzzles == 2)
		{
			node.canGoUp = true;
			node.upIsMain = true;
			root.GetComponent<MelteLor.SFXManager>().playSound("BossHatch_Open", gameObject);
			GetComponent<Animator>().SetBool("Open", true);
		}
	}

	void Update ()
	{
		
	}

	void completeGreenSide ()
	{
		transform.Find("GreenComplete").GetComponent<Renderer>().enabled = true;
		node.leftIsMain = false;
		greenComplete = true;

		checkIfAllOpen();
	}

	void completeBlueSide ()
	{
		transform.Find("BlueComplete").GetComponent<Renderer>().enabled = true;
		node.rightIsMain = false;
		blueComplete = true;

		checkIfAllOpen();
	}

	void checkIfAllOpen ()
	{
		if(blueComplete && greenComplete)
		{
			// open only arms the door; the animation waits for OnBCEnterNode.
			open = true;
			root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("Contextual_StagePuzzleSolved", gameObject);

		}
	}

	void OnBCEnterNode (Node nodeReached)
	{
		if(nodeReached == node && open)
		{
			nodeReached.canGoUp = true;
			nodeReached.upIsMain = true;

			GetComponent<Animator>().SetBool("Open", true);
			root.GetComponent<MelteLor.SFXManager>().playSound("BossHatch_Open", gameObject);

			// Clearing open makes the opening happen only once, and node.waitForEvent is set
			// before the animation's end event calls unlockNode.
			open = false;
			node.waitForEvent = true;
		}
	}

	void closeDoor ()
	{
		GetComponent<Animator>().SetBool("Open", false);
	}

	void OnTowerBossDoorOpenAnimationStart ()
	{
		mainCamera.shakeInfinity(0.4f, Players.Both);
	}

	void OnTowerBossDoorOpenAnimationEnd ()
	{
		root.GetComponent<MelteLor.SFXManager>().stopSFX("BossHatch_Open");
		root.GetComponent<MelteLor.SFXManager>().playSound("BossHatch_FinishOpen", gameObject);
		node.unlockNode();
		mainCamera.stopShake();
	}
}
