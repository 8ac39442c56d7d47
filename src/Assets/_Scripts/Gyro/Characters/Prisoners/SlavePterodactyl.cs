/*
 * Once OnBCCageOpen or OnDeath frees it, it moves at a constant horizontal speed while its
 * vertical velocity grows by acceleration each second. With acceleration 10, it gains 10 units per
 * second upward every second. OnDeath also disables any FlyPatterns component.
 */
using UnityEngine;
using Enemy;

public class SlavePterodactyl : MonoBehaviour
{
	public float speed;
	public float acceleration = 10f;

	private bool free;
	
	private GameObject root;
	
	// Use this for initialization
	void Start () 
	{
		root = GameObject.Find("Root");
	}
	// Update is called once per frame
	void Update () 
	{
		if(free)
		{
			var newY = GetComponent<Rigidbody2D>().velocity.y + acceleration * Time.deltaTime;
            GetComponent<Rigidbody2D>().velocity = new Vector2(-speed * transform.localScale.x, newY);
		}
	}

	void OnBCCageOpen()
	{
		free = true;
		
		GetComponent<Animator>().SetTrigger("Freedom");

		Vector3 pos = transform.position;
        pos.z--;  //Changes the layer
        transform.position = pos;
	}

	private void OnDeath()
	{
		free = true;
		if(GetComponent<FlyPatterns>() != null)
			GetComponent<FlyPatterns>().enabled = false;
	}

	

}
