/*
 * Trigger zone that passes the player's entry and exit to a CarnivorousPlant, which wakes on entry
 * and sleeps on exit. The plant reacts only when this object is named "BirthRange".
 */
using UnityEngine;


namespace Enemy {
  public class BirthRange : MonoBehaviour {

    public CarnivorousPlant plant;

    // Use this for initialization
    void Start () {
  
    }
  
    // Update is called once per frame
    void Update () {
  
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other != null)
        { 
            if (other.tag == "Player")
            {
                plant.birth(gameObject);
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other != null)
        {
            if (other.tag == "Player")
            {
                plant.slumber(gameObject);
            }
        }
    }

  }
}
