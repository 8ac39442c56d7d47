using UnityEngine;
using GryphonKnight;

namespace Enemy
{
    public class ShootRange : MonoBehaviour
    {
        public ShootingEnemy shooter;
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnTriggerStay2D(Collider2D other)
        {
            if (other != null && other.tag == "PlayerBounds")
            {
                shooter.shoot();
            }
        }
    }
}
