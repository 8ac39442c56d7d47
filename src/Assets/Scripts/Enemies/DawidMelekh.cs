/*
 * Controls a boss through a StateMachine and a Moveset. Handlers named after states set up
 * animator flags, velocities and active moves. Per-frame moves (move, jumpWait, prepareAttack)
 * call switchState when they finish, and animation events drive shots, summons and revival. The
 * boss travels a graph of Destination points, running between points at the same height and
 * jumping on an arc otherwise. A countdown kept in the state machine's "maxConsecutiveMoves"
 * integer drops with each move and attack preparation. HP at zero leads to Dying, and OnDeath
 * plays a reward cutscene, notifies siblings and records achievements.
 */
using System.Collections.Generic;

using UnityEngine;

using MelteLor;

namespace Enemy
{
    public class DawidMelekh : MonoBehaviour
    {
        /// <summary>
        /// One node of the movement graph: a point and the points reachable from it. Every link
        /// must also be some destination's point, because links are looked up in destinationsMap.
        /// </summary>
        [System.Serializable]
        public class Destination
        {
            public Transform point;

            public List<Transform> links;
        }

        /// <summary>
        /// State names passed to switchState; each value has a matching On-prefixed handler in this
        /// class.
        /// </summary>
        private static class State
        {
            public const string MOVING = "Moving";
            public const string RUNNING = "Running";
            public const string THINKING = "Thinking";
            public const string JUMPING = "Jumping";
            public const string ATTACKING = "Attacking";
            public const string PREPARING_ATTACK = "PreparingAttack";
            public const string SUMMONING = "Summoning";
            public const string DYING = "Dying";

            public const string SURRENDERING = "Surrendering";
        }

        /// <summary>
        /// Animator parameter names. REACH_GROUND, SUMMON and DEFEATED are used as triggers; the
        /// others are set as bools.
        /// </summary>
        private static class AnimationTrigger
        {
            public const string RUN = "Run";
            public const string JUMP = "Jump";
            public const string HIGH_JUMP_POINT = "HighJumpPoint";
            public const string REACH_GROUND = "ReachGround";
            public const string SLING_ATTACK = "SlingAttack";
            public const string PREPARE_SLING = "PrepareSlingAttack";
            public const string SUMMON = "Summon";
            public const string DEFEATED = "Defeated";

            public const string SHOULD_REVIVE = "ShouldRevive";
        }

        /// <summary>
        /// Move names passed to Moveset.activateMove.
        /// </summary>
        private static class Move
        {
            public const string MOVE = "Move";
            public const string JUMP_WAIT = "JumpWait";

            public const string PREPARE_ATTACK = "PrepareAttack";
            public const string LOOk_TO_CENTER = "LookToCenter";
        }

        /// <summary>
        /// Keys of values kept in the StateMachine's integer and float storage.
        /// </summary>
        public static class StateParam
        {
            /// <summary>
            /// Holds the moves left in the current run. OnMoving and OnPreparingAttack subtract
            /// one, and OnThinking refills it once it drops below zero.
            /// </summary>
            public const string MAX_CONSECUTIVE_MOVES = "maxConsecutiveMoves";

            public const string PREPARE_ATTACK_DURATION = "prepareAttackDuration";
        }

        /// <summary>
        /// Looked up in the player's weapon inventory on death to choose which cutscene plays.
        /// </summary>
        public int weaponAwardedIndex = 5;

        public GameObject bossGUI;

        public List<GameObject> projectiles;
        public List<GameObject> spawners;

        public float speed;
        public float jumpDuration;
        public float jumpDelay;
        public float gravity;
        /// <summary>
        /// Inclusive bounds for the refill in OnThinking. The int Random.Range excludes its
        /// maximum, hence the +1 there.
        /// </summary>
        public int minConsecutiveMoves;
        public int maxConsecutiveMoves;
        /// <summary>
        /// Number of sling shots per attack. OnFinishedAttack moves on once attacksCounter reaches
        /// it.
        /// </summary>
        public int numberOfAttacks;
        /// <summary>
        /// Compared with Random.Range(0, 100), which yields 0 to 99 inclusive, using &lt;=. A value
        /// of 0 still summons 1 time in 100, and 99 or more always summons when a slot is free.
        /// </summary>
        public float chanceToSummon;
        public int numberOfSummons;

        public Transform startingDestinationPoint;

        /// <summary>
        /// Copied into destinationsMap in Start, keyed by each point.
        /// </summary>
        public List<Destination> destinations;

        public bool shouldRevive;

        // Start variables.
        private GameObject root;

        // State handling variables.
        private bool dead = false;
        private StateMachine stateMachine;
        private Moveset moveset;
        private Animator animator;

        // Move variables.
        private Destination currentDestination;
        private Vector2 velocity;
        private Vector2 accel;
        /// <summary>
        /// Seconds left in the current run or jump. move snaps to the destination when this reaches
        /// zero.
        /// </summary>
        private float timeToDestination;

        // Attack variables.
        private GameObject projectileModel;
        /// <summary>
        /// Pause after landing, counted down by jumpWait before Thinking.
        /// </summary>
        private float waitTime;
        private int attacksCounter;

        // Custom variables.
        private bool poisonSkin = true;
        private Dictionary<Transform, Destination> destinationsMap = new Dictionary<Transform, Destination>();
        /// <summary>
        /// Current summon per spawner slot, keyed by the world position of the spawner's
        /// SpawnPosition child. A null or "Junk"-tagged value counts as a free slot.
        /// </summary>
        private Dictionary<Vector2, GameObject> summonedCreatures = new Dictionary<Vector2, GameObject>();

        // Use this for initialization
        void Start()
        {
            root = GameObject.Find("Root");

            // Pushes the starting HP to the GUI; the GUI is explicitly shown only in FinalStage.
            bossGUI.SendMessage("BCBossHPUpdate", GetComponent<Enemy>().HP);
            if (Application.loadedLevelName == "FinalStage")
                bossGUI.SendMessage("BCShowBossGUI", SendMessageOptions.DontRequireReceiver);

            stateMachine = GetComponent<StateMachine>();
            moveset = GetComponent<Moveset>();
            animator = GetComponent<Animator>();

            projectileModel = projectiles[0];

            animator.SetBool(AnimationTrigger.SHOULD_REVIVE, shouldRevive);

            // A point listed twice keeps only the later Destination.
            foreach (Destination destination in destinations)
            {
                destinationsMap[destination.point] = destination;
            }

            // Dictionary indexing throws if startingDestinationPoint is not among the
            // destinations' points.
            currentDestination = destinationsMap[startingDestinationPoint];
        }

        void startFight()
        {
            GameState.SetBool("fightingWithCrossbuster", true);
            animator.SetTrigger("Mount");
            // Starts the counter at 0 rather than below zero, so OnThinking does not refill it on
            // this first pass.
            stateMachine.setInteger(StateParam.MAX_CONSECUTIVE_MOVES, 0);
            stateMachine.switchState(State.THINKING);
        }

        #region State "Actions"

        void OnWaiting()
        {
        }

        void OnThinking()
        {
            moveset.clearMoveset();
            animator.SetBool(AnimationTrigger.SLING_ATTACK, false);
            animator.SetBool(AnimationTrigger.PREPARE_SLING, false);
            animator.SetBool(AnimationTrigger.RUN, false);
            animator.SetBool(AnimationTrigger.JUMP, false);

            // A negative counter means the run of moves is spent. It is refilled and the method
            // returns before the HP check. Example: min 2 and max 4 give 2, 3 or 4. No refill
            // happens once dead.
            if (stateMachine.getInteger(StateParam.MAX_CONSECUTIVE_MOVES) < 0 && !dead)
            {
                stateMachine.setInteger(StateParam.MAX_CONSECUTIVE_MOVES, Random.Range(minConsecutiveMoves, maxConsecutiveMoves + 1));

                return;
            }

            // Otherwise, a boss at zero HP or below goes to Dying.
            if (GetComponent<Enemy>().HP <= 0)
            {
                stateMachine.switchState(State.DYING);
            }
        }

        void OnPreparingAttack()
        {
            moveset.clearMoveset();
            // Resets the shot count read by OnFinishedAttack and the preparation time that
            // prepareAttack accumulates.
            attacksCounter = 0;

            stateMachine.setFloat(StateParam.PREPARE_ATTACK_DURATION, 0);
            // Preparing an attack also uses up one from the move counter.
            stateMachine.addInteger(StateParam.MAX_CONSECUTIVE_MOVES, -1);

            animator.SetBool(AnimationTrigger.PREPARE_SLING, true);

            moveset.activateMove(Move.PREPARE_ATTACK);
            moveset.activateMove(Move.LOOk_TO_CENTER);
        }

        void OnAttacking()
        {
            moveset.clearMoveset();
            // A new projectile is picked on each Attacking entry, from any index 0 to Count-1. It
            // is picked before LOOk_TO_CENTER is activated, because lookToCenter reads this
            // projectile's startingPoint.
            projectileModel = projectiles[Random.Range(0, projectiles.Count)];

            moveset.activateMove(Move.LOOk_TO_CENTER);

            animator.SetBool(AnimationTrigger.SLING_ATTACK, true);
        }

        void OnMoving()
        {
            stateMachine.addInteger(StateParam.MAX_CONSECUTIVE_MOVES, -1);

            // Retries random links until one is not at the boss's exact position; a link at a
            // different position is needed for the loop to finish.
            do
            {
                currentDestination = destinationsMap[currentDestination.links[Random.Range(0, currentDestination.links.Count)]];
            }
            while (currentDestination.point.position == transform.position);

            // Any height difference means a jump; equal heights mean a straight run.
            if (currentDestination.point.position.y != transform.position.y)
            {
                stateMachine.switchState(State.JUMPING);
            }
            else
            {
                stateMachine.switchState(State.RUNNING);
            }
        }

        void OnRunning()
        {
            float destinationX = currentDestination.point.position.x;
            float currentX = transform.position.x;

            // Constant horizontal run, with zero acceleration so move keeps the velocity fixed.
            // Example: from x=2 to x=8 at speed 3 gives velocity (3, 0) and timeToDestination 2.
            velocity = currentX < destinationX ? new Vector2(speed, 0) : new Vector2(-speed, 0);
            accel = Vector2.zero;

            timeToDestination = Mathf.Abs(destinationX - currentX) / speed;

            // dir is the sign of the x distance. Positive scale faces left (lookToCenter sets 1
            // when the target is to the left), so when the scale's sign equals the travel sign,
            // the next line negates scale.x. Example: travelling right (dir 1) with scale 1 gives
            // a multiplier of -1.
            int dir = (int)((destinationX - currentX) / (Mathf.Abs(destinationX - currentX)));
            dir = (int)(transform.localScale.x / Mathf.Abs(transform.localScale.x)) != dir ? 1 : -1;
            transform.localScale = new Vector3(transform.localScale.x * dir, transform.localScale.y, transform.localScale.z);

            animator.SetBool(AnimationTrigger.RUN, true);
            moveset.activateMove(Move.MOVE);
        }

        void OnJumping()
        {
            // Both variables hold the x and y of the positions, not just x.
            Vector2 currentDestX = (Vector2)currentDestination.point.position;
            Vector2 currentX = transform.position;

            // A dead boss whose destination is its current position surrenders without jumping.
            // OnReviveAnimationEnd reaches this by aiming at the starting point.
            if (currentDestX == currentX && dead)
            {
                stateMachine.switchState(State.SURRENDERING);
                return;
            }

            int dir = (int)((currentDestX.x - currentX.x) / (Mathf.Abs(currentDestX.x - currentX.x)));
            dir = (int)(transform.localScale.x / Mathf.Abs(transform.localScale.x)) != dir ? 1 : -1;
            transform.localScale = new Vector3(transform.localScale.x * dir, transform.localScale.y, transform.localScale.z);
            
            //jumpPath, calculations: d = d' + (d_f-d')/2, (d_f - d')/2 = t
            accel = new Vector2(0, -gravity);

            // Constant-acceleration arc that lands on the target after jumpDuration: vx = dx/T and
            // vy = dy/T + gravity*T/2. Example: dy=2, T=1, gravity=10 gives vy=7, and after 1 s y
            // changes by 7 - 10/2 = 2. move updates velocity before each step, so the
            // frame-stepped path differs slightly, and the end snap corrects it.
            velocity = new Vector2(
                (currentDestX.x - currentX.x) / jumpDuration,
                -(accel.y * (jumpDuration * jumpDuration) / 2 - (currentDestX.y - currentX.y)) / jumpDuration
            );

            // MOVE is not activated here. OnJumpStartAnimationEnd activates it, so the arc starts
            // from that animation event.
            timeToDestination = jumpDuration;

            animator.SetBool(AnimationTrigger.JUMP, true);
            animator.SetBool(AnimationTrigger.HIGH_JUMP_POINT, false);
        }

        void OnSummoning()
        {
            animator.SetBool(AnimationTrigger.SLING_ATTACK, false);
            animator.SetBool(AnimationTrigger.PREPARE_SLING, false);
            animator.SetTrigger(AnimationTrigger.SUMMON);

            // Summons up to numberOfSummons creatures, stopping early once every slot holds a
            // live, non-Junk creature.
            for (int i = 0; i < numberOfSummons; i++)
            {
                if (isSummonFull())
                {
                    return;
                }

                GameObject spawner;

                // Retries random spawners until one whose slot is unused, null or Junk.
                do
                {
                    spawner = spawners[Random.Range(0, spawners.Count)];
                }
                while (summonedCreatures.ContainsKey(spawner.transform.Find("SpawnPosition").position) &&
                    summonedCreatures[spawner.transform.Find("SpawnPosition").position] != null && summonedCreatures[spawner.transform.Find("SpawnPosition").position].tag != "Junk");


                // The first object returned by the spawner's activate becomes that slot's
                // occupant.
                summonedCreatures[spawner.transform.Find("SpawnPosition").position] = spawner.GetComponent<Spawner>().activate()[0];
            }
        }

        void OnDying()
        {
            moveset.clearMoveset();
            animator.SetBool(AnimationTrigger.SLING_ATTACK, false);
            animator.SetBool(AnimationTrigger.PREPARE_SLING, false);
            animator.SetBool(AnimationTrigger.RUN, false);
            animator.SetBool(AnimationTrigger.JUMP, false);

            animator.SetTrigger(AnimationTrigger.DEFEATED);

            // dead changes later behaviour: OnThinking skips the refill, OnSlingAttack stops
            // firing, and move and OnJumping lead to Surrendering.
            dead = true;
        }

        void OnSurrendering()
        {
            moveset.clearMoveset();
            animator.SetBool(AnimationTrigger.SLING_ATTACK, false);
            animator.SetBool(AnimationTrigger.PREPARE_SLING, false);
            animator.SetBool(AnimationTrigger.RUN, false);
            animator.SetBool(AnimationTrigger.JUMP, false);

            // OnDeath resets projectileModel to the first projectile, so the surrender faces that
            // projectile's starting point.
            lookToCenter();
        }

        #endregion

        #region State Actions

        public void move()
        {    
            // Velocity is updated by acceleration before it moves this frame. Translate moves in
            // local space.
            velocity += accel * Time.deltaTime;
            transform.Translate(velocity * Time.deltaTime);
            timeToDestination -= Time.deltaTime;

            // A downward vertical velocity marks the falling half of a jump.
            if (velocity.y < 0)
            {
                animator.SetBool("HighJumpPoint", true);
            }

            // velocity.y is exactly zero during runs, so zero HP sends the boss to Dying mid-run
            // but not mid-jump.
            if (GetComponent<Enemy>().HP <= 0 && !dead && velocity.y == 0)
            {
                stateMachine.switchState(State.DYING);
            }

            // On arrival the position is snapped to the point. A nonzero vertical velocity means a
            // jump ended, so landing is played and JUMP_WAIT holds for jumpDelay; a run goes
            // straight to Thinking.
            if (timeToDestination <= 0 && !dead)
            {
                transform.position = new Vector3(currentDestination.point.position.x, currentDestination.point.position.y, transform.position.z);
                
                if (velocity.y != 0)
                {
                    //landing from the jump
                    animator.SetBool("HighJumpPoint", true);
                    animator.SetTrigger("ReachGround");
                    animator.SetBool("Run", false);
                    animator.SetBool("Jump", false);

                    waitTime = jumpDelay;
                    moveset.clearMoveset();
                    moveset.activateMove(Move.JUMP_WAIT);
                }
                else
                {
                    stateMachine.switchState(State.THINKING);
                }
            }
            else if (timeToDestination <= 0 )
            {
                // A dead boss arriving, as on the revival jump, lands and surrenders instead of
                // thinking.
                transform.position = new Vector3(currentDestination.point.position.x, currentDestination.point.position.y, transform.position.z);
                animator.SetTrigger(AnimationTrigger.REACH_GROUND);
                stateMachine.switchState(State.SURRENDERING);
            }
        }

        public void jumpWait()
        {
            waitTime -= Time.deltaTime;
            if (waitTime <= 0)
            {
                stateMachine.switchState(State.THINKING);
            }
        }

        public void prepareAttack()
        {
            // While HP is above zero, adds elapsed seconds to prepareAttackDuration, which
            // OnPreparingAttack reset to 0; otherwise the boss goes to Dying.
            if(GetComponent<Enemy>().HP > 0)
            {
                stateMachine.addFloat(StateParam.PREPARE_ATTACK_DURATION, Time.deltaTime);
                return;
            }
            stateMachine.switchState(State.DYING);
        }

        public void lookToCenter()
        {
            // Faces the projectile's named starting point under the parent: scale 1 if that point
            // is to the left, -1 otherwise. This sets the x scale's size to 1 as well.
            transform.localScale = new Vector3
                (
                    transform.parent.Find(projectileModel.GetComponent<DawidProjectile>().startingPoint).position.x < transform.position.x ? 1 : -1,
                    transform.localScale.y,
                    transform.localScale.z
                );
        }

        #endregion

        #region Animation Events

        void OnJumpStartAnimationEnd()
        {
            // Starts the arc prepared by OnJumping.
            moveset.activateMove(Move.MOVE);
        }

        void OnSlingAttack()
        {
            if (dead)
            {
                return;
            }
            // Spawns the current projectile at the ShotPivot child. It is given the parent
            // transform, where it looks up its startingPoint.
            GameObject projectile = (GameObject)Instantiate(projectileModel, transform.Find("ArmPivot/ShotPivot").position, transform.rotation);
            projectile.GetComponent<DawidProjectile>().setBossPivot(transform.parent);
            attacksCounter++;
        }

        void OnFinishedAttack()
        {
            // After enough shots with HP above zero, the boss summons if the roll passes and a
            // slot is free, and otherwise thinks. With fewer shots and HP above zero, no state
            // change happens here.
            if (attacksCounter >= numberOfAttacks && GetComponent<Enemy>().HP > 0)
            {
                if (Random.Range(0, 100) <= chanceToSummon && !isSummonFull())
                {
                    stateMachine.switchState(State.SUMMONING);
                }
                else
                {
                    stateMachine.switchState(State.THINKING);
                }
            }
            else if (GetComponent<Enemy>().HP <= 0)
            {
                stateMachine.switchState(State.DYING);
            }
        }

        void OnSummonAnimationEnd()
        {
            stateMachine.switchState(State.THINKING);
        }

        void OnReviveAnimationEnd()
        {
            // Aims the revival jump back at the starting point.
            currentDestination = destinationsMap[startingDestinationPoint];

            OnJumping();
        }

        void OnHit()
        {
            bossGUI.SendMessage("BCBossHPUpdate", GetComponent<Enemy>().HP);
        }

        void OnHeal()
        {
            bossGUI.SendMessage("BCBossHPUpdate", GetComponent<Enemy>().HP);
        }

        void OnDeath()
        {
            projectileModel = projectiles[0];

            // Slows all game time to 0.3 of normal speed.
            Time.timeScale = 0.3f;
            root.BroadcastMessage("OnBlink", new object[] { 0f, 0.2f, 0.4f, 0.5f });
            // The cutscene depends on whether the player already owns weaponAwardedIndex.
            if (!GryphonKnight.GryphonKnight.instance.weaponInventory.ownedItems.Contains(weaponAwardedIndex))
            {
                root.BroadcastMessage("startCutscene", "Hebrew02WeaponPrize");
            }
            else
            {
                root.BroadcastMessage("startCutscene", "Hebrew02WeaponOwned");
            }

            // Passes OnDeath to each other child of the parent; DontRequireReceiver lets children
            // without a handler ignore it.
            foreach (Transform child in transform.parent)
            {
                if (child != transform)
                {
                    child.SendMessage("OnDeath", SendMessageOptions.DontRequireReceiver);
                }
            }

            // Stage achievements are only granted outside FinalStage. The no-hit one also needs
            // IsHit false and a difficulty above 0.
            if (Application.loadedLevelName != "FinalStage")
            {
                Achievement.unlockAchievement(AchievementConstants.AC_TEMPLE_STAGE_PART_2);

                if (!GameState.GetBool("IsHit") && GameState.GetInt("CurrentDifficulty") > 0)
                {
                    Achievement.unlockAchievement(AchievementConstants.AC_NO_HIT_ON_TEMPLE_STAGE_PART_2);
                }
            }

            // Cleared after the no-hit check above has read it.
            GameState.SetBool("IsHit", false);

            // Set by startFight.
            if (GameState.GetBool("fightingWithCrossbuster"))
            {
                Achievement.addToCollection(AchievementConstants.ST_KILL_ALL_BOSSES_WITH_CROSSBUSTER, "Dawid");
            }
        }

        #endregion

        #region Custom Events
        private bool isSummonFull()
        {
            // Full only with at least as many entries as spawners and none of them null or Junk.
            // Example: 3 spawners and 3 entries, one destroyed (Unity's == treats it as null), is
            // not full.
            if (summonedCreatures.Count >= spawners.Count)
            {
                foreach (GameObject summon in summonedCreatures.Values)
                {
                    if(summon == null || summon.tag == "Junk")
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            // The first player contact triggers HeadBite. Further contacts are ignored until
            // OnPoisonSkinAnimationEnd sets poisonSkin again.
            if (other.gameObject.tag == "Player")
            {
                if (poisonSkin)
                {
                    GetComponent<Animator>().SetTrigger("HeadBite");
                    poisonSkin = false;
                    return;
                }
            }
        }

        void OnPoisonSkinAnimationEnd()
        {
            poisonSkin = true;
        }

        void OnMountAnimationFinish() {
            // Enables every 2D collider on this object once mounting finishes.
            Collider2D[] colliders = GetComponents<Collider2D>();
            for (int i = 0; i < colliders.Length; i++) {
                colliders[i].enabled = true;
            }
        }
        #endregion
    }
}
