/*
 * Drives a blunderbuss enemy's side effects from animation events and trigger contacts. A finished
 * shot spawns a smoke effect at ShotPivot, and death picks one of two death sounds through the
 * male flag. A player entering the trigger starts a sword swing unless a swing is already running
 * or the enemy is dead. Every sound plays only while the renderer is visible.
 */
using UnityEngine;
using GryphonKnight;

namespace Enemy
{
    public class SailorBlunderbuss : MonoBehaviour
    {
        public GameObject smokeFX;
        public bool male = true;

        private GameObject root;
        /// <summary>
        /// Set when the Sword trigger fires and cleared by onSwordSwingEnd, so a player who keeps
        /// re-entering the trigger cannot restart the swing mid-animation.
        /// </summary>
        private bool isSwingingSword;
        private GameObject shotPivot;
        /// <summary>
        /// Once OnDeath sets this, trigger contacts no longer start a sword swing.
        /// </summary>
        private bool dead;


        // Use this for initialization
        void Start()
        {
            shotPivot = transform.Find("ShotPivot").gameObject;
            root = GameObject.Find("Root");
        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnShootAnimationEnd()
        {
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().playSound("SailorBlunderbuss_Shot", this.gameObject);
            }
            // The smoke is not parented to the enemy, so it stays where the shot happened even if
            // the enemy moves afterwards.
            GameObject FX = Instantiate(smokeFX, shotPivot.transform.position, shotPivot.transform.rotation) as GameObject;
        }

        void OnDeath()
        {
            if (GetComponent<Renderer>().isVisible)
            {
                // The male flag only chooses which of the two death sounds plays.
                if (male)
                {
                    root.GetComponent<MelteLor.SFXManager>().playSound("SailorBlunderbuss_Death", this.gameObject);
                }
                else
                {
                    root.GetComponent<MelteLor.SFXManager>().playSound("SubmergedFemale_Death", this.gameObject);
                }
            }
            dead = true;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (this.gameObject != null && other.tag == "Player" && !isSwingingSword && !dead)
            {
                transform.GetComponent<Animator>().SetTrigger("Sword");
                isSwingingSword = true;
            }
        }

        void onSwordSwingEnd()
        {
            isSwingingSword = false;
        }

        void OnSailorSwordSFX()
        {
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().playSound("Sailor_Sword", this.gameObject);
            }
        }

        void OnUnbalancSFX()
        {
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().playSound("SailorBlunderbuss_Unbalance", this.gameObject);
            }
        }
    }
}
