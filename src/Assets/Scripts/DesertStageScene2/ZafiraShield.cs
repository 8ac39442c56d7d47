/*
 * Plays a shield-hit sound when a visible, non-piercing projectile with one of the two tags enters
 * this trigger; the projectile itself is left alone here.
 */
using UnityEngine;

public class ZafiraShield : MonoBehaviour
{
    private GameObject root;

    // Use this for initialization
    void Start()
    {
        this.root = GameObject.Find("Root");
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "SquireProjectile" || other.tag == "Projectile")
        {
            // The projectile must carry a GryphonKnight.Projectile component and a Renderer.
            if (other.GetComponent<GryphonKnight.Projectile>()
                && other.GetComponent<Renderer>().isVisible
                && !other.GetComponent<GryphonKnight.Projectile>().piercing)
            {
                this.root.GetComponent<MelteLor.SFXManager>().playSound("Zafira_ShieldHit", this.gameObject);
            }
        }
    }
}
