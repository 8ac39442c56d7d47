/*
 * Shows the button pressed for timeToDeactivate seconds after activateButton is called, then swaps
 * back to the released sprite. The press sound plays only when the button is on screen.
 */
using UnityEngine;

public class GiantButton : MonoBehaviour {

    public float timeToDeactivate;
    public Sprite activeButton;
    public Sprite deactiveButton;

    private bool toDeactivate = false;
    private float timeToDeactivateCounter;
    private GameObject root;

    // Use this for initialization
    void Start () {
        root = GameObject.Find("Root");
    }
	
	// Update is called once per frame
	void Update () {
		if (toDeactivate)
        {
            timeToDeactivateCounter -= Time.deltaTime;

            if (timeToDeactivateCounter <= 0)
            {
                toDeactivate = false;
                GetComponent<SpriteRenderer>().sprite = deactiveButton;
            }
        }
	}

    public void activateButton()
    {
        toDeactivate = true;
        // Each call restarts the full countdown, so repeated presses extend the pressed state
        // instead of stacking.
        timeToDeactivateCounter = timeToDeactivate;
        GetComponent<SpriteRenderer>().sprite = activeButton;
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<MelteLor.SFXManager>().playSound("Giant_PressSwitch", this.gameObject);
        }
    }

}
