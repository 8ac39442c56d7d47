using UnityEngine;

// Turns Wanyudo's wheel at rotationSpeed degrees per second, set by Wanyudo
public class WanyudoWheel : MonoBehaviour
{
	public float rotationSpeed;

	private void Update ()
	{
		transform.Rotate(new Vector3(0, 0, rotationSpeed * Time.deltaTime));
	}
}
