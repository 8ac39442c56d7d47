/*
 * Plays the Electrode shoot sound through the SFXManager on the Root object when the shoot
 * animation event fires, but only while visible.
 */
using UnityEngine;

using MelteLor;

public class Electrode : MonoBehaviour {

    private GameObject root;

    void Start () {
        root = GameObject.Find("Root");
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    void OnShootAnimationEvent()
    {
        if(GetComponent<Renderer>().isVisible)
            root.GetComponent<SFXManager>().playSound("Electrode_Shoot", gameObject);
    }

}
