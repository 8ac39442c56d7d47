/*
 * Plays a looping column sound while the column exists. Once duration has counted down, the next
 * end of the column animation disables the collider, triggers Finish, sets the sound volume to 0
 * and destroys the column half a second later.
 */
using UnityEngine;

using MelteLor;

public class EnergyColumn : MonoBehaviour {
    public float duration;
    bool allowedToDestroy;

    private GameObject root;
    
    // Use this for initialization
    void Start () {
        root = GameObject.Find("Root");
        root.GetComponent<SFXManager>().playSound("Eugenia_StaffColumn", gameObject, true);
        root.GetComponent<SFXManager>().setSFXVol("Eugenia_StaffColumn", gameObject, 100, 0.1f);

    }
	
	// Update is called once per frame
	void Update () {
        duration -= Time.deltaTime;
        if (duration <= 0)
        {
            allowedToDestroy = true;
        }
	}

    void OnColumnAnimationEnd()
    {
        // Animation ends reached before duration expires are ignored, so the column lasts until
        // the first loop end after duration.
        if (allowedToDestroy)
        {
            GetComponent<Collider2D>().enabled = false;
            GetComponent<Animator>().SetTrigger("Finish");
            root.GetComponent<SFXManager>().setSFXVol("Eugenia_StaffColumn", gameObject, 0, 0.3f);
            Destroy(gameObject, 0.5f);
        }
        
    }

}
