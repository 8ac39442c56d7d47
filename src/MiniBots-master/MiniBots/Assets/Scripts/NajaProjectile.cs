/*
 * When the spit projectile dies, plays its death sound if it is visible. It then disables the
 * parent's EnemyProjectile and every collider on this object and its parent, and zeroes the
 * parent's Rigidbody2D velocity, so the remains stop moving and no longer collide.
 */
using MelteLor;
using Enemy;
using UnityEngine;
using UnityEngine.Rendering;

public class NajaProjectile : MonoBehaviour
{

    private GameObject root;
    // Use this for initialization
    void Start ()
    {
        root = GameObject.Find("Root");
    }
	
    // Update is called once per frame
    void Update () {
		
	}

    void OnDeath()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<MelteLor.SFXManager>().playSound("Naja_SpitDeath", gameObject);
        }
        transform.parent.GetComponent<EnemyProjectile>().enabled = false;
        foreach (Collider2D collider in GetComponents<Collider2D>())
        {
            collider.enabled = false;
        }
        foreach (Collider2D collider in transform.parent.GetComponents<Collider2D>())
        {
            collider.enabled = false;
        }
        transform.parent.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
        
    }
   
}
