/*
 * Makes a fire column that stays up for timeUp seconds after its appear animation ends. It then
 * plays Disappear, spawns a copy of itself shifted along x, and is destroyed 2 seconds later. Each
 * copy carries respawnAmmount minus one, so the default of 5 yields five more columns.
 */
using UnityEngine;

public class FireAttack : MonoBehaviour {
    public float timeUp;
    public float xIteration = 0.5f;
    float timeUpCounter;
    bool reachedTop;

    public int respawnAmmount = 5;
    bool once = true;
    GameObject root;
    // Use this for initialization
    void Start () {
        root = GameObject.Find("Root");
        timeUpCounter = timeUp;
	}
	
	// Update is called once per frame
	void Update () {
        if (reachedTop)
        {
            timeUpCounter -= Time.deltaTime;
            if (timeUpCounter <= 0)
            {
                GetComponent<Animator>().SetTrigger("Disappear");
                if (respawnAmmount > 0)
                {
                    Destroy(gameObject.GetComponent<AudioSource>());
                    // The shift is localScale.x times xIteration, subtracted from x; for example,
                    // scale 1 and 0.5 place the next column 0.5 units to the left.
                    Instantiate(gameObject, transform.position - new Vector3(transform.localScale.x * xIteration, 0, 0), transform.rotation).GetComponent<FireAttack>().respawnAmmount = respawnAmmount - 1;
                }
                Destroy(gameObject, 2);
                // Resetting reachedTop stops the countdown from firing again during the 2 seconds
                // before destruction.
                reachedTop = false;
            }
        }
	}

    void OnAppearAnimationEnd()
    {
        reachedTop = true;
    }
    void OnStartExpandingAnimationSFX()
    {
        if(GetComponent<Renderer>().isVisible && once)
        {
            root.GetComponent<MelteLor.SFXManager>().playSound("Ifrit_FireColumn", gameObject);
            gameObject.GetComponent<AudioSource>().enabled = true;
            once = false;
        }
    }
}
