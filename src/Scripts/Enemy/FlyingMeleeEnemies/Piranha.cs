/*
 * Piranha that leaps from the water on spawn. Start gives it an upward speed of jumpSpeed, plays
 * the jump sound and starts Splash. Update then lowers that speed by fallingSpeed each second
 * while moving the fish left, and pins the Splash child to the launch point. Once the first splash
 * has ended and the fish falls back to its launch height, a second splash starts and the body is
 * hidden. The end of that second splash destroys the object.
 */
using UnityEngine;
using MelteLor;


namespace Enemy {
  public class Piranha : MonoBehaviour {    
    public float horizontalSpeed = 1.0f;
    public float fallingSpeed = 1.0f;    
    public float jumpSpeed = 1.0f;

    float currentVerticalSpeed;
    Vector3 originalPosition;
    bool firstSplash, secondSplash;
    GameObject root;
    private bool dead;

    // Use this for initialization
    void Start () {
        root = GameObject.Find("Root");
        currentVerticalSpeed = jumpSpeed;
        originalPosition = transform.position;
        root.GetComponent<SFXManager>().playSound("Piranha_Jump", gameObject);
        transform.GetComponent<Animator>().SetTrigger("Splash");
    }
  
    // Update is called once per frame
    void Update () {
        if (!dead)
        {
            currentVerticalSpeed -= fallingSpeed * Time.deltaTime;
            GetComponent<Rigidbody2D>().velocity = new Vector2(-horizontalSpeed, currentVerticalSpeed);

            transform.Find("Splash").transform.position = originalPosition;

            if (transform.position[1] <= originalPosition[1] && !secondSplash && firstSplash)
            {
                originalPosition = transform.position;
                root.GetComponent<SFXManager>().playSound("Piranha_Jump", gameObject);
                transform.GetComponent<Animator>().SetTrigger("Splash");
                transform.GetComponent<Renderer>().enabled = false;
                secondSplash = true;
            }
        }
    }

    void OnDeath()
    {
        // Setting secondSplash here means the next Splash animation end, once the first one has
        // ended, destroys the dead piranha.
        secondSplash = true;
        dead = true;
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        root.GetComponent<SFXManager>().playSound("Piranha_Death", gameObject);
    }

    void OnSplashAnimationEnd()
    {
        if (!firstSplash)
        {
            firstSplash = true;
        }
        else
        {
            if (secondSplash)
            {
                Destroy(gameObject);
            }
        }
    }
  }
}
