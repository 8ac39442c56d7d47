using MelteLor;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Enemy
{
    public class Kraken : MonoBehaviour
    {
        public GameObject tentacle;
        public GameObject bulletHive;               // Pivot to instantiate the bulletHive

        public float rateOfTentacle = 12.5f;        // Tentacle attack rate
        public int hitCountToCloseEye = 4;          // How many hits are necessary to close the eye

        public float timeToDecreaseEye = 2f;        // Time that it takes to decrease the hitCounter, since the player has stopped hitting the boss
        public float timeWithEyesClosed = 3f;       // Time that the eyes will remain closed, while the player is hitting it

        public int bulletHivesToSpawn = 1;           // number of bulletHives to be spawned each time 
        public float timeBetweenBulletHives = 0.2f; // Seconds between each bulletHive instantiated

        private float rateOfTentacleCounter;        // Timer to execute a tentacle attack action
        private float timeBetweenBulletHivesCounter;// Timer until the next bulletHive is released

        // Bullethive pivot
        private List<GameObject> bulletHivePivot = new List<GameObject>();
        private Dictionary<int, GameObject> bulletHivesPosition = new Dictionary<int, GameObject>();
        private GameObject tentaclePivotBack;
        private GameObject tentaclePivotFront;

        private bool activated;
        private GameObject root;

        private int lastThreshold;          // Last boss HP threshold, to check the HP 
        private Queue<GameObject> bulletHiveBuffer;
        private GameObject shotPivot;

        // Variables to the rage state, when KRAKEN get low on HP
        private int damageThreshold;        // Boss loss 1/4 HP if damage is higher than this threshold
        private bool deadlyThreshold;       // True if the damage is over the HP's threshold
        private int currentHitCount;    // How many hits the player has done, and hasn't stopped
        private float timeToDecreaseEyeCounter; // Counters
        private float timeWithEyesClosedCounter;
        private bool eyesClosed;            // Flag to allow player to shoot KRAKEN


        // Use this for initialization
        void Start()
        {
            damageThreshold = transform.Find("Kraken_Eyes").Find("Kraken_Eyeball").GetComponent<Enemy>().HP / 4;
            lastThreshold = transform.Find("Kraken_Eyes").Find("Kraken_Eyeball").GetComponent<Enemy>().HP;
            rateOfTentacleCounter = 0;
            root = GameObject.Find("Root");

            shotPivot = transform.Find("ShotPivot").gameObject;
            tentaclePivotBack = transform.Find("TentaclePivotBack").gameObject;
            tentaclePivotFront = transform.Find("TentaclePivotFront").gameObject;

            GetComponent<ShootingEnemy>().allowedToShoot(false);
            timeToDecreaseEyeCounter = timeToDecreaseEye;
            timeWithEyesClosedCounter = timeWithEyesClosed;

            for (int i = 0; i < 4; i++)
            {
                bulletHivePivot.Add(transform.Find("BulletHivePivot" + i).gameObject);
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (activated)
            {
                // Perform tentacle attack
                rateOfTentacleCounter -= Time.deltaTime;

                if (rateOfTentacleCounter <= 0)
                {
                    rateOfTentacleCounter = rateOfTentacle;

                    GameObject backTentacle = (GameObject)Instantiate(tentacle,
                        tentaclePivotBack.transform.position,
                        tentaclePivotBack.transform.rotation);
                    backTentacle.transform.parent = root.transform;

                    backTentacle.transform.localScale = tentaclePivotBack.transform.localScale;
                }

                if (eyesClosed)
                {
                    // Count the time that the eyes will maintein closed
                    timeWithEyesClosedCounter -= Time.deltaTime;

                    // Finished counting, reset to normal and fire a tentacle
                    if (timeWithEyesClosedCounter <= 0)
                    {
                        eyesClosed = false;
                        currentHitCount = 0;
                        transform.GetComponent<Animator>().SetBool("ClosedEyes", false);
                        GetComponent<ShootingEnemy>().allowedToShoot(true);

                        GameObject frontTentacle = (GameObject)Instantiate(tentacle,
                            tentaclePivotFront.transform.position,
                            tentaclePivotFront.transform.rotation);
                        frontTentacle.transform.parent = root.transform;

                        frontTentacle.transform.localScale = tentaclePivotFront.transform.localScale;

                        if (deadlyThreshold)
                        {
                            GetComponent<ShootingEnemy>().shootInTime(2f);
                            releaseBulletHive();
                        }
                        else
                        {
                            GetComponent<ShootingEnemy>().shootInTime(0);
                        }
                    }
                }
                else
                {
                    // Count the time that the hitCounter will tick down
                    timeToDecreaseEyeCounter -= Time.deltaTime;
                    // Finished counting, reset hitCounter
                    if (timeToDecreaseEyeCounter <= 0)
                    {
                        currentHitCount--;
                        if (currentHitCount < 0)
                        {
                            currentHitCount = 0;
                        }
                        timeToDecreaseEyeCounter = timeToDecreaseEye;
                    }
                }

                timeBetweenBulletHivesCounter -= Time.deltaTime;
                if (bulletHiveBuffer != null && bulletHiveBuffer.Count > 0 && timeBetweenBulletHivesCounter <= 0 && activated)
                {
                    bulletHiveBuffer.Dequeue().SetActive(true);
                    timeBetweenBulletHivesCounter = timeBetweenBulletHives;
                }
            }
        }

        // Allow boss fight to start
        void startFight()
        {
            activated = true;
            GetComponent<ShootingEnemy>().allowedToShoot(true);
            GetComponent<ShootingEnemy>().shootInTime(0);
        }

        void OnBCEnterKraken()
        {
            transform.GetComponent<Animator>().SetTrigger("Enter");
        }

        void OnDeath()
        {
            activated = false;
            transform.GetComponent<Animator>().SetTrigger("Death");
            GetComponent<ShootingEnemy>().allowedToShoot(false);
            GetComponent<Collider2D>().enabled = false;

            root.BroadcastMessage("OnBlink", new object[] { 0f, 0.2f, 0.4f, 0.5f });

            Time.timeScale = 0.3f;
            root.BroadcastMessage("OnBCKrakenDefeated", SendMessageOptions.DontRequireReceiver);
            root.BroadcastMessage("startCutscene", "Kraken02");

            Achievement.unlockAchievement(AchievementConstants.AC_SEA_STAGE_PART_1);

            // No hit if its in normal mode
            if (!GameState.GetBool("IsHit") && GameState.GetInt("CurrentDifficulty") > 0)
            {
                Achievement.unlockAchievement(AchievementConstants.AC_NO_HIT_ON_SEA_STAGE_PART_1);
            }
            GameState.SetBool("IsHit", false);
        }

        void OnHit()
        {
            currentHitCount++;

            if (currentHitCount >= hitCountToCloseEye)
            {
                closeEyes();
            }

            int hp = transform.Find("Kraken_Eyes").Find("Kraken_Eyeball").GetComponent<Enemy>().HP;

            if (hp < damageThreshold * 3 && lastThreshold > damageThreshold * 3)
            {
                closeEyes();
                lastThreshold = hp;
            }
            else if (hp < damageThreshold * 2 && lastThreshold > damageThreshold * 2)
            {
                closeEyes();
                deadlyThreshold = true;
                hitCountToCloseEye = Mathf.RoundToInt(hitCountToCloseEye / 2);
                transform.GetComponent<Animator>().SetTrigger("50HP");
                lastThreshold = hp;
            }
            else if (hp < damageThreshold && lastThreshold > damageThreshold)
            {
                closeEyes();
                bulletHivesToSpawn++;
                transform.GetComponent<Animator>().SetTrigger("25HP");
                lastThreshold = hp;
            }
        }

        // Try to release as many bulletHives that it is allowed, and as far as the screen has limit
        void releaseBulletHive()
        {
            HashSet<int> indexes = new HashSet<int>();

            // How many bullet hives are currently on screen
            int closeBulletHive = 0;
            foreach (GameObject bh in bulletHivesPosition.Values)
            {
                if (bh != null)
                {
                    if (bh.tag != "Junk")
                        closeBulletHive++;
                }
            }

            // Pick random free pivots until enough bullet hives are scheduled
            while (indexes.Count + closeBulletHive < bulletHivesToSpawn)
            {
                int index = Random.Range(0, bulletHivePivot.Count);

                // If the dictionary does not have a bullet hive or its a junk, create a new one
                if (!bulletHivesPosition.ContainsKey(index) || bulletHivesPosition[index] == null || bulletHivesPosition[index].tag == "Junk")
                    indexes.Add(index);
            }

            // Queues the bullet hives to be spawned
            bulletHiveBuffer = new Queue<GameObject>();
            foreach (int indexis in indexes)
            {
                GameObject shuriken = (GameObject)Instantiate(bulletHive, shotPivot.transform.position, shotPivot.transform.rotation);
                shuriken.transform.parent = root.transform;
                shuriken.GetComponent<KrakenBulletHive>().targetPosition = bulletHivePivot[indexis].transform.position;
                shuriken.SetActive(false);
                bulletHiveBuffer.Enqueue(shuriken);
                bulletHivesPosition[indexis] = shuriken;
            };
            timeBetweenBulletHivesCounter = 0;
        }

        void destroyShots()
        {
            root.BroadcastMessage("OnBCStopKrakenProjectiles", SendMessageOptions.DontRequireReceiver);
        }

        void closeEyes()
        {
            if (!eyesClosed)
            {
                transform.GetComponent<Animator>().SetBool("ClosedEyes", true);
                destroyShots();
                GetComponent<ShootingEnemy>().allowedToShoot(false);
                eyesClosed = true;
                timeWithEyesClosedCounter = timeWithEyesClosed;
            }
        }

        void OnBCShotFinished()
        {
            transform.GetComponent<Animator>().SetTrigger("StopShot");
        }
    }
}
