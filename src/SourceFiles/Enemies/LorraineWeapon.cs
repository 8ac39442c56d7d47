/*
 * Handles animation events for a weapon object that sits two levels below the enemy it belongs to.
 * Shooting events spawn a projectile at the ShotPivot child, give it the enemy's scale and parent
 * it under the scene object named Root. Attack end events tell the enemy's LorraineLearn component
 * that the attack is finished. Sounds play only while this renderer is visible.
 */
using UnityEngine;

namespace Enemy
{
    public class LorraineWeapon : MonoBehaviour
    {
        /// <summary>
        /// Gate so the SwordHit trigger fires once per sword animation: swordHit clears it and
        /// OnSwordAnimationEnd restores it.
        /// </summary>
        private bool poisonSkin = true;

        public GameObject weapon1Projectile;
        public GameObject weapon2Projectile;
        public GameObject bomb;

        private GameObject lorraine;
        private GameObject root;


        void Start()
        {
            root = GameObject.Find("Root");
            // Assumes the weapon sits exactly two levels below the enemy object. Both shooting
            // methods and every end event rely on this reference.
            lorraine = transform.parent.parent.gameObject;
        }

        void OnShootWeapon1()
        {
            shotSFX();
            GameObject AR1 = Instantiate(weapon1Projectile, transform.Find("ShotPivot").position, transform.rotation) as GameObject;
            // Copying the enemy's scale carries its mirrored x sign, so an enemy that has been
            // flipped fires a flipped projectile.
            AR1.transform.localScale = lorraine.transform.localScale;
            AR1.transform.parent = GameObject.Find("Root").transform;
        }

        private void OnShootWeapon2()
        {
            shotSFX();
            GameObject AR1 = Instantiate(weapon2Projectile, transform.Find("ShotPivot").position, transform.rotation) as GameObject;
            AR1.transform.localScale = lorraine.transform.localScale;
            AR1.transform.parent = GameObject.Find("Root").transform;
        }

        void OnBomb()
        {
            // The bomb throw itself is handled by whichever component on the enemy receives
            // OnThrowBomb.
            lorraine.SendMessage("OnThrowBomb");
        }

        void OnBombAnimationEnd()
        {
            lorraine.GetComponent<LorraineLearn>().finishedAttacking();
        }

        void OnShootWeapon1AnimationEnd()
        {
            lorraine.GetComponent<LorraineLearn>().finishedAttacking();
        }

        void OnShootWeapon2AnimationEnd()
        {
            lorraine.GetComponent<LorraineLearn>().finishedAttacking();
        }

        void OnSwordAnimationSFX()
        {
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().playSound("Lorraine_Sword", this.gameObject);
            }
        }

        void OnSwordAnimationEnd()
        {
            poisonSkin = true;
        }

        private void shotSFX()
        {
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().playSound("Lorraine_Shoot", this.gameObject);
            }
        }

        private void swordHit()
        {
            if (poisonSkin)
            {
                GetComponent<Animator>().SetTrigger("SwordHit");
                poisonSkin = false;
            }
        }
    }
}
