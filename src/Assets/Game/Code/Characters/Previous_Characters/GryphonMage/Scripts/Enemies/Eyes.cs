/*
 * Plays a death sound sized to the eye enemy (small, medium or big) when its death animation
 * starts. The sound goes through the SFXManager on the Root object and is skipped while the
 * renderer is not visible.
 */
using UnityEngine;

using MelteLor;

public class Eyes : MonoBehaviour {

    private GameObject root;

    void Start () {
        root = GameObject.Find("Root");
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    void OnSmallDeathAnimationStart()
    {
        // Renderer.isVisible is true while any camera renders this object.
        if(GetComponent<Renderer>().isVisible)
            root.GetComponent<SFXManager>().playSound("EyeSmall_Death", gameObject);
    }

    void OnMediumDeathAnimationStart()
    {
        if (GetComponent<Renderer>().isVisible)
            root.GetComponent<SFXManager>().playSound("EyeMedium_Death", gameObject);
    }

    void OnBigDeathAnimationStart()
    {
        if (GetComponent<Renderer>().isVisible)
            root.GetComponent<SFXManager>().playSound("EyeBig_Death", gameObject);
    }
}
