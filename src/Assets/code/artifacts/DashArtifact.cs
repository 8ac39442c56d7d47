/*
 * Turns a quick double press of one direction into a dash of the knight, and tracks rune-use stats
 * and a no-damage dash achievement. The two axis handlers turn a stick push past a threshold into
 * one direction command, and each command method calls activate when it repeats the previous
 * direction within activationInterval. activate takes over the knight's velocity and input, and
 * Update counts the dash down, ends it on timeout or when the dashed axis stops moving, and starts
 * the cooldown. The projectiles seen by the trigger handlers and the knight's HP at dash start
 * decide the achievement.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using MelteLor;
namespace GryphonKnight
{
    public class DashArtifact : MonoBehaviour
    {
        public float activationInterval; //window in seconds of time between two commands for the command to activate once read
        /// <summary>
        /// An axis must pass this magnitude to count as a press, then fall below
        /// commandDeactivationThreshold before it can press again, so a value between the two (e.g.
        /// 0.7 after 0.95) neither fires nor rearms.
        /// </summary>
        public float commandThreshold = 0.9f;
        public float commandDeactivationThreshold = 0.5f;
        /// <summary>
        /// Length of a dash in seconds, counted down by dashCounter in Update.
        /// </summary>
        public float dashDuration;
        public float dashSpeed;
        /// <summary>
        /// Seconds after a dash ends before activate accepts another; cooldownCounter keeps falling
        /// below zero while idle, which is harmless because activate only checks &lt;= 0.
        /// </summary>
        public float cooldown;
        private bool waitingSecondPress;
        /// <summary>
        /// Holds Time.timeSinceLevelLoad at the last accepted press, not an elapsed time.
        /// </summary>
        private float timeSincePressed;
        /// <summary>
        /// The last pressed direction; isHittingBounds reads it as the dash direction.
        /// </summary>
        private Direction lastDirection;
        private float dashCounter;
        private float cooldownCounter;
        private bool dashing;
        private int currentItemLevel;
        /// <summary>
        /// Enemy and hazard projectiles currently inside this object's trigger, read when a dash
        /// starts to decide whether it counts as daring.
        /// </summary>
        private HashSet<GameObject> projectilesNearby = new HashSet<GameObject>();
        private bool activatedVertical = false;
        private bool activatedHorizontal = false;
        private GryphonKnight knight;
        private bool isDaringFeat = false;
        private bool isHitDuringDash = false;
        private int lifeAtStartOfDash;
        public enum Direction { UP, DOWN, LEFT, RIGHT };

        // Use this for initialization
        void Start()
        {
            knight = GryphonKnight.instance;
        }

        // Update is called once per frame
        void Update()
        {

            if (dashing)
            {
                // Any HP loss since activate marks the dash as hit, which withholds the
                // achievement when the dash ends.
                if (lifeAtStartOfDash > knight.HP)
                    isHitDuringDash = true;
                dashCounter -= Time.deltaTime;
                // Ends on timeout, or early once the knight's velocity along the dash axis has
                // dropped to zero, e.g. after running into a wall.
                if (dashCounter <= 0 || isHittingBounds())
                {
                    // Restarting the cooldown and restoring input here is what lets the knight
                    // move and dash again.
                    cooldownCounter = cooldown;
                    dashing = false;
                    knight.setVelocity(Vector2.zero);
                    knight.resumeInput();
                    knight.GetComponent<Animator>().SetInteger("Dash", 0);
                    
                    if (isDaringFeat && !isHitDuringDash)
                        Achievement.unlockAchievement(AchievementConstants.AC_DASH_AVOID_DAMAGE);

                    isDaringFeat = false;
                    isHitDuringDash = false;
                }
            }
            else
                cooldownCounter -= Time.deltaTime; // !dashing

        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag == "EnemyProjectile" || other.tag == "HazardProjectile")
            {
                projectilesNearby.Add(other.gameObject);
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (projectilesNearby.Contains(other.gameObject))
            {
                projectilesNearby.Remove(other.gameObject);
            }
        }

        public void activate(Direction d)
        {
            // A dash starts only when the knight isn't stunned, has input enabled and HP left, and
            // the cooldown has run out.
            if (!knight.stunned && knight.inputEnabled && cooldownCounter <= 0 && knight.HP > 0)
            {
                knight.stopInput();
                knight.setVelocity(Vector2.zero);
                // Dash values for the animator: 4 up, 2 down, 1 when dashing the way the knight
                // faces and 3 when dashing against it; Update resets it to 0.
                switch (d)
                {
                    case Direction.UP:
                        knight.setVelocity(new Vector2(0, dashSpeed));
                        knight.GetComponent<Animator>().SetInteger("Dash", 4);
                        break;
                    case Direction.DOWN:
                        knight.setVelocity(new Vector2(0, -dashSpeed));
                        knight.GetComponent<Animator>().SetInteger("Dash", 2);
                        break;
                    case Direction.LEFT:
                        knight.setVelocity(new Vector2(-dashSpeed, 0));
                        if (knight.playerFacingRight)
                            knight.GetComponent<Animator>().SetInteger("Dash", 3);
                        else
                            knight.GetComponent<Animator>().SetInteger("Dash", 1);
                        break;
                    case Direction.RIGHT:
                        knight.setVelocity(new Vector2(dashSpeed, 0));
                        if (knight.playerFacingRight)
                            knight.GetComponent<Animator>().SetInteger("Dash", 1);
                        else
                            knight.GetComponent<Animator>().SetInteger("Dash", 3);
                        break;
                }
                GameObject.Find("Root").transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("Rune_Dash", gameObject);
                knight.GetComponent<Animator>().SetTrigger("Dashing");
                dashCounter = dashDuration;

                //The amount of projectiles near the GryphonKnight are kept track of in order to correctly determine if the activation of the Rune of Dexterity is a 
                //feat of courage or not. If the number of nearby projectiles is greater than zero the GryphonKnight will trigger the achievement for dash avoid damage
                projectilesNearby.RemoveWhere(x => x == null || x.tag == "Junk");
                isDaringFeat = projectilesNearby.Count > 0;
                //Takes life at the start of dash in order to see if the player took any damage while dashing
                lifeAtStartOfDash = knight.HP;
                // Counts this activation in the saved rune stats.
                setBestiaryStats();
                dashing = true;
            }
        }

        /// <summary>
        /// Vertical dashes need item level 2 or more; the horizontal command methods have no level
        /// check. Example with activationInterval 0.3: UP at 10.0 s then UP at 10.2 s dashes up,
        /// while UP then DOWN only records DOWN.
        /// </summary>
        private void OnUpCommand()
        {
            if (!dashing && currentItemLevel > 1)
            {
                if (lastDirection == Direction.UP && Time.timeSinceLevelLoad - timeSincePressed < activationInterval)
                {
                    activate(Direction.UP);
                }
                // The timestamp and direction update on every accepted press, including the one
                // that dashes.
                timeSincePressed = Time.timeSinceLevelLoad;
                lastDirection = Direction.UP;
            }
        }

        private void OnDownCommand()
        {
            if (!dashing && currentItemLevel > 1)
            {
                if (lastDirection == Direction.DOWN && Time.timeSinceLevelLoad - timeSincePressed < activationInterval)
                {
                    activate(Direction.DOWN);
                }
                timeSincePressed = Time.timeSinceLevelLoad;
                lastDirection = Direction.DOWN;
            }
        }

        private void OnLeftCommand()
        {
            if (!dashing)
            {
                if (lastDirection == Direction.LEFT && Time.timeSinceLevelLoad - timeSincePressed < activationInterval)
                {
                    activate(Direction.LEFT);
                }
                timeSincePressed = Time.timeSinceLevelLoad;
                lastDirection = Direction.LEFT;
            }
        }

        private void OnRightCommand()
        {
            if (!dashing)
            {
                if (lastDirection == Direction.RIGHT && Time.timeSinceLevelLoad - timeSincePressed < activationInterval)
                {
                    activate(Direction.RIGHT);
                }
                timeSincePressed = Time.timeSinceLevelLoad;
                lastDirection = Direction.RIGHT;
            }
        }

        /// <summary>
        /// Only a crossing of commandThreshold sends a command; a held stick sends nothing more
        /// until it drops below commandDeactivationThreshold, so a double press needs the stick
        /// eased back in between.
        /// </summary>
        private void OnHorizontalAxisChange(float newHorizontalAxisValue)
        {
            if (Mathf.Abs(newHorizontalAxisValue) > commandThreshold && !activatedHorizontal)
            {
                activatedHorizontal = true;
                if (newHorizontalAxisValue > 0)
                    OnRightCommand();
                else
                    OnLeftCommand();
            }
            else if (Mathf.Abs(newHorizontalAxisValue) < commandDeactivationThreshold)
                activatedHorizontal = false;
        }

        private void OnVerticalAxisChange(float newVerticalAxisValue)
        {
            if (Mathf.Abs(newVerticalAxisValue) > commandThreshold && !activatedVertical)
            {
                activatedVertical = true;
                if (newVerticalAxisValue > 0)
                    OnUpCommand();
                else
                    OnDownCommand();
            }
            else if (Mathf.Abs(newVerticalAxisValue) < commandDeactivationThreshold)
                activatedVertical = false;
        }

        /// <summary>
        /// True when the velocity component on lastDirection's axis is exactly zero; the other axis
        /// is not checked.
        /// </summary>
        private bool isHittingBounds()
        {
            if (knight.velocity.y == 0 && (lastDirection == Direction.UP || lastDirection == Direction.DOWN))
                return true;
            if (knight.velocity.x == 0 && (lastDirection == Direction.LEFT || lastDirection == Direction.RIGHT))
                return true;
            return false;
        }

        /// <summary>
        /// Stops a dash and starts the cooldown, leaving velocity, input and the achievement flags
        /// as they are.
        /// </summary>
        private void startCutscene()
        {
            cooldownCounter = cooldown;
            dashing = false;
            knight.GetComponent<Animator>().SetInteger("Dash", 0);
        }

        public void setItemLevel(int itemLevel)
        {
            currentItemLevel = itemLevel;
        }

        /// <summary>
        /// Keeps a per-rune use count in the RuneActivation string array as name:count entries:
        /// 'ArtifactFound1:4' becomes 'ArtifactFound1:5', and if no entry contains ArtifactFound1
        /// then 'ArtifactFound1:1' is appended. Only the first matching entry changes, and a count
        /// that isn't an integer makes int.Parse throw.
        /// </summary>
        private void setBestiaryStats()
        {

            string[] items = GameState.GetStringArray("RuneActivation");

            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].Contains("ArtifactFound1"))
                {
                    int num = int.Parse(items[i].Split(':')[1]) + 1;
                    items[i] = items[i].Split(':')[0] + ":" + num;
                    GameState.SetStringArray("RuneActivation", items);
                    return;
                }
            }

            List<string> newItems = new List<string>(GameState.GetStringArray("RuneActivation"));
            newItems.Add("ArtifactFound1:1");
            GameState.SetStringArray("RuneActivation", newItems.ToArray());
        }
    }
}
