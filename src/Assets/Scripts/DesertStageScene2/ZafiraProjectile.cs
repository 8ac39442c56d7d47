/*
 * Moves a projectile sideways each frame, in a direction taken from the sign of its x scale in
 * Start. It destroys itself once it has been on screen and then leaves it, or when it touches a
 * Player-tagged collider.
 */
using UnityEngine;

public class ZafiraProjectile : MonoBehaviour
{
    public float speed;

    private GameObject root;
    private bool sighted = false;

    // Use this for initialization
    void Start()
    {
        this.root = GameObject.Find("Root");
        // A positive x scale turns the speed negative, so the projectile travels toward -x.
        this.speed = this.transform.localScale.x > 0 ? -this.speed : this.speed;
    }

    // Update is called once per frame
    void Update()
    {
        this.transform.Translate(new Vector2(this.speed, 0) * Time.deltaTime);
        if(this.GetComponent<Renderer>().isVisible)
        {
            this.sighted = true;
        }
        else
        {
            // Projectiles spawned off screen are kept until they are seen at least once.
            if(this.sighted)
            {
                Destroy(this.gameObject);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if(!this.enabled || this.gameObject == null)
            return;

        if(other.tag == "Player")
        {
            Destroy(this.gameObject);
        }
    }
}
