/*
 * Shows or hides a gryphon and all its child renderers depending on whether its object is on layer
 * 12, and picks the body sprite from the KnightSkin setting. Objects on layer 12 start hidden,
 * appear on a standard screen fade-out and hide again when a black screen fade-in finishes; other
 * objects do the opposite. After 1.8 seconds, a layer 12 object moves 2 units toward negative z.
 */
using UnityEngine;
using MelteLor;
public class Gryphon : MonoBehaviour {

    /// <summary>
    /// Counts down once from Update; the z move happens on the frame it reaches zero or below, and
    /// Update does nothing after that.
    /// </summary>
    float delay = 1.8f;
	// Use this for initialization
	void Awake ()
    {
        updateCostume();

        if (gameObject.layer == 12)
        {
            GetComponent<Renderer>().enabled = false;
            foreach (Renderer renerer in GetComponentsInChildren<Renderer>())
            {
                renerer.enabled = false;
            }
        }
    }

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        if (delay > 0)
        {
            delay -= Time.deltaTime;
            if (delay <= 0 && gameObject.layer == 12)
            {
                transform.position += new Vector3(0, 0, -2);
            }
        }
	}

    void OnBlackScreenFadeInFinish()
    {
        if (gameObject.layer == 12)
        {
            GetComponent<Renderer>().enabled = false;
            foreach (Renderer renerer in GetComponentsInChildren<Renderer>())
            {
                renerer.enabled = false;
            }
        }
        else
        {
            GetComponent<Renderer>().enabled = true;
            foreach (Renderer renerer in GetComponentsInChildren<Renderer>())
            {
                renerer.enabled = true;
            }

            // The skin is reapplied each time the gryphon becomes visible, so a changed KnightSkin
            // shows there.
            updateCostume();
        }
    }
    void OnStandardScreenFadeOut()
    {
        if (gameObject.layer == 12)
        {
            GetComponent<Renderer>().enabled = true;
            foreach (Renderer renerer in GetComponentsInChildren<Renderer>())
            {
                renerer.enabled = true;
            }

            updateCostume();
        }
        else
        {
            GetComponent<Renderer>().enabled = false;
            foreach (Renderer renerer in GetComponentsInChildren<Renderer>())
            {
                renerer.enabled = false;
            }
        }
    }

    void updateCostume()
    {
        // Skin 0 shows GryphonBody and 1 shows GryphonBody_Alternate; any other value leaves both
        // renderers as they are.
        switch (GameState.GetInt("KnightSkin"))
        {
            case 0:
                transform.Find("GryphonBody").GetComponent<SpriteRenderer>().enabled = true; 
                transform.Find("GryphonBody_Alternate").GetComponent<SpriteRenderer>().enabled = false;
                break;
            case 1:
                 transform.Find("GryphonBody").GetComponent<SpriteRenderer>().enabled = false;
                 transform.Find("GryphonBody_Alternate").GetComponent<SpriteRenderer>().enabled = true;
                break;
        }
    }
}
