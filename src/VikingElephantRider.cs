/*
 * Moves an elephant rider onto its parent's position over a set time, picking up the shield on the
 * way, and reports its death to the elephant. goToParentPosition sets the velocity and timer that
 * Update consumes.
 */
using UnityEngine;
using MelteLor;

public class VikingElephantRider : MonoBehaviour
{
  public GameObject elephant;
  public GameObject shield;

  private Vector2 velocity;
  private float runningTime;
  private GameObject root;

  void Start() {
    root = GameObject.Find("Root");
  }

  void Update() {
    if (runningTime > 0) {
      runningTime -= Time.deltaTime;
      transform.Translate(velocity * Time.deltaTime);

      // Take the shield once close enough to it
      if (transform.position.x - shield.transform.position.x < 0.04) {
        shield.SetActive(false);
        transform.Find(shield.name).gameObject.GetComponent<Renderer>().enabled = true;
      }

      if (runningTime <= 0f) {
        // Snaps exactly onto the parent to absorb the last frame's overshoot.
        transform.position = transform.parent.position;
        GetComponent<Animator>().SetBool("Running", false);
      }
    }
  }


  void OnDeath() {
    deathSFX();
    elephant.GetComponent<WarElephant>().checkDefeat();
    Destroy(gameObject, 1.5f);
  }


  public void goToParentPosition(float time) {
    runningTime = time;
    GetComponent<Animator>().SetBool("Running", true);
    // Velocity covers the whole offset in the given time: a parent 3 units left with time 1.5
    // gives 2 units per second leftward.
    velocity = (transform.parent.position - transform.position) / time;
  }


  public void deathSFX() {
    int deathId = Random.Range(0, 4);
    if (GetComponent<Renderer>().isVisible) {
      root.GetComponent<SFXManager>().playSound("Viking_Death" + deathId, gameObject);
    }
  }
}
