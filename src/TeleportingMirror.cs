/*
 * Runs a mirror portal that opens on message, loops its sound only while visible, and teleports a
 * player who enters it facing the opposite way. startSound and soundLoop form a small state
 * machine. The animation event arms startSound, and Update starts the loop once the mirror is
 * visible. When the mirror is no longer visible, Update stops the loop and re-arms startSound.
 */
using UnityEngine;

public class TeleportingMirror : MonoBehaviour
{
	private GameObject root;
	private bool soundLoop;
	private bool startSound;

	void Start ()
	{
		root = GameObject.Find("Root");
	}

	void Update ()
	{
		if(GetComponent<Renderer>().isVisible && startSound)
		{
			root.GetComponent<MelteLor.SFXManager>().playSound("Mirror_PortalLoop", gameObject, true);
			startSound = false;
			soundLoop = true;
		}

		if(!GetComponent<Renderer>().isVisible && soundLoop)
		{
			root.GetComponent<MelteLor.SFXManager>().stopSFX("Mirror_PortalLoop", gameObject);
			soundLoop = false;
			startSound = true;
		}
	}

	void openMirrorPortal ()
	{
		GetComponent<Collider2D>().enabled = true;

		if(GetComponent<Renderer>().isVisible)
		{
			root.GetComponent<MelteLor.SFXManager>().playSound("Mirror_PortalAppear", gameObject);
		}
		GetComponent<Animator>().SetTrigger("Activated");

		transform.Find("MirrorFrontDeactivated").GetComponent<Collider2D>().enabled = false;

		foreach(BoxCollider2D box in transform.Find("MirrorFrontActivated").GetComponents<BoxCollider2D>())
		{
			box.enabled = true;
		}
	}

	void OnTriggerEnter2D (Collider2D other)
	{
		// The two scales must be opposite: a mirror x of 1 with a knight x of -1 passes, but equal
		// signs do not.
		if(other != null && other.tag == "PlayerBounds" && GryphonKnight.GryphonKnight.instance.transform.localScale.x == -transform.localScale.x)
		{
			if(soundLoop)
			{
				root.GetComponent<MelteLor.SFXManager>().stopSFX("Mirror_PortalLoop", gameObject);
				soundLoop = false;
				startSound = true;
			}
			if(GetComponent<Renderer>().isVisible)
			{
				root.GetComponent<MelteLor.SFXManager>().playSound("Mirror_Teleport", gameObject);
			}
			// The Teleporter is prepared before activateTeleporter is broadcast to this object and
			// its children.
			GetComponent<Teleporter>().prepareTeleporter();
			BroadcastMessage("activateTeleporter", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnMirrorAnimationEvent ()
	{
		startSound = true;
	}
}
