/*
 * Drives Eugenia's scripted movement, animation triggers and sounds. moveToPosition sets a
 * constant velocity and a time, and Update translates by it each frame, then snaps to the
 * destination when time runs out. If she faced left when a move began, Update resets her to face
 * right 0.6 seconds later. Animation-event handlers play her sounds through the SFXManager on
 * Root, only while visible.
 */
using UnityEngine;
using MelteLor;
using GryphonKnight;


public class EugeniaActor : MonoBehaviour {

    private float timeToReach;
    private Vector2 currentVelocity;
    private Vector2 destination;
    private bool moving;
    private float timeToTurn;
    private GameObject root;
    
	// Use this for initialization
	void Start () {
        root = GameObject.Find("Root");
    }
	
	// Update is called once per frame
	void Update () {
		// Snapping here removes the small overshoot or shortfall left by frame-sized steps.
		if(timeToReach <= 0 && moving)
        {
            transform.position = new Vector3(destination.x, destination.y, transform.position.z);
            moving = false;
        } else if(moving)
        {
            timeToReach -= Time.deltaTime;
            transform.Translate(currentVelocity * Time.deltaTime);
        }
        if(timeToTurn > 0)
        {
            timeToTurn -= Time.deltaTime;
            if(timeToTurn <= 0)
            {
                transform.localScale = new Vector3(1, transform.localScale.y, transform.localScale.z);
            }
        }
	}

    void teleportIn()
    {
        GetComponent<Animator>().SetTrigger("TeleportIn");
    }

    public void transformHuman()
    {
        GetComponent<Animator>().SetTrigger("Human");
    }

    public void giveWeapon()
    {
        // Uses the GlobalSFX child of Root, and plays whether or not she is visible.
        root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("GiveWeaponTeleport", gameObject);
        GetComponent<Animator>().SetTrigger("GiveWeapon");
    }

    public void moveToPosition(Vector2 position, float time)
    {
        destination = position;
        // E.g. from (0,0) to (4,2) in 2 seconds gives a velocity of (2,1) per second.
        currentVelocity = (position - new Vector2(transform.position.x, transform.position.y)) / time;

        moving = true;
        timeToReach = time;

        // Only an x scale of exactly -1 counts as facing left.
        if(transform.localScale.x == -1)
            timeToTurn = 0.6f;
    }

    void OnTeleportInAnimationSFX()
    {
        if (GetComponent<Renderer>().isVisible)
            root.GetComponent<SFXManager>().playSound("Eugenia_TeleportIn", gameObject);
    }

    void OnStaffShotAnimationSFX()
    {
        if(GetComponent<Renderer>().isVisible)
            root.GetComponent<SFXManager>().playSound("Eugenia_StaffShot", gameObject);
    }

    void OnShotAnimationSFX()
    {
        if (GetComponent<Renderer>().isVisible)
            root.GetComponent<SFXManager>().playSound("Eugenia_ChamaleonBreath", gameObject);
    }

    void OnEnergyShieldAnimationSFX()
    {
        if (GetComponent<Renderer>().isVisible)
            root.GetComponent<SFXManager>().playSound("Eugenia_EnergyShield", gameObject);
    }

    void OnDeath()
    {
        if (GetComponent<Renderer>().isVisible)
            root.GetComponent<SFXManager>().playSound("Eugenia_Death", gameObject);
    }
}
