/*
 * Consumes a visible puzzle shot that enters this trigger and asks the parent to play its shoot
 * animation, which RedirectCannon handles as activateShootAnimation.
 */
using UnityEngine;

public class PuzzleEntry : MonoBehaviour
{
	void Start ()
	{
		
	}

	void Update ()
	{
		
	}

	void OnTriggerEnter2D (Collider2D other)
	{
		if(other != null && other.name == "PuzzleShot(Clone)" && GetComponent<Renderer>().isVisible)
		{
			Destroy(other.gameObject);
			transform.parent.SendMessage("activateShootAnimation", SendMessageOptions.DontRequireReceiver);
		}
	}
}
