/*
 * A sliding panel that opens on the gong broadcast. It starts the open animation and sound,
 * enables rightward travel on the node, makes the node wait for an event, and shakes the camera.
 * The open-animation end event then sets open, unlocks the node and stops the shake.
 */
using MelteLor;
using UnityEngine;

public class NinjaSecretPannel : MonoBehaviour
{
	public Node node;
	public MainCameraBahavior mainCamera;
	GameObject root;
	bool open;

	void Start()
	{
		root = GameObject.Find("Root");
	}

	void Update()
	{

	}

	void OnBCGongActivated()
	{
		// open is set only at animation end, so broadcasts arriving before then also pass this
		// check.
		if (!open)
		{
			GetComponent<Animator>().SetTrigger("Open");
            root.GetComponent<SFXManager>().playSound("SlideDoor_Open", gameObject);
			node.canGoRight = true;
			node.waitForEvent = true;
			mainCamera.shakeInfinity(0.4f, Players.Both);
		}
	}

	void OnOpenAnimationEnd()
	{
		open = true;
		node.unlockNode();
		mainCamera.stopShake();
	}
}
