/*
 * Makes a vulture enemy drop when it dies and come to rest on the floor. OnDeath sets falling, and
 * Update then forces a downward velocity of fallSpeed each frame. Entering a Floor-tagged trigger
 * while falling plays the landing animation and sets dead, after which Update holds the velocity
 * at zero.
 */
using UnityEngine;

namespace Enemy
{
    public class Vulture : MonoBehaviour
    {
        public float fallSpeed = -2.0f;
        private GameObject root;
        private bool falling = false;
        private bool dead = false;

        // Start is called before the first frame update
        void Start()
        {
            root = GameObject.Find("Root");
        }

        // Update is called once per frame
        void Update()
        {
            if (!dead)
            {
                if (falling)
                {
                    GetComponent<Rigidbody2D>().velocity = new Vector2(0, fallSpeed);
                }
            }
            else {
                GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
            }
        }

        private void OnDeath()
        {
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().playSound("Vulture_Death", this.gameObject);
            }
            falling = true;
        }

        /// <summary>
        /// The landing sound comes from the GlobalSFX child of Root, while the death sound uses
        /// Root's own SFXManager.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other != null && other.tag == "Floor" && falling)
            {
                GetComponent<Animator>().SetTrigger("ReachGround");
                // If vulture is visible
                if (GetComponent<Renderer>().isVisible)
                {
                    root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("Enemy_Falling01", this.gameObject);
                }
                dead = true;
            }
        }
    }
}
