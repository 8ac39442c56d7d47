/*
 * Drives a bandit enemy's sounds, cheering pause and melee swing, mostly through private methods
 * that Unity reaches by name, as animation events do. Sounds go through the SFXManager on the
 * scene object named Root, so Start must have set root before any sound handler runs. Cheering
 * switches the ShootingEnemy component's shooting off until the cheer animation ends. Two flags
 * keep the sword from retriggering mid-swing or after death.
 */
using UnityEngine;

namespace Enemy
{
    public class Bandit : MonoBehaviour
    {
        private GameObject root;
        private bool isSwingingSword = false;
        private bool dead = false;

        // Start is called before the first frame update
        void Start()
        {
            root = GameObject.Find("Root");
        }

        // Update is called once per frame
        void Update()
        {

        }

        #region SFX
        /// <summary>
        /// Skips the sound when no camera renders the bandit, so off-screen throws stay silent.
        /// </summary>
        private void OnShootSFX()
        {
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().playSound("Bandit_Throw", this.gameObject);
            }
        }

        /// <summary>
        /// Unlike the throw, cheer and death sounds, the stab sounds play even when the bandit is
        /// off-screen.
        /// </summary>
        private void OnKnifeStabSFX()
        {
            root.GetComponent<MelteLor.SFXManager>().playSound("Bandit_Stab", this.gameObject);
        }

        private void OnSwordStabSFX()
        {
            root.GetComponent<MelteLor.SFXManager>().playSound("Bandit_StabSword", this.gameObject);
        }

        /// <summary>
        /// Once set, dead is never cleared here, so the bandit stops starting sword attacks for
        /// good.
        /// </summary>
        private void OnDeath()
        {
            dead = true;
        }
        #endregion

        #region standingAnimation
        /// <summary>
        /// Shooting stays disabled from here until OnCheerAnimationEnd turns it back on.
        /// </summary>
        public void cheer()
        {
            transform.GetComponent<Animator>().SetTrigger("Cheer");
            GetComponent<ShootingEnemy>().allowedToShoot(false);
        }

        private void OnCheerWeakSFX()
        {
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().playSound("Bandit_WeakCheer", this.gameObject);
            }
        }

        private void OnCheerMediumSFX()
        {
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().playSound("Bandit_MediumCheer", this.gameObject);
            }
        }

        private void OnCheerStrongSFX()
        {
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().playSound("Bandit_StrongCheer", this.gameObject);
            }
        }

        private void OnDeathWeakSFX()
        {
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().playSound("Bandit_WeakDeath", this.gameObject);
            }
        }

        private void OnDeathMediumSFX()
        {
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().playSound("Bandit_MediumDeath", this.gameObject);
            }
        }

        private void OnDeathStrongSFX()
        {
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().playSound("Bandit_StrongDeath", this.gameObject);
            }
        }

        private void OnCheerAnimationEnd()
        {
            GetComponent<ShootingEnemy>().allowedToShoot(true);
        }
        #endregion

        #region swordAttack
        /// <summary>
        /// Starts a swing only when a Player-tagged collider enters, no swing is in progress and
        /// the bandit is alive. isSwingingSword then blocks further triggers until onSwordSwingEnd
        /// clears it.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (this.gameObject != null && other.tag == "Player" && !isSwingingSword && !dead)
            {
                transform.GetComponent<Animator>().SetTrigger("Attack");
                isSwingingSword = true;
            }
        }

        private void onSwordSwingEnd()
        {
            isSwingingSword = false;
        }
        #endregion
    }
}
