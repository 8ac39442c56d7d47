/*
 * Runs a boss that cycles through running between two bounds, burrowing toward the knight, jumping
 * to a top bound and falling back, then running again. Switching states through the StateMachine
 * clears the moveset and resets the shared counters, velocity and slash timings. The public
 * per-frame methods then use Time.deltaTime to move the boss, count those values down and pick the
 * next switch. Animator events spawn projectiles and the decoy and activate further moves, so some
 * phases advance only when the animator calls back. OnDeath sets the defeated flag, which the
 * per-frame methods check to stop attacking and hand over to a gravity arc back to ReturnPoint.
 */
using UnityEngine;

public class ZafiraFaris : MonoBehaviour
{
    /// <summary>
    /// Receives HP updates through SendMessage with DontRequireReceiver, so a GUI without a
    /// matching handler is ignored.
    /// </summary>
    public GameObject bossGUI;
    public GameObject scorpionDecoy;
    public float runSpeed;
    public float burrowSpeed;
    public float jumpSpeed;
    public float fallingSpeed;
    /// <summary>
    /// Seconds of running before switching to the hiding state; run counts timeToBurrowCounter down
    /// from it.
    /// </summary>
    public float timeToBurrow;
    /// <summary>
    /// Seconds spent burrowing before follow switches to the jumping state.
    /// </summary>
    public float timeToJump;
    /// <summary>
    /// Length in seconds of the arc back to ReturnPoint after death; also the divisor in its
    /// velocity formula, so it must be non-zero.
    /// </summary>
    public float returnDuration;
    public float returnGravity;

    public GameObject scorpionProjectile;
    public GameObject swordProjectile;
    public float shootCooldown;
    public float slashGroundCooldown;
    public float slashAirCooldown;
    public float slashGroundPrepareTime;
    public float slashAirPrepareTime;

    /// <summary>
    /// Looked up in the knight's owned weapons to choose between the two victory cutscenes.
    /// </summary>
    public int weaponAwardedIndex = 1;

    private GameObject root;
    private GameObject knight;
    private MelteLor.StateMachine stateMachine;
    private MelteLor.Moveset moveset;
    private Animator animator;
    private Transform leftBound;
    private Transform rightBound;
    private Transform topBound;
    private Transform bottomBound;
    private Transform returnPoint;

    private float shootCooldownCounter = 0f;
    /// <summary>
    /// Hold either the ground or the air values, set by OnRunning and OnJumping, so slash and
    /// prepareSlash behave differently on the ground and in the air.
    /// </summary>
    private float slashCooldown = 0f;
    private float slashPrepareTime = 0f;
    private float slashCooldownCounter = 0f;
    private float slashPrepareTimeCounter = 0f;

    /// <summary>
    /// Seconds until the current target (a bound, the top, the bottom or ReturnPoint) is reached,
    /// computed as distance divided by speed.
    /// </summary>
    private float timeToDestination;
    private Vector2 velocity;
    private Vector2 accel;
    private float timeToBurrowCounter;
    private float timeToJumpCounter;

    private bool defeated = false;
    /// <summary>
    /// Armed while the claw counterattack can fire; OnScorpionBodyHazard clears it and
    /// OnPoisonSkinAnimationEnd arms it again.
    /// </summary>
    private bool poisonSkin = true;

    /// <summary>
    /// These strings must match the Animator's parameter names exactly.
    /// </summary>
    private static class AnimationTrigger
    {
        public const string RELEASE_CIVILIAN = "ReleaseCivilian";

        public const string WALK = "Walk";
        public const string SHOOT = "Shoot";

        public const string REACH_GROUND = "ReachGround";
        public const string REACH_TOP = "ReachTop";

        public const string BURY_MOVEMENT = "BuryMovement";

        public const string ATTACK_SWORD = "AttackSword";

        public const string DEFEATED = "Defeated";
    }

    private static class Move
    {
        public const string SLASH = "Slash";
        public const string PREPARE_SLASH = "PrepareSlash";
        public const string SHOOT = "Shoot";
        public const string RUN = "Run";
        public const string FOLLOW = "Follow";
        public const string JUMP = "Jump";
        public const string RETURN = "Return";
    }

    private static class State
    {
        public const string TALKING = "Moving";
        public const string RUNNING = "Running";
        public const string HIDING = "Hiding";
        public const string JUMPING = "Jumping";
        public const string DYING = "Dying";
    }

    // Use this for initialization
    void Start()
    {
        // Projectiles are parented under Root, and cutscene and blink messages are broadcast
        // through it.
        this.root = GameObject.Find("Root");
        this.knight = GryphonKnight.GryphonKnight.instance.gameObject;
        this.bossGUI.SendMessage("BCBossHPUpdate", this.GetComponent<Enemy.Enemy>().HP, SendMessageOptions.DontRequireReceiver);

        if(Application.loadedLevelName == "FinalStage")
        {
            this.bossGUI.SendMessage("BCShowBossGUI", SendMessageOptions.DontRequireReceiver);
        }

        this.stateMachine = this.GetComponent<MelteLor.StateMachine>();
        this.moveset = this.GetComponent<MelteLor.Moveset>();
        this.animator = this.GetComponent<Animator>();

        // Bounds and ReturnPoint are looked up as siblings under the parent; if one is missing,
        // the first method that reads it throws.
        this.leftBound = this.transform.parent.Find("LeftBound");
        this.rightBound = this.transform.parent.Find("RightBound");
        this.topBound = this.transform.parent.Find("TopBound");
        this.bottomBound = this.transform.parent.Find("BottomBound");
        this.returnPoint = this.transform.parent.Find("ReturnPoint");
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void startFight()
    {
        // OnDeath reads this flag to add this boss to the Crossbuster collection.
        MelteLor.GameState.SetBool("fightingWithCrossbuster", true);
        this.stateMachine.switchState(State.RUNNING);
    }

    private void OnTalking()
    {
    }

    private void OnRunning()
    {
        this.moveset.clearMoveset();
        this.moveset.activateMove(Move.PREPARE_SLASH);
        this.moveset.activateMove(Move.RUN);
        this.moveset.activateMove(Move.SHOOT);

        this.animator.SetBool(AnimationTrigger.WALK, true);

        this.timeToBurrowCounter = this.timeToBurrow;
        this.shootCooldownCounter = this.shootCooldown;
        // The chained assignment starts both the cooldown and its counter at the ground value.
        this.slashCooldown = this.slashCooldownCounter = this.slashGroundCooldown;
        this.slashPrepareTime = this.slashGroundPrepareTime;

        this.setRunVelocity();
    }

    private void OnHiding()
    {
        this.moveset.clearMoveset();

        this.animator.SetBool(AnimationTrigger.BURY_MOVEMENT, true);
        this.animator.SetBool(AnimationTrigger.WALK, false);

        this.timeToJumpCounter = this.timeToJump;
    }

    private void OnJumping()
    {
        this.moveset.clearMoveset();
        this.animator.SetBool(AnimationTrigger.BURY_MOVEMENT, false);

        this.slashCooldown = this.slashCooldownCounter = this.slashAirCooldown;
        this.slashPrepareTime = this.slashAirPrepareTime;

        this.velocity = new Vector2(0, this.jumpSpeed);
        // Example: jumpSpeed 10 and the top bound 5 units above gives 0.5 s to reach it.
        this.timeToDestination = Mathf.Abs((this.topBound.position.y - this.transform.position.y) / this.velocity.y);
    }

    private void OnDying()
    {
        this.moveset.clearMoveset();

        this.animator.SetBool(AnimationTrigger.WALK, false);
    }

    /// <summary>
    /// Moves along velocity; when a bound is reached, it slashes and turns toward the other bound.
    /// The burrow timer takes priority over reaching a bound.
    /// </summary>
    public void run()
    {
        this.transform.Translate(this.velocity * Time.deltaTime);

        this.timeToDestination -= Time.deltaTime;
        this.timeToBurrowCounter -= Time.deltaTime;
        if(this.timeToBurrowCounter <= 0)
        {
            if(this.slashPrepareTimeCounter > 0)
            {
                // A slash still being prepared postpones burrowing by its remaining time plus one
                // second; example: 0.3 s left adds 1.3 s.
                this.timeToBurrowCounter += (this.slashPrepareTimeCounter + 1);
            }
            else
            {
                this.stateMachine.switchState(State.HIDING);
            }
        }
        else if(this.timeToDestination <= 0)
        {
            this.slash();
            this.setRunVelocity();
        }

        // Checked after moving, so a defeated boss still takes one last step this frame.
        if(this.defeated)
        {
            this.stateMachine.switchState(State.DYING);
        }
    }

    /// <summary>
    /// Slides horizontally toward the knight at burrowSpeed; when both x positions are equal, the
    /// else branch moves it left.
    /// </summary>
    public void follow()
    {
        this.timeToJumpCounter -= Time.deltaTime;

        if(this.knight.transform.position.x > this.transform.position.x)
        {
            this.transform.Translate(new Vector2(this.burrowSpeed * Time.deltaTime, 0));
        }
        else
        {
            this.transform.Translate(new Vector2(-this.burrowSpeed * Time.deltaTime, 0));
        }

        if(this.timeToJumpCounter <= 0)
        {
            this.stateMachine.switchState(State.JUMPING);
        }
    }

    public void prepareSlash()
    {
        this.slashPrepareTimeCounter -= Time.deltaTime;

        // The AttackSword check means the cooldown restarts once per slash, not on every frame
        // after the counter runs out.
        if(this.slashPrepareTimeCounter <= 0 && this.animator.GetBool(AnimationTrigger.ATTACK_SWORD))
        {
            this.slashCooldownCounter = this.slashCooldown;
            this.animator.SetBool(AnimationTrigger.ATTACK_SWORD, false);
        }
    }

    /// <summary>
    /// The counter stays at or below zero while the knight is behind, so a shot fires as soon as
    /// the knight is in front. The projectile itself comes from OnShootAnimationEvent.
    /// </summary>
    public void shoot()
    {
        if(this.defeated)
            return;

        this.shootCooldownCounter -= Time.deltaTime;

        if(this.shootCooldownCounter <= 0 && this.isKnightInFront())
        {
            this.shootCooldownCounter = this.shootCooldown;
            this.animator.SetTrigger(AnimationTrigger.SHOOT);
        }
    }

    public void jump()
    {
        this.transform.Translate(this.velocity * Time.deltaTime);

        this.timeToDestination -= Time.deltaTime;
        this.slashCooldownCounter -= Time.deltaTime;

        // Rising ends when the top is reached or as soon as the boss is defeated, so defeat cuts
        // an ascent short.
        if((this.timeToDestination <= 0 && this.velocity.y > 0) || (this.defeated && this.velocity.y > 0))
        {
            this.velocity = new Vector2(0, -this.fallingSpeed);
            this.animator.SetTrigger(AnimationTrigger.REACH_TOP);
            // Example: fallingSpeed 8 and 4 units above the bottom bound gives 0.5 s.
            this.timeToDestination = Mathf.Abs((this.bottomBound.position.y - this.transform.position.y) / this.velocity.y);
        }
        else if(this.timeToDestination <= 0)
        {
            this.animator.SetTrigger(AnimationTrigger.REACH_GROUND);
            this.stateMachine.switchState(State.RUNNING);
        }
        else if(this.slashCooldownCounter <= 0 && !this.defeated)
        {
            this.lookToKnight();
            this.slash();
            this.slashCooldownCounter = this.slashCooldown;
        }
    }

    public void deathReturn()
    {
        // Velocity is updated before position, so the path only approximates the planned arc; the
        // snap below corrects the end point.
        this.velocity += this.accel * Time.deltaTime;

        this.transform.Translate(this.velocity * Time.deltaTime);

        this.timeToDestination -= Time.deltaTime;

        if(this.timeToDestination <= 0)
        {
            this.animator.SetTrigger(AnimationTrigger.REACH_GROUND);

            this.transform.position = this.returnPoint.transform.position;

            // Clearing the moveset stops further return steps once ReturnPoint is reached.
            this.moveset.clearMoveset();
        }
    }

    private void OnBuryMovementAnimation()
    {
        this.moveset.activateMove(Move.FOLLOW);
    }

    private void OnShootAnimationEvent()
    {
        // Spawns at the ScorpionProjectilePivot child with the boss's rotation; the direction
        // comes from the projectile's own scale.
        GameObject proj = (GameObject)GameObject.Instantiate(this.scorpionProjectile, this.transform.Find("ScorpionProjectilePivot").position, this.transform.rotation);

        proj.transform.parent = this.root.transform;
    }

    private void OnSlash()
    {
        GameObject swordProj = (GameObject)GameObject.Instantiate(this.swordProjectile, this.transform.Find("SwordProjectilePivot").position, this.transform.rotation);

        // Copies the facing sign so the sword projectile points the same way as the boss.
        swordProj.transform.localScale = this.transform.localScale;
        swordProj.transform.parent = this.root.transform;
    }

    private void OnJumpAnimationEnd()
    {
        this.moveset.activateMove(Move.PREPARE_SLASH);
        this.moveset.activateMove(Move.JUMP);
    }

    private void OnDeathAnimationEnd()
    {
        this.moveset.activateMove(Move.RETURN);
        // A negative x scale faces +x, the same convention used by setRunVelocity and
        // isKnightInFront.
        this.transform.localScale = new Vector3(this.returnPoint.position.x > this.transform.position.x ? -1 : 1, 1, 1);

        this.accel = new Vector2(0, -returnGravity);
        // Solves displacement = v·T + a·T²/2 for v on each axis. Example: T = 1, returnGravity 10
        // and equal heights gives vy = 5, rising and then landing level.
        this.velocity = new Vector2((this.returnPoint.position.x - this.transform.position.x) / returnDuration,
                                    -((this.accel.y * (returnDuration * returnDuration) / 2 - (this.returnPoint.position.y - this.transform.position.y)) / returnDuration));
        this.timeToDestination = this.returnDuration;
    }

    private void OnAloneReachGroundAnimationEnd()
    {
        this.lookToKnight();
    }

    private void OnDeathAnimation()
    {
        // A small z offset keeps the decoy from sharing the boss's exact depth.
        GameObject decoy = (GameObject)GameObject.Instantiate(this.scorpionDecoy, this.transform.position + new Vector3(0, 0, 0.01f), this.transform.rotation);

        decoy.transform.localScale = this.transform.localScale;
    }

    private void lookToKnight()
    {
        // Flips the x scale only when the knight is behind; the y and z scale are kept.
        this.transform.localScale = new Vector3(this.isKnightInFront() ? this.transform.localScale.x : -this.transform.localScale.x, this.transform.localScale.y, this.transform.localScale.z);
    }

    /// <summary>
    /// Starts the sword animation and the prepare countdown; prepareSlash ends the animation once
    /// the countdown reaches zero.
    /// </summary>
    private void slash()
    {
        if(this.defeated)
            return;

        this.animator.SetBool(AnimationTrigger.ATTACK_SWORD, true);
        this.slashPrepareTimeCounter = this.slashPrepareTime;
    }

    private void setRunVelocity()
    {
        if(this.defeated)
            return;

        // Picks the farther bound by full distance, but the travel time uses only the x distance.
        // Example: bounds at x 0 and 10, boss at x 2 and runSpeed 4 gives a move right lasting 8 /
        // 4 = 2 s.
        float distToLeft = (this.leftBound.position - this.transform.position).magnitude;
        float distToRight = (this.rightBound.position - this.transform.position).magnitude;
        this.velocity = new Vector2((distToLeft < distToRight ? this.runSpeed : -this.runSpeed), 0);
        this.transform.localScale = new Vector3(distToLeft < distToRight ? -1 : 1, 1, 1);
        this.timeToDestination = Mathf.Abs((this.velocity.x < 0 ? (this.leftBound.position.x - this.transform.position.x) : (this.rightBound.position.x - this.transform.position.x)) / this.velocity.x);
    }

    private bool isKnightInFront()
    {
        // False when both x positions are equal.
        return ((this.knight.transform.position.x > this.transform.position.x && this.transform.localScale.x < 0)
            || (this.knight.transform.position.x < this.transform.position.x && this.transform.localScale.x > 0));
    }

    private void OnDeath()
    {
        this.defeated = true;
        // Doubling the speed and halving the time finishes the current move at the same target
        // twice as fast.
        this.velocity *= 2;
        this.timeToDestination /= 2;
        if (!GryphonKnight.GryphonKnight.instance.weaponInventory.ownedItems.Contains(this.weaponAwardedIndex))
        {
            this.root.BroadcastMessage("startCutscene", "ArabicKnight02WeaponPrize");
        }
        else
        {
            this.root.BroadcastMessage("startCutscene", "ArabicKnight02WeaponOwned");
        }
        this.GetComponent<Animator>().SetTrigger(AnimationTrigger.DEFEATED);
        this.root.BroadcastMessage("OnBlink", new object[] { 0.0f, 0.2f, 0.4f, 0.5f });
        // Slows global time to 30% for the defeat sequence.
        Time.timeScale = 0.3f;
        this.root.BroadcastMessage("OnBCZafiraDefeated", SendMessageOptions.DontRequireReceiver);

        if(Application.loadedLevelName != "FinalStage")
        {
            MelteLor.Achievement.unlockAchievement(AchievementConstants.AC_DESERT_STAGE_PART_2);

            // The no-hit achievement also needs a difficulty above zero.
            if(!MelteLor.GameState.GetBool("IsHit") && MelteLor.GameState.GetInt("CurrentDifficulty") > 0)
            {
                MelteLor.Achievement.unlockAchievement(AchievementConstants.AC_NO_HIT_ON_DESERT_STAGE_PART_2);
            }
        }
        // Cleared for the next fight, whether or not an achievement was given.
        MelteLor.GameState.SetBool("IsHit", false);

        if(MelteLor.GameState.GetBool("fightingWithCrossbuster"))
        {
            MelteLor.Achievement.addToCollection(AchievementConstants.ST_KILL_ALL_BOSSES_WITH_CROSSBUSTER, "Zafira");
        }
    }

    private void OnHit()
    {
        this.bossGUI.SendMessage("BCBossHPUpdate", this.GetComponent<Enemy.Enemy>().HP, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// The claw attack fires only while poisonSkin is armed, so overlapping hazards trigger it once
    /// per animation.
    /// </summary>
    public void OnScorpionBodyHazard(Collider2D other)
    {
        if (this.poisonSkin)
        {
            this.GetComponent<Animator>().SetTrigger("ClawAttack");
            this.poisonSkin = false;
        }
    }

    private void OnPoisonSkinAnimationEnd()
    {
        this.poisonSkin = true;
    }
}
