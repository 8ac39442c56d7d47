/*
 * Drives the boss's scripted vertical entrance jump, then hands control to Frogmoth.
 * jumpToPosition stores the target and solves gravity for a jump that lasts 1.5 times
 * Frogmoth.jumpTime; OnJumpActorAnimationStart launches it. Update applies gravity until time runs
 * out, snaps to the target, fires the frogmothReachPosition trigger on Root, enables Frogmoth and
 * disables this script. The other events only play sounds while the renderer is visible.
 */
using UnityEngine;
using MelteLor;

public class FrogmothActor : MonoBehaviour {
  public MainCameraBahavior mainCamera;

  private GameObject root;

  private bool jumping = false;
  private bool isDescending = false;

  private float gravity;
  private Vector3 finalPosition;
  private float jumpTimeCounter;

  private float startingJumpSpeed;

  void Start() {
    root = GameObject.Find("Root");
  }

  void Update() {
    if (jumping) {
      jumpTimeCounter -= Time.deltaTime;
      if (jumpTimeCounter > 0) {
        // Same hand-applied gravity as in Frogmoth: only vertical speed changes.
        GetComponent<Rigidbody2D>().velocity += new Vector2(0, gravity * Time.deltaTime);
        if (GetComponent<Rigidbody2D>().velocity.y < 0 && !isDescending) {
          GetComponent<Animator>().SetTrigger("JumpDescent");
          isDescending = true;
        }
      } else {
        GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
        GetComponent<Animator>().SetTrigger("ReachGround");
        root.SendMessage("activateTrigger", "frogmothReachPosition");
        mainCamera.shake(0.2f, Players.Both);

        // Snapping makes the landing exact even though the frame-by-frame integration drifts.
        transform.position = finalPosition;

        jumping = false;
        isDescending = false;

        // Both scripts share this object and Animator; switching their enabled flags makes
        // Frogmoth's enabled checks pass its animation events from here on.
        GetComponent<Frogmoth>().enabled = true;
        GetComponent<FrogmothActor>().enabled = false;
      }
    }
  }

  #region Animation Events
  private void tongueTheRaven() {
    // Uses Frogmoth's tongue prefab, placed 0.2 left and 0.7 above the body and rotated 90° about
    // z.
    Instantiate(
      GetComponent<Frogmoth>().tongue,
      new Vector3(transform.position.x - 0.2f, transform.position.y + 0.7f, transform.position.z),
      transform.rotation).transform.localEulerAngles = new Vector3(0, 0, 90);
  }

  private void jumpToPosition(float yPosition, float jumpSpeed) {
    // Only y changes; x stays where it is, and the launch speed has no horizontal part.
    finalPosition = new Vector3(transform.position.x, yPosition, transform.position.z);
    GetComponent<Animator>().SetTrigger("Jump");

    startingJumpSpeed = jumpSpeed;

    jumpTimeCounter = GetComponent<Frogmoth>().jumpTime * 1.5f;
    // Example: start y 0, target 2, duration 3 and speed 4 give (2/3 - 4)/3 × 2 ≈ -2.22, and y(3)
    // = -2.22 × 9/2 + 4 × 3 = 2.
    gravity = calculateGravity(yPosition, jumpTimeCounter, jumpSpeed);
  }

  private void OnJumpActorAnimationStart() {
    // Launches only while this script is the one driving the boss; the sound below plays either
    // way.
    if (GetComponent<FrogmothActor>().enabled) {
      jumping = true;
      GetComponent<Rigidbody2D>().velocity = new Vector2(0, startingJumpSpeed);
    }

    if (GetComponent<Renderer>().isVisible)   {
      root.GetComponent<SFXManager>().playSound("Frogmoth_Jump", this.gameObject);
    }
  }
  #endregion

  /// <summary>
  /// yFinal is a world y, and the current y is subtracted to get Yf in the formulas below, so a
  /// call must happen before the boss moves.
  /// </summary>
  private float calculateGravity(float yFinal, float jumpDuration, float jumpVerticalSpeed) {
    /*
     * V(t) = a * t + Vi
     * Vf = a * Jd + Vi
     * (Vf - Vi) / Jd = a
     * 
     * Y(t) = (1/2) * a * t^2 + Vi * t
     * Yf = (1/2) * a * Jd^2 + Vi * Jd
     * Yf = ((1/2) * a * Jd + Vi) * Jd
     * Yf / Jd - Vi = (1/2) * a * Jd
     * 2 * (Yf / Jd - Vi) / Jd = a
     */
    return (((yFinal - transform.position.y) / jumpDuration) - jumpVerticalSpeed) / jumpDuration * 2;
  }

  private void OnDeath() {
    if (GetComponent<Renderer>().isVisible) {
      root.GetComponent<SFXManager>().playSound("Frogmoth_Death", this.gameObject);
    }
  }

  #region SFX Animation Events
  private void OnJumpLandAnimationSFX() {
    if (GetComponent<Renderer>().isVisible) {
      root.GetComponent<SFXManager>().playSound("Frogmoth_JumpLand", this.gameObject);
    }
  }

  private void OnChewAnimationSFX() {
    if (GetComponent<Renderer>().isVisible) {
      root.GetComponent<SFXManager>().playSound("Frogmoth_Chewing", this.gameObject);
    }
  }

  private void OnBiteAnimationSFX() {
    if (GetComponent<Renderer>().isVisible) {
      root.GetComponent<SFXManager>().playSound("Frogmoth_Bite", this.gameObject);
    }
  }

  private void OnSpitAnimationSFX() {
    if (GetComponent<Renderer>().isVisible) {
      root.GetComponent<SFXManager>().playSound("Frogmoth_Spit", this.gameObject);
    }
  }
  #endregion
}
