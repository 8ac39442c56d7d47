/*
 * Controls an enemy that waits hidden, appears, alternates ground shots with jumps, and can dash
 * at the GryphonKnight instance in mid-air. Update starts acting once the renderer has been
 * visible, then counts rateOfFireCounter down. The first expiry makes the enemy visible; later
 * ones fire a ground shot or start a jump, depending on groundShotsCounter. A jump is requested
 * through the Jumping animator flag, begins when OnJumpStartAnimationEnd runs, and ends when a
 * Floor trigger resets all jump state and the cooldown. A separate run phase moves the enemy
 * sideways for runningLoops animation loops before it settles.
 */
using UnityEngine;
using GryphonKnight;

namespace Enemy
{
    public class ShootingJumpingEnemy : MonoBehaviour
    {

        public float rateOfFire = 2.0f;
        public int groundShotsBeforeJumping = 2;
        public float horizontalSpeed = 1.0f;
        public float fallingSpeed = 1.0f;
        public float deathFallingSpeed = 2.0f;
        public float jumpSpeed = 1.0f;
        public bool startInvisible = true;
        public float invisibleDelay = 2.0f;
        /// <summary>
        /// Public landing state: jump clears it and landing sets it.
        /// </summary>
        public bool onGround = false;
        /// <summary>
        /// When set, the cooldown only counts down while the enemy is visible, so it never shoots
        /// or jumps off screen.
        /// </summary>
        public bool neverJumpOffScreen = false;
        public GameObject shotProjectile;
        public GameObject groundShotProjectile;
        public GameObject blinkFX;

        public bool startRunning = false;
        public int runningLoops = 0;
        public float runningSpeed = 1.0f;
        public GameObject dashFX;
        public bool dashAttackOnJump = false;

        public float dashDelay = 0.25f;
        public float dashDuration = 1.0f;
        public float dashSpeed = 4.0f;
        public float dashMaxAngle = 70.0f;
        public float dashMinAngle = -40.0f;

        /// <summary>
        /// Negative values mean idle. A dashDelayCounter of zero or more means a dash is winding
        /// up, and dashDurationCounter times the dash itself.
        /// </summary>
        private float dashDelayCounter = -1.0f;
        private float dashDurationCounter = -1.0f;
        private bool dashing = false;

        /// <summary>
        /// Multiplies the horizontal jump speed: 1 normally, 0 after meeting a JumperBounds edge
        /// while moving toward it, and -1 when faceKnight turns the enemy as a jump shot begins.
        /// Landing resets it to 1.
        /// </summary>
        private float horizontalSpeedModifier = 1.0f;

        public bool startJumping = false;

        /// <summary>
        /// Cleared by jump and set only on landing, so the ground cycle pauses from the jump
        /// request until the enemy lands.
        /// </summary>
        private bool canJump = true;
        /// <summary>
        /// Allows one mid-air action per jump. It is cleared when the jump shot or dash wind-up
        /// begins, set again when the dash starts so DashAttack can fire once, and reset on
        /// landing.
        /// </summary>
        private bool canJumpAttack = true;

        /// <summary>
        /// Latches once the renderer has been visible, so the enemy keeps acting after it leaves
        /// the screen.
        /// </summary>
        private bool activated = false;

        private GameObject root;
        private float currentVerticalSpeed;
        private GameObject shotPivot;
        private float rateOfFireCounter;
        private int groundShotsCounter = 0;
        private bool jumping = false;
        private bool dead = false;
        private bool facingRight;
        /// <summary>
        /// Dash direction in radians, from the enemy toward the knight and clamped by limitAngle;
        /// angledSpeedX and angledSpeedY are its components at dashSpeed.
        /// </summary>
        private float exitAngle;
        private float angledSpeedX;
        private float angledSpeedY;

        public bool isDead
        {
            get
            {
                return dead;
            }
        }

        Animator animator;
        Rigidbody2D rigidBody;

        // Use this for initialization
        void Start()
        {
            root = GameObject.Find("Root");
            animator = transform.GetComponent<Animator>();
            rigidBody = GetComponent<Rigidbody2D>();
            currentVerticalSpeed = jumpSpeed;
            shotPivot = transform.Find("ShotPivot").gameObject;
            // While hidden, the first countdown is invisibleDelay. A visible start waits only a
            // third of rateOfFire, about 0.67 s with the default 2.0.
            rateOfFireCounter = invisibleDelay;
            if(!startInvisible)
            {
                rateOfFireCounter = rateOfFire / 3;
            }
            // Random.Range with ints excludes the upper bound, so this first pick gives
            // groundShotsBeforeJumping-1 or groundShotsBeforeJumping, and it is kept only when the
            // setting is 10 or more. Below 10 it is replaced by 0 to groundShotsBeforeJumping, so
            // the default 2 gives 0, 1 or 2 ground shots before the first jump.
            groundShotsCounter = Random.Range(groundShotsBeforeJumping - 1, groundShotsBeforeJumping + 1);
            if (groundShotsBeforeJumping < 10)
            {
                groundShotsCounter = Random.Range(0, groundShotsBeforeJumping+1);
            }
            animator.SetBool("Visible", !startInvisible);
            animator.SetBool("Stop", !startRunning);
            if(transform.Find("BackShuriken") != null)
            {
                transform.Find("BackShuriken").gameObject.GetComponent<SpriteRenderer>().enabled = !startInvisible;
            }
            // force lets the enemy face the knight at start even when startRunning is set.
            faceKnight(false, true);
        }

        // Update is called once per frame
        void Update()
        {
            if(GetComponent<Renderer>().isVisible)
            {
                activated = true;
            }
            if (activated)
            {
                if (!jumping)
                {
                    if (canJump)
                    {
                        if (GetComponent<Renderer>().isVisible || !neverJumpOffScreen)
                        {
                            // This counter drives the ground cycle, and each expiry performs one
                            // action. turnVisible and groundShot reset the counter directly; after
                            // a jump it is reset on landing.
                            rateOfFireCounter -= Time.deltaTime;

                            if (rateOfFireCounter <= 0)
                            {
                                if (startInvisible)
                                {
                                    turnVisible();
                                }
                                else
                                {
                                    // startJumping forces the next action to be a jump, and jump
                                    // clears it. A ground shot also gives way to a jump when the
                                    // shot pivot is off screen.
                                    if (groundShotsCounter <= 0 || startJumping)
                                    {
                                        jump();
                                    }
                                    else
                                    {
                                        if (isShotPivotOnScreen())
                                        {
                                            groundShot();
                                        }
                                        else
                                        {
                                            jump();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The run phase only applies once the enemy has become visible.
            if (startRunning && !startInvisible)
            {
                if (!jumping && facingRight && runningLoops > 0)
                {
                    
                    rigidBody.velocity = new Vector2(runningSpeed, 0.0f);
                }
                else if (!facingRight && runningLoops > 0)
                {
                    rigidBody.velocity = new Vector2(-runningSpeed, 0.0f);
                }
                else if (runningLoops == 0 && rigidBody.velocity != Vector2.zero)
                {
                    // Runs once, when the loops are used up while the enemy is still moving. It
                    // ends the run phase, notifies stopedWalking listeners and zeroes the cooldown
                    // so the next countdown check acts at once.
                    rigidBody.velocity = Vector2.zero;
                    startRunning = false;
                    SendMessage("stopedWalking", null, SendMessageOptions.DontRequireReceiver);
                    rateOfFireCounter = 0;
                }
            }
            
            if (jumping)
            {
                // Dash wind-up: velocity was zeroed when it began, and the enemy keeps turning
                // toward the knight until dashDelay has passed.
                if(dashDelayCounter >= 0.0f)
                {
                    dashDelayCounter -= Time.deltaTime;
                    faceKnight(false, false);
                    if(dashDelayCounter < 0)
                    {
                        // A zero modifier means a JumperBounds edge was met, so no dash velocity
                        // or duration is set, but the effect, the sound and the dashing state
                        // still follow.
                        if (horizontalSpeedModifier != 0)
                        {
                            Vector2 direction = GryphonKnight.GryphonKnight.instance.transform.position - transform.position;
                            // Atan2 returns an angle between -π and π, and limitAngle then keeps
                            // it inside the allowed cone on that side.
                            exitAngle = Mathf.Atan2(direction.y + direction.magnitude * 0, direction.x);
                            limitAngle();

                            angledSpeedX = dashSpeed * Mathf.Cos(exitAngle);
                            // Example: dashSpeed 4 at 30 degrees gives a velocity of about (3.46,
                            // 2.0).
                            angledSpeedY = dashSpeed * Mathf.Sin(exitAngle);

                            rigidBody.velocity = new Vector2(angledSpeedX, angledSpeedY);
                            dashDurationCounter = dashDuration;
                        }
                        else
                        {
                            Debug.Log("HERE!");
                        }
                        // The dash effect copies the scale so it is mirrored the same way as the
                        // enemy.
                        Instantiate(dashFX, transform.Find("DashPivot").transform.position, transform.rotation).transform.localScale = transform.localScale;
                        dashing = true;
                        // Re-arming canJumpAttack lets the dashing branch trigger DashAttack once.
                        canJumpAttack = true;
                        if (GetComponent<Renderer>().isVisible)
                        {
                            root.GetComponent<MelteLor.SFXManager>().playSound("NinjaMedium_Dash", this.gameObject);
                        }
                    }
                }
                else if (dashing)
                {
                    dashDurationCounter -= Time.deltaTime;

                    // DashAttack starts once a third of the dash has passed: with dashDuration 1.0
                    // the counter drops below about 0.67 after about 0.33 s.
                    if(dashDurationCounter < 2f * dashDuration / 3f && canJumpAttack)
                    {
                        canJumpAttack = false;
                        animator.SetTrigger("DashAttack");
                    }

                    // A dash ends when its time runs out or when checkJumperBounds zeroes the
                    // counter. On the next frame the falling branch takes over from the current
                    // vertical speed, and canJumpAttack stays false so no second mid-air action
                    // starts.
                    if (dashDurationCounter < 0)
                    {
                        dashing = false;
                        canJumpAttack = false;
                        animator.SetBool("Dash", false);
                    }
                }
                else
                {
                    // Jump arc: the vertical speed starts at jumpSpeed and drops by fallingSpeed
                    // per second. The horizontal speed is negated against scale.x, so a scale.x of
                    // 1 moves the enemy left and -1 moves it right.
                    currentVerticalSpeed -= fallingSpeed * Time.deltaTime;
                    rigidBody.velocity = new Vector2(-horizontalSpeed * horizontalSpeedModifier * transform.localScale.x, currentVerticalSpeed);

                    // The mid-air action fires near the top of the arc, once the vertical speed
                    // has fallen to a twentieth of jumpSpeed. With jumpSpeed 1 and fallingSpeed 1
                    // that is about 0.95 s after takeoff.
                    if (currentVerticalSpeed <= jumpSpeed/20 && canJumpAttack)
                    {
                        canJumpAttack = false;
                        if (dashAttackOnJump)
                        {
                            animator.SetBool("Dash", true);
                            // Starting the wind-up counter and zeroing velocity hand control to
                            // the dash branch on the next frame.
                            dashDelayCounter = dashDelay;
                            rigidBody.velocity = Vector2.zero;
                        }
                        else
                        {
                            animator.SetTrigger("JumpShoot");
                            // Passing true sets the modifier to -1 if the enemy flips, so the
                            // product with scale.x stays the same and the arc keeps its direction.
                            faceKnight(true, false);
                        }
                    }
                }
            }
            else
            {
                faceKnight(false, false);
            }
        }

        void OnShootAnimationEnd()
        {
            if (this.enabled == false)
            {
                return;
            }
            if (isShotPivotOnScreen())
            {
                // Ground shots and jump shots use different prefabs, chosen by whether the enemy
                // is airborne.
                GameObject projectileRand = groundShotProjectile;
                if (jumping)
                {
                    projectileRand = shotProjectile;
                }
                GameObject AR1 = Instantiate(projectileRand, shotPivot.transform.position, shotPivot.transform.rotation) as GameObject;
                AR1.transform.localScale = transform.localScale;
                AR1.SendMessage("setFather", this.gameObject, SendMessageOptions.DontRequireReceiver);
                AR1.transform.parent = root.transform;
            }
        }

        void OnRunAnimationStart()
        {
            if (runningLoops <= 0)
            {
                // A run animation that starts with no loops left is stopped immediately.
                animator.SetBool("Stop", true);
            }
        }

        void OnRunAnimationEnd()
        {
            if (runningLoops > 0)
            {
                runningLoops--;
            }
            if (runningLoops == 0)
            {
                animator.SetBool("Stop", true);
            }
        }

        private bool isShotPivotOnScreen()
        {
            return GetComponent<SpriteRenderer>().isVisible;
        }

        void OnTriggerStay2D(Collider2D other)
        {
            // A dead enemy resting on the floor is held out of the jumping animation state.
            if(other != null && other.tag == "Floor" && dead)
            {
                animator.SetBool("Jumping", false);
            }
            checkJumperBounds(other);
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if(other != null)
            {
                if(other.tag == "Floor")
                {
                    // A Floor contact counts as a landing only while the enemy is jumping, dashing
                    // or dead. Landing clears all jump and dash state, restores the speed modifier
                    // and restarts the ground cooldown at a full rateOfFire.
                    if (jumping || dashing || dead)
                    {
                        animator.SetBool("Dash", false);
                        animator.SetBool("Jumping", false);
                        horizontalSpeedModifier = 1;
                        if (GetComponent<Renderer>().isVisible)
                        {
                            if (!dead)
                            {
                                root.GetComponent<MelteLor.SFXManager>().playSound("Ninja_JumpLand", this.gameObject);
                            }
                            else
                            {
                                // Dead enemies play their falling sound through the sound manager
                                // on Root's GlobalSFX child.
                                root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("Enemy_Falling01", this.gameObject);
                            }
                        }
                        rigidBody.velocity = new Vector2(0f, 0f);
                        dashing = false;
                        jumping = false;
                        canJump = true;
                        canJumpAttack = true;
                        onGround = true;
                        rateOfFireCounter = rateOfFire;
                        currentVerticalSpeed = jumpSpeed;
                    }
                }
            }
            checkJumperBounds(other);
        }

        private void checkJumperBounds(Collider2D other)
        {
            if (other != null)
            {
                if (other.tag == "JumperBounds")
                {
                    // Bounds only matter in the air. The product of the modifier and scale.x gives
                    // the travel direction: -1 means moving right and 1 means moving left. Meeting
                    // the right edge while moving right, or the left edge while moving left, stops
                    // horizontal motion and cuts a running dash short.
                    if (jumping)
                    {
                        Debug.Log(other.tag + ":" + horizontalSpeedModifier * transform.localScale.x);
                        if (other.gameObject.name == "JumperBoundsRight" && horizontalSpeedModifier * transform.localScale.x == -1)
                        {
                            horizontalSpeedModifier = 0;
                            if(dashing && dashDurationCounter > 0)
                            {
                                dashDurationCounter = 0;
                            }
                        }
                        else if (other.gameObject.name == "JumperBoundsLeft" && horizontalSpeedModifier * transform.localScale.x == 1)
                        {
                            horizontalSpeedModifier = 0;
                            if (dashing && dashDurationCounter > 0)
                            {
                                dashDurationCounter = 0;
                            }
                        }
                    }
                }
            }
        }

        private void jump()
        {
            startJumping = false;
            animator.SetBool("Jumping", true);
            canJump = false;
            onGround = false;
            // Picks the next ground-shot count in advance, from 0 to groundShotsBeforeJumping
            // inclusive; 0 means the enemy jumps again right after the following cooldown.
            groundShotsCounter = Random.Range(0, groundShotsBeforeJumping+1);
        }

        private void groundShot()
        {
            // Counts down toward the next jump. The projectile itself is spawned later by
            // OnShootAnimationEnd.
            groundShotsCounter--;
            animator.SetTrigger("Shoot");
            rateOfFireCounter = rateOfFire;
        }

        private void turnVisible()
        {
            startInvisible = false;
            // The blink effect is offset slightly toward negative z from the enemy.
            GameObject AR1 = Instantiate(blinkFX, transform.position+new Vector3(0,0,-0.01f), transform.rotation) as GameObject;
            animator.SetBool("Visible", true);
            if (transform.Find("BackShuriken") != null)
            {
                transform.Find("BackShuriken").gameObject.GetComponent<SpriteRenderer>().enabled = true;
            }
            rateOfFireCounter = rateOfFire;
        }

        private void limitAngle()
        {
            // Angles pointing backward, beyond ±90 degrees, are moved into 0 to 2π and clamped
            // between 180-dashMaxAngle and 180-dashMinAngle degrees, mirroring the forward cone.
            // With the defaults the backward cone runs from 110 to 220 degrees: a target at 170
            // stays, and one at -100 (260) becomes 220.
            if (Mathf.Abs(exitAngle*(180/Mathf.PI)) > 90.0f)
            {
                exitAngle = exitAngle < 0 ? exitAngle + (2 * Mathf.PI) : exitAngle;

                float minAngle = (180.0f - dashMaxAngle) * Mathf.PI / 180.0f;
                float maxAngle = (180.0f - dashMinAngle) * Mathf.PI / 180.0f;

                exitAngle = exitAngle < minAngle ? minAngle : exitAngle;
                exitAngle = exitAngle > maxAngle ? maxAngle : exitAngle;
            }
            else
            {
                // Forward angles are clamped between dashMinAngle and dashMaxAngle.
                exitAngle = exitAngle > dashMaxAngle * Mathf.PI / 180.0f ? dashMaxAngle * Mathf.PI / 180.0f : exitAngle;
                exitAngle = exitAngle < dashMinAngle * Mathf.PI / 180.0f ? dashMinAngle * Mathf.PI / 180.0f : exitAngle;
            }
        }

        void OnJumpStartAnimationEnd()
        {
            // The enemy only starts moving once the takeoff animation has finished; until then it
            // stands still with canJump false.
            jumping = true;
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().playSound("Ninja_Jump", this.gameObject);
            }
        }

        void OnDeath()
        {
            dead = true;
            transform.position = transform.position + new Vector3(0, 0, 0.05f);
            // A mid-air death drops straight down at deathFallingSpeed. Otherwise the horizontal
            // velocity is cleared and the vertical kept, and setting runningLoops to -1 stops the
            // run logic. Disabling the component stops Update, so only the trigger callbacks
            // handle the landing.
            if (jumping)
            {
                rigidBody.velocity = new Vector2(0f, -deathFallingSpeed);
            }
            if (runningLoops >= 0)
            {
                rigidBody.velocity = new Vector2(0f, rigidBody.velocity.y);
            }
            runningLoops = -1;
            this.enabled = false;
        }

        private void faceKnight(bool jumping, bool force)
        {
            // Turning is skipped when the enemy is dead or running unless force is set. The
            // jumping parameter shadows the field and only controls whether the speed modifier is
            // set.
            if ((!dead && !startRunning) || force)
            {
                if (GryphonKnight.GryphonKnight.instance.transform.position.x > transform.position.x && !facingRight)
                {
                    Vector3 localScale = transform.localScale;
                    localScale.x = -localScale.x;
                    transform.localScale = localScale;
                    facingRight = true;
                    if (jumping)
                    {
                        horizontalSpeedModifier = -1;
                    }
                }
                else if (GryphonKnight.GryphonKnight.instance.transform.position.x < transform.position.x && facingRight)
                {
                    Vector3 localScale = transform.localScale;
                    localScale.x = -localScale.x;
                    transform.localScale = localScale;
                    facingRight = false;
                    if (jumping)
                    {
                        horizontalSpeedModifier = -1;
                    }
                }
            }
        }
    }
}
