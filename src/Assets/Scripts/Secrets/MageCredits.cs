using UnityEngine;

public class MageCredits : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Projectile")
        {
            GetComponent<Animator>().SetTrigger("Transform");
        }
    }
}
