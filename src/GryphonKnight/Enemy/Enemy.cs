/*
 * Tracks an enemy's health, hits, death and rewards, and keeps each awake enemy in a static set
 * shared by all instances. Awake destroys enemies not meant for the current difficulty and
 * registers them in the set, and getNearestEnemy searches that set for targets. takeDamage applies
 * bonus damage and lowers HP only while the enemy is visible, alive and not invulnerable. When HP
 * reaches zero, it records the kill in game state, broadcasts OnKill to the knight and runs
 * deathProcedure; die is the route to death without a hit. After death, non-boss enemies are
 * re-tagged Junk and destroyed once far from the knight.
 */
using System.Collections.Generic;
using MelteLor;
using MelteLor.FX;
using GryphonKnight;
using UnityEngine;

namespace Enemy
{
    public class Enemy : MonoBehaviour
    {
        // Difficulties the enemy appears in
        public List<int> difficulties = new List<int> { 0, 1, 2 };

        // HP of the enemy
        public int HP = 1;

        // Reward for killing it
        public int moneyValue = 1;

        // Color of the flash when hit
        public Color hitColor = new Color(1f, 0.17f, 0.17f, 0.5f);

        // Gives + gold from slayin's modifer?
        public bool paysOutsideCombo = false;

        // Hit flash only changes the color of the renderers
        public bool hitChangeColorOnly = false;

        //Boss
        public bool boss = false;

        // Position offset for the money and death FX
        public Vector3 offsetForMoneyFX = Vector3.zero;

        // Shows life bar on Divination
        public bool showLifeBar = true;

        // Position lifebar has in the Enemy
        public LifeBarPosition lifeBarPosition;

        // Offset of the life bar
        public Vector2 lifeBarOffset = Vector2.zero;

        // Name of the extra damge projectile
        public string extraDamageProjectileName = "";

        // Extra damage multiplier
        public float extraDamageMultiplier = 1.0f;

        // Death FX size
        public Vector3 deathFXScale = new Vector3(1.0f, 1.0f, 1.0f);

        // Enemy identifier
        public string id = "";

        // Not for Enemy achievements (spawned from other enemies)
        public bool notForEnemyAchievments = false;

        // FX for extra damage
        public GameObject extraDamageFX = null;

        // FX for death
        public GameObject deathFX = null;
        
        
        // Object is dead
        private bool dead = false;

        // Counter to timeout for off screen dead enemies
        private float counter = 0.1f;

        // Self explanatory
        private int maxHP;

        // Self explanatory
        private bool invulnerable;
        private bool collidersOff = false;

        // Life bar to be spawned
        private GameObject lifeBar;

        /// <summary>
        /// CheckDamagedByCoopSquire sets this on a positive hit from a source whose name lacks
        /// CoopProjectile, and OnEnable clears it. While it stays clear, a boss kill unlocks
        /// AC_DEFEAT_BOSS_COOP.
        /// </summary>
        private bool _damagedByOliver;

        /// <summary>
        /// The set is filled in Awake, and entries are removed from it only in die.
        /// </summary>
        private static readonly HashSet<Enemy> enemies = new HashSet<Enemy>();

        public bool isDead => this.dead;

        /// <summary>
        /// Returns the nearest enemy, or the second nearest, that meets all of these: it is on
        /// screen, it lies more than facingThreshold beyond position on the chosen side, it is not
        /// tagged Junk, and isHittable is true. Squared distances keep the same order. Example:
        /// candidates at squared distances 9, 4, 16 in that order give nearest 4 and second 9. With
        /// one candidate the second falls back to the first, and with none both are null.
        /// </summary>
        public static Enemy getNearestEnemy(Vector2 position, bool toTheRight, float facingThreshold, bool secondNearest)
        {
            Enemy nearestEnemy = null;
            Enemy nearestEnemy2 = null;
            float nearestDist = float.MaxValue; 
            float nearestDist2 = float.MaxValue;
            foreach (Enemy _enemy in enemies)
            {
                if(_enemy != null && _enemy.GetComponent<Renderer>().isVisible &&
                        ((toTheRight && _enemy.transform.position.x > position.x + facingThreshold)                     ||
                        (!toTheRight && _enemy.transform.position.x < position.x - facingThreshold))                    &&
                        _enemy.gameObject.tag != "Junk" && _enemy.isHittable()) 
                {
                    float dist = Mathf.Pow(_enemy.transform.position.x - position.x,2.0f) +
                                    Mathf.Pow(_enemy.transform.position.y - position.y,2.0f);
                    
                    if(nearestDist > dist) 
                    {
                        // On a new nearest, the old nearest drops to second place. For the first
                        // candidate both distances are still MaxValue, so this test fails and
                        // second stays empty until a farther candidate arrives.
                        if(nearestDist2 > nearestDist) 
                        {
                            nearestEnemy2 = nearestEnemy;
                            nearestDist2 = nearestDist;
                        }
                        nearestEnemy = _enemy;
                        nearestDist = dist;
                    }
                    else if(nearestDist2 > dist) 
                    {
                        nearestEnemy2 = _enemy;
                        nearestDist2 = dist;
                    }
                }
            }

            if(nearestEnemy2 == null) nearestEnemy2 = nearestEnemy;

            if (secondNearest)
                return nearestEnemy2;
            
            return nearestEnemy;
        }

        public static Enemy getNearestEnemy(Vector2 position, bool toTheRight, float facingThreshold)
        {
            return getNearestEnemy(position, toTheRight, facingThreshold, false);
        }

        /// <summary>
        /// A collider counts only if its own GameObject also has an Enemy component, so enabled
        /// colliders on plain child objects do not make the enemy hittable.
        /// </summary>
        public bool isHittable()
        {
            Collider2D[] collidersArray = this.GetComponentsInChildren<Collider2D>();
            foreach (Collider2D collider in collidersArray)
            {
                if(collider.enabled && collider.GetComponent<Enemy>() != null) 
                {
                    return true;
                }   
            }
            return false;
        }

        // Use this for initialization
        void Awake()
        {
            // An empty list is treated as appearing on all three difficulties.
            if (this.difficulties.Count == 0)
            {
                this.difficulties = new List<int> { 0, 1, 2};
            }

            if(!this.difficulties.Contains(GameState.GetInt("CurrentDifficulty"))) 
            {
                // Destroy takes effect at the end of the frame, so the rest of Awake still runs
                // and this enemy is still added to enemies.
                Destroy(this.gameObject);
            }

            // maxHP is the starting HP and serves as the life bar's full value.
            this.maxHP = this.HP;
            enemies.Add(this);
        }

        void Start() 
        {
            // An enemy that appears while a DivinationBar object exists in the scene gets its life
            // bar at once.
            if(GameObject.Find("DivinationBar") != null) this.OnDivinationPotion(GameObject.Find("DivinationBar"));
        }

        void OnEnable() 
        {
            this._damagedByOliver = false;
        }

        // Update is called once per frame
        void Update()
        {
            if (!this.dead || this.boss)
            {
                return;
            }

            // A dead enemy more than 15 units from the knight along x is destroyed; y is not
            // considered.
            if(this.dead && this.checkKnightDistance() > 15.0f) 
            {
                Destroy(this.gameObject);
            }

            // This 0.1-second countdown starts only after death. When it ends, the enemy is tagged
            // Junk, which getNearestEnemy skips, and its direct children lose their tags.
            if(this.counter >= 0.0f) 
            {
                this.counter -= Time.deltaTime;

                if(this.counter <= 0.0f) 
                {
                    this.gameObject.tag = "Junk";
                    foreach (Transform child in this.transform)
                    {
                        child.gameObject.tag = "Untagged";
                    }
                }
            }
        }

        private float checkKnightDistance() 
        {
            return Mathf.Abs(this.transform.position.x -  GryphonKnight.GryphonKnight.instance.transform.position.x);
        }

        // Called when the enemy is hit
        public void takeDamage(int damage, GameObject source)
        {
            // Bonus damage applies when extraDamageProjectileName is set, the source's name
            // contains it and the enemy is on screen. Example: damage 2 with multiplier 1.5
            // becomes 3. This block runs before the dead and invulnerable checks, so the shake, FX
            // and OnExtraDamageHit happen even when no HP is lost.
            if (this.extraDamageProjectileName != "" && source.name.Contains(this.extraDamageProjectileName)
                && GetComponent<Renderer>().isVisible)
            {
                damage = Mathf.RoundToInt(damage * this.extraDamageMultiplier);
                var cam = GameObject.Find("Root/GameCamera/3-MainCamera").GetComponent<MainCameraBahavior>();
                cam.shake(0.2f, Players.Both);

                if (this.extraDamageFX != null)
                {
                    GameObject.Instantiate(
                        this.extraDamageFX,
                        this.transform.position + this.offsetForMoneyFX - new Vector3(0, 0, 0.1f),
                        this.transform.rotation).transform.localScale = this.deathFXScale;
                }

                this.SendMessage("OnExtraDamageHit", SendMessageOptions.DontRequireReceiver);
            }

            // This gets the possibly boosted damage and runs before the hit is applied.
            this.CheckDamagedByCoopSquire(damage, source);

            if (!this.dead && GetComponent<Renderer>().isVisible && !this.invulnerable) // Can't hit enemies that are not on screen
            {
                // HP can go below zero; any landed hit that brings it to zero or less counts as
                // the kill.
                this.HP -= damage;
                this.SendMessage("OnHit", SendMessageOptions.DontRequireReceiver);

                if (!hitChangeColorOnly)
                {
                    TimedGlow.instance.glow(new List<Renderer>(this.GetComponentsInChildren<Renderer>()), this.hitColor, 0.1f);
                }
                else 
                {
                    // The extra true argument selects TimedGlow's color-only mode, following
                    // hitChangeColorOnly.
                    TimedGlow.instance.glow(new List<Renderer>(this.GetComponentsInChildren<Renderer>()), this.hitColor, 0.1f, true);
                }

                // Dead
                if (this.HP <= 0)
                {
                    // Achievement and Compendium records are kept only for enemies with an id.
                    if (this.id != "")
                    {
                        if(!this.notForEnemyAchievments) 
                        {
                            Achievement.addToCollection(AchievementConstants.ST_KILL_ALL_ENEMIES, this.id);
                        }
                        // Passing the list through a HashSet keeps each id once in the Compendium,
                        // though the stored order may change.
                        var compendium = new HashSet<string>(GameState.GetStringArray("Compendium"));
                        compendium.Add(this.id);
                        GameState.SetStringArray("Compendium", new List<string>(compendium).ToArray());

                    }

                    // Coop squire will have full compilation when hit by regular projectiles
                    bool isCoop = source.name.Contains("CoopProjectile");

                    // OnKill receives the FX position, money, paysOutsideCombo, a false flag and
                    // isCoop. die sends the same array without the last element.
                    object[] fxPosAndMoneyAndCombo = new object[] { this.transform.position + this.offsetForMoneyFX - new Vector3(0, 0, 0.1f), this.moneyValue, this.paysOutsideCombo, false, isCoop };
                    GryphonKnight.GryphonKnight.instance.BroadcastMessage("OnKill", fxPosAndMoneyAndCombo);
                    this.setBestiaryStats();
                    this.deathProcedure();

                    // This runs after deathProcedure; only bosses go on to any achievement checks
                    // there.
                    this.CheckCoopSquireKillAchievements();
                }

                // The bar is updated for every hit that lands, including the killing one.
                if (this.lifeBar != null)
                {
                    this.lifeBar.GetComponent<DivinationBar>().updateHP(this.HP, this.maxHP);
                }
            }
        }

        private void CheckDamagedByCoopSquire(int damage, GameObject damageSource)
        {
            // Only the first qualifying hit since OnEnable sets the flag, and zero or negative
            // damage never does.
            if (this._damagedByOliver || damage <= 0)
            {
                return;
            }

            // If damage came from "normal" projectile, don't consider
            if (damageSource.name.Contains("CoopProjectile"))
            {
                return;
            }

            this._damagedByOliver = true;
        }

        private void CheckCoopSquireKillAchievements()
        {
            if (!this.boss)
            {
                return;
            }

            // Air lord first to check "coop only" achievements
            if (GryphonKnight.GryphonKnight.instance.CoopEnabled 
                && this.id == "DragonBossBeaten")
            {
                Achievement.unlockAchievement(AchievementConstants.AC_FINISH_GAME_COOP);
            }

            // The coop finish-game unlock above does not depend on the flag; AC_DEFEAT_BOSS_COOP
            // needs the flag to be clear.
            if (this._damagedByOliver)
            {
                return;
            }

            Achievement.unlockAchievement(AchievementConstants.AC_DEFEAT_BOSS_COOP);
        }

        // Used when divination potion is used to update the life bar of enemies
        public void updateDivinationHP()
        {
            if(this.lifeBar != null)
            {
                this.lifeBar.GetComponent<DivinationBar>().updateHP(this.HP, this.maxHP);
            }
        }

        /// <summary>
        /// Chooses where OnDivinationPotion places the bar. TOP, BOTTOM, LEFT and RIGHT use half
        /// the renderer bounds, CENTER uses only lifeBarOffset, and PIVOT parents the bar to a
        /// child named DivinationPivot.
        /// </summary>
        public enum LifeBarPosition
        {
            TOP,
            CENTER,
            BOTTOM,
            LEFT,
            RIGHT,
            PIVOT
        }

        private void setBestiaryStats() 
        {
            // Entries have the form id:count, so Bat:3 becomes Bat:4 and is saved. An id with no
            // entry is appended as id:1.
            string[] killCounter = GameState.GetStringArray("EnemyKills");
            for(int i = 0; i < killCounter.Length; i++) 
            {
                if(killCounter[i].Split(':')[0] == this.id) 
                {
                    int currentCount = int.Parse(killCounter[i].Split(':')[1]);
                    currentCount++;
                    killCounter[i] = killCounter[i].Split(':')[0] + ":" + currentCount;
                    GameState.SetStringArray("EnemyKills", killCounter);
                    return;
                }
            }

            var kills = new List<string>(GameState.GetStringArray("EnemyKills"));
            kills.Add(this.id + ":1");
            GameState.SetStringArray("EnemyKills", kills.ToArray());
        }

        public void deathProcedure() 
        {
            // HP <= 0
            this.HP = 0;
            // OnDeath is sent before dead is set, so its receivers still see isDead as false.
            this.SendMessage("OnDeath", SendMessageOptions.DontRequireReceiver);

            // Destroy life bar
            if (this.lifeBar != null)
            {
                Destroy(this.lifeBar);
            }

            // Mark dead
            this.dead = true;

            // Spawn death fx
            if (this.deathFX != null)
            {
                GameObject.Instantiate(
                    this.deathFX, 
                    this.transform.position + this.offsetForMoneyFX - new Vector3(0,0,0.1f), 
                    this.transform.rotation).transform.localScale = this.deathFXScale;
            }

            // Only bosses lose their colliders here, while other enemies keep theirs.
            if(this.boss) 
            {
                this.turnCollidersOff();
            }

            if(this.GetComponent<Animator>() != null) 
            {
                this.GetComponent<Animator>().SetTrigger("Death");
            }
        }

        public void die(bool pays)
        {
            // A call on an enemy that is already dead does nothing.
            if (!this.dead)
            {
                // Unlike a killing hit in takeDamage, this path writes no Compendium, bestiary or
                // achievement data.
                if (pays)
                {
                    // Pays gold and burst
                    object[] fxPosAndMoney = new object[] { this.transform.position + this.offsetForMoneyFX - new Vector3(0,0,0.1f), this.moneyValue, this.paysOutsideCombo, false };
                    GryphonKnight.GryphonKnight.instance.BroadcastMessage("OnKill", fxPosAndMoney);
                }
                else if (this.GetComponent<ItemDropper>() != null) // Just stop dropping, doesn't pay
                {
                    this.GetComponent<ItemDropper>().stopDrop();
                }

                deathProcedure();
                enemies.Remove(this);
            }
        }

        public bool isInvulnerable() 
        {
            return this.invulnerable;
        }

        public void turnCollidersOff() 
        {
            foreach(Collider2D collider in this.GetComponentsInChildren<Collider2D>()) 
            {
                // Disabled colliders make isHittable false, so getNearestEnemy skips the enemy
                // until turnCollidersOn runs.
                collider.enabled = false;
            }
            foreach(Collider2D collider in this.GetComponents<Collider2D>()) 
            {
                collider.enabled = false;
            }
            
            this.collidersOff = true;
        }

        public void turnCollidersOn() 
        {
            foreach(Collider2D collider in this.GetComponentsInChildren<Collider2D>()) 
            {
                collider.enabled = true;
            }
            foreach(Collider2D collider in this.GetComponents<Collider2D>()) 
            {
                collider.enabled = true;
            }

            this.collidersOff = false;
        }

        public void startCutscene() 
        {
            // Bosses are left alone. A living enemy dies without paying and stops its item drops,
            // and an already dead one is destroyed at once.
            if(!this.boss)
            {
                if(!this.dead)
                {
                    this.die(false);
                }
                else
                {
                    Destroy(this.gameObject);
                }
            }
        }

        public void setInvulnerable(bool invul) 
        {
            this.invulnerable = invul;
        }

        private void BCPlayerDeath() 
        {
            this.turnCollidersOff();
        }

        void OnDivinationPotion(GameObject bar) 
        {
            // Dead enemies and enemies with showLifeBar off get no bar.
            if(!dead && this.showLifeBar) 
            {
                // The copy is parented to the enemy and keeps the template's name. Example: TOP
                // with a renderer 2 units tall gives a local position of (0, 1) plus
                // lifeBarOffset.
                this.lifeBar = Instantiate(bar, transform.position, transform.rotation);
                this.lifeBar.transform.parent = transform;
                this.lifeBar.name = bar.name;
                switch (this.lifeBarPosition)
                {
                    case LifeBarPosition.TOP:
                        this.lifeBar.transform.localPosition = new Vector2(0, GetComponent<Renderer>().bounds.size.y / 2.0f) + this.lifeBarOffset;
                        break;
                    case LifeBarPosition.BOTTOM:
                        this.lifeBar.transform.localPosition = new Vector2(0, -GetComponent<Renderer>().bounds.size.y / 2.0f) + this.lifeBarOffset;
                        break;
                    case LifeBarPosition.CENTER:
                        this.lifeBar.transform.localPosition = this.lifeBarOffset;
                        break;
                    case LifeBarPosition.LEFT:
                        this.lifeBar.transform.localPosition = new Vector2(-GetComponent<Renderer>().bounds.size.x / 2.0f, 0) + this.lifeBarOffset;
                        break;
                    case LifeBarPosition.RIGHT:
                        this.lifeBar.transform.localPosition = new Vector2(GetComponent<Renderer>().bounds.size.x / 2.0f, 0) + this.lifeBarOffset;
                        break;
                    case LifeBarPosition.PIVOT:
                        this.lifeBar.transform.parent = transform.Find("DivinationPivot");
                        this.lifeBar.transform.localPosition = Vector3.zero;
                        break;
                    default:
                        break;
                }
                this.lifeBar.GetComponent<DivinationBar>().updateHP(this.HP, this.maxHP);
            }
        }
    }
}
