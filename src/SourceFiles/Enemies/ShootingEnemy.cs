/*
 * Generic shooting-enemy controller. A cooldown gates shots, the animator's Shoot trigger or a
 * shootSpecific message starts an attack, and OnShootAnimationEnd spawns the projectile at
 * ShotPivot. With hasShootRange set, shots are requested from outside through shoot; without it,
 * Update fires on its own each time the cooldown runs out. Update also flips the sprite toward the
 * GryphonKnight instance and walks the enemy sideways while runningLoops is positive. Run
 * animation events count runningLoops down, and when it reaches zero the enemy stops and becomes
 * ready to shoot at once.
 */
using System.Collections.Generic;
using UnityEngine;
using GryphonKnight;

namespace Enemy
{
    public class ShootingEnemy : MonoBehaviour
    {

        public List<GameObject> projectiles;
        public float rateOfFire = 1.5f;
        public float speed = 1.0f;
        public bool hasShootRange = true;
        public bool randomProjectile = false;
        public bool useStandardShoot = true;
        public bool shouldFacePlayer = true;
        /// <summary>
        /// Run loops left: a positive value means walking and zero means stopped. OnDeath sets it
        /// to -1, so none of the running branches in Update act after death.
        /// </summary>
        public int runningLoops;

        private bool readyToShoot = true;
        private GameObject root;
        /// <summary>
        /// Exposes facingRight so other components can read or set the facing; setting it does not
        /// flip the scale.
        /// </summary>
        public bool lookingRight
        {
            get
            {
                return facingRight;
            }
            set
            {
                facingRight = value;
            }
        }

        private GameObject shotPivot;
        private float ROFCounter;
        private bool dead;
        private bool facingRight;
        private bool isAttacking;
        private bool wontShoot;
        private int projectileIndex = 0;
        private bool originalShouldFacePlayer;
        // Use this for initialization
        void Start()
        {
            root = GameObject.Find("Root");
            shotPivot = transform.Find("ShotPivot").gameObject;
            originalShouldFacePlayer = shouldFacePlayer;
            if(!hasShootRange)
            {
                // Without a shoot range the enemy starts on cooldown. Because ROFCounter starts at
                // 0, the first Update makes the enemy ready and fires at once.
                readyToShoot = false;
            }
        }

        // Update is called once per frame
        void Update()
        {
            if(!readyToShoot)
            {
                // Cooldown: the counter only runs while the enemy is not ready, and it reloads to
                // rateOfFire when it runs out. With the default 1.5, the next shot comes no sooner
                // than about 1.5 s after the previous one.
                ROFCounter -= Time.deltaTime;
                if (ROFCounter <= 0)
                {
                    ROFCounter = rateOfFire;
                    readyToShoot = true;
                    if (!hasShootRange)
                    {
                        shoot();
                    }
                }
            }

            if(shouldFacePlayer)
            {
                // A flip negates scale.x and toggles facingRight. Flipping is suppressed during an
                // attack and after death, so a shot leaves in the direction its animation started.
                if (GryphonKnight.GryphonKnight.instance.transform.position.x > transform.position.x && !facingRight && !isAttacking && !dead)
                {
                    Vector3 localScale = transform.localScale;
                    localScale.x = -localScale.x;
                    transform.localScale = localScale;
                    facingRight = true;

                }
                else if (GryphonKnight.GryphonKnight.instance.transform.position.x < transform.position.x && facingRight && !isAttacking && !dead)
                {
                    Vector3 localScale = transform.localScale;
                    localScale.x = -localScale.x;
                    transform.localScale = localScale;
                    facingRight = false;
                }
            }
            if(runningLoops > 0)
            {
                // Facing is frozen while running so the walk direction taken from facingRight
                // stays fixed; the stop branch restores the original setting.
                shouldFacePlayer = false;
            }
            if (facingRight && runningLoops > 0)
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(speed, 0.0f);
            }
            else if (!facingRight && runningLoops > 0)
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(-speed, 0.0f);
            }
            else if (runningLoops == 0 && GetComponent<Rigidbody2D>().velocity != Vector2.zero)
            {
                // Thanks to the velocity check, this runs once when a run ends. It notifies
                // stopedWalking listeners, as SailorVoodoo is, and zeroes ROFCounter so the next
                // cooldown check makes the enemy ready immediately.
                GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                SendMessage("stopedWalking", null, SendMessageOptions.DontRequireReceiver);
                ROFCounter = 0;
                shouldFacePlayer = originalShouldFacePlayer;
            }
        }

        void OnDeath()
        {
            // The check against zero or more lets only the first OnDeath touch the velocity,
            // because that first call sets runningLoops to -1.
            if(GetComponent<Rigidbody2D>() != null && runningLoops >= 0)
            {
                GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            }
            runningLoops = -1;
            dead = true;
        }

        public void shoot()
        {
            // A request is dropped unless the cooldown is over, shooting has not been disabled
            // through allowedToShoot, and the enemy is not running. readyToShoot is cleared even
            // when nothing fires, so a refused request still costs a full cooldown.
            if (readyToShoot && !wontShoot && runningLoops <= 0)
            {
                if(isShotPivotOnScreen())
                {
                    if(useStandardShoot)
                    {
                        transform.GetComponent<Animator>().SetTrigger("Shoot");
                    }
                    else
                    {
                        SendMessage("shootSpecific", null, SendMessageOptions.DontRequireReceiver);
                    }
                    isAttacking = true;
                }
            }
            readyToShoot = false;
        }
        private bool isShotPivotOnScreen()
        {
            return GetComponent<SpriteRenderer>().isVisible;
        }

        void OnShootAnimationEnd()
        {
            // Returns early while the component is disabled, so no projectile spawns and
            // isAttacking stays set.
            if(this.enabled == false)
            {
                return;
            }
            if (isShotPivotOnScreen())
            {
                GameObject projectileRand;
                if (randomProjectile)
                {
                    // Random.Range with int arguments excludes the upper bound, so any index in
                    // the list can be chosen.
                    projectileRand = projectiles[Random.Range(0, projectiles.Count)];
                }
                else
                {
                    // Otherwise the projectiles cycle in list order: with three entries the shots
                    // use indices 0, 1, 2, 0 and so on.
                    projectileRand = projectiles[projectileIndex];
                    projectileIndex++;
                    if(projectileIndex >= projectiles.Count)
                    {
                        projectileIndex = 0;
                    }
                }

                GameObject AR1 = Instantiate(projectileRand, shotPivot.transform.position, shotPivot.transform.rotation) as GameObject;
                // The copied scale carries the facing sign. setFather tells the projectile which
                // enemy fired it, and parenting under Root stops its transform from following the
                // enemy.
                AR1.transform.localScale = transform.localScale;
                AR1.SendMessage("setFather", this.gameObject, SendMessageOptions.DontRequireReceiver);
                AR1.transform.parent = root.transform;
            }
            isAttacking = false;
        }

        void OnRunAnimationStart()
        {
            if(runningLoops <= 0)
            {
                // A run animation that starts with no loops left is stopped immediately.
                transform.GetComponent<Animator>().SetTrigger("Stop");
            }
        }

        void OnRunAnimationEnd()
        {
            if (runningLoops > 0)
            {
                // Each finished run loop uses one. At zero the animation stops and Update halts
                // the walk.
                runningLoops--;
            }
            if(runningLoops == 0)
            {
                transform.GetComponent<Animator>().SetTrigger("Stop");
            }
        }

        public void allowedToShoot (bool shoot)
        {
            wontShoot = !shoot;
        }

        public void shootInTime(float newROF)
        {
            // Replaces the current cooldown count. It only has an effect while readyToShoot is
            // false, because Update reads the counter only then.
            ROFCounter = newROF;
        }
    }
}
