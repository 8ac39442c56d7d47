/*
 * At start it spawns an effect at FXOffset and plays a falling sound once. It then moves the block
 * down, slowly at warningSpeed for warningTime seconds and at fallingSpeed after that.
 */
using UnityEngine;

public class FallingBlock : MonoBehaviour 
{

	public float warningTime;
	public float warningSpeed;
	public float fallingSpeed;

	public Vector3 FXOffset = new Vector3(0,-0.85f,-0.01f);
	public GameObject FX;

	private float currentSpeed;

	private GameObject root;

	// Use this for initialization
	void Start () 
	{
		root = GameObject.Find("Root");
		Instantiate(FX , transform.position + FXOffset, transform.rotation);
		currentSpeed = warningSpeed;
		root.GetComponent<MelteLor.SFXManager>().playSound("Dragon_RockFalling" , gameObject);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Translate works in local space by default, so a rotated block falls along its own down
		// axis.
		transform.Translate(new Vector3(0     ,-currentSpeed * Time.deltaTime,0));
		warningTime -= Time.deltaTime;
		if(warningTime < 0)
		{
			currentSpeed = fallingSpeed;
		}
	}
}
