using UnityEngine;

public class DoragoCredits : MonoBehaviour {

    public float timeToShoot;
    bool kneelOnce = true;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (GetComponent<Renderer>().isVisible && kneelOnce)
        {
            timeToShoot -= Time.deltaTime;
            if(timeToShoot < 0)
            {
                GetComponent<Animator>().SetTrigger("Kneel");
                kneelOnce = false;
            }
        }
	}
}
