/*
 * Update counts timeToJump down once jumpOffScreen is set, either by being seen or from outside.
 * It then triggers Jump and sets the Rigidbody2D's velocity every frame until a Floor trigger is
 * entered while falling. OnDeath stops a countdown, but not a jump in progress.
 */
using UnityEngine;
using MelteLor;

namespace Enemy
{
  // Foot soldier sent against the knights: waits timeToJump, jumps in and lands on the floor
  public class VikingSoldier : MonoBehaviour
  {
    public float timeToJump = 0.5f;
    public bool jumpOffScreen;
    public float horizontalSpeed = 1;
    public float jumpSpeed = 3;
    public float fallingSpeed = 6;

    private GameObject root;
    private float timeToJumpCounter;
    private float currentVerticalSpeed;
    private bool jumped;
    private bool jumping;
    private bool dead;

    void Start() {
      root = GameObject.Find("Root");
      timeToJumpCounter = timeToJump;
      currentVerticalSpeed = jumpSpeed;
    }

    void Update() {
      // Off screen it only jumps when told to
      if (GetComponent<Renderer>().isVisible) {
        jumpOffScreen = true;
      }

      if (jumpOffScreen && !jumped && !dead) {
        timeToJumpCounter -= Time.deltaTime;
        if (timeToJumpCounter <= 0) {
          jumped = true;
          jumping = true;
          GetComponent<Animator>().SetTrigger("Jump");
        }
      }

      if (jumping) {
        // With jumpSpeed 3 and fallingSpeed 6 it rises for 0.5 s. Landing needs a negative speed,
        // so a floor touched at takeoff is ignored.
        currentVerticalSpeed -= fallingSpeed * Time.deltaTime;
        // A localScale.x of 1 moves it left, and -1 moves it right.
        GetComponent<Rigidbody2D>().velocity = new Vector2(-horizontalSpeed * transform.localScale.x, currentVerticalSpeed);
      }
    }


    void OnTriggerEnter2D(Collider2D other) {
      if (jumping && currentVerticalSpeed < 0 && other.tag == "Floor") {
        jumping = false;
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        GetComponent<Animator>().SetTrigger("ReachGround");
      }
    }


    void OnDeath() {
      dead = true;
      root.BroadcastMessage("VikingSoldierDeath", SendMessageOptions.DontRequireReceiver);

      // The integer Range excludes 4, so the sounds are Viking_Death0 to Viking_Death3.
      int deathId = Random.Range(0, 4);
      if (GetComponent<Renderer>().isVisible) {
        root.GetComponent<SFXManager>().playSound("Viking_Death" + deathId, gameObject);
      }
    }
  }
}
