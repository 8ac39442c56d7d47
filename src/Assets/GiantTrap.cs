/*
 * Runs a two-stage spike trap. After startTrap's delay it fires the Animator's Prepare trigger,
 * and after prepareTime more it fires Activate. OnBCGiantDefeated cancels a pending delay and
 * removes the trap's colliders. The SFX methods play spike sounds only when the trap is visible
 * and sound is set.
 */
using UnityEngine;

public class GiantTrap : MonoBehaviour {

    public float prepareTime;
    public bool sound;

    private float delayCounter;
    private float prepareTimeCounter;
    private bool trapActive = false;
    private GameObject root;
	
    // Use this for initialization
	void Start () {
        root = GameObject.Find("Root");
	}
	
	// Update is called once per frame
	void Update () {
		if (trapActive)
        {
            delayCounter -= Time.deltaTime;
            
            // Clearing trapActive and loading prepareTimeCounter hands control to the else-if
            // branch on the next frame, so each startTrap call fires Prepare once and then
            // Activate once.
            if (delayCounter <= 0)
            {
                GetComponent<Animator>().SetTrigger("Prepare");
                trapActive = false;
                prepareTimeCounter = prepareTime;
            }
        }
        else if (prepareTimeCounter > 0)
        {
            prepareTimeCounter -= Time.deltaTime;

            if (prepareTimeCounter <= 0)
            {
                GetComponent<Animator>().SetTrigger("Activate");
            }
        }
	}

    private void startTrap(float delay)
    {
        trapActive = true;
        delayCounter = delay;
    }

    private void OnBCGiantDefeated()
    {
        // Only a trap still in its delay stage is cancelled; one already preparing has
        // delayCounter <= 0, keeps its prepare countdown and still fires Activate.
        if(delayCounter > 0)
        {
            trapActive = false;
            prepareTimeCounter = 0;
        }

        foreach (Collider2D collider in GetComponents<Collider2D>())
        {
            Destroy(collider);
        }
    }

    private void OnTrapActivateSFX()
    {
        if(GetComponent<Renderer>().isVisible && sound)
        {
            root.GetComponent<MelteLor.SFXManager>().playSound("Giant_IronSpikeUp", this.gameObject);
        }
    }

    private void OnTrapDeactivateSFX()
    {
        if (GetComponent<Renderer>().isVisible && sound)
        {
            root.GetComponent<MelteLor.SFXManager>().playSound("Giant_IronSpikeDown", this.gameObject);
        }
    }

    private void OnTrapPrepareSFX()
    {
        if (GetComponent<Renderer>().isVisible && sound)
        {
            root.GetComponent<MelteLor.SFXManager>().playSound("Giant_IronSpikeAppear", this.gameObject);
        }
    }
 
}
