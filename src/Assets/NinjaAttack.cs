/*
 * Sets the parent Animator's Taunt flag when a Player-tagged collider enters this trigger.
 */
using UnityEngine;

public class NinjaAttack : MonoBehaviour {

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            transform.parent.GetComponent<Animator>().SetBool("Taunt", true);
        }
    }
}
