/*
 * Drives a boss that attacks on a timer, jumps between two sides of the arena, spawns roots and
 * fungus, and runs its defeat sequence once six fungus have died. Each frame, Update advances
 * three tracks: the attack-or-jump state machine, the timed release of root projectiles after a
 * root animation event, and the staggered activation of buffered fungus. Animation events and
 * messages set the flags that Update reads. Attacks, roots and fungus stay idle until startFight
 * sets activated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Treant : MonoBehaviour
{
    public int rootsSpawned = 2;
    public float rootSpawnRate = 4f;
    public float jumpSpeed = 5f;
    public int minimumMovesToJump = 5;
    public int maximumMovesToJump = 10;
    public int fungusToSpawn = 5;
    public float timeBetweenFungus = 0.2f;
    /// <summary>
    /// Seconds between actions once the fight is running; the first action instead waits for
    /// ROFCounter's starting value of 1 s.
    /// </summary>
    public float ROF = 5f;

	public GameObject rootProjectile;
	public GameObject fungusProjectile;
    public GameObject smokeFX;
    private bool firstAttack = true;
    private float ROFCounter;

	public MainCameraBahavior mainCamera;

	private float rootSpawnRateCounter;
	private int rootSpawnedCounter;
    /// <summary>
    /// Ten target slots for fungus, filled in Start. fungusPosition maps a slot index to the fungus
    /// last sent there, and fungusBuffer holds spawned fungus still waiting to be activated.
    /// </summary>
    private List<GameObject> fungusPivot = new List<GameObject>();
    private Dictionary<int, GameObject> fungusPosition = new Dictionary<int, GameObject>();
    private Queue<GameObject> fungusBuffer = new Queue<GameObject>();
    private float timeBetweenFungusCounter;
    /// <summary>
    /// Fungus deaths left before defeat; reaching 0 in OnFungusDeath runs the defeat sequence.
    /// </summary>
    private int remainingFungus = 6;

    private Vector3 rootSpawnPosition;
	private bool startSpawningRoot;
    private bool fungusattack;

    private GameObject rootPivot;
    private GameObject fungusBirthPivot;
    private GameObject landingPivot;
    private GameObject smokeFXPivot;
    private GameObject root;
    private int movesToJump;

    bool activated = false;
    private bool cantSpawnFungus = false;

	// Use this for initialization
	void Start ()
    {
        ROFCounter = 1f;
        root = GameObject.Find("Root");
        rootPivot = transform.Find("RootPivot").gameObject;
        // Requires children FungusPivot0 to FungusPivot9. A missing one makes Find return null,
        // and the .gameObject access then throws.
        for(int i = 0; i < 10; i++)
            fungusPivot.Add(transform.Find("FungusPivot" + i).gameObject);
        fungusBirthPivot = transform.Find("FungusBirthPivot").gameObject;
        landingPivot = transform.Find("LandingPivot").gameObject;
        smokeFXPivot = transform.Find("SmokeFXPivot").gameObject;
        landingPosition = landingPivot.transform.position;
		rootSpawnedCounter = rootsSpawned;
        // Integer Random.Range excludes the maximum, so with 5 and 10 the count is 5 to 9.
        movesToJump = Random.Range(minimumMovesToJump, maximumMovesToJump);
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Outside a jump, one action fires each time ROFCounter runs out. The priority order is: a
        // fungus attack requested by OnFungusDeath, then a pending jump, then alternating Attack1
        // and Attack2.
        if (isJumping == false)
        {
            if(activated)
            {
                ROFCounter -= Time.deltaTime;
                if (ROFCounter < 0f)
                {
                    if(fungusattack)
                    {
                        GetComponent<Animator>().SetTrigger("Attack3");
                        fungusattack = false;
                    }
                    else if(jump)
                    {
                        GetComponent<Animator>().SetTrigger("Jump");
                        isJumping = true;
                        jump = false;
                        goingUp = true;
                        // With all fungus dead this is the final jump, so attacks stop. Landing on
                        // the left side re-activates the boss only to jump again.
                        if (remainingFungus == 0)
                        {
                            activated = false;

                        }
                    }

                    else if(firstAttack)
                    {
                        GetComponent<Animator>().SetTrigger("Attack1");
                        firstAttack = false;
                    }
                    else
                    {
                        GetComponent<Animator>().SetTrigger("Attack2");
                        firstAttack = true;
                    }

                    // Every action, the jump included, counts as a move. With movesToJump 5 and
                    // ROF 5, actions fire at about 1, 6, 11, 16 and 21 s; the fifth sets jump, and
                    // the sixth, at 26 s, is the jump.
                    ROFCounter = ROF;
                    movesToJump--;

                    if (movesToJump <= 0)
                    {
                        jump = true;
                        once = true;
                        movesToJump = Random.Range(minimumMovesToJump, maximumMovesToJump);
                    }
                }
            }
        }
        else
        {
            // After the take-off animation ends, the jump has three phases. The boss rises while
            // visible; once off screen it flips and moves to the landing x; then it falls until it
            // reaches landingPosition.y.
            if (finishedJumpAnimation)
            {
                if (GetComponent<SpriteRenderer>().isVisible && goingUp)
                {
                    GetComponent<Rigidbody2D>().velocity = new Vector2(0f, jumpSpeed);
                }
                else if (GetComponent<SpriteRenderer>().isVisible && !goingUp)
                {
                    GetComponent<Rigidbody2D>().velocity = new Vector2(0f, -jumpSpeed);
                    if (transform.position.y <= landingPosition.y)
                    {
                        GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
                        transform.position = landingPosition;
                        // landingPivot is a child, so after the flip its world position is
                        // mirrored. Re-reading it here gives the target on the other side for the
                        // next jump.
                        landingPosition = landingPivot.transform.position;

                        isJumping = false;
                        finishedJumpAnimation = false;
                        root.GetComponent<MelteLor.SFXManager>().playSound("Treant_Land", gameObject);
                        GetComponent<Animator>().SetTrigger("Land");
                        Instantiate(smokeFX, smokeFXPivot.transform.position, smokeFXPivot.transform.rotation);
                        mainCamera.shake(0.6f, Players.Both);

                        ROFCounter = 1f;
                        // After the final fungus death, landing on the left of the pivot queues
                        // one more jump across, with ROFCounter already set to 1 s.
                        if(remainingFungus == 0)
                        {
                            if (transform.position.x < landingPivot.transform.position.x)
                            {
                                jump = true;
                                once = true;
                                activated = true;
                            }
                        }
                    }
                }
                else
                {
                    // Reached while off screen. once makes the flip and the move to
                    // landingPosition.x happen a single time per jump, and clearing goingUp turns
                    // the motion into the fall.
                    if(once)
                    {
                        var newScale = transform.localScale;
                        newScale.x = -newScale.x;
                        transform.localScale = newScale;
                        var newPosition = transform.position;
                        newPosition.x = landingPosition.x;
                        transform.position = newPosition;
                        goingUp = false;
                        once = false;
                    }
                    GetComponent<Rigidbody2D>().velocity = new Vector2(0f, -jumpSpeed);

                }
            }
        }
        // Roots spawn one per rootSpawnRate seconds. The first comes on the frame after
        // OnRootAnimationEnd, since that event sets the counter to 0. After rootsSpawned roots the
        // burst ends and the count is restored. Each root copies this object's localScale, so it
        // faces the same way.
        if (startSpawningRoot && activated)
        {
            rootSpawnRateCounter -= Time.deltaTime;

            if (rootSpawnRateCounter < 0f)
            {
               
                GameObject g = Instantiate(rootProjectile, rootSpawnPosition, rootPivot.transform.rotation);
                g.transform.parent = root.transform;
                g.transform.localScale = this.transform.localScale;

                rootSpawnedCounter--;
                rootSpawnRateCounter = rootSpawnRate;
                if (rootSpawnedCounter == 0)
                {
                    startSpawningRoot = false;
                    rootSpawnedCounter = rootsSpawned;
                }
            }
        }
        // The timer runs down every frame, but buffered fungus are activated only while activated
        // is true, one per timeBetweenFungus. OnFungusBirth zeroes the timer so the first fungus
        // appears at once.
        timeBetweenFungusCounter -= Time.deltaTime;
        if (fungusBuffer != null && fungusBuffer.Count > 0)
        {
            if (timeBetweenFungusCounter <= 0f)
            {
                if (activated)
                {
                    fungusBuffer.Dequeue().SetActive(true);
                    timeBetweenFungusCounter = timeBetweenFungus;
                }
            }
        }
    }

	private void OnRootAnimationEnd()
	{
		// An off-screen root animation spawns nothing. The spawn point is fixed where the pivot is
		// at this moment.
		if (GetComponent<SpriteRenderer>().isVisible)
		{
			rootSpawnRateCounter = 0f;
			startSpawningRoot = true;
			rootSpawnPosition = rootPivot.transform.position;
		}

	}

    /// <summary>
    /// The message name matches the one Fungus.OnDeath sends upwards; each call counts one death.
    /// </summary>
    private void OnFungusDeath()
    {
        root.GetComponent<MelteLor.SFXManager>().playSound("Treant_Death", gameObject);
        remainingFungus--;
        if (remainingFungus == 0)
        {
            // If the boss is on the left side and standing, it jumps once more after 1 s;
            // otherwise it just stops acting.
            if (transform.position.x < landingPivot.transform.position.x 
                && !isJumping 
                && !goingUp)
            {
                jump = true;
                once = true;
                ROFCounter = 1f;
            }
            else
            {
                activated = false;
            }
            // Blocks new waves, turns off the boss's collider and drops fungus not yet released.
            cantSpawnFungus = true;
            GetComponent<Collider2D>().enabled = false;
            fungusBuffer.Clear();

            root.BroadcastMessage("OnBlink", new object[] { 0f, 0.2f, 0.4f, 0.5f });
            Time.timeScale = 0.3f;
            root.BroadcastMessage("OnBCTreantDefeated", SendMessageOptions.DontRequireReceiver);

            // Going through a HashSet keeps the entry unique when the boss is beaten again.
            var compendium = new HashSet<string>(MelteLor.GameState.GetStringArray("Compendium"));
            compendium.Add("TreeStacheBossBeaten");
            MelteLor.GameState.SetStringArray("Compendium", new List<string>(compendium).ToArray());
            setBestiaryStats();

            root.BroadcastMessage("startCutscene", "Treestache02");
            transform.Find("EyePivot").Find("Eyes_Treant").GetComponent<Animator>().SetTrigger("Cured");
            MelteLor.Achievement.unlockAchievement(AchievementConstants.AC_FOREST_STAGE_PART_1);
            // The no-hit achievement needs IsHit false and a difficulty above 0. IsHit is then
            // reset for the next section.
            if (!MelteLor.GameState.GetBool("IsHit") && MelteLor.GameState.GetInt("CurrentDifficulty") > 0)
            {
                MelteLor.Achievement.unlockAchievement(AchievementConstants.AC_NO_HIT_ON_FOREST_STAGE_PART_1);
            }
            MelteLor.GameState.SetBool("IsHit", false);
        }
        else
        {
            fungusattack = true;
            if (firstAttack)
            {
                // A fungus attack is now pending. During the Attack1 half of the cycle, the wait
                // is cut to at most 1 s so the attack comes quickly.
                if (ROFCounter > 1f)
                {
                    ROFCounter = 1f;
                }
                else if (ROFCounter > 2f)
                {
                    ROFCounter = 2f;
                }
            }
        }
    }

    void setBestiaryStats()
    {
        // Entries are name:count. A matching TreeStacheBossBeaten:3 becomes
        // TreeStacheBossBeaten:4; with no match, TreeStacheBossBeaten:1 is appended.
        var stats = MelteLor.GameState.GetStringArray("EnemyKills");
        for (int i = 0; i < stats.Length; i++)
        {
            if (stats[i].Contains("TreeStacheBossBeaten"))
            {
                int amount = int.Parse(stats[i].Split(':')[1]) + 1;
                stats[i] = stats[i].Split(':')[0] + ":" + amount;
                MelteLor.GameState.SetStringArray("EnemyKills", stats);
                return;
            }
        }
        var kills = new List<string>(MelteLor.GameState.GetStringArray("EnemyKills"));
        kills.Add("TreeStacheBossBeaten:1");
        MelteLor.GameState.SetStringArray("EnemyKills", kills.ToArray());
    }

    private void OnFungusBirth()
    {
        if (activated)
        {
            if (!cantSpawnFungus)
            {
                var randomFungusPosition = new HashSet<int>();

                // Counts fungus still alive in their slots. Destroyed ones compare equal to null,
                // and Junk-tagged ones count as free.
                int bufferedFungus = 0;
                foreach (GameObject fungus in fungusPosition.Values)
                {
                    if (fungus != null && fungus.tag != "Junk")
                    {
                        bufferedFungus += 1;
                    }
                }
                
                // Picks distinct free slots until live plus new fungus reach fungusToSpawn, capped
                // at the slot count. With fungusToSpawn 5 and 2 alive, 3 new slots are chosen. The
                // HashSet absorbs repeated random picks, and if live fungus already meet the
                // target, none are added.
                while (randomFungusPosition.Count + bufferedFungus < Mathf.Min(fungusToSpawn, fungusPivot.Count))
                {
                    int candidatePosition = UnityEngine.Random.Range(0,
                        fungusPivot.Count);
                    if (!fungusPosition.ContainsKey(candidatePosition) || 
                        fungusPosition[candidatePosition] == null ||
                        fungusPosition[candidatePosition].tag == "Junk")
                    {
                        randomFungusPosition.Add(candidatePosition);
                    }
                }
                // A fresh queue is built for this wave. The loop variable below shadows the
                // fungusPosition field, which is reached through this.
                fungusBuffer = new Queue<GameObject>();
                foreach (var fungusPosition in randomFungusPosition)
                {
                    GameObject g = Instantiate(fungusProjectile,
                        fungusBirthPivot.transform.position, fungusBirthPivot.transform.rotation);
                    g.transform.parent = root.transform;
                    g.GetComponent<FloatingFungus>().targetPosition = fungusPivot[fungusPosition].transform.position;
                    // Each fungus is spawned inactive at the birth pivot and released later by
                    // Update. Its slot is recorded, so later waves skip that slot while the fungus
                    // lives.
                    g.SetActive(false);
                    fungusBuffer.Enqueue(g);
                    this.fungusPosition[fungusPosition] = g;

                }
                timeBetweenFungusCounter = 0f;
                // Each wave aims for one more fungus, up to the number of slots.
                ++fungusToSpawn;
            }
        }
    }

    /// <summary>
    /// once lets the flip at the top of the jump run a single time per jump. finishedJumpAnimation
    /// holds back the physical movement until the take-off animation's end event.
    /// </summary>
    private bool once;
    private bool finishedJumpAnimation = false;

    Vector3 landingPosition;

    bool jump;
    bool isJumping = false;
    bool goingUp = false;

    private void OnJumpAnimationEnd()
    {
        finishedJumpAnimation = true;
        Instantiate(smokeFX, smokeFXPivot.transform.position, smokeFXPivot.transform.rotation);
    }
    private void startFight()
    {
        activated = true;
    }

    /// <summary>
    /// Unlike the root sound, these attack and jump sounds play without a visibility check.
    /// </summary>
    public void OnAnimationSFXHighAttackFrame()
    {
        root.GetComponent<MelteLor.SFXManager>().playSound("Treant_HighAttack", gameObject);
    }
    public void OnAnimationSFXLowAttackFrame()
    {
        root.GetComponent<MelteLor.SFXManager>().playSound("Treant_LowAttack", gameObject);
    }
    public void OnAnimationSFXJumpFrame()
    {
        root.GetComponent<MelteLor.SFXManager>().playSound("Treant_Jump", gameObject);
    }
    public void OnAnimationSFXFungushAttackFrame()
    {
        root.GetComponent<MelteLor.SFXManager>().playSound("Treant_FungusAttack", gameObject);
    }
    
}
