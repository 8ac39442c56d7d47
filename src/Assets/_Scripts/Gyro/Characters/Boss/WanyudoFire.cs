/*
 * Counts down a random start delay, then sets the Animator's "Start" trigger on every later frame,
 * because the counter is never reset. The shoot method spawns a projectile under Root, passes this
 * object to it through setFather and plays the shot sound.
 */
using UnityEngine;
using MelteLor;
using Enemy;

public class WanyudoFire : MonoBehaviour 
{
	public GameObject shotProjectile;
	private float testTimeCounter = 2;
	private float counter;

	private GameObject root;
	// Use this for initialization
	void Start () 
	{
		root = GameObject.Find("Root");
		// Random first delay between 0 and 2 seconds.
		counter = Random.Range(0, testTimeCounter);
	}
	
	// Update is called once per frame
	void Update () 
	{
		counter-=Time.deltaTime;
		if(counter < 0)
		{
			GetComponent<Animator>().SetTrigger("Start");
		}
		// This resets rotation each frame, so the object never shows a rotation.
		transform.rotation = Quaternion.identity;
	}

	void shoot()
	{
		GameObject newProjectile = Instantiate(shotProjectile, transform.position + new Vector3(0,0,-0.05f), transform.rotation) as GameObject;
		newProjectile.transform.localScale = transform.localScale;
		newProjectile.SendMessage("setFather", this.gameObject, SendMessageOptions.DontRequireReceiver);
		newProjectile.transform.parent = root.transform;
		root.GetComponent<MelteLor.SFXManager>().playSound("Wanyudo_Shoot",this.gameObject);

	}
}
