/*
 * Drives the Ifrit boss as a state machine held in attackKind. Once activated, Update waits out a
 * cooldown, picks a fire-wall or meteor attack and fires the matching Animator trigger, and
 * animation events then spawn the projectiles. Meteors knocked back into Ifrit call OnHitByMeteor,
 * which after enough hits sends it to the ground. Animation-end events and the lampFloat,
 * changeSide and lampGoToGround messages carry it through going-to-float, floating and ground
 * states and back to attacking. OnHit raises the Animator's LampLevel as health falls past thirds,
 * and OnDeath starts the defeat cutscene and achievements.
 */
using Enemy;
using UnityEngine;
using UnityEngine.Rendering;
using MelteLor;

public class Ifrit : MonoBehaviour
{
    public int hitCountToTaunt;
    public MainCameraBahavior mainCamera;
    public float timeFloating;
    public int hitsToGround;
    public GameObject meteorModelQuick;
    public GameObject meteorModelSlow;
    public GameObject fireAttackModel;
    private GameObject root;
    private GameObject shotPivot;
    private GameObject fireAttackPivot;
    private GameObject fireAttackPivotBack;
    /// <summary>
    /// If startFight runs while this is still ATTACK1, the first active frame plays a fire wall at
    /// once; OnIfritEnterAnimationEnd later sets NO_ATTACK so chooseMove takes over.
    /// </summary>
    private AttackTypes attackKind = AttackTypes.ATTACK1;
    
    public float ROF = 5;
    private float ROFCounter;
    private float timeFloatingCounter = 0;
    public int maxConsecutiveFireAttack = 3;
    public int maxConsecutiveMeteorAttack = 1;
    /// <summary>
    /// Starts at 1, so with the default maxConsecutiveMeteorAttack of 1 the first roll cannot pick
    /// meteors: a meteor roll finds 1 &lt; 1 false and becomes a fire wall.
    /// </summary>
    private int maxConsecutiveMeteorAttackCounter = 1;
    private int hitsToGroundCounter;
    private int maxConsecutiveFireAttackCounter;
    private int currentHitCount;
    private bool activated;
    private bool shouldChangeSide;
    private bool quickMeteor;
    public float timeToChangeSide = 3;
	
    /// <summary>
    /// GOINGTOFLOAT and GROUND have no case in Update, so Ifrit idles in them until an animation
    /// event or message assigns a new state.
    /// </summary>
    enum AttackTypes
    {
        NO_ATTACK = 0,
        ATTACK1 = 1,
        ATTACK2 = 2,
        TAUNTING = 3,
        FLOATING = 4,
        GOINGTOFLOAT = 5,
        GROUND = 6
    }
    
    private int lastThreshold = 0;
    private int damageThreshold;
    private int originalHealth;

    // Use this for initialization
    void Start ()
    {
        // Integer third of the starting HP, e.g. 100 HP gives 33; OnHit compares health against
        // multiples of it.
        damageThreshold = this.GetComponent<Enemy.Enemy>().HP /3;
        lastThreshold = this.GetComponent<Enemy.Enemy>().HP;
        originalHealth = GetComponent<Enemy.Enemy>().HP;
        root = GameObject.Find("Root");
        hitsToGroundCounter = hitsToGround;
        // The three pivots must exist as children, otherwise Find returns null and reading
        // .gameObject throws.
        shotPivot = transform.Find("ShotPivot").gameObject;
        fireAttackPivot = transform.Find("FireAttackPivot").gameObject;
        fireAttackPivotBack = transform.Find("FireAttackPivotBack").gameObject;
        timeFloatingCounter = timeFloating;
    }
    

    // Update is called once per frame
    void Update () {

        if (activated)
        {
            switch (attackKind)
            {
                case AttackTypes.TAUNTING:
                    break;
                    
                case AttackTypes.NO_ATTACK:
                    chooseMove();
                    break;
                
                case AttackTypes.ATTACK1:
                case AttackTypes.ATTACK2:
                    attack();
                    break;
                
                case AttackTypes.FLOATING:
                    updateFloating();
                    break;
            }    
        }
        
    }
    /// <summary>
    /// Fires the animation trigger and returns straight to NO_ATTACK, so the projectiles come later
    /// from the animation events. Each attack kind bumps its own streak and clears the other's.
    /// Meteors reset the cooldown to half of ROF, e.g. 2.5 s against 5 s for a fire wall with the
    /// default ROF.
    /// </summary>
    private void attack()
    {
        // fire wall
        if (attackKind == AttackTypes.ATTACK1)
        {
            GetComponent<Animator>().SetTrigger("Attack1");
            attackKind = AttackTypes.NO_ATTACK;
            maxConsecutiveFireAttackCounter++;
            maxConsecutiveMeteorAttackCounter = 0;
            ROFCounter = ROF;
        }//meteors 
        else if (attackKind == AttackTypes.ATTACK2)
        {
            GetComponent<Animator>().SetTrigger("Attack2");
            attackKind = AttackTypes.NO_ATTACK;
            maxConsecutiveMeteorAttackCounter++;
            maxConsecutiveFireAttackCounter = 0;
            ROFCounter = ROF * 0.5f;
        }
    }
    /// <summary>
    /// Counts down the time spent floating, then asks the lamp to return to the ground and sets
    /// GROUND, refilling the counter for the next float.
    /// </summary>
    private void updateFloating()
    {
        timeFloatingCounter -= Time.deltaTime;
        if (timeFloatingCounter <= 0)
        {
            timeFloatingCounter = timeFloating;
            this.SendMessage("lampGoToGround",SendMessageOptions.DontRequireReceiver);
            attackKind = AttackTypes.GROUND;
        }
    }
    private void reachedFloatingPosition()
    {
        // Only acts after OnHitByMeteor set shouldChangeSide; clearing the flag stops later
        // arrivals from starting another side change.
        if (shouldChangeSide == true)
        {
            attackKind = AttackTypes.FLOATING;
            this.SendMessage("changeSide",timeToChangeSide,SendMessageOptions.DontRequireReceiver);
            shouldChangeSide = false;
        }
    }
    
    // On Attack Animation Event
    void OnAttack1AnimationEvent()
    {
        GameObject bullet;

        //there are two places from which it can throw a shot. We simulate that he fires it from two places randomly
        if(Random.Range(0,100) < 50)
        {
            bullet = GameObject.Instantiate(fireAttackModel, fireAttackPivot.transform.position, fireAttackPivot.transform.rotation) as GameObject;
            // Copying the pivot's world scale carries any mirroring of Ifrit over to the wave.
            bullet.transform.localScale = fireAttackPivot.transform.lossyScale;
        }
        else
        {
            bullet = GameObject.Instantiate(fireAttackModel,fireAttackPivotBack.transform.position,fireAttackPivotBack.transform.rotation)as GameObject;
            bullet.transform.localScale = fireAttackPivotBack.transform.lossyScale;
        }
        // setFather tells the projectile who shot it, and IfritMeteor later reads that father.
        // Reparenting under Root detaches the projectile from Ifrit's transform.
        bullet.SendMessage("setFather",this.gameObject,SendMessageOptions.DontRequireReceiver);
        bullet.transform.parent = root.transform;
    }
    
    // On Attack Animation Event
    void OnAttack2AnimationEvent()
    {
        GameObject bullet;

        //quickMeteors fly faster than slow meteors
        if (quickMeteor)
        {
            bullet = GameObject.Instantiate(meteorModelQuick, shotPivot.transform.position, shotPivot.transform.rotation) as GameObject;
            quickMeteor = false;
        }
        else
        {
            bullet = GameObject.Instantiate(meteorModelSlow, shotPivot.transform.position, shotPivot.transform.rotation) as GameObject;
            quickMeteor = true;
        }
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent <SFXManager>().playSound("Ifrit_Meteor", this.gameObject);
        }
        bullet.transform.localScale = this.transform.localScale;
        bullet.SendMessage("setFather",this.gameObject,SendMessageOptions.DontRequireReceiver);
        bullet.transform.parent = root.transform;
    }
    
    void OnHitByMeteor()
    {
        // Counts meteor hits down from hitsToGround. At zero Ifrit drops out (IfritIn false), the
        // counter refills, and shouldChangeSide makes the next reachedFloatingPosition switch
        // sides. Otherwise a Hit reaction plays and the taunt count starts over.
        hitsToGroundCounter--; //each time iframt is hit more and more by the meteors, we are pushing him closer to the ground
        if (hitsToGroundCounter <= 0)
        {
            //ifrit will get afraid and go to the ground
            //I have to move him down

            attackKind = AttackTypes.GROUND;
            hitsToGroundCounter = hitsToGround;
            GetComponent<Animator>().SetBool("IfritIn",false);
            shouldChangeSide = true;
            
        }
        else
        {
            GetComponent<Animator>().SetTrigger("Hit");
            currentHitCount = 0;
        }
       // camera stuff
        mainCamera.shake(0.4f, Players.Both);
    }
    
    /// <summary>
    /// Counts the body hits that IfritBody forwards, taunts once hitCountToTaunt is reached, then
    /// starts counting again.
    /// </summary>
    void OnBodyHit()
    {
        currentHitCount++;
        if (currentHitCount >= hitCountToTaunt)
        {
            GetComponent<Animator>().SetTrigger("Taunt");
            currentHitCount = 0;
        }
    }
    
    /// <summary>
    /// Maps health to LampLevel using thirds of the starting HP, with lastThreshold making each
    /// change fire once. With 90 HP (damageThreshold 30), the first hit below 89 sets level 1 and
    /// drops lastThreshold below 90, which closes that branch. Falling below 60 sets level 2, and
    /// falling below 30 sets level 3.
    /// </summary>
    void OnHit()
    {
        int amt = GetComponent<Enemy.Enemy>().HP;

        if (amt < originalHealth - 1 && lastThreshold >= damageThreshold * 3)
        {
            transform.GetComponent<Animator>().SetInteger("LampLevel", 1);
            lastThreshold = amt;
        }
        
        if (amt < damageThreshold * 2 && lastThreshold > damageThreshold * 2)
        {
            transform.GetComponent<Animator>().SetInteger("LampLevel", 2);
            lastThreshold = amt;
            // At level 2 Ifrit needs one more meteor hit to be grounded, and the counter refills
            // at the new value.
            hitsToGround += 1;
            hitsToGroundCounter = hitsToGround;

            return;
        }
        
        if (amt < damageThreshold && lastThreshold > damageThreshold)
        {
            transform.GetComponent<Animator>().SetInteger("LampLevel", 3);
            lastThreshold = amt;
            return;
        }
    }

    /// <summary>
    /// Counts the cooldown down and, once it is below zero, flips a coin between fire wall and
    /// meteors. A side is refused once its streak counter reaches its cap, e.g. after three fire
    /// walls with maxConsecutiveFireAttack 3, a fire roll becomes meteors.
    /// </summary>
    private void chooseMove()
    {
        ROFCounter -= Time.deltaTime;
        if (ROFCounter < 0)
        {

            if (Random.Range(0, 100) < 50)
            {
                if (maxConsecutiveFireAttackCounter < maxConsecutiveFireAttack)
                {
                    attackKind = AttackTypes.ATTACK1;
                }
                else
                {
                    attackKind = AttackTypes.ATTACK2;
                }
            }
            else
            {
                if (maxConsecutiveMeteorAttackCounter < maxConsecutiveMeteorAttack)
                {
                    attackKind = AttackTypes.ATTACK2;
                }
                else
                {
                    attackKind = AttackTypes.ATTACK1;
                }
            }
        }
    }
    /// <summary>
    /// After the exit animation, starts the lamp floating and waits in GOINGTOFLOAT until
    /// reachedFloatingPosition runs.
    /// </summary>
    void OnIfritOutAnimationEnd()
    {
        this.SendMessage("lampFloat",SendMessageOptions.DontRequireReceiver);
        attackKind = AttackTypes.GOINGTOFLOAT;
    }
    void OnIfritEnterAnimationEnd()
    {
        attackKind= AttackTypes.NO_ATTACK;
    }
    void startFight()
    {
        activated = true;
    }
    void OnDeath()
    {
        // Broadcasts the effects and cutscene to everything under Root and slows time to 30%.
        // OnBCIfritDefeated makes IfritMeteor projectiles still in flight destroy themselves.
        root.BroadcastMessage("OnBlink", new object[] {new float(), 0.2f, 0.4f, 0.5f});
        Time.timeScale = 0.3f;
        root.BroadcastMessage("OnBCIfritDefeated", SendMessageOptions.DontRequireReceiver);        
        root.BroadcastMessage("startCutscene", "Ifrit02");
        
        //achievement stuff
        Achievement.unlockAchievement(AchievementConstants.AC_DESERT_STAGE_PART_1);
        // The no-hit achievement needs IsHit unset and a difficulty above 0; IsHit is cleared
        // afterwards so the next stage starts fresh.
        if (!GameState.GetBool ("IsHit") && GameState.GetInt ("CurrentDifficulty") > 0) {
            Achievement.unlockAchievement (AchievementConstants.AC_NO_HIT_ON_DESERT_STAGE_PART_1);
        }
        GameState.SetBool ("IsHit", false);
    }
}
