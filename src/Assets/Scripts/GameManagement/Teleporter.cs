/*
 * Moves the knight to another spot behind a black-screen fade in three steps. prepareTeleporter
 * marks the teleporter active and starts the knight's cutscene. activateTeleporter stops input and
 * broadcasts the fade-out. The fade callbacks then place the knight and camera, resume input and
 * clear the flag. Because the fade messages are broadcast, the activated check makes only the
 * prepared teleporter react.
 */
using UnityEngine;
using MelteLor;
using System.Collections.Generic;

public class Teleporter : MonoBehaviour {

	public Vector3 knightPosition;
	public List<Vector3> cameraPositions;
	public MainCameraBahavior mainCamera;
	public bool hideHands;
	public bool knightFacingRight;
	public GameObject FX;
	public bool keepSpeed;

	bool activated;
	GameObject root;

	// Use this for initialization
	void Start () {
		root = GameObject.Find ("Root");
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public bool working {
		get { return activated; }
	}

	public void prepareTeleporter () {
		activated = true;

		GryphonKnight.GryphonKnight.instance.OnCutsceneStart();

		if (FX != null) {
			Instantiate(FX, GryphonKnight.GryphonKnight.instance.transform.position + new Vector3(0,0,-1), transform.rotation);
		}
	}

	public void activateTeleporter () {

		if (activated) {
			GryphonKnight.GryphonKnight.instance.stopInput ();
			GryphonKnight.GryphonKnight.instance.resetMoveAxis ();

			// With keepSpeed the knight stops following the camera and keeps moving the way he
			// faces during the fade.
			if (keepSpeed)
			{
				GryphonKnight.GryphonKnight.instance.stopFollowingCamera();
				GryphonKnight.GryphonKnight.instance.setMoveAxis(GryphonKnight.GryphonKnight.instance.playerFacingRight ? 1 : -1, 0);
			}

			root.BroadcastMessage ("OnBlackScreenFadeOutTeleport", new object[] { 1f, 1f }, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnBlackScreenFadeOutFinishTeleport() {
		if (activated) {

			GryphonKnight.GryphonKnight.instance.resetMoveAxis ();
			GryphonKnight.GryphonKnight.instance.followCamera();

			GryphonKnight.GryphonKnight.instance.transform.position = knightPosition;

			// Only the first entry of cameraPositions is used, so the list must hold at least one.
			mainCamera.SetCameraPosition (cameraPositions[0]);

			if (hideHands) {
				// hideHands puts the Go_Hand GUI object at (-15, 0, 0), otherwise it goes to (0,
				// -0.2, 2).
				root.transform.Find ("5_GUI/Go_Hand").transform.position = new Vector3 (-15, 0, 0);
			} else {
				root.transform.Find ("5_GUI/Go_Hand").transform.position = new Vector3 (0, -0.2f, 2);
			}

			// Vira o cavaleiro caso necessário
			if (knightFacingRight && !GryphonKnight.GryphonKnight.instance.playerFacingRight) {
				GryphonKnight.GryphonKnight.instance.turnKnight ();				
			}

			root.BroadcastMessage ("OnBlackScreenFadeInTeleport", new object[] { 1f, 1f }, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnBlackScreenFadeInFinishTeleport() {
		if (activated) {
			if (FX != null) {
				Instantiate(FX, GryphonKnight.GryphonKnight.instance.transform.position + new Vector3(0,0,10), transform.rotation);
			}
			GryphonKnight.GryphonKnight.instance.resumeInput ();

			GryphonKnight.GryphonKnight.instance.TryShowCoop();

			// The flag is cleared last, so a fresh prepareTeleporter call is needed before the
			// next use.
			activated = false;
		}
	}

}
