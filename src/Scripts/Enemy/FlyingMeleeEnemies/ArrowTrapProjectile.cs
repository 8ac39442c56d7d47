/*
 * Arrow fired by ArrowTrap that flies horizontally away from its trap at a constant speed. It
 * turns its collider off on touching the player so it cannot hit again, and it destroys itself
 * when the hit animation's end event fires.
 */
using UnityEngine;


namespace Enemy {
  public class ArrowTrapProjectile : MonoBehaviour {

    public ArrowTrap ArrowFather;
    public float speed;
  
    // Use this for initialization
    void Start () {
        // An arrow to the right of its trap flies right at +speed and its sprite is mirrored; any
        // other arrow flies left at -speed, unflipped.
        if (ArrowFather.transform.position.x < transform.position.x)
        {
            GetComponent<Rigidbody2D>().velocity = new Vector2(speed, 0);
            Vector3 normalScale = transform.localScale;
            normalScale.x = -normalScale.x;
            transform.localScale = normalScale;
        }
        else
        {
            GetComponent<Rigidbody2D>().velocity = new Vector2(-speed, 0);
        }
    }
  
    // Update is called once per frame
    void Update () {
  
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (gameObject != null)
        {
            if (other.tag == "Player")
            {
                GetComponent<Collider2D>().enabled = false;
            }
        }
    }

    void OnHitAnimationEnd()
    {
        Destroy(gameObject);
    }
  }
}
