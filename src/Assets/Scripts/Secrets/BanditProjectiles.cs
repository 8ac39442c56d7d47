/*
 * Breaks a thrown bandit projectile when this child object receives OnDeath. It plays a break
 * sound if visible, then stops the parent's EnemyProjectile script, disables the colliders on this
 * object and on its parent, and zeroes the parent's velocity so the knife stops where it broke.
 */
using UnityEngine;

public class BanditProjectiles : MonoBehaviour
{
    GameObject root;
    // Use this for initialization
    void Start()
    {
        root = GameObject.Find("Root");
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDeath()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<MelteLor.SFXManager>().playSound("Bandit_BreakKnife", gameObject);
        }

        transform.parent.GetComponent<Enemy.EnemyProjectile>().enabled = false;
        foreach (Collider2D coll in GetComponents<Collider2D>())
        {
            coll.enabled = false;
        }
        foreach (Collider2D coll in transform.parent.GetComponents<Collider2D>())
        {
            coll.enabled = false;
        }
        transform.parent.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
    }
}
