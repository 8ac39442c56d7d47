/*
 * Kobold whose shown behaviour is sounds and cheering; animation events play its shot, laugh and
 * death sounds, and only the death sound is gated on visibility. cheer starts the Cheer animation
 * and tells the attached ShootingEnemy to stop shooting. The cheer animation's end event allows
 * shooting again, so a cheer pauses fire for the length of that animation.
 */
using UnityEngine;
using GryphonKnight;
using MelteLor;


namespace Enemy {
  public class Kobold : MonoBehaviour {
    GameObject root;

    // Use this for initialization
    void Start () {
        root = GameObject.Find("Root");
    }
  
    // Update is called once per frame
    void Update () {
  
    }

    void OnShootSFX()
    {
        root.GetComponent<SFXManager>().playSound("Kobold_Shot", gameObject);
    }

    void OnShootCaptSFX()
    {
        root.GetComponent<SFXManager>().playSound("Kobold_CaptShot", gameObject);
    }

    void OnDeath()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Kobold_Death", gameObject);
        }
    }

    public void cheer()
    {
        transform.GetComponent<Animator>().SetTrigger("Cheer");
        GetComponent<ShootingEnemy>().allowedToShoot(false);
    }

    void OnLaughSFX()
    {
        root.GetComponent<SFXManager>().playSound("Kobold_Cheer", gameObject);
    }

    void OnLaughCaptSFX()
    {
        root.GetComponent<SFXManager>().playSound("Kobold_CaptCheer", gameObject);
    }

    void OnCheerAnimationEnd()
    {
        GetComponent<ShootingEnemy>().allowedToShoot(true);
    }

  }
}
