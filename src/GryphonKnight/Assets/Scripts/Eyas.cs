/*
 * Animation events drive this cameo: the jump plays a sound if visible, the block fall sends
 * OnKill with moneyValue and spawns FX slightly in front, and the destroy event removes the first
 * child.
 */
using UnityEngine;
using MelteLor;

public class Eyas : MonoBehaviour
{
	GameObject root;
	public int moneyValue = 150;
	public GameObject FX;
	// Use this for initialization
	void Start()
	{
		root = GameObject.Find("Root");
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	void OnJumpAnimation()
	{
		if(this.GetComponent<Renderer>().isVisible)
		{
			root.GetComponent<SFXManager>().playSound("Cameo_EyasJump", this.gameObject);
		}
	}
	
	void OnBlockFallAnimation()
	{
		GryphonKnight.GryphonKnight.instance.SendMessage("OnKill", new object[]{transform.position, moneyValue, true, true});
		Instantiate (FX, transform.position+new Vector3(0f,0f,-0.3f), transform.rotation);
	}
	
	void OnDestroyAnimtionEvent()
	{
		Destroy(transform.GetChild( 0 ).gameObject);
	}
}
