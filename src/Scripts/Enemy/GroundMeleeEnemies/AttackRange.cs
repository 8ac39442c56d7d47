using UnityEngine;


namespace Enemy {
  public class AttackRange : MonoBehaviour {

    public CarnivorousPlant plant;
  
    // Use this for initialization
    void Start () {
  
    }
  
    // Update is called once per frame
    void Update () {
  
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if (other != null)
        {
            if (other.tag == "Player" || other.tag == "PlayerBounds")
            {
                plant.attack(gameObject);
            }
        }
    }

  }
}
