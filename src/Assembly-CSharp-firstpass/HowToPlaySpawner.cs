using UnityEngine;

public class HowToPlaySpawner : MonoBehaviour {

	public GameObject howToPlayStarter;
	private GameObject root;

	// Use this for initialization
	void Start () {
		root = GameObject.Find("Root");
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if(other.tag == "MainCamera")
		{
			GameObject item = GameObject.Instantiate(howToPlayStarter,new Vector3(0,-1.75f,-2),transform.rotation);
			item.transform.parent = root.transform;
		}
	}

}
