/*
 * Spider that hangs still and shoots, then moves vertically between limits set around its start
 * position. Start turns topLimit and bottomLimit from offsets into heights: a start y of 5 with
 * both set to 1 gives 6 and 4. Each still phase counts down timeStill, then reverses moveSpeed and
 * starts a move. Reaching either limit clamps the spider to it and makes it still again. OnDeath
 * freezes Update.
 */
using UnityEngine;
using MelteLor;

namespace Enemy {
  public class Spider : MonoBehaviour {
    public GameObject projectile;
    public float moveSpeed = 1.0f;
    public float topLimit = 1.0f, bottomLimit = 1.0f;
    public float timeStill = 2.0f, stillCycleROF = 3.0f;

    bool canShoot = true;
    bool still = true;
    float timeStillCounter, ROFCounter;
    GameObject root;
    GameObject shotPivot;
    bool dead;

    // Use this for initialization
    void Start () {
        root = GameObject.Find("Root");
        bottomLimit = transform.position.y - bottomLimit;
        topLimit = transform.position.y + topLimit;
        timeStillCounter = timeStill;
        shotPivot = transform.Find("ShotPivot").gameObject;
    }
  
    // Update is called once per frame
    void Update () {
        if (!dead)
        {
            // ROFCounter counts still phases, not seconds, because it drops by one each time a
            // still phase ends. With stillCycleROF 3, a shot sets it to 3 and the next three phase
            // ends bring it to 0, which re-enables shooting, so the spider fires on every third
            // still phase.
            if (!canShoot && ROFCounter == 0)
            {
                canShoot = true;
                ROFCounter = stillCycleROF;
            }
            if (still)
            {
                timeStillCounter -= Time.deltaTime;
                // An off-screen spider keeps canShoot set and fires once it becomes visible during
                // a still phase.
                if (canShoot && GetComponent<Renderer>().isVisible)
                {
                    root.GetComponent<SFXManager>().playSound("Spider_Shoot", gameObject);
                    GameObject bullet = Instantiate(projectile, shotPivot.transform.position, shotPivot.transform.rotation);
                    bullet.transform.parent = root.transform;
                    canShoot = false;
                    ROFCounter = stillCycleROF;
                }
                if (timeStillCounter <= 0)
                {
                    timeStillCounter = timeStill;
                    still = false;
                    gameObject.GetComponent<Animator>().SetTrigger("Move");
                    // The sign flips on every move, so moves alternate; with a positive moveSpeed,
                    // the first move is downward.
                    moveSpeed = -moveSpeed;
                    ROFCounter--;
                }
            }
            else
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(0.0f, moveSpeed);
                if (transform.position.y < bottomLimit)
                {
                    GetComponent<Rigidbody2D>().velocity = new Vector2(0.0f, 0.0f);
                 	still = true;
                    gameObject.GetComponent<Animator>().SetTrigger("Stop");
                    transform.position = new Vector3(transform.position.x, bottomLimit, transform.position.z);;
                }
                if (transform.position.y > topLimit)
                {
                    GetComponent<Rigidbody2D>().velocity = new Vector2(0.0f, 0.0f);
                    still = true;
                    gameObject.GetComponent<Animator>().SetTrigger("Stop");
                    transform.position = new Vector3(transform.position.x, topLimit, transform.position.z);
                }
            }
        }
    }

    void OnDeath()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Spider_Death", gameObject);
        }
        GetComponent<Rigidbody2D>().velocity = new Vector2(0.0f, 0.0f);
        still = true;
        dead = true;
    }
  }
}
