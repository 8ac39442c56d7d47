using UnityEngine;

public class Lightning : MonoBehaviour {

    public int timeToDie = 1;
    
	void Start () {
        Destroy(gameObject, timeToDie);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

}
