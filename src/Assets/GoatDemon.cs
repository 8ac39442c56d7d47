/*
 * Drives a charging boss that runs back and forth between two columns once the player reaches its
 * node. On each pass it headbutts a column that still has children, overshoots to a bound beyond
 * that column, turns, and on the way back stops to idle for idleTime before charging again. The
 * headbutt animation event shakes the camera and knocks the bottom block off the faced column,
 * turning it into an enemy projectile. Run state and stampede sound change together, and sounds
 * play only when visible.
 */
using UnityEngine;

public class GoatDemon : MonoBehaviour {

    public GameObject leftColumn;
    public GameObject rightColumn;
    public MainCameraBahavior mainCamera;
    public Node node;

    public float runSpeed;
    public float idleTime;

    private float leftBound;
    private float rightBound;
    private float leftHeadbuttPosition;
    private float rightHeadbuttPosition;
    private bool startFight = false;
    private bool goingRight = false;
    private bool shouldStop;
    private bool running = false;
    private bool dead = false;
    private GameObject root;
    private bool headbuttOnce = true;
    private float idleTimeCounter;

    // Use this for initialization
    void Start () {
        root = GameObject.Find("Root");
        // Turn points sit 3 units outside each column, and headbutt points sit 1.3 units inside
        // it; with the left column at x = -5, the goat turns at -8 and headbutts at -3.7.
        leftBound = leftColumn.transform.position.x - 3;
        leftHeadbuttPosition = leftColumn.transform.position.x + 1.3f;
        rightBound = rightColumn.transform.position.x + 3;
        rightHeadbuttPosition = rightColumn.transform.position.x - 1.3f;
    }
	
	// Update is called once per frame
	void Update () {
        if (startFight && !dead)
        {
            if (running)
            {
                // The sign of runSpeed, which flips at each bound, decides which way this moves.
                transform.Translate(new Vector2(-runSpeed * Time.deltaTime, 0));
                // The headbutt fires once per pass, once the goat has passed the headbutt point
                // toward a column that still holds blocks; headbuttOnce is reset only when the
                // goat stops.
                if ((transform.position.x > rightHeadbuttPosition && goingRight && rightColumn.transform.childCount > 0) 
                    || (transform.position.x < leftHeadbuttPosition && !goingRight && leftColumn.transform.childCount > 0))
                {
                    if (headbuttOnce)
                    {
                        GetComponent<Animator>().SetTrigger("Headbutt"); 
                        headbuttOnce = false;
                    }
                }
                // After turning at a bound (shouldStop), the goat stops when it comes back inside
                // the headbutt point and flips goingRight for the next charge.
                if ((transform.position.x < rightHeadbuttPosition && goingRight) || (transform.position.x > leftHeadbuttPosition && !goingRight))
                {
                    if (shouldStop)
                    {
                        running = false;
                        shouldStop = false;
                        goingRight = !goingRight;
                        headbuttOnce = true;
                        GetComponent<Animator>().SetBool("Run", false);
                        if (GetComponent<Renderer>().isVisible)
                        {
                            root.GetComponent<MelteLor.SFXManager>().playSound("Goat_Beh", this.gameObject);
                            root.GetComponent<MelteLor.SFXManager>().setSFXVol("Goat_Stampede", this.gameObject, 0, 0.3f);
                        }
                        idleTimeCounter = idleTime;
                    }
                }


                // At a bound the goat reverses runSpeed, mirrors its sprite through localScale.x,
                // and clamps x to the bound so the overshoot does not build up; goingRight stays
                // unchanged until the stop above.
                if ((transform.position.x > rightBound && goingRight) || (transform.position.x < leftBound && !goingRight))
                {
                    runSpeed = -runSpeed;
                    shouldStop = true;
                    transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
                    if (goingRight)
                    {
                        transform.position = new Vector3(rightBound, transform.position.y, transform.position.z);
                    }
                    else
                    {
                        transform.position = new Vector3(leftBound, transform.position.y, transform.position.z);
                    }
                }   
            }
            else if (idleTimeCounter > 0)
            {
                idleTimeCounter -= Time.deltaTime;

                // When the idle time runs out, the run animation and stampede sound restart, and
                // zeroing the counter leaves this branch idle until the next stop.
                if (idleTimeCounter < 0)
                {
                    GetComponent<Animator>().SetBool("Run", true);
                    if (GetComponent<Renderer>().isVisible)
                    {
                        root.GetComponent<MelteLor.SFXManager>().playSound("Goat_Beh", this.gameObject);
                        root.GetComponent<MelteLor.SFXManager>().stopSFX("Goat_Stampede", this.gameObject);
                        root.GetComponent<MelteLor.SFXManager>().playSound("Goat_Stampede", this.gameObject, true);
                        root.GetComponent<MelteLor.SFXManager>().setSFXVol("Goat_Stampede", this.gameObject, 100, 0.1f);
                    }
                    running = true;
                    idleTimeCounter = 0;
                }
            }
        }
	}

    private void OnBCEnterNode(Node nodeReached)
    {
        // Starts the fight only for the assigned node and only while alive, running at once;
        // goingRight starts false, so the first pass is checked against the left column and bound.
        if (nodeReached == node && !dead)
        {
            startFight = true;
            running = true;
            GetComponent<Animator>().SetBool("Run", true);
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().playSound("Goat_Beh", this.gameObject);
                root.GetComponent<MelteLor.SFXManager>().stopSFX("Goat_Stampede", this.gameObject);
                root.GetComponent<MelteLor.SFXManager>().playSound("Goat_Stampede", this.gameObject, true);
                root.GetComponent<MelteLor.SFXManager>().setSFXVol("Goat_Stampede", this.gameObject, 100, 0.1f);
            }
        }
    }

    private void OnDeath()
    {
        // Setting dead stops all movement in Update; the stampede volume change runs even off
        // screen, while the death cry needs the goat to be visible.
        dead = true;
        root.GetComponent<MelteLor.SFXManager>().setSFXVol("Goat_Stampede", this.gameObject, 0, 0.3f);
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<MelteLor.SFXManager>().playSound("Goat_Death", this.gameObject);
        }
    }

    private void OnHeadbuttAnimationEvent()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<MelteLor.SFXManager>().playSound("Goat_Beh", this.gameObject);
            root.GetComponent<MelteLor.SFXManager>().playSound("Goat_Headbutt", this.gameObject);
        }
        mainCamera.shake(0.2f, Players.Both);
        // Only the child whose belowObject is null, the bottom of the faced column, is knocked
        // out: it gets OnDeath, stops acting as a GolemBlock, becomes an active EnemyProjectile
        // and leaves the column for Root; break stops after one block.
        if (goingRight)
        {
            foreach(Transform child in rightColumn.transform)
            {
                if(child.GetComponent<GolemBlock>().belowObject == null)
                {
                    child.SendMessage("OnDeath");
                    child.GetComponent<GolemBlock>().enabled = false;
                    child.GetComponent<Enemy.EnemyProjectile>().enabled = true;
                    child.parent = root.transform;
                    break;
                }
            }
        }
        else
        {
            foreach (Transform child in leftColumn.transform)
            {
                if (child.GetComponent<GolemBlock>().belowObject == null)
                {
                    child.SendMessage("OnDeath");
                    child.GetComponent<GolemBlock>().enabled = false;
                    child.GetComponent<Enemy.EnemyProjectile>().enabled = true;
                    child.parent = root.transform;
                    break;
                }
            }
        }
    }
}
