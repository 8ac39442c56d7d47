/*
 * Tells the root that how-to-play is active. It then tells the root it is inactive and destroys
 * itself, either when time counts down to zero or when a HowToPlayClosed message arrives.
 */
using UnityEngine;

public class HowToPlayStart : MonoBehaviour
{

	public float time;
	private GameObject root;

	// Use this for initialization
	void Start()
	{
		root = GameObject.Find("Root");
		root.SendMessage("howToPlayActive", SendMessageOptions.DontRequireReceiver);
		BroadcastMessage("OnUpdateButtonLabel", SendMessageOptions.DontRequireReceiver);
	}

	// Update is called once per frame
	void Update()
	{

		time -= Time.deltaTime;
		if (time <= 0)
		{
			root.SendMessage("howToPlayInactive", SendMessageOptions.DontRequireReceiver);
			Destroy(gameObject);
		}

	}

	void HowToPlayClosed()
	{
		root.SendMessage("howToPlayInactive", SendMessageOptions.DontRequireReceiver);
		Destroy(gameObject);
	}
}
