using UnityEngine;

public class WoodGirl : MonoBehaviour
{
    public float speed;
	// Use this for initialization
	void Start ()
    {
        GetComponent<Rigidbody2D>().velocity = new Vector2(-speed * transform.lossyScale.x, 0);
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
