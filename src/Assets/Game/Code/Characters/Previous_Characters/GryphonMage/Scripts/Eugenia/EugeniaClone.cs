/*
 * Eugenia's clone plays a PoisonSkin animation when the player touches it, one play at a time. The
 * flag is cleared when the animation starts and set again by that animation's end event. OnDeath
 * disables its colliders, plays the teleport-out sound and destroys the clone two seconds later.
 */
using UnityEngine;
using MelteLor;
using GryphonKnight;

public class EugeniaClone : MonoBehaviour {

    bool poisonSkin = true;
    private GameObject root;
    
    // Use this for initialization
    void Start () {
        root = GameObject.Find("Root");
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "Player" && poisonSkin)
        {
            GetComponent<Animator>().SetTrigger("PoisonSkin");
            // Further player contacts are ignored until OnPoisonSkinAnimationEnd sets the flag
            // again.
            poisonSkin = false;
        }
    }

    void OnPoisonSkinAnimationEnd()
    {
        poisonSkin = true;
    }

    void OnDeath()
    {
        // Turning off all colliders stops further hits during the two seconds before removal.
        foreach(Collider2D c in GetComponents<Collider2D>())
            c.enabled = false;

        if(GetComponent<Renderer>().isVisible)
            root.GetComponent<SFXManager>().playSound("Eugenia_TeleportOut", gameObject);

        Destroy(gameObject, 2);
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
    void OnTeleportInAnimationSFX()
    {
        if (GetComponent<Renderer>().isVisible)
            root.GetComponent<SFXManager>().playSound("Eugenia_TeleportIn", gameObject);
    }
}
