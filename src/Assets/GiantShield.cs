/*
 * Moves a shield up and down to follow the player's height once startFight is called, and sinks it
 * back to y = 0 after death is called. Each frame it steps toward its target at a fixed speed,
 * holds still within shieldThreshold, and is clamped between minHeight and maxHeight. A projectile
 * hit plays a sound only if the projectile is visible and not piercing.
 */
using UnityEngine;

public class GiantShield : MonoBehaviour {

    public float speed;
    public float shieldThreshold;
    public float maxHeight;
    public float minHeight;

    private bool shieldActive = false;
    private bool dead;
    private GameObject root;

    // Use this for initialization
    void Start () {
        root = GameObject.Find("Root");
    }
	
	// Update is called once per frame
	void Update () {
        if (shieldActive)
        {
            float direction;
            if (dead)
            {
                direction = 0 - transform.position.y;
            }
            else
            {
                direction = GryphonKnight.GryphonKnight.instance.transform.position.y - transform.position.y;
            }
            float movement = 0;
            if (direction != 0)
            {
                // direction / |direction| is just the sign (±1), so the step does not depend on
                // distance; for example, speed 4 at a 0.02 s frame moves 0.08 units.
                movement = direction / Mathf.Abs(direction) * speed * Time.deltaTime;
            }


            // Inside the threshold the shield stops; after death it snaps to exactly 0 and clears
            // shieldActive, skipping the clamps below and ending all further movement.
            if (Mathf.Abs(direction) < shieldThreshold)
            {
                movement = 0;
                if (dead)
                {
                    transform.position = new Vector3(transform.position.x, 0, transform.position.z);
                    shieldActive = false;
                    return;
                }
            }

            transform.Translate(new Vector2(0, movement));

            if (transform.position.y > maxHeight)
            {
                transform.position = new Vector3(transform.position.x, maxHeight, transform.position.z);
            }
            if (transform.position.y < minHeight)
            {
                transform.position = new Vector3(transform.position.x, minHeight, transform.position.z);
            }
        }
	}

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "SquireProjectile" || other.tag == "Projectile")
        {
            if (other.GetComponent<GryphonKnight.Projectile>() != null)
            {
                if (other.GetComponent<Renderer>().isVisible && !other.GetComponent<GryphonKnight.Projectile>().piercing)
                {
                    root.GetComponent<MelteLor.SFXManager>().playSound("Giant_ShieldHit", this.gameObject);
                }
            }
        }
    }

    public void startFight()
    {
        shieldActive = true;
    }

    public void death()
    {
        dead = true;
    }
    
}
