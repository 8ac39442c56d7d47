/*
 * Runs a boss fight whose phases come from a StateMachine. The state callbacks (OnHoveringLeft,
 * OnFlyingUp, OnCircling and so on) each set a movement: currentSpeed is an offset divided by a
 * duration, and timeToDestination is that duration. hover() then moves the boss and sends
 * ReachDestination back when the time is spent. In the circling phase the boss and spawned mirror
 * images orbit and shoot. NumberOfImages counts the images down as they die. In the puzzle phase a
 * pattern and a lightning barrier are spawned, and the boss flies down once the barrier ends.
 */
using GryphonKnight;
using MelteLor;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Enemy
{
    public class EugeniaFrischengust : MonoBehaviour
    {
        // Cloneblender
        public GameObject mirrorImage;
        /// <summary>
        /// One round's look and attack. After shuffleColor, the boss and every mirror image in that
        /// round use only entry 0.
        /// </summary>
        [Serializable]
        public class CloneColor
        {
            public Color color;
            public GameObject projectile;
            public float ROF;
        }
        public List<CloneColor> cloneColors;
        public float timeToFlyUp;
        public float timeToFlyDown;
        public float timeToStartCircling;
        public float circlingSpeed;
        public float circlingTimeLimit;


        // Staff mechanics
        public float timeCrossScreen;
        public GameObject lightningBarrier;
        public List<GameObject> puzzlePatterns;
        /// <summary>
        /// The first puzzle always uses puzzlePatterns[0]. That entry is then removed, so it never
        /// comes up again.
        /// </summary>
        private bool firstPuzzle = true;
        public float hoverAttackRate;
        public GameObject hoverAttackProjectile;
        public int hoverAttackQuantity = 4;

        // GUI and Extras
        public GameObject bossGUI;
        public int weaponAwardedIndex = 3;
        public bool shadow;
        GameObject root;
        /// <summary>
        /// Lets PoisonSkin play only once at a time, until OnPoisonSkinAnimationEnd re-arms it.
        /// </summary>
        bool poisonSkin = true;


        // State machine
        StateMachine stateMachine;
        Moveset moveset;

        // Animator
        Animator anim;

        // Internal variables
        Vector2 currentSpeed;
        Transform upPoint;
        Transform downPoint;
        Transform rightUpPoint;
        Transform leftUpPoint;
        float timeToDestination;
        float hoverAttackCounter;
        Transform hoverAttackPatterns;
        Transform puzzlePatternsPoint;
        Transform lightiningBarrierPoint;
        /// <summary>
        /// Targets for the circling phase. Entry 0 goes to the boss and the rest go to the mirror
        /// images.
        /// </summary>
        List<Transform> clonePositions;
        int lastPuzzleIndex;

        void Start()
        {
            this.root = GameObject.Find("Root");
            this.stateMachine = GetComponent<StateMachine>();
            this.moveset = GetComponent<Moveset>();
            this.anim = GetComponent<Animator>();

            this.upPoint = transform.parent.Find("UpPoint");
            this.rightUpPoint = transform.parent.Find("RightUpPoint");
            this.leftUpPoint = transform.parent.Find("LeftUpPoint");
            this.downPoint = transform.parent.Find("DownPoint");

            this.hoverAttackPatterns = transform.parent.Find("HoverAttackPatterns");
            this.lightiningBarrierPoint = transform.parent.Find("LightiningBarrierPoint");
            this.puzzlePatternsPoint = transform.parent.Find("PuzzlePatternsPoint");

            // GetComponentsInChildren puts the ClonePositions object's own Transform first.
            // Removing index 0 leaves only its children.
            this.clonePositions = new List<Transform>(transform.parent.Find("ClonePositions").GetComponentsInChildren<Transform>());
            this.clonePositions.RemoveAt(0);

            if (shadow)
            {
                this.anim.SetTrigger("Bestiary");
            }

            // Sends the starting HP so the GUI is correct before the first hit.
            bossGUI.SendMessage("BCBossHPUpdate", GetComponent<Enemy>().HP);

            // From here the boss GUI is only shown in the FinalStage level.
            if (UnityEngine.Application.loadedLevelName == "FinalStage")
            {
                bossGUI.SendMessage("BCShowBossGUI", SendMessageOptions.DontRequireReceiver);
            }
        }

        void OnTalking()
        {
        }

        /// <summary>
        /// Starts the HoverAttack move and flies to leftUpPoint in timeCrossScreen seconds. With no
        /// puzzle on screen it shoots at once rather than waiting for hoverAttack's countdown.
        /// </summary>
        void OnHoveringLeft()
        {
            moveset.activateMove("HoverAttack");
            Vector2 vectorToDestination = leftUpPoint.position - transform.position;
            this.currentSpeed = vectorToDestination / timeCrossScreen;
            this.timeToDestination = timeCrossScreen;

            if (puzzlePatternsPoint.childCount == 0)
            {
                this.anim.SetTrigger("HoverShoot");
            }

            // An x scale of 1 is used when heading left and -1 when heading right; other axes are
            // kept.
            transform.localScale = new Vector3(1, transform.localScale.y, transform.localScale.z);
        }

        void OnHoveringRight()
        {
            Vector2 vectorToDestination = rightUpPoint.position - transform.position;
            this.currentSpeed = vectorToDestination / timeCrossScreen;
            this.timeToDestination = timeCrossScreen;

            transform.localScale = new Vector3(-1, transform.localScale.y, transform.localScale.z);
        }

        /// <summary>
        /// Ends the circling phase. It turns off shooting and orbiting and empties the projectile
        /// list, so the next OnCircling adds exactly one projectile. It also resets the hover
        /// attack countdown.
        /// </summary>
        void OnFlyingUp()
        {
            GetComponent<ShootingEnemy>().enabled = false;
            GetComponent<CirclingEugenia>().enabled = false;
            GetComponent<ShootingEnemy>().projectiles.Clear();
            BroadcastMessage("OnChangeColor");

            Vector2 vectorToDestination = upPoint.position - transform.position;
            this.currentSpeed = vectorToDestination / timeToFlyUp;
            this.timeToDestination = timeToFlyUp;
            this.hoverAttackCounter = hoverAttackRate;
            moveset.activateMove("Hover");
        }

        /// <summary>
        /// Clearing the moveset before adding Hover drops HoverAttack, so no shots are fired on the
        /// way down.
        /// </summary>
        void OnFlyingDown()
        {
            moveset.clearMoveset();
            moveset.activateMove("Hover");
            Vector2 vectorToDestination = downPoint.position - transform.position;
            this.currentSpeed = vectorToDestination / timeToFlyDown;
            this.timeToDestination = timeToFlyDown;
        }

        /// <summary>
        /// Starts a circling round. The boss takes shuffled position 0 and color 0. One mirror
        /// image is spawned for each other position.
        /// </summary>
        void OnCircling()
        {
            moveset.clearMoveset();
            // Matches the number of images spawned in the loop below. For example, 5 positions
            // give 4 images, and OnImageDie lowers the count by one per death.
            stateMachine.setInteger("NumberOfImages", clonePositions.Count - 1);
            // Shuffling before reading index 0 changes both the round's color and the boss's orbit
            // point.
            shuffleColor();

            gameObject.BroadcastMessage("OnFixateColor", cloneColors[0].color);
            GetComponent<ShootingEnemy>().rateOfFire = cloneColors[0].ROF;
            GetComponent<ShootingEnemy>().projectiles.Add(cloneColors[0].projectile);
            GetComponent<CirclingEugenia>().destination = clonePositions[0].position - transform.position;
            GetComponent<CirclingEugenia>().timeToReach = timeToStartCircling;
            GetComponent<CirclingEugenia>().circlingSpeed = circlingSpeed;
            GetComponent<ShootingEnemy>().enabled = true;
            GetComponent<ShootingEnemy>().shootInTime(0);
            GetComponent<CirclingEugenia>().enabled = true;
            // Start has already run on the boss, so the new destination and timing need this
            // explicit call. Clones get it from their own Start.
            GetComponent<CirclingEugenia>().initialize();

            // Faces the player. A -1 x scale means looking right, which matches the scale
            // convention used for hovering.
            if (GryphonKnight.GryphonKnight.instance.transform.position.x > transform.position.x)
            {
                transform.localScale = new Vector3(-1, transform.localScale.y, transform.localScale.z);
                GetComponent<ShootingEnemy>().lookingRight = true;
            }
            else
            {
                transform.localScale = new Vector3(1, transform.localScale.y, transform.localScale.z);
                GetComponent<ShootingEnemy>().lookingRight = false;
            }

            for (int i = 1; i < clonePositions.Count; i++)
            {
                GameObject mirrorClone = Instantiate(mirrorImage, transform.position, transform.rotation) as GameObject;
                // Random.Range with ints leaves out the upper bound. With 3 colors the z offset is
                // -0.15, -0.1 or -0.05, so clones overlap in varied depth order.
                mirrorClone.transform.position += new Vector3(0f, 0f, UnityEngine.Random.Range(-cloneColors.Count, 0) * 0.05f);
                mirrorClone.transform.localScale = transform.localScale;
                mirrorClone.transform.parent = transform.parent;
                mirrorClone.transform.Find("Dracameleon").GetComponent<SpriteRenderer>().color = cloneColors[0].color;
                mirrorClone.transform.Find("Dracameleon/Wings").GetComponent<SpriteRenderer>().color = cloneColors[0].color;
                mirrorClone.GetComponent<ShootingEnemy>().projectiles.Add(cloneColors[0].projectile);
                mirrorClone.GetComponent<ShootingEnemy>().rateOfFire = cloneColors[0].ROF;
                // Spaces out the clones' first shots. With ROF 2 and 5 positions, clone 1 waits
                // 0.4 and clone 4 waits 1.6.
                mirrorClone.GetComponent<ShootingEnemy>().shootInTime(cloneColors[0].ROF / clonePositions.Count * i);
                mirrorClone.GetComponent<ShootingEnemy>().lookingRight = GetComponent<ShootingEnemy>().lookingRight;
                // The offset is taken from the boss's current position, because the clone is
                // spawned there.
                mirrorClone.GetComponent<CirclingEugenia>().destination = clonePositions[i].position - transform.position;
                mirrorClone.GetComponent<CirclingEugenia>().timeToReach = timeToStartCircling;
                mirrorClone.GetComponent<CirclingEugenia>().circlingSpeed = circlingSpeed;
                // Marks this as a mirror image. Only then does timeLimit kill it and its OnDeath
                // report OnImageDie.
                mirrorClone.GetComponent<CirclingEugenia>().mirrorImage = true;
                mirrorClone.GetComponent<CirclingEugenia>().timeLimit = circlingTimeLimit;
            }
        }

        void OnDying()
        {
        }

        /// <summary>
        /// Arrival is judged by elapsed time, not distance. ReachDestination fires on the first
        /// frame the timer reaches zero or below.
        /// </summary>
        public void hover()
        {
            transform.Translate(currentSpeed * Time.deltaTime);
            this.timeToDestination -= Time.deltaTime;

            if (timeToDestination <= 0.0f)
                stateMachine.setTrigger("ReachDestination");
        }

        /// <summary>
        /// Plays HoverShoot every hoverAttackRate seconds. The counter is first set in OnFlyingUp.
        /// </summary>
        public void hoverAttack()
        {
            this.hoverAttackCounter -= Time.deltaTime;

            if (hoverAttackCounter <= 0.0f)
            {
                this.anim.SetTrigger("HoverShoot");
                hoverAttackCounter = hoverAttackRate;
            }
        }

        void OnDeath()
        {
            // Makes the scene blink and slows game time to 0.3 of normal for the death sequence.
            root.BroadcastMessage("OnBlink", new object[] { 0.0f, 0.2f, 0.4f, 0.5f });
            Time.timeScale = 0.3f;

            // If a lightning barrier is present, its grandchild animator plays Solved, and the
            // barrier is destroyed two seconds later.
            if (lightiningBarrierPoint.childCount > 0)
            {
                lightiningBarrierPoint.GetChild(0).GetChild(0).GetComponent<Animator>().SetTrigger("Solved");
                Destroy(lightiningBarrierPoint.GetChild(0).gameObject, 2f);
            }

            if (puzzlePatternsPoint.childCount > 0)
                Destroy(puzzlePatternsPoint.GetChild(0).gameObject);

            // Chooses the cutscene by whether the player already owns the weapon at
            // weaponAwardedIndex.
            if (!GryphonKnight.GryphonKnight.instance.weaponInventory.ownedItems.Contains(weaponAwardedIndex))
                root.BroadcastMessage("startCutscene", "Sorceress02WeaponPrize");
            else
                root.BroadcastMessage("startCutscene", "Sorceress02WeaponOwned");

            // Sends OnDeath to every sibling under the same parent. Mirror images are parented
            // there in OnCircling, so they die too and send OnImageDie.
            foreach (Transform t in transform.parent)
            {
                if (t != transform)
                {
                    t.SendMessage("OnDeath", SendMessageOptions.DontRequireReceiver);
                }
            }

            moveset.clearMoveset();

            // Achievements unlock only outside FinalStage. The no-hit one also needs IsHit to be
            // false and a difficulty above 0. IsHit is then cleared for the next fight.
            if (UnityEngine.Application.loadedLevelName != "FinalStage")
            {
                Achievement.unlockAchievement(AchievementConstants.AC_MAGIC_STAGE_PART_2);

                if (!GameState.GetBool("IsHit") && GameState.GetInt("CurrentDifficulty") > 0)
                {
                    Achievement.unlockAchievement(AchievementConstants.AC_NO_HIT_ON_MAGIC_STAGE_PART_2);
                }
            }

            GameState.SetBool("IsHit", false);

            if (GameState.GetBool("fightingWithCrossbuster")) Achievement.addToCollection(AchievementConstants.ST_KILL_ALL_BOSSES_WITH_CROSSBUSTER, "Eugenia");
        }

        /// <summary>
        /// With no puzzle present and vertical speed rounding to 0.0 (for example -0.04), this sets
        /// up a puzzle and fires no volley.
        /// </summary>
        void OnHoverAttack()
        {
            if (puzzlePatternsPoint.childCount == 0 && Math.Round(currentSpeed.y, 1) == 0)
            {
                setPuzzle();
                return;
            }

            HashSet<int> myset = new HashSet<int>();

            // Draws distinct pattern indices by retrying duplicates. It needs at least
            // hoverAttackQuantity children under HoverAttackPatterns, or it cannot finish.
            for (int i = 0; i < hoverAttackQuantity; i++)
            {
                int number = UnityEngine.Random.Range(0, hoverAttackPatterns.transform.childCount);
                if (!myset.Add(number))
                    i--;
            }

            // Only the first projectile of a volley plays the explosion sound, so each volley
            // makes one sound.
            bool playSFX = true;
            foreach (int item in myset)
            {
                GameObject flowerProjectile = Instantiate(hoverAttackProjectile, transform.Find("HoverShotPivot").position + new Vector3(0f, 0f, -0.1f), transform.rotation) as GameObject;
                // Pattern targets are child objects named by their index, such as "0" or "1".
                flowerProjectile.GetComponent<EugeniaProjectile>().destination = hoverAttackPatterns.transform.Find(item.ToString()).position;
                flowerProjectile.transform.parent = root.transform;
                flowerProjectile.GetComponent<EugeniaProjectile>().playSFX = playSFX;
                playSFX = false;
            }

        }

        void startFight()
        {
            GameState.SetBool("fightingWithCrossbuster", true);
            this.anim.SetTrigger("TeleportIn");
            stateMachine.setTrigger("Start");
        }

        void OnImageDie()
        {
            stateMachine.addInteger("NumberOfImages", -1);
        }

        void OnLightiningBarrierEnded()
        {
            Destroy(lightiningBarrierPoint.GetChild(0).gameObject, 2f);
            Destroy(puzzlePatternsPoint.GetChild(0).gameObject);
            stateMachine.switchState("FlyingDown");
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject.tag == "Player" && poisonSkin)
            {
                GetComponent<Animator>().SetTrigger("PoisonSkin");
                poisonSkin = false;
            }
        }

        void OnPoisonSkinAnimationEnd()
        {
            poisonSkin = true;
        }

        void OnHit()
        {
            bossGUI.SendMessage("BCBossHPUpdate", GetComponent<Enemy>().HP);
        }

        private void shuffleColor()
        {
            System.Random r = new System.Random();
            int n = cloneColors.Count;
            while (n > 1)
            {
                n--;
                int k = r.Next(n + 1);
                CloneColor value = cloneColors[k];
                cloneColors[k] = cloneColors[n];
                cloneColors[n] = value;
            }

            n = clonePositions.Count;
            while (n > 1)
            {
                n--;
                int k = r.Next(n + 1);
                Transform value = clonePositions[k];
                clonePositions[k] = clonePositions[n];
                clonePositions[n] = value;
            }
        }

        /// <summary>
        /// Picks a puzzle, re-rolling until it differs from lastPuzzleIndex. That value stays 0
        /// after the first puzzle, so the second pick also skips index 0 of the shortened list. The
        /// loop needs at least two patterns left.
        /// </summary>
        void setPuzzle()
        {
            int index;
            if (firstPuzzle)
            {
                index = 0;
            }
            else
            {
                index = lastPuzzleIndex;
                while (index == lastPuzzleIndex)
                {
                    index = UnityEngine.Random.Range(0, puzzlePatterns.Count);
                }
            }

            // Both spawns are parented to their anchor points. Their childCount is what
            // OnHoverAttack, OnDeath and OnLightiningBarrierEnded check.
            Instantiate(puzzlePatterns[index], puzzlePatternsPoint.position, puzzlePatterns[index].transform.rotation).transform.parent = puzzlePatternsPoint;
            Instantiate(lightningBarrier, lightiningBarrierPoint.position, transform.rotation).transform.parent = lightiningBarrierPoint;

            if (firstPuzzle)
            {
                firstPuzzle = false;
                puzzlePatterns.RemoveAt(0);
            }
            else
            {
                lastPuzzleIndex = index;
            }
        }

        /// <summary>
        /// These constants hold the same strings that are written out directly above.
        /// </summary>
        public class StateParameters
        {
            public const String START = "Start";
            public const String REACH_DESTINATION = "ReachDestination";
            public const String NUMBER_OF_IMAGES = "NumberOfImages";
        }

        public class States
        {
            public const String FLYING_DOWN = "FlyingDown";
        }

        public class Moves
        {
            public const String HOVER = "Hover";
            public const String HOVER_ATTACK = "HoverAttack";
        }

        public class AnimatorParameters
        {
            public const string HOVER_SHOOT = "HoverShoot";

        }
    }
}
