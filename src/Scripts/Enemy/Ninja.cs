/*
 * Plays the ninja's sound effects and toggles the shuriken it carries on its back. Each sound
 * method gets the SFXManager from the "Root" object found in Start and plays a fixed clip only
 * while the ninja's renderer is visible. shurikenLeft hides the sprite of the BackShuriken child,
 * and shurikenReached shows it again and fires the PickShuriken trigger.
 */
using UnityEngine;

namespace Enemy
{
    public class Ninja : MonoBehaviour
    {
        /// <summary>
        /// Chooses which clip OnShootSFX plays; nothing else in this class reads it.
        /// </summary>
        public bool bigShurikenOnGround; //Will the big shurikens stay on the ground?
        GameObject root;
        void Start()
        {
            root = GameObject.Find("Root");
        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnDeathWeakSFX()
        {
            // Renderer.isVisible is true when any camera draws the object, including the editor's
            // scene view, so ninjas off screen stay silent.
            if (this.GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().playSound("NinjaWeak_Death", this.gameObject);
            }
        }
        void OnDeathMediumSFX()
        {
            if (this.GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().playSound("NinjaMedium_Death", this.gameObject);
            }
        }
        void OnDeathStrongSFX()
        {
            if (this.GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().playSound("NinjaStrong_Death", this.gameObject);
            }
        }
        void OnSwordSlashSFX()
        {
            if (this.GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().playSound("NinjaMedium_SwordAttack", this.gameObject);
            }
        }
        void OnShootSFX()
        {
            if (this.GetComponent<Renderer>().isVisible)
            {
                // With bigShurikenOnGround set, this plays the same clip as OnShootBigShurikenSFX.
                if (bigShurikenOnGround)
                {
                    root.GetComponent<MelteLor.SFXManager>().playSound("NinjaStrong_ThrowBigStar", this.gameObject);
                }
                else
                {
                    root.GetComponent<MelteLor.SFXManager>().playSound("Ninja_ThrowStar", this.gameObject);
                }
            }
        }

        void OnShootKunaiSFX()
        {
            if (this.GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().playSound("NinjaMedium_ThrowKunai", this.gameObject);
            }
        }

        void OnShootBigShurikenSFX()
        {
            if (this.GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().playSound("NinjaStrong_ThrowBigStar", this.gameObject);
            }
        }

        void shurikenLeft()
        {
            transform.Find("BackShuriken").gameObject.GetComponent<SpriteRenderer>().enabled = false;
        }

        void shurikenReached()
        {
            // Sets the trigger and then re-enables the back sprite; both steps need an Animator
            // and a BackShuriken child on this object.
            GetComponent<Animator>().SetTrigger("PickShuriken");
            transform.Find("BackShuriken").gameObject.GetComponent<SpriteRenderer>().enabled = true;
        }
    }
}
