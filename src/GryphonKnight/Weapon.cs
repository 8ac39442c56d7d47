/*
 * Runs one of the knight's weapons: it starts shots, spawns plain, partially charged or charged
 * projectiles, and keeps per-weapon statistics in GameState. Shoot and its charged variants
 * trigger the Shoot animation and close _canShoot. Methods reached by name, as animation events,
 * then call OnProjectileSpawn to create the projectile and OnShootAnimationEnd or
 * OnShootStatusChange to reopen shooting. Spawned projectiles are queued and moved under Root on
 * the next Update. The static stat helpers and setBestiaryStats keep string entries of the form
 * WeaponFound<index>:<value>, incrementing a matching entry or appending a new one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GryphonKnight
{
    public class Weapon : MonoBehaviour
    {
        // Platform-Dependent Developer Variables
        public bool SFXOnInstantiate = true;

        // Inspector Variables
        public GameObject projectile;
        public GameObject chargedProjectile;
        public GameObject partialChargedProjectile;
        public int WPConsume;
        public bool hasCharge;
        /// <summary>
        /// An empty name means no sound for that kind of shot.
        /// </summary>
        public string shotSFXName;
        public string shotPartiallyChargedSFXName;
        public string shotChargedSFXName;

        // Non-Editor Variables
        private GameObject root;
        private GameObject projectilePivot;

        // Shooting projectiles
        private bool stopBuffered = false;
        /// <summary>
        /// charged and partiallyCharged are set by the charged Shoot variants and cleared only at
        /// the end of OnProjectileSpawn, so they choose which prefab the next spawn uses.
        /// </summary>
        private bool charged = false;
        private bool partiallyCharged = false;
        private int currentItemLevel;

        // Weapon Behavior Variables
        private bool _canShoot = true;
        /// <summary>
        /// _isBerserk is toggled only through berserkModeOn and berserkModeOff, and it gates
        /// OnShootCrossbusterBerserk.
        /// </summary>
        private bool _isBerserk = false;
        private bool berserkCanShoot = true;
        /// <summary>
        /// Berserk spawns still owed before berserkCanShoot reopens; see OnShootCrossbusterBerserk.
        /// </summary>
        private int count = 0;

        /// <summary>
        /// Projectiles spawned since the last Update, waiting to be parented under Root.
        /// </summary>
        private Queue<GameObject> projectileBuffer = new Queue<GameObject>();

        public bool canShoot
        {
            get
            {
                return _canShoot;
            }
        }

        public bool isBerserk
        {
            get
            {
                return _isBerserk;
            }
        }

        /// <summary>
        /// Increments the kill count in the entry for weaponIndex, for example WeaponFound3:4
        /// becomes WeaponFound3:5, or appends WeaponFound3:1 when no entry exists. The trailing
        /// colon in the prefix keeps index 1 from matching an entry for index 12.
        /// </summary>
        public static void setKillsStats(int weaponIndex)
        {
            string[] currentKills = MelteLor.GameState.GetStringArray("WeaponKills");
            for (int i = 0; i < currentKills.Length; i++)
            {
                if (currentKills[i].StartsWith("WeaponFound" + weaponIndex + ":"))
                {
                    currentKills[i] = "WeaponFound" + weaponIndex + ":" + (int.Parse(currentKills[i].Split(':')[1]) + 1);

                    MelteLor.GameState.SetStringArray("WeaponKills", currentKills);

                    return;
                }
            }

            List<string> weaponKills = new List<string>(currentKills);
            weaponKills.Add("WeaponFound" + weaponIndex + ":1");
            MelteLor.GameState.SetStringArray("WeaponKills", weaponKills.ToArray());
        }

        /// <summary>
        /// Adds one hit for weaponIndex and recomputes its accuracy as hits over the shots recorded
        /// in WeaponShots, truncated to a whole percent. A weapon with no shots entry counts as 0
        /// shots.
        /// </summary>
        public static void setHitStats(int weaponIndex)
        {
            //Search for Shots fired
            string[] currentShots = MelteLor.GameState.GetStringArray("WeaponShots");
            int nofShots = 0;
            for (int i = 0; i < currentShots.Length; i++)
            {
                if (currentShots[i].StartsWith("WeaponFound" + weaponIndex + ":"))
                {
                    nofShots = int.Parse(currentShots[i].Split(':')[1]);
                    break;
                }
            }

            //Search for Hits
            string[] currentHits = MelteLor.GameState.GetStringArray("WeaponHits");
            string[] currentAccuracy = MelteLor.GameState.GetStringArray("WeaponsAccuracy");
            for (int i = 0; i < currentHits.Length; i++)
            {
                if (currentHits[i].StartsWith("WeaponFound" + weaponIndex + ":"))
                {
                    int hits;
                    // The assignment inside the expression keeps the new hit count for the
                    // accuracy formula below.
                    currentHits[i] = "WeaponFound" + weaponIndex + ":" + (hits = (int.Parse(currentHits[i].Split(':')[1]) + 1));

                    for (int j = 0; j < currentAccuracy.Length; j++)
                    {
                        if (currentAccuracy[j].StartsWith("WeaponFound" + weaponIndex + ":"))
                        {
                            // For example, 3 hits and 8 shots give 0.375, so the entry becomes
                            // WeaponFound3:37%. Only an existing accuracy entry is rewritten; none
                            // is added on this path.
                            currentAccuracy[j] = "WeaponFound" + weaponIndex + ":" + ((int)(((float)hits / (float)nofShots) * 100)) + "%";
                        }
                    }

                    MelteLor.GameState.SetStringArray("WeaponsAccuracy", currentAccuracy);
                    MelteLor.GameState.SetStringArray("WeaponHits", currentHits);
                    return;
                }
            }

            // On the first hit for this weapon, a hits entry of 1 and an accuracy of 1 over the
            // shot count are appended, so 4 shots give 25%.
            List<string> weaponHits = new List<string>(currentHits);
            List<string> weaponAccuracy = new List<string>(currentAccuracy);
            weaponHits.Add("WeaponFound" + weaponIndex + ":1");
            weaponAccuracy.Add("WeaponFound" + weaponIndex + ":" + (int)((1.0f / (float)nofShots) * 100) + "%");
            MelteLor.GameState.SetStringArray("WeaponHits", weaponHits.ToArray());
            MelteLor.GameState.SetStringArray("WeaponsAccuracy", weaponAccuracy.ToArray());
        }

        // Uses awake because it is processed before start, which alows GryphonKnight to obtais root and
        // the items deleting something it doesn't exists yet
        private void Awake()
        {
            root = GameObject.Find("Root");
        }

        /// <summary>
        /// Looks Root up again in case Awake found none. Also caches the ProjectilePivot child that
        /// OnProjectileSpawn uses for each projectile's position and rotation.
        /// </summary>
        private void Start()
        {
            if(root == null)
            {
                root = GameObject.Find("Root");
            }
            projectilePivot = transform.Find("ProjectilePivot").gameObject;
        }

        private void Update()
        {
            // Drains every queued projectile and skips ones already destroyed, which Unity's
            // overloaded null check reports as null.
            while (projectileBuffer.Count > 0)
            {
                GameObject bufferedProjectile = projectileBuffer.Dequeue();
                if (bufferedProjectile != null)
                {
                    bufferedProjectile.transform.parent = root.transform;
                }
            }
        }

        #region Shooting functionality
        /// <summary>
        /// Returns true and starts a shot only when shooting is open and no stop is buffered. A
        /// buffered stop swallows exactly one attempt: that call returns false and clears the
        /// buffer, so the next call can shoot. For any object whose name lacks Crossbuster, it
        /// calls addLostAchievement with AC_GAME_WITHOUT_UPGRADES.
        /// </summary>
        public bool Shoot()
        {
            // Checks if can shoot or if a buffered shooting stop call stopped the player from shooting
            if (_canShoot && !stopBuffered)
            {
                if(!gameObject.name.Contains("Crossbuster"))
                {
                    MelteLor.Achievement.addLostAchievement(AchievementConstants.AC_GAME_WITHOUT_UPGRADES);
                }

                // Starts animation
                transform.GetComponent<Animator>().SetTrigger("Shoot");

                // SIMULTANEOUS_SFX plays shoot sound at the same time the animation is set
                if (!SFXOnInstantiate)
                {
                    // With SFXOnInstantiate off, the sound plays here instead of in
                    // OnProjectileSpawn. Charged wins over partially charged, which wins over the
                    // plain shot.
                    if (charged && shotChargedSFXName != "")
                    {
                        root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound(shotChargedSFXName, GryphonKnight.instance.gameObject);
                    }
                    else if (partiallyCharged && shotPartiallyChargedSFXName != "")
                    {
                        root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound(shotPartiallyChargedSFXName, GryphonKnight.instance.gameObject);
                    }
                    else if (shotSFXName != "")
                    {
                        root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound(shotSFXName, GryphonKnight.instance.gameObject);
                    }
                }

                // Stays closed until OnShootAnimationEnd or OnShootStatusChange reopens it.
                _canShoot = false;
                return true;
            }
            stopBuffered = false;
            return false;
        }
        
        /// <summary>
        /// The flag is set before Shoot so the later OnProjectileSpawn picks the charged prefab.
        /// </summary>
        public bool ShootCharged()
        {
            if (_canShoot)
            {
                charged = true;
                return Shoot();
            }
            return false;
        }

        public bool ShootPartiallyCharged()
        {
            if (_canShoot)
            {
                partiallyCharged = true;
                return Shoot();
            }
            return false;
        }

        /// <summary>
        /// Makes the next Shoot call fail once, even if shooting is otherwise open.
        /// </summary>
        public void bufferStop()
        {
            stopBuffered = true;
        }
        #endregion

        #region OtherInteraction
        // States before death, death animation plays backwards
        public void turn()
        {
            transform.GetComponent<Animator>().SetTrigger("Turn");
        }

        // Plays death animation
        public void death()
        {
            transform.GetComponent<Animator>().SetTrigger("Death");
        }

        // Plays respawn animation
        public void revive()
        {
            transform.GetComponent<Animator>().SetTrigger("Revive");
        }

        // Event caller to the player behaviour
        private void OnShootStatusChange(bool canShootParameter)
        {
            _canShoot = canShootParameter;
        }

        // Event to spawn the projectile in the correct moment
        private void OnProjectileSpawn()
        {
            // count is nonzero only after a berserk extra spawn. Each spawn counts it down, and
            // reaching zero reopens berserk shooting.
            if (count > 0)
            {
                count--;
                if (count == 0)
                {
                    berserkCanShoot = true;
                }
            }

            // Every spawn, berserk extras included, adds one to this weapon's WeaponShots count.
            setBestiaryStats();
            GameObject tempProjectile;
            if (charged)
            {
                // Charged shots are also broadcast through Root as BCChargedShot, with the
                // projectile as the argument and no receiver required.
                tempProjectile = Instantiate(chargedProjectile, projectilePivot.transform.position, projectilePivot.transform.rotation);

                // Boss can have projectiles too, so announcing charged projectiles is a need
                root.BroadcastMessage("BCChargedShot", tempProjectile, SendMessageOptions.DontRequireReceiver);
                if (SFXOnInstantiate && shotChargedSFXName != "")
                {
                    // Plays sound after animation ends
                    root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound(shotChargedSFXName, GryphonKnight.instance.gameObject);
                }
            }
            else if (partiallyCharged)
            {
                tempProjectile = Instantiate(partialChargedProjectile, projectilePivot.transform.position, projectilePivot.transform.rotation);
                if (SFXOnInstantiate && shotPartiallyChargedSFXName != "")
                {
                    // Plays sound after animation ends
                    root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound(shotPartiallyChargedSFXName, GryphonKnight.instance.gameObject);
                }
            }
            else
            {
                tempProjectile = Instantiate(projectile, projectilePivot.transform.position, projectilePivot.transform.rotation);
                if (SFXOnInstantiate && shotSFXName != "")
                {
                    // Plays sound after animation ends
                    root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound(shotSFXName, GryphonKnight.instance.gameObject);
                }
            }

            // Parenting under Root is deferred to the next Update through this queue.
            projectileBuffer.Enqueue(tempProjectile);

            // Uses same layer as the weapon that shot it
            tempProjectile.layer = gameObject.layer;
            // GetComponentsInChildren includes the projectile's own transform, so the top object
            // is set again along with every descendant.
            Transform[] children = tempProjectile.GetComponentsInChildren<Transform>();
            foreach (Transform child in children)
            {
                child.gameObject.layer = gameObject.layer;
            }
            // Resets the possibility of an item shooting a charged or partially charged projectile when the attack
            // starts but ends later, using charged or partial charged animation
            charged = false;
            partiallyCharged = false;
        }

        // Event to call when the shooting animation ends
        private void OnShootAnimationEnd()
        {
            _canShoot = true;
        }

        // This event happens when the chracter sprite enters or exits invulnerability post-hit
        // Could also be used to make specific items go invisible in some boss level
        public void invulnerabilityPostHit()
        {
            GetComponent<Animator>().SetTrigger("Invulnerable");
        }

        //Changes boolean to allow charge shooting on this item
        public void turnChargeOn()
        {
            hasCharge = true;
        }

        // Bell end win animation so character can leave scene
        private void OnWinAnimationEnd()
        {
            GetComponent<Animator>().SetBool("Win", false);
        }

        public void berserkModeOn()
        {
            _isBerserk = true;
        }

        public void berserkModeOff()
        {
            _isBerserk = false;
        }

        /// <summary>
        /// Fires one extra projectile while berserk and then blocks more extras. count 2 becomes 1
        /// in this spawn and 0 in the next regular spawn, which sets berserkCanShoot back to true.
        /// </summary>
        private void OnShootCrossbusterBerserk()
        {
            if(_isBerserk && berserkCanShoot)
            {
                count = 2;
                berserkCanShoot = false;
                OnProjectileSpawn();
            }
        }

        /// <summary>
        /// Plays the teleport sound if either the weapon's own renderer or its AlternateCostume
        /// child's renderer is on screen.
        /// </summary>
        private void OnWeaponMaterializeSFX()
        {
            // If weapon is visible
            if (this.GetComponent<Renderer>().isVisible || transform.Find("AlternateCostume").GetComponent<Renderer>().isVisible)
            {
                root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("GiveWeaponTeleport", this.gameObject);
            }
        }

        /// <summary>
        /// Uses the same WeaponFound&lt;index&gt;:&lt;count&gt; scheme as setKillsStats, keyed by
        /// this object's Item index and applied to WeaponShots.
        /// </summary>
        private void setBestiaryStats()
        {
            string[] currentInteractions = MelteLor.GameState.GetStringArray("WeaponShots");
            for (int i = 0; i < currentInteractions.Length; i++)
            {
                if (currentInteractions[i].StartsWith("WeaponFound" + GetComponent<Item>().index + ":"))
                {
                    int tempInteraction = int.Parse(currentInteractions[i].Split(':')[1]);
                    tempInteraction++;
                    currentInteractions[i] = currentInteractions[i].Split(':')[0] + ":" + tempInteraction;
                    MelteLor.GameState.SetStringArray("WeaponShots", currentInteractions);
                    return;
                }
            }

            List<string> newEnemyInteractions = new List<string>(MelteLor.GameState.GetStringArray("WeaponShots"));
            newEnemyInteractions.Add("WeaponFound" + GetComponent<Item>().index + ":1");
            MelteLor.GameState.SetStringArray("WeaponShots", newEnemyInteractions.ToArray());
        }
        #endregion
    }
}
