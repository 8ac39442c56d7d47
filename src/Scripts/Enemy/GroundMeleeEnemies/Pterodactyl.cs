/*
 * Pterodactyl that throws spears on a timer: each time ROFCounter runs out, it is reset to
 * rateOfFire and shoot is called, every 1.5 seconds by default. shoot triggers the Shoot animation
 * only when the pterodactyl is visible and not cheering. The spear is spawned in that animation's
 * end event at SpearPivot, receives its thrower through setFather and is parented under Root.
 * cheer blocks shooting until the Cheer end event clears isCheering.
 */
using UnityEngine;
using MelteLor;

namespace Enemy {
  public class Pterodactyl : MonoBehaviour {
    public GameObject projectile;
    public float rateOfFire = 1.5f;

    GameObject root;
    GameObject spearPivot;
    float ROFCounter;
    bool isCheering;
  
    // Use this for initialization
    void Start () {
        root = GameObject.Find("Root");
        ROFCounter = rateOfFire;
        spearPivot = transform.Find("SpearPivot").gameObject;
    }
  
    // Update is called once per frame
    void Update () {
        // A rateOfFire of zero or less leaves the counter at or below zero after Start, so this
        // branch never runs and the pterodactyl never shoots.
        if (ROFCounter > 0)
        {
            ROFCounter -= Time.deltaTime;
            if (ROFCounter <= 0)
            {
                ROFCounter = rateOfFire;
                shoot();
            }

        }
    }

    public void shoot()
    {
        if(!isCheering)
        {
            if (GetComponent<SpriteRenderer>().isVisible)
            {
                transform.GetComponent<Animator>().SetTrigger("Shoot");
            }
        }
    }

    void OnShootAnimationEnd()
    {
        root.GetComponent<SFXManager>().playSound("Kobold_Shot", gameObject);
        GameObject spear = Instantiate(projectile, spearPivot.transform.position, spearPivot.transform.rotation);
        spear.SendMessage("setFather", gameObject, SendMessageOptions.DontRequireReceiver);
        spear.transform.parent = root.transform;
    }

    public void cheer()
    {
        transform.GetComponent<Animator>().SetTrigger("Cheer");
        isCheering = true;
    }

    void OnCheerAnimationEnd()
    {
        isCheering = false;
    }

    void OnLaughSFX()
    {
        root.GetComponent<SFXManager>().playSound("Kobold_Cheer", gameObject);
    }

    void OnDeath()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Kobold_Death", gameObject);
        }
    }

    void OnWingFlapAnimationEvent()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Ptero_Wing", gameObject);
        }
    }

  }
}
