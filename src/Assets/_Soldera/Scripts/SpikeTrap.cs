/*
 * Runs a spike trap that cycles between down and up on two timers, and removes itself on
 * difficulties it is not listed for. Awake checks the stored CurrentDifficulty against
 * difficulties, and Start arms the down timer. Update then counts down whichever timer is
 * positive. At each switch it fires the Animator trigger and, when the trap is visible and not in
 * bestiary mode, plays a sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpikeTrap : MonoBehaviour
{
    public List<int> difficulties = new List<int>() { 0, 1, 2 }; 
    public float timeUp = 2f;
    public float timeDown = 2f;
    public bool bestiary = false;

    private float timeDownCounter;
    private float timeUpCounter;
    private GameObject root;

    private void Awake()
    {
        // An empty list would destroy the trap on every difficulty, so it falls back to the
        // default of 0, 1 and 2.
        if (difficulties.Count == 0)
        {
            difficulties = new List<int>() { 0, 1, 2 };
        }

        if (!difficulties.Contains(MelteLor.GameState.GetInt("CurrentDifficulty")))
        {
            Destroy(gameObject);
        }
    }

    // Use this for initialization
    void Start ()
	{
        timeDownCounter = timeDown;
        root = GameObject.Find("Root");
    }
	
	// Update is called once per frame
	void Update ()
	{
		// With the defaults of 2 and 2, the spikes rise 2 s after Start, drop 2 s later and repeat
		// every 4 s. If timeDown is zero or less, neither timer is ever positive and the trap
		// never moves.
		if (timeDownCounter > 0)
		{
            timeDownCounter -= Time.deltaTime;

			if(timeDownCounter <= 0)
			{
                GetComponent<Animator>().SetTrigger("Up");
                timeUpCounter = timeUp;
                if (GetComponent<Renderer>().isVisible && !bestiary)
                {
                    root.GetComponent<MelteLor.SFXManager>().playSound("SpikeTrap_Up", gameObject);
                }
			}
		}
		else if (timeUpCounter > 0)
		{
            timeUpCounter -= Time.deltaTime;

			if (timeUpCounter <= 0)
			{
                GetComponent<Animator>().SetTrigger("Down");
                timeDownCounter = timeDown;
                if (GetComponent<Renderer>().isVisible && !bestiary)
                {
                    root.GetComponent<MelteLor.SFXManager>().playSound("SpikeTrap_Down", gameObject);
                }
            }
		}
	}
}
