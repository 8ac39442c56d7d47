using UnityEngine;
using MelteLor;

namespace Enemy{
    public class Wyvern : MonoBehaviour
    {
        public float fallSpeed = -2.0f;
        public bool bigSFX;

        private bool falling;
        private bool dead;

        private GameObject root;

        //set root object used to play sound effects
        void Start()
        {
            root = GameObject.Find("Root");
        }

        void Update()
        {
            //if not dead, set vertical velocity to fall speed if falling
            if (!dead)
            {
                if (falling)
                {
                    GetComponent<Rigidbody2D>().velocity = new Vector2(0f, fallSpeed);
                }
            }
            else //otherwise, stop moving
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
            }
        }

        //enter falling state and play death sound
        void OnDeath()
        {
            falling = true;
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<SFXManager>().playSound("Wyvern_Death", gameObject);
            }
        }

        //when the enemy collides with the floor, play floor specific crash sound (big or small), trigger death and play crash animation.  Set to dead
        void OnTriggerEnter2D(Collider2D other)
        {
            if (other != null && other.tag == "Floor" && falling)
            {
                if (GetComponent<Renderer>().isVisible)
                {
                    if (bigSFX)
                    {
                        root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("Enemy_Falling02", gameObject);
                    }
                    else
                    {
                        root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("Enemy_Falling01", gameObject);
                    }
                }
                GetComponent<Animator>().SetTrigger("ReachGround");
                dead = true;
            }
        }

        //trigger animation to start if shooting, deactivate flypattern
        void shootSpecific()
        {
            transform.GetComponent<Animator>().SetTrigger("Shoot");
            GetComponent<Rigidbody2D>().velocity = new Vector2(0f,0f);
            transform.GetComponent<FlyPatterns>().enabled = false;
        }

        //reactivate flypatterns
        void reactivateFlyPatterns()
        {
            transform.GetComponent<FlyPatterns>().enabled = true;
        }

        //play shooting sound from animation
        void OnShootAnimationEvent()
        {
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<SFXManager>().playSound("Wyvern_Shoot", gameObject);
            }
        }
    }
}
