/*
 * Runs a boss fight in which the boss hops between fixed landing points along randomly chosen
 * routes, attacks with a tongue once a route is used up, and spawns smaller enemies on a separate
 * timer. startFight must run before Update does anything: it reads the landing points, fixes the
 * jump gravity and sets activated. Each Update waits out the action timer, then moves a jump in
 * progress, fires the attack, or asks the Animator for the next jump. Animator events launch jumps
 * and end attacks, the tongue object reports a catch through hitByTongue, and OnHit shows an eye
 * sprite as health falls past quarter thresholds.
 */
using UnityEngine;
using GryphonKnight;
using System.Collections.Generic;
using MelteLor;

public class Frogmoth : MonoBehaviour {
  public MainCameraBahavior mainCamera;
  public GameObject tongue;
  /// <summary>
  /// Degrees; limitedTongueAngle clamps the aim to [minTongueAngle, maxTongueAngle] on the right
  /// half and to the mirrored range [180 - max, 180 - min] on the left half.
  /// </summary>
  public float maxTongueAngle;
  public float minTongueAngle;
  //Mini frogs
  public GameObject miniFrogs;
  //Jump 0 -> ground position
  public float jumpInitialSpeed = 3f;
  public float jumpTime = 2.0f; //how much time takes to frogmoth reach the position in the air
  //Jump sequence belongs to neutral start point position
  public List<PositionList> jumpSequence0 = new List<PositionList>();
  //Jump sequence belongs to right up start point position
  public List<PositionList> jumpSequence2 = new List<PositionList>();
  //Time stuff
  public float timeBetweenActions = 1.5f; //how much time is wait between actions (Jumps, attacks...)
  public float timeToSpawnMiniFrogs = 4f; //How much time takes for the frogmoth to spawn mini frogmodths in the right corner
  //Spawn stuff
  public int maximumNumberOfMiniFrogmoths = 6; // the maximum number of frogmoths allowed in the arena
  //Logic stuff
  private int damageThreshold;
  /// <summary>
  /// Health at the last eye change, starting at full health; OnHit needs it strictly above a
  /// threshold, so each threshold can fire only once.
  /// </summary>
  private int lastThreshold;  
  private GameObject root;
  /// <summary>
  /// Starts true so a route is chosen before the first jump; animation events set it again after
  /// each attack.
  /// </summary>
  private bool shouldDecideJump = true;

  /// <summary>
  /// Set once by startFight; negative, and applied by hand in Update rather than through the
  /// physics gravity.
  /// </summary>
  private float gravity = 0;
  /// <summary>
  /// World positions of JumpPosition's children named 0, 1, 2...; route entries and the current and
  /// next indices all point into this list.
  /// </summary>
  private List<Vector3> jumpPosition = new List<Vector3>();
  /// <summary>
  /// Seconds left in the current jump; getInitialJumpSpeed sets it at launch and Update lands the
  /// boss when it runs out.
  /// </summary>
  private float jumpTimeCounter;

  private bool activated = false;

  private bool jumping = false;
  private GameObject tonguePivot;
  private Vector3 miniFrogsSpawnPosition;
  private float timeToSpawnMiniFrogsCounter;
  private float timeBetweenActionsCounter;

  private int currentJumpSequence;                //Number of the current sequence between two concret positions
  private int currentJumpSequencePosition;        //The jump position number into the jump sequence
  /// <summary>
  /// Only 0 and 2 select a route list; any other value leaves nextJumpPosition unchanged.
  /// </summary>
  private int currentStartJumpPosition;           //The jump position where the sequence has started
  private int currentJumpPosition;                //Exact position of the jump
  private int nextJumpPosition;                   //Next position target

  private int miniFrogmothCount;                  //Current on screen mini frogmodths

  /// <summary>
  /// Set when the Jump trigger is sent and cleared by OnJumpAnimationStart, so the trigger is not
  /// sent again every frame while the animation reaches its launch event.
  /// </summary>
  private bool waitingForJump = false;
  private bool isDescending = false;

  /// <summary>
  /// Set when a route is used up; the next idle turn fires the Attack trigger instead of a jump.
  /// </summary>
  private bool useTongue;

  /// <summary>
  /// Set by hitByTongue; OnTongueAnimationEnd reads it to choose between chewing and going straight
  /// back to jumping.
  /// </summary>
  private bool tongueHit = false;

  /// <summary>
  /// Wraps a list so routes can be edited as a list of lists in the Inspector, since Unity does not
  /// serialize nested lists directly.
  /// </summary>
  [System.Serializable]
  public class PositionList
  {
    public List<int> positions;
  }

  void Start() {
    root = GameObject.Find("Root");

    currentJumpPosition = 0;
    nextJumpPosition = 1;

    // Integer quarter of starting health; OnHit uses three, two and one times this. HP 102 gives
    // 25, so the thresholds are 75, 50 and 25.
    damageThreshold = GetComponent<Enemy.Enemy>().HP / 4;
    lastThreshold = GetComponent<Enemy.Enemy>().HP;
  }

  void Update() {
    if (activated) {
      // Keeps counting down while waiting for animation events, so it can sink far below zero;
      // only a landing or an animation event starts a fresh wait.
      timeBetweenActionsCounter -= Time.deltaTime;
      if (timeBetweenActionsCounter < 0) {
        if (jumping) {
          jumpTimeCounter -= Time.deltaTime;
          if (jumpTimeCounter > 0) {
            // Only vertical speed changes during flight; horizontal speed stays as set at launch.
            GetComponent<Rigidbody2D>().velocity += new Vector2(0, gravity * Time.deltaTime);
            if (GetComponent<Rigidbody2D>().velocity.y < 0 && !isDescending) {
              GetComponent<Animator>().SetTrigger("JumpDescent");
              isDescending = true;
            }
          } else {
            // Time is up: stop, and snap to the exact landing point so frame-by-frame integration
            // error does not carry into the next jump.
            GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
            GetComponent<Animator>().SetTrigger("ReachGround");
            mainCamera.shake(0.2f, Players.Both);

            transform.position = jumpPosition[nextJumpPosition];
            currentJumpPosition = nextJumpPosition;
            currentJumpSequencePosition++;

            timeBetweenActionsCounter = timeBetweenActions;
            jumping = false;
            isDescending = false;

            #region Decide next position
            if (currentStartJumpPosition == 0) {
              // Example: route [3, 1] from point 0 targets 3 first; after that landing the
              // position is 1, so the target becomes 1; after the next landing the position is 2,
              // equal to Count, so the tongue is used.
              if (currentJumpSequencePosition < jumpSequence0[currentJumpSequence].positions.Count) {
                nextJumpPosition = jumpSequence0[currentJumpSequence].positions[(currentJumpSequencePosition)];
              } else {
                useTongue = true;
                // A default only; the route chosen after the attack replaces it.
                nextJumpPosition = 1;
              }
            } 
            
            else if (currentStartJumpPosition == 2) {
              if (currentJumpSequencePosition < jumpSequence2[currentJumpSequence].positions.Count) {
                nextJumpPosition = jumpSequence2[currentJumpSequence].positions[(currentJumpSequencePosition)];
              } else {
                useTongue = true;
                nextJumpPosition = 1;
              }
            }           
            #endregion
          }
        } 
        #region Attack or jump depending on Up posibilities
        else if (useTongue) {
          GetComponent<Animator>().SetTrigger("Attack");
          useTongue = false;
          // Holds the action timer far past the attack; OnTongueAnimationEnd or OnChewAnimationEnd
          // resets it to timeBetweenActions when the attack actually finishes.
          timeBetweenActionsCounter = timeBetweenActions * 100;
        }
        else if (!waitingForJump) {
          // Only requests the animation; the boss leaves the ground in OnJumpAnimationStart.
          GetComponent<Animator>().SetTrigger("Jump");
          waitingForJump = true;
        }
        #endregion
      }
      #region Calcultate first jump position
      else if (shouldDecideJump) {
        // Runs only while the wait is still positive, so the route is picked during the pause
        // before a jump, keyed on the point the boss stands on; currentJumpSequencePosition is 0
        // after each reset.
        if (currentStartJumpPosition == 0) {
          // The integer Random.Range excludes its upper bound, giving 0 to Count - 1; the list
          // must hold at least one route with at least one position.
          currentJumpSequence = Random.Range(0, jumpSequence0.Count);
          nextJumpPosition = jumpSequence0[currentJumpSequence].positions[currentJumpSequencePosition];   
        } 
        else if (currentStartJumpPosition == 2) {
          currentJumpSequence = Random.Range(0, jumpSequence2.Count);
          nextJumpPosition = jumpSequence2[currentJumpSequence].positions[currentJumpSequencePosition];            
        }

        shouldDecideJump = false;
      }
      #endregion

      // Runs on its own in parallel with jumps and attacks, for as long as the fight is active.
      timeToSpawnMiniFrogsCounter -= Time.deltaTime;
      if (timeToSpawnMiniFrogsCounter < 0) {
        #region Mini frogmoths
        // At the cap nothing spawns but the timer still resets, so the next try is a full interval
        // later.
        if (miniFrogmothCount < maximumNumberOfMiniFrogmoths) {
          miniFrogmothCount++;
          GameObject miniFrogmoth = Instantiate(
            miniFrogs,
            miniFrogsSpawnPosition,
            transform.rotation
          );
          miniFrogmoth.GetComponent<Enemy.MiniFrogmoth>().jumpOffScreen = true;
          miniFrogmoth.transform.parent = root.transform;
        }
        timeToSpawnMiniFrogsCounter = timeToSpawnMiniFrogs;
        #endregion
      }
    }
  }

  /// <summary>
  /// Must run before Update acts and before any jump. Gravity -(v / (T/2)) makes a launch at
  /// jumpInitialSpeed peak at jumpTime/2 and return to launch height at jumpTime; with 3 and 2 it
  /// is -3.
  /// </summary>
  private void startFight() {
    tonguePivot = transform.Find("TonguePivot").gameObject;
    miniFrogsSpawnPosition = transform.Find("MiniFrogsPivot").transform.position;

    //Frogmoth first jump gravity
    gravity = -(jumpInitialSpeed / (jumpTime / 2));
    jumpTimeCounter = jumpTime;

    timeBetweenActionsCounter = timeBetweenActions;
    timeToSpawnMiniFrogsCounter = timeToSpawnMiniFrogs;

    // Each name from 0 to childCount - 1 must exist under JumpPosition, and the list order follows
    // those names.
    for (int c = 0; c < transform.Find("JumpPosition").childCount; c++) {
      jumpPosition.Add(transform.Find("JumpPosition/" + c).transform.position);
    }

    activated = true;
  }

  //Jump speed deduced from final height
  private Vector3 getInitialJumpSpeed(int jumpStartIndex, int jumpFinishIndex) {
    // Height of the landing point relative to the start; negative when landing lower.
    float yFinal = jumpPosition[jumpFinishIndex].y - jumpPosition[jumpStartIndex].y;
    // Solves y = v t + g t²/2 and gives how much longer than jumpTime the jump lasts. With v 3 and
    // g -3, a landing at the same height gives 0, and one 1 lower gives (3 - √15)/-3 ≈ 0.29 s,
    // 2.29 s in total. A target above the apex v²/(-2g), 1.5 here, has no real root.
    float actualJumpTime = (jumpInitialSpeed - Mathf.Sqrt(jumpInitialSpeed * jumpInitialSpeed + 2 * gravity * yFinal)) / gravity;
    jumpTimeCounter = jumpTime + actualJumpTime;
    // Horizontal speed covers the x distance in exactly the total flight time, so the boss arrives
    // above the target when Update snaps it.
    return new Vector3(
      (jumpPosition[jumpFinishIndex].x - jumpPosition[jumpStartIndex].x) / jumpTimeCounter,
      jumpInitialSpeed,
      0
    );
  } 

  #region Animation Events
  private void OnJumpAnimationStart() {
    // FrogmothActor shares this object and Animator; the enabled check makes the event act only
    // while this script drives the boss.
    if (GetComponent<Frogmoth>().enabled) {
      jumping = true;
      waitingForJump = false;
      GetComponent<Rigidbody2D>().velocity = getInitialJumpSpeed(currentJumpPosition, nextJumpPosition);
    }
  }

  private void OnTongueAnimationEnd() {
    if (GetComponent<Frogmoth>().enabled) {
      // On a catch, chewing comes first and OnChewAnimationEnd does the reset. Otherwise reset
      // now: the current point becomes the new route start and a route is picked during the next
      // wait.
      if (tongueHit) {
        GetComponent<Animator>().SetBool("Chew", true);
      } else {
        shouldDecideJump = true;
        currentStartJumpPosition = currentJumpPosition;
        currentJumpSequencePosition = 0;
        timeBetweenActionsCounter = timeBetweenActions;
      }
    }
  }

  private void OnChewAnimationEnd() {
    shouldDecideJump = true;
    currentStartJumpPosition = currentJumpPosition;
    currentJumpSequencePosition = 0;
    timeBetweenActionsCounter = timeBetweenActions;
    tongueHit = false;
    // Clearing Chew lets the Animator leave the chewing state.
    GetComponent<Animator>().SetBool("Chew", false);
  }
  #endregion

  /// <summary>
  /// At most one branch runs per hit, and each needs health strictly below its threshold and
  /// lastThreshold strictly above it. With HP 100, going from 80 to 70 shows Eye1 and stores 70, so
  /// later hits under 75 no longer match that branch.
  /// </summary>
  private void OnHit() {
    int newLife = GetComponent<Enemy.Enemy>().HP;
    if (newLife < damageThreshold * 3  && lastThreshold > damageThreshold * 3) {
      transform.Find("Eye1").GetComponent<Renderer>().enabled = true;

      root.GetComponent<SFXManager>().playSound("Frogmoth_CloseEye", this.gameObject);
      lastThreshold = newLife;
    } else if (newLife < damageThreshold * 2 && lastThreshold > damageThreshold * 2) {
      transform.Find("Eye2").GetComponent<Renderer>().enabled = true;

      root.GetComponent<SFXManager>().playSound("Frogmoth_CloseEye", this.gameObject);
      lastThreshold = newLife;
    } else if (newLife < damageThreshold  && lastThreshold > damageThreshold) {
      transform.Find("Eye3").GetComponent<Renderer>().enabled = true;

      root.GetComponent<SFXManager>().playSound("Frogmoth_CloseEye", this.gameObject);
      lastThreshold = newLife;
    }
  }

  #region Animation Events
  /// <summary>
  /// Turns to +x scale when the next landing point has a higher index and to -x otherwise;
  /// limitedTongueAngle reads this sign.
  /// </summary>
  private void OnReachGroundAnimationEnd() {
    Vector3 scale = transform.localScale;
    if (currentJumpPosition < nextJumpPosition) {
      scale.x = 1;
    } else {
      scale.x = -1;
    }
    transform.localScale = scale;
  }
  #endregion

  private void hitByTongue() {
    tongueHit = true;
  }

  /// <summary>
  /// The broadcast reaches every receiver under Root, among them FrogmothTongue, which turns off
  /// its collider. The no-hit achievement also needs CurrentDifficulty above 0, and IsHit is
  /// cleared afterwards in every case.
  /// </summary>
  private void OnDeath() {
    root.BroadcastMessage("OnBCFrogmothDefeated", SendMessageOptions.DontRequireReceiver);   
    Achievement.unlockAchievement(AchievementConstants.AC_MAGIC_STAGE_PART_1);

    if (!GameState.GetBool("IsHit") && GameState.GetInt("CurrentDifficulty") > 0) {
      Achievement.unlockAchievement(AchievementConstants.AC_NO_HIT_ON_MAGIC_STAGE_PART_1);
    }
    GameState.SetBool("IsHit", false);
  }

  #region Animation Events
  /// <summary>
  /// Stops Update and this collider, slows the whole game to 0.3 speed through timeScale, and
  /// starts the cutscene.
  /// </summary>
  private void OnDeathAnimationStart() {
    activated = false;
    GetComponent<Collider2D>().enabled = false;
    root.BroadcastMessage("OnBlink", new object[] { 0f, 0.2f, 0.4f, 0.5f });
    Time.timeScale = 0.3f;
    root.BroadcastMessage("startCutscene", "Frogmoth02");
  }

  private void OnReleaseKnightFromChewAnimation() {
    // The target comes from the current boss that BossManager on FrogmothPivot reports, not from
    // this transform.
    GryphonKnight.GryphonKnight.instance.GetComponent<KnightActor>().moveToPosition(
      GameObject.Find("FrogmothPivot").GetComponent<BossManager>().getCurrentBoss().transform.Find("KnightReleasePivot").transform.position
    );
  }
  #endregion

  #region BroadCasts
  /// <summary>
  /// Deaths while the fight is inactive leave the count unchanged.
  /// </summary>
  private void MiniFrogmothDeath() {
    if (activated) {
      miniFrogmothCount--;
    }
  }
  #endregion

  #region Animation Events
  /// <summary>
  /// Spawns the tongue at TonguePivot and passes this object to it, so the tongue can call
  /// hitByTongue on a catch.
  /// </summary>
  private void spawnTongue() {
    GameObject tongueClone = Instantiate(
      tongue,
      tonguePivot.transform.position,
      tonguePivot.transform.rotation
    );

    tongueClone.GetComponent<FrogmothTongue>().setFather(this.gameObject);

    // Radians in (-π, π], measured from the tongue's spawn point to the knight.
    float exitAngle = Mathf.Atan2(
      GryphonKnight.GryphonKnight.instance.transform.position.y - tongueClone.transform.position.y,
      GryphonKnight.GryphonKnight.instance.transform.position.x - tongueClone.transform.position.x
    );
    tongueClone.transform.localEulerAngles = new Vector3(0, 0, limitedTongueAngle(exitAngle) * Mathf.Rad2Deg);
  }

  /// <summary>
  /// Example with max 60 and min 10, facing +x, knight at 30°: the shift gives 120°, already inside
  /// [120°, 170°], so 120° is returned.
  /// </summary>
  private float limitedTongueAngle(float exitAngle) {
    float angle = exitAngle;
    // Facing +x with the knight on the right half pushes the angle a quarter turn away from 0,
    // into the left half; facing -x with the knight on the left half pulls it a quarter turn
    // toward 0.
    if (Mathf.Abs(exitAngle) < Mathf.PI / 2 && this.transform.localScale.x > 0) {
      angle = angle < 0 ? angle - (Mathf.PI / 2) : angle + (Mathf.PI / 2);
    } else if (Mathf.Abs(exitAngle) > Mathf.PI / 2 && this.transform.localScale.x < 0) {
      angle = angle < 0 ? angle + (Mathf.PI / 2) : angle - (Mathf.PI / 2);
    }

    if (Mathf.Abs(angle) > Mathf.PI / 2) {
      // Moves negative left-half angles into π..3π/2, so both ends of the left half compare on one
      // scale before clamping.
      angle = (angle < 0 ? angle + 2 * Mathf.PI : angle);

      float maxTongueAngleRad = (180 - maxTongueAngle) * Mathf.Deg2Rad;
      float minTongueAngleRad = (180 - minTongueAngle) * Mathf.Deg2Rad;
      angle = angle < maxTongueAngleRad ? maxTongueAngleRad : angle;
      angle = angle > minTongueAngleRad ? minTongueAngleRad : angle;
    } else {
      // Right half: clamps directly into [minTongueAngle, maxTongueAngle] degrees, converted to
      // radians.
      angle = (angle > maxTongueAngle * Mathf.Deg2Rad ? maxTongueAngle * Mathf.Deg2Rad : angle);
      angle = (angle < minTongueAngle * Mathf.Deg2Rad ? minTongueAngle * Mathf.Deg2Rad : angle);
    }
    return angle;
  }
  #endregion
}
