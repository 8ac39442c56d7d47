/*
 * Controls a lioness that runs horizontally by setting its Rigidbody2D velocity every frame. While
 * visible it counts down to a jump whose arc is computed here by subtracting fallingSpeed from the
 * vertical speed, and landing on a Floor trigger resets the jump; while off screen it counts down
 * to reverse direction. Trigger contacts start attacks against the Player, force jumps at
 * LionessJump and block timed jumps inside LionessBarrier.
 */
using UnityEngine;
using MelteLor;


public class VikingLioness : MonoBehaviour {
  public float runSpeed = 2.0f;
  public float fallingSpeed = 1.0f;
  public float jumpSpeed = 1.0f;
  public float timeToJump = 2.0f;
  public float runSpeedMultiplierOnJump = 1.5f;
  public float timeToChangeDirection = 2.0f;
  public GameObject corpse;
  public MainCameraBahavior mainCamera;
  public bool credits;
  public bool male;

  private GameObject root;
  private bool dead;
  private bool isAttacking;
  /// <summary>
  /// Cleared while inside a LionessBarrier trigger; it blocks only the timed jump, not one forced
  /// by LionessJump.
  /// </summary>
  private bool canJump = true;
  /// <summary>
  /// False until the lioness has been visible, so it never turns around before being seen, and
  /// cleared again by each turn.
  /// </summary>
  private bool canChangeDirection;
  private float currentVerticalSpeed;
  private float timeToJumpCounter;
  private float timeToChangeDirectionCounter;

  private bool jumping;
  private bool once;
  private bool decreaseSpeedOnlyOnce;


  void Start() {
    root = GameObject.Find("Root");
    mainCamera = GameObject.Find("3-MainCamera").gameObject.GetComponent<MainCameraBahavior>();
    currentVerticalSpeed = jumpSpeed;
    timeToJumpCounter = timeToJump;
    timeToChangeDirectionCounter = timeToChangeDirection;
  }


  void Update () {
    if (GetComponent<Renderer>().isVisible) {
      // Undoes the doubling from changeDirection on the first visible frame after a turn: runSpeed
      // 2 becomes -4 off screen, then -2 here.
      if (decreaseSpeedOnlyOnce) {
        runSpeed = runSpeed / 2;
        decreaseSpeedOnlyOnce = false;
      }

      canChangeDirection = true;

      // If in mainCamera, start jump timer
      if (!jumping && canJump) {
        timeToJumpCounter -= Time.deltaTime;
        if (timeToJumpCounter <= 0) {
          jump();
        }
      }
    }
    
    // Direction changes run only off screen, outside credits, while alive and on the ground.
    if (!GetComponent<Renderer>().isVisible && !dead && canChangeDirection && !jumping && !credits) {
      timeToChangeDirectionCounter -= Time.deltaTime;
      if (timeToChangeDirectionCounter <= 0) {
        changeDirection();
      }
    }

    // While jumping...
    if (jumping) {
      // Gravity
      currentVerticalSpeed -= fallingSpeed * Time.deltaTime;
      // Move body
      GetComponent<Rigidbody2D>().velocity = new Vector2(-runSpeed * runSpeedMultiplierOnJump, currentVerticalSpeed);
      if (currentVerticalSpeed <= 0 && !once) {
        transform.GetComponent<Animator>().SetTrigger("Fall");
        once = true;
      }

    } else {
      // A positive runSpeed moves left, since the velocity uses its negation.
      GetComponent<Rigidbody2D>().velocity = new Vector2(-runSpeed, 0);
    }
  }


  void SpawnCorpse() {
    GameObject tempViking = transform.Find("Viking").gameObject;
    var spawnedCorps = Instantiate(corpse, tempViking.transform.position, transform.rotation);
    // Copies the scale so the corpse faces the same way as the flipped sprite.
    spawnedCorps.transform.localScale = transform.localScale;
  }


  void OnDeath() {
    if (GetComponent<Renderer>().isVisible) {
      if (male) {
        root.GetComponent<SFXManager>().playSound("Viking_Death0", gameObject);
      } else {
        root.GetComponent<SFXManager>().playSound("Lioness_DeathFemale", gameObject);
      }
    }
    dead = true;
  }


  void OnTriggerEnter2D(Collider2D other) {
    // Trigger started
    if (gameObject != null && other.tag == "Player" && !isAttacking && !dead) {
      transform.GetComponent<Animator>().SetTrigger("Attack");
      isAttacking = true;
    }

    if (other != null && other.tag == "Floor" && jumping) {
      transform.GetComponent<Animator>().SetBool("ReachGround", true);
      if (GetComponent<Renderer>().isVisible) {
        root.GetComponent<SFXManager>().playSound("Lioness_Land", gameObject);
      }

      GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
      jumping = false;
      // The jump timer and vertical speed are reset only here on landing; jump itself leaves them
      // unchanged.
      timeToJumpCounter = timeToJump;
      currentVerticalSpeed = jumpSpeed;
      once = false;
    }

    if (other != null && other.gameObject.name == "LionessJump" && !jumping) {
      jump();
    }
  }


  void OnTriggerStay2D(Collider2D other) {
    if (other != null && other.gameObject.name == "LionessBarrier") {
      canJump = false;
    }
  }

  void OnTriggerExit2D(Collider2D other) {
    if (other != null && other.gameObject.name == "LionessBarrier") {
      canJump = true;
    }
  }


  void onAttackEnd() {
    // Lets the next Player trigger entry start another attack.
    isAttacking = false;
  }


  void OnAttackAnimationEvent() {
    if (GetComponent<Renderer>().isVisible) {
      if (male) {
        root.GetComponent<SFXManager>().playSound("Lioness_AttackMale", gameObject);
      } else {
        root.GetComponent<SFXManager>().playSound("Lioness_AttackFemale", gameObject);
      }
    }
  }


  // --------------------
  // Helpers
  // --------------------

  void jump() {
    if (GetComponent<Renderer>().isVisible) {
      root.GetComponent<SFXManager>().playSound("Lioness_Jump", gameObject);
    }

    transform.GetComponent<Animator>().SetTrigger("Jump");
    transform.GetComponent<Animator>().SetBool("ReachGround", false);

    jumping = true;
  }


  void changeDirection() {
    runSpeed = -runSpeed * 2;
    canChangeDirection = false;
    decreaseSpeedOnlyOnce = true;
    timeToChangeDirectionCounter = timeToChangeDirection;

    // Flip sprite
    Vector3 temp = transform.localScale;
    temp.x = -temp.x;
    transform.localScale = temp;
  }
}
