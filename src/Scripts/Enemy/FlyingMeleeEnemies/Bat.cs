/*
 * Bat that hangs at its starting spot, waits timeToFly seconds, swoops down and rises back past
 * its start height, then lands there and turns around. Update alternates between two phases. The
 * still phase counts down and triggers Fly. The flying phase integrates a vertical speed that
 * starts at -descentSpeed and rises by ascendSpeed each second. OnDeath sets dead, which freezes
 * Update.
 */
using UnityEngine;
using MelteLor;

namespace Enemy {
  public class Bat : MonoBehaviour {    
    public float horizontalSpeed = 1.0f;
    public float ascendSpeed = 1.0f;    
    public float descentSpeed = 1.0f;
    public float timeToFly = 1.0f;

    float timeToFlyCounter;
    float currentVerticalSpeed;
    Vector3 originalPosition;
    private bool still = true;
    private bool dead;
    GameObject root;
  
    // Use this for initialization
    void Start () {
        root = GameObject.Find("Root");
        currentVerticalSpeed = -descentSpeed;
        originalPosition = transform.position;
        timeToFlyCounter = timeToFly;
    }
  
    // Update is called once per frame
    void Update () {
        if (!dead)
        {
            if (!still)
            {
                // Worked example: with descentSpeed 1 and ascendSpeed 1, the vertical speed is -1
                // at takeoff, 0 after one second (the lowest point) and +1 after two seconds, when
                // the bat climbs back past its start height.
                currentVerticalSpeed += ascendSpeed * Time.deltaTime;
                GetComponent<Rigidbody2D>().velocity = new Vector2(-horizontalSpeed, currentVerticalSpeed);
                // Only the y is restored, while the x keeps its new value, so each swoop shifts
                // the bat sideways. horizontalSpeed and the sprite's x scale are both negated, so
                // the next swoop goes the other way.
                if (transform.position.y > originalPosition.y)
                {
                    originalPosition.x = transform.position.x;
                    transform.position = originalPosition;
                    currentVerticalSpeed = -descentSpeed;
                    transform.GetComponent<Animator>().SetTrigger("Stop");
                    still = true;
                    timeToFlyCounter = timeToFly;
                    horizontalSpeed = -horizontalSpeed;
                    Vector3 normalScale = transform.localScale;
                    normalScale.x = -normalScale.x;
                    transform.localScale = normalScale;
                    GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
                }
            }
            else
            {
                timeToFlyCounter -= Time.deltaTime;
                if (timeToFlyCounter <= 0.0f)
                {
                    still = false;
                    if (GetComponent<Renderer>().isVisible)
                    {
                        root.GetComponent<SFXManager>().playSound("Bat_Fly", gameObject);
                    }
                    transform.GetComponent<Animator>().SetTrigger("Fly");
                }
            }
        }
    }

    void OnDeath()
    {
        dead = true;
        GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Piranha_Death", gameObject);
        }
    }
  }
}
