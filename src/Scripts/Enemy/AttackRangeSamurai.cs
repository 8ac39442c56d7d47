using UnityEngine;

namespace Enemy
{
    public class AttackRangeSamurai : MonoBehaviour
    {
        public SamuraiOni samurai;         // Samurai father
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        // When a collider (player's or projectile's) is in the attack area, the trigger is
        // set to attack or to defend
        void OnTriggerStay2D(Collider2D other)
        {
            if (other != null)
            {
                if (other.tag == "Player" || other.tag == "PlayerBounds")
                {
                    samurai.attack(gameObject);
                }
                else if (other.tag == "Projectile")
                {
                    samurai.defend(gameObject);
                }
            }
        }
    }
}
