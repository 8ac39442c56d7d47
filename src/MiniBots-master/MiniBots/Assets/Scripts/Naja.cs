/*
 * Plays Naja's death and spit sounds through the SFXManager on Root, but only while Naja's
 * renderer is on screen; an animation event triggers the spit sound.
 */
using MelteLor;
using UnityEngine;
using UnityEngine.Rendering;

public class Naja : MonoBehaviour
{
    private GameObject root;
    // Use this for initialization
    void Start ()
    {
        root = GameObject.Find("Root");
    }
	
    // Update is called once per frame
    void Update () {
		
	}

    void OnDeath()
    {
        if(GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<MelteLor.SFXManager>().playSound("Naja_Death", gameObject);
        }
    }

    void OnSpitAnimationEvent()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<MelteLor.SFXManager>().playSound("Naja_Spit", gameObject);
        }
    }
}
