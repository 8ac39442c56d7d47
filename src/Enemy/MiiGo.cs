/*
 * Controls a flying enemy that raises a psionic shield for shieldUpTime seconds, then waits
 * shieldROF seconds before the next one. On OnDeath it drops its shield and falls at fallSpeed.
 * When it reaches a Floor trigger it plays ReachGround and stops moving. A looping fly sound
 * starts each time it comes into view, and stops when it leaves view while alive or when it dies.
 */
using MelteLor;
using UnityEngine;

namespace Enemy
{
    public class MiiGo : MonoBehaviour {

        public float fallSpeed = -2;
        private bool falling = false;

        private bool dead = false;

        public float shieldROF = 2;
        public float shieldUpTime = 2;

        float ROFCounter;
        float shieldUpCounter;

        GameObject shield;

        bool shieldUP = false;
        GameObject root;
        bool hasBeenSeen = false;

        void Start()
        {
            this.root = GameObject.Find("Root");
            shield = transform.Find("PsionicShield").gameObject;

            // Both countdowns start full, so the first shield comes after shieldROF seconds.
            ROFCounter = shieldROF;
            shieldUpCounter = shieldUpTime;
        }

        void Update()
        {
            if (!dead)
            {
                if (falling)
                {
                    // Velocity is set every frame while falling, so it drops at a steady
                    // fallSpeed.
                    shield.GetComponent<Animator>().SetBool("ShieldUp", false);
                    GetComponent<Rigidbody2D>().velocity = new Vector2(0, fallSpeed);
                }
                else if (!shieldUP)
                {
                    ROFCounter -= Time.deltaTime;

                    if (ROFCounter <= 0)
                    {
                        if (GetComponent<Renderer>().isVisible)
                            root.GetComponent<SFXManager>().playSound("Miigo_PsyShield", gameObject);

                        shield.GetComponent<Animator>().SetBool("ShieldUp", true);
                        shieldUP = true;
                        ROFCounter = shieldROF;
                    }
                }
                else
                {
                    shieldUpCounter -= Time.deltaTime;
                    if (shieldUpCounter <= 0)
                    {
                        shield.GetComponent<Animator>().SetBool("ShieldUp", false);
                        shieldUP = false;
                        shieldUpCounter = shieldUpTime;
                    }
                }
            }
            else
            {
                // Once landed, velocity is held at zero every frame.
                GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
            }

            // hasBeenSeen makes sure the looping sound starts only once per time in view.
            if (GetComponent<Renderer>().isVisible)
            {
                if (!hasBeenSeen)
                    root.GetComponent<SFXManager>().playSound("Miigo_Fly", gameObject, true);
                hasBeenSeen = true;
            }
            else
            {
                // After death this branch is skipped, because OnDeath has already stopped the fly
                // sound.
                if(hasBeenSeen && !dead)
                {
                    root.GetComponent<SFXManager>().stopSFX("Miigo_Fly", gameObject);
                    hasBeenSeen = false;
                }
            }
        }

        void OnDeath()
        {
            falling = true;
            root.GetComponent<SFXManager>().stopSFX("Miigo_Fly", gameObject);

            if (GetComponent<Renderer>().isVisible)
                root.GetComponent<SFXManager>().playSound("Miigo_Death", gameObject);
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other != null)
            {
                // Floor contact counts only while falling, so living enemies ignore the floor. The
                // landing sound comes from the GlobalSFX child of Root.
                if (other.tag == "Floor" && falling)
                {
                    if (GetComponent<Renderer>().isVisible)
                        root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("Enemy_Falling01", gameObject);
                    GetComponent<Animator>().SetTrigger("ReachGround");
                    dead = true;
                }
            }
        }
    }
}
