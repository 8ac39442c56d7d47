using UnityEngine;

public class Imp : MonoBehaviour {

    private GameObject root;

    // Use this for initialization
    void Start () {
        root = GameObject.Find("Root");
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    private void OnDeath()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<MelteLor.SFXManager>().playSound("Imp_Death", this.gameObject);
        }
    }
}
