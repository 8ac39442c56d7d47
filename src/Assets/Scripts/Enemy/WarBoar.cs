using MelteLor;
using UnityEngine.SceneManagement;

using UnityEngine;

namespace Enemy{
public class WarBoar : MonoBehaviour {
    //declaring variables
    public float topSpeed = 4.0f;
    public float acceleration = 1f;
    public float chargeRecoveryTime = 2.0f;
    public float distanceToCharge = 6f;

    public float hightToStop = 0.5f;
    public bool startCharging;
    public bool activated;
    public bool barredLeft;
    public bool barredRight;

    private bool dead;
    private bool charging;
    private bool chargingAttack;
    private bool chargeSound;

    private float chargeRecoveryTimeCounter;
    private float currentSpeed;

    private GameObject root;

    //initialize variables
    void Start () {
        chargeRecoveryTimeCounter = -1.0f;
        currentSpeed = 0f;
        root = GameObject.Find("Root");
    }

    //activate boar if pig sees you.  If pig sees you, charge if he is not in charge recovery time or already charging.
    void Update () {
        if (!activated)
        {
            if (GetComponent<Renderer>().isVisible && Mathf.Abs(GryphonKnight.GryphonKnight.instance.transform.position.x - transform.position.x) < distanceToCharge*4/5)
            {
                activated = true;
            }
        }
        //do logic if boar is activated
        if (activated)
        {
            //if player is not above the boar or x distance is more than distanceToCharge, not dead,
            //charge recovery time <0 and not charging, attack
            //or if anim manager started charging
            if ((GryphonKnight.GryphonKnight.instance.transform.position.y < transform.position.y + .15 || Mathf.Abs(GryphonKnight.GryphonKnight.instance.transform.position.x - transform.position.x) > distanceToCharge) && !dead && chargeRecoveryTimeCounter < 0.0f && !charging ||
                startCharging)
            {
                //only charge if not colliding with barrier to left or right
                if (barredRight == true && GryphonKnight.GryphonKnight.instance.transform.position.x > transform.position.x)
                {
                    return;
                }
                if (barredLeft == true && GryphonKnight.GryphonKnight.instance.transform.position.x < transform.position.x)
                {
                    return;
                }
                //ensuring barriers aren't on because will bug out
                barredRight = false;
                barredLeft = false;

                Charge();
            }
            //if chargeRecoveryTimeCounter > 0, reduce counter by the frame time each update
            if (chargeRecoveryTimeCounter > 0.0f)
            {
                chargeRecoveryTimeCounter -= Time.deltaTime;
            }
            //if charging and not dead, accelerate towards player, change to charge attack if enough distance between boar and player
            if (charging && !dead)
            {
                //if player is to the left, accelerate boar to the left
                if (GryphonKnight.GryphonKnight.instance.transform.position.x < transform.position.x)
                {
                    currentSpeed -= acceleration * Time.deltaTime;
                    //if going faster than top speed to the left, cap speed at top speed to the left
                    if (currentSpeed <= -topSpeed)
                    {
                        currentSpeed = -topSpeed;
                    }
                }
                else //if player is to the right, accelerate boar to the right
                {
                    currentSpeed += acceleration * Time.deltaTime;
                    //if going faster than top speed to the right, cap speed at top speed to the right
                    if (currentSpeed >= topSpeed)
                    {
                        currentSpeed = topSpeed;
                    }
                }
                //update boar velocity based on boar speed
                GetComponent<Rigidbody2D>().velocity = new Vector2(currentSpeed, 0);

                //if charging and player is far enough away, enter charge attack
                if (GryphonKnight.GryphonKnight.instance.transform.position.y > transform.position.y + hightToStop &&
                    Mathf.Abs(GryphonKnight.GryphonKnight.instance.transform.position.x - transform.position.x) > distanceToCharge/3 &&
                    !(Mathf.Abs(GryphonKnight.GryphonKnight.instance.transform.position.x - transform.position.x) > distanceToCharge) &&
                    GetComponent<Renderer>().isVisible)
                {
                    GetComponent<Animator>().SetTrigger("StopCharge");
                    root.GetComponent<SFXManager>().stopSFX("Warthog_Move", gameObject);
                    chargeSound = false;
                    GetComponent<ShootingEnemy>().shootInTime(1.0f);
                    GetComponent<ShootingEnemy>().allowedToShoot(true);
                    charging = false;
                    chargingAttack = true;
                    chargeRecoveryTimeCounter = chargeRecoveryTime; //reset charge recovery timer
                }
            }

            //if chargin attack, slow down until velocity = 0
            if (chargingAttack)
            {
                //if moving right, slow down until velocity = 0
                if (currentSpeed > 0)
                {
                    currentSpeed -= acceleration * Time.deltaTime;
                    //once stopped, end the charge attack
                    if (currentSpeed <= 0)
                    {
                        currentSpeed = 0;
                        chargingAttack = false;
                    }
                }
                else //if moving left, slow down until velocity = 0
                {
                    currentSpeed += acceleration * Time.deltaTime;
                    //once stopped, end the charge attack
                    if (currentSpeed >= 0)
                    {
                        currentSpeed = 0;
                        chargingAttack = false;
                    }
                }
                //update boar velocity based on boar speed
                GetComponent<Rigidbody2D>().velocity = new Vector2(currentSpeed, 0);
            }

            //if dead, slow down and stop moving side to side
            if (dead)
            {
                //if moving right, slow down until velocity = 0
                if (currentSpeed > 0)
                {
                    currentSpeed -= acceleration * Time.deltaTime;
                    //do not slow down past zero
                    if (currentSpeed <= 0)
                    {
                        currentSpeed = 0;
                    }
                }
                else //if moving left, slow down until velocity = 0
                {
                    currentSpeed += acceleration * Time.deltaTime;
                    //do not slow down past zero
                    if (currentSpeed >= 0)
                    {
                        currentSpeed = 0;
                    }
                }
                //update boar velocity based on boar speed
                GetComponent<Rigidbody2D>().velocity = new Vector2(currentSpeed, 0);
            }
        }
    }

    //function to trigger the charge animation and begin charge
    private void Charge()
    {
        GetComponent<ShootingEnemy>().allowedToShoot(false);
        GetComponent<Animator>().SetTrigger("Charge");
        charging = true;
        startCharging = false;
    }

    //function to turn off boar when it dies
    private void OnDeath () {
        dead = true;
        if (chargeSound)
        {
            root.GetComponent<SFXManager>().stopSFX("Warthog_Move", gameObject);
        }
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Warthog_Death", gameObject);
        }
    }

    //function to determine if boar runs into player
    void OnTriggerEnter2D(Collider2D other)
    {
        //if boar runs into the player, do attack animation
        if (other != null && other.tag == "Player" && charging)
        {
            GetComponent<Animator>().SetTrigger("ChargeAttack");
            root.GetComponent<SFXManager>().stopSFX("Warthog_Move", gameObject);
            chargeSound = false;
            GetComponent<ShootingEnemy>().allowedToShoot(true);
            GetComponent<ShootingEnemy>().shootInTime(0.0f);
            charging = false;
            chargingAttack = true;
            chargeRecoveryTimeCounter = chargeRecoveryTime; //reset charge recovery timer
        }
        //if boar runs into right barrier in charging, stop the charge
        if (other != null && other.gameObject.name == "PigBarrierRight" && charging && !barredRight)
        {
            GetComponent<Animator>().SetTrigger("StopCharge");
            root.GetComponent<SFXManager>().stopSFX("Warthog_Move", gameObject);
            chargeSound = false;
            GetComponent<ShootingEnemy>().allowedToShoot(true);
            GetComponent<ShootingEnemy>().shootInTime(0.0f);
            charging = false;
            barredRight = true;
            chargingAttack = true;
            chargeRecoveryTimeCounter = chargeRecoveryTime; //reset charge recovery timer
        }
        //if boar runs into left barrier in charging, stop the charge
        if (other != null && other.gameObject.name == "PigBarrierLeft" && charging && !barredLeft)
        {
            GetComponent<Animator>().SetTrigger("StopCharge");
            root.GetComponent<SFXManager>().stopSFX("Warthog_Move", gameObject);
            chargeSound = false;
            GetComponent<ShootingEnemy>().allowedToShoot(true);
            GetComponent<ShootingEnemy>().shootInTime(0.0f);
            charging = false;
            barredLeft = true;
            chargingAttack = true;
            chargeRecoveryTimeCounter = chargeRecoveryTime; //reset charge recovery timer
        }
    }

    //keep bools set to true when interacting with barriers from entering or staying.  Bools help prevent bugging
    //function to check if boar is running into wall (don't charge into a wall)
    void OnTriggerStay2D (Collider2D other)
    {
        if (other != null && other.gameObject.name == "PigBarrierRight")
        {
            barredRight = true;
        }
        if (other != null && other.gameObject.name == "PigBarrierLeft")
        {
            barredLeft = true;
        }
    }

    //if exit, set bools to false to allow movement again
    void OnTriggerExit2D(Collider2D other)
    {
        if (other != null && other.gameObject.name == "PigBarrierRight")
        {
            barredRight = false;
        }
        if (other != null && other.gameObject.name == "PigBarrierLeft")
        {
            barredLeft = false;
        }
    }

    //trigger from animation manager on shoot animation to play sound effect
    void OnShootSFX()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Warthog_Shoot", gameObject);
        }
    }

    //trigger from animation manager to play headbutt sound effect
    void OnHeadbuttSFX()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Warthog_Headbutt", gameObject);
        }
    }

    //trigger from animation manager to play charging sound
    void OnChargeStart()
    {
        if (chargeSound == false)
        {
            root.GetComponent<SFXManager>().playSound("Warthog_Move", gameObject, true);
            chargeSound = true;
        }
    }
}
}
