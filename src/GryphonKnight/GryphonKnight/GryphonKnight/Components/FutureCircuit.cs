/*
 * When the circuit dies, it unlocks rightward travel on the linked node, spawns an explosion at
 * 0.01 lower z, and starts the door's death animation. The vanish sound plays only if the circuit
 * is visible.
 */
using MelteLor;
using UnityEngine;

public class FutureCircuit : MonoBehaviour {

	public GameObject node;
	public GameObject explosionFX;
	public GameObject door;
	GameObject root;

	void Start ()
	{
		root = GameObject.Find("Root");
	}

	void Update ()
	{
	}

	void OnDeath ()
	{
		node.GetComponent<Node>().canGoRight = true;
		Instantiate(explosionFX, transform.position+new Vector3(0f,0f,-0.01f), transform.rotation);
		door.GetComponent<Animator>().SetTrigger("Death");
		if(GetComponent<Renderer>().isVisible ){
			root.GetComponent<SFXManager>().playSound("HoloDoor_Vanish", gameObject);
		}

	}
}
