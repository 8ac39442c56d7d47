/*
 * Drives an enemy that cycles between ground ray shots, jumps and runs. While idle, Update counts
 * down rateOfFireCounter, and on expiry either fires a ground shot, which draws a fresh random
 * jump budget, or starts a jump. Jump physics begin only once OnJumpStartAnimationEnd sets
 * jumping. In the air, velocity is integrated by hand each frame, and passing the knight's height
 * on the way down may trigger a mid-air ray. Landing on a Floor trigger resets the jump state and
 * may start a run lasting a random number of run animation loops; both ray attacks are Animator
 * flags cleared after rayDuration seconds.
 */
using System;
using MelteLor;
using UnityEngine;
using GryphonKnight;

namespace Enemy
{
    public class Kitsune : MonoBehaviour
    {

        //General settings
        float currentVerticalSpeed;

        /// <summary>
        /// Seconds the idle Kitsune waits before its next jump or ground shot, and the value the
        /// timer returns to after each landing and ground shot.
        /// </summary>
        public float rateOfFire = 2;
        /// <summary>
        /// Inclusive upper bound of the random jump budget: with 2, Random.Range(0, 3) gives 0, 1
        /// or 2 jumps before a ground shot.
        /// </summary>
        public int jumpsBeforeGround = 2;
        public float horizontalSpeed = 1;
        public float fallingSpeed = 1;
        public float deathFallingSpeed = 2;
        public float jumpSpeed = 1;
        public float runningSpeed = 1;
        /// <summary>
        /// Percent odds tested against Random.Range(0, 101), which yields 0..100, so 70 passes for
        /// 70 of the 101 outcomes.
        /// </summary>
        public int chanceToShootOnJump = 70;
        public int chanceToMoveOnGround = 50;
        public float rayDuration;

        //Shooting and running flags
        public bool startShooting;
        /// <summary>
        /// While true, the idle timer is frozen and faceKnight does nothing; it is cleared when the
        /// run loop budget reaches zero.
        /// </summary>
        public bool startRunning;
        public bool onGround;
        /// <summary>
        /// This class only ever sets this to true, so the idle timer stays frozen until the Kitsune
        /// has been visible once.
        /// </summary>
        public bool jumpOffScreen;
        /// <summary>
        /// Scales the jump's horizontal velocity. A mid-air turn flips localScale.x, and setting
        /// this to -1 cancels that flip so the direction of travel is kept; landing restores 1.
        /// </summary>
        private float horizontalSpeedModifier = 1f;

        //Shooting and running logic controllers
        public GameObject shotProjectile;
        public GameObject groundShotProjectile;

        float rateOfFireCounter;
        public int runningLoops;
        /// <summary>
        /// Set to -1 on death so that OnRunAnimationEnd neither decrements it nor stops the Running
        /// animation.
        /// </summary>
        int runningLoopsCounter;

        /// <summary>
        /// One countdown serves both the ground ray and the jump ray, and is reset to rayDuration
        /// when either ends.
        /// </summary>
        float rayDurationCounter;
        int jumpsCounter;

        //Jumping flags
        bool jumping;
        bool dead;

        //Jumping logic controllers
        bool canJump = true;
        bool canJumpAttack = true;
        bool facingRight;

        //Necessary references
        public GameObject shotPivot;
        Animator animator;
        Rigidbody2D rigidBody;
        GameObject root;

        public bool isDead { get { return dead; } }

        // Use this for initialization
        void Start()
        {
            root = GameObject.Find("Root");
            animator = transform.GetComponent<Animator>();
            rigidBody = GetComponent<Rigidbody2D>();
            rayDurationCounter = rayDuration;
            runningLoopsCounter = runningLoops;
            currentVerticalSpeed = jumpSpeed;
            // Transform.Find returns null if there is no ShotPivot child, and .gameObject then
            // throws.
            shotPivot = transform.Find("ShotPivot").gameObject;
            rateOfFireCounter = rateOfFire;
            // A budget of 0 makes the first idle action a ground shot.
            jumpsCounter = UnityEngine.Random.Range(0, jumpsBeforeGround + 1);
            animator.SetBool("Running", startRunning);
        }

        // Update is called once per frame
        void Update()
        {
            if (GetComponent<Renderer>().isVisible)
            {
                jumpOffScreen = true;
            }

            // canJump goes false in jump() and is restored only on landing. That also covers the
            // jump start animation, before jumping is set.
            if (jumpOffScreen && !startRunning && !jumping && canJump)
            {
                rateOfFireCounter -= Time.deltaTime;

                if (rateOfFireCounter <= 0)
                {
                    // jump() leaves rateOfFireCounter at or below zero; the countdown resumes only
                    // after landing resets it.
                    if (jumpsCounter <= 0 || startShooting)
                    {
                        groundShot();
                    }
                    else
                    {
                        jump();
                    }
                }
            }

            // Velocity is reapplied every frame while run loops remain. When the budget hits zero,
            // the Kitsune stops and sends stopedWalking. Zeroing rateOfFireCounter makes the next
            // idle frame act at once.
            if (startRunning && !jumping)
            {
                if (facingRight && runningLoopsCounter > 0)
                {
                    rigidBody.velocity = new Vector2(runningSpeed, 0);

                }
                else if (!facingRight && runningLoopsCounter > 0)
                {
                    rigidBody.velocity = new Vector2(-runningSpeed, 0);
                }
                else if (runningLoopsCounter <= 0 && rigidBody.velocity != Vector2.zero)
                {
                    rigidBody.velocity = Vector2.zero;
                    startRunning = false;
                    SendMessage("stopedWalking", SendMessageOptions.DontRequireReceiver);
                    rateOfFireCounter = 0;
                }
            }

            // Manual gravity: vertical speed starts at jumpSpeed and falls by fallingSpeed per
            // second, so with both set to 1 the peak comes after one second. Horizontal speed
            // takes the opposite sign of localScale.x, so an unflipped sprite moves left.
            if (jumping && !animator.GetBool("JumpAttack"))
            {
                currentVerticalSpeed -= fallingSpeed * Time.deltaTime;

                rigidBody.velocity = new Vector2(-horizontalSpeed * horizontalSpeedModifier * transform.localScale.x, currentVerticalSpeed);

                // The jump attack is rolled at most once per jump, on the way down within 0.05
                // units of the knight's height. canJumpAttack stays false until landing even if
                // the roll fails.
                if (Mathf.Abs(transform.position.y - GryphonKnight.GryphonKnight.instance.transform.position.y) < 0.05f
                    && currentVerticalSpeed < 0 && canJumpAttack)
                {
                    canJumpAttack = false;

                    if (UnityEngine.Random.Range(0, 101) < chanceToShootOnJump)
                    {
                        faceKnight(true);
                        animator.SetBool("JumpAttack", true);
                        rigidBody.velocity = Vector2.zero;
                    }
                }
            }
            else
            {
                // Runs when not jumping or while a jump attack holds position; faceKnight ignores
                // it during a run or a ray.
                faceKnight(false);
            }

            // Ends the ground ray after rayDuration seconds and passes 0 to setSFXVol for the ray
            // loop sound that OnShootAnimationEnd started.
            if (animator.GetBool("GroundAttack"))
            {

                rayDurationCounter -= Time.deltaTime;

                if (rayDurationCounter <= 0.0f)
                {
                    animator.SetBool("GroundAttack", false);
                    rayDurationCounter = rayDuration;
                    root.GetComponent<SFXManager>().setSFXVol("Kitsune_RayLoop", 0, 1);
                }
            }

            if (animator.GetBool("JumpAttack"))
            {
                rayDurationCounter -= Time.deltaTime;

                if (rayDurationCounter <= 0.0f)
                {
                    animator.SetBool("JumpAttack", false);
                    rayDurationCounter = rayDuration;
                    root.GetComponent<SFXManager>().setSFXVol("Kitsune_RayLoop", 0, 1);
                }
            }
        }

        void OnShootAnimationEnd()
        {
            // OnDeath disables the component, so a shot animation finishing after death spawns
            // nothing.
            if (!enabled) return;

            if (isShotPivotOnScreen())
            {
                // A Kitsune that is jumping fires shotProjectile; one on the ground fires
                // groundShotProjectile.
                GameObject shotToInstantiate = groundShotProjectile;
                if (jumping)
                {
                    shotToInstantiate = shotProjectile;
                }
                GameObject newShot = (GameObject)Instantiate(shotToInstantiate, shotPivot.transform.position, transform.rotation);
                // Copying localScale makes the projectile face the same way. The projectile is
                // told its owner via setFather and is parented under Root.
                newShot.transform.localScale = transform.localScale;
                newShot.SendMessage("setFather", gameObject, SendMessageOptions.DontRequireReceiver);
                newShot.transform.parent = root.transform;
                if (GetComponent<Renderer>().isVisible)
                {
                    root.GetComponent<SFXManager>().playSound("Kitsune_RayShoot", this.gameObject);
                    root.GetComponent<SFXManager>().playSound("Kitsune_RayLoop", this.gameObject, true);
                }
            }
        }

        /// <summary>
        /// Only reaching exactly zero stops the Running animation; Update then halts the movement.
        /// </summary>
        void OnRunAnimationEnd()
        {
            if (runningLoopsCounter > 0)
            {
                runningLoopsCounter--;
            }
            if (runningLoopsCounter == 0)
            {
                animator.SetBool("Running", false);
            }
        }

        bool isShotPivotOnScreen()
        {
            // Tests the SpriteRenderer on this GameObject.
            return GetComponent<SpriteRenderer>().isVisible;
        }

        void OnTriggerStay2D(Collider2D other)
        {
            // A dead Kitsune clears Jumping on every frame it overlaps a Floor trigger.
            // OnTriggerEnter2D needs jumping set and fires only on first contact.
            if (other != null)
            {
                if (other.tag == "Floor" && dead)
                {
                    animator.SetBool("Jumping", false);
                }
            }
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other != null)
            {
                // Floor contact counts as a landing only while jumping, so running along the floor
                // does not reset anything.
                if (other.tag == "Floor" && jumping)
                {
                    animator.SetBool("Jumping", false);
                    horizontalSpeedModifier = 1f;
                    if (GetComponent<Renderer>().isVisible)
                    {
                        if (!dead)
                        {
                            root.GetComponent<SFXManager>().playSound("Kitsune_JumpLand", this.gameObject);
                        }
                        else
                        {
                            // A dead Kitsune's landing plays through the SFXManager on Root's
                            // GlobalSFX child.
                            root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("Enemy_Falling01", this.gameObject);
                        }
                    }
                    rigidBody.velocity = new Vector2(0, 0);
                    jumping = false;
                    canJump = true;
                    canJumpAttack = true;
                    onGround = true;
                    // The idle timer restarts at rateOfFire after every landing.
                    rateOfFireCounter = rateOfFire;
                    currentVerticalSpeed = jumpSpeed;
                    if (UnityEngine.Random.Range(0, 101) < chanceToMoveOnGround)
                    {
                        // This has to come before runCycle: once startRunning is true, faceKnight
                        // does nothing, and the run direction is read from facingRight.
                        faceKnight(false);
                        runCycle();
                    }
                }
            }
        }

        /// <summary>
        /// Only starts the jump animation; movement begins when OnJumpStartAnimationEnd sets
        /// jumping.
        /// </summary>
        void jump()
        {
            animator.SetBool("Jumping", true);
            canJump = false;
            onGround = false;
            jumpsCounter--;
        }

        void groundShot()
        {
            // Consumes any startShooting request and draws the jump budget to use after the ray.
            startShooting = false;
            jumpsCounter = UnityEngine.Random.Range(0, jumpsBeforeGround + 1);
            animator.SetBool("GroundAttack", true);
            rateOfFireCounter = rateOfFire;
        }

        void OnJumpStartAnimationEnd()
        {
            jumping = true;
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<SFXManager>().playSound("Kitsune_Jump", this.gameObject);
            }
        }

        void OnDeath()
        {
            dead = true;
            root.GetComponent<SFXManager>().setSFXVol("Kitsune_RayLoop", 0, 1);
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<SFXManager>().playSound("Kitsune_Death", this.gameObject);
            }
            if (jumping)
            {
                // An airborne Kitsune drops straight down at deathFallingSpeed.
                rigidBody.velocity = new Vector2(0, -deathFallingSpeed);
            }
            if (runningLoopsCounter >= 0)
            {
                // Removes horizontal motion, whether from running or jumping, and keeps the
                // vertical motion.
                rigidBody.velocity = new Vector2(0, rigidBody.velocity.y);
            }
            runningLoopsCounter = -1;
            // Disabling the component stops Update, so running, jumping physics and ray timers all
            // freeze.
            enabled = false;
        }

        /// <summary>
        /// Turns by negating localScale.x when the knight is on the other side; equal x means no
        /// turn. The parameter shadows the jumping field and marks a mid-air turn. Nothing happens
        /// while dead, running or in either ray.
        /// </summary>
        void faceKnight(bool jumping)
        {
            if (!dead && !startRunning && !animator.GetBool("JumpAttack") && !animator.GetBool("GroundAttack"))
            {
                if (GryphonKnight.GryphonKnight.instance.transform.position.x > transform.position.x && !facingRight)
                {

                    var theScale = transform.localScale;
                    theScale.x *= -1;
                    transform.localScale = theScale;
                    facingRight = true;

                    if (jumping)
                    {
                        horizontalSpeedModifier = -1f;
                    }
                }
                else if (GryphonKnight.GryphonKnight.instance.transform.position.x < transform.position.x && facingRight)
                {

                    var theScale = transform.localScale;
                    theScale.x *= -1;
                    transform.localScale = theScale;
                    facingRight = false;

                    if (jumping)
                    {
                        horizontalSpeedModifier = -1f;
                    }
                }
            }
        }

        void runCycle()
        {
            startRunning = true;
            // Run length is drawn from 1..runningLoops, so runningLoops 3 gives 1, 2 or 3 loops.
            runningLoopsCounter = UnityEngine.Random.Range(1, runningLoops + 1);
            animator.SetBool("Running", true);
        }
    }
}
