/*
 * Runs the elephant's archer onto its parent's position like the melee rider, then stops its
 * Animator and hands control to ShootingEnemy; on death it asks the elephant to check for defeat.
 */
using UnityEngine;

public class VikingElephantRiderArcher : MonoBehaviour
{
  public GameObject elephant;
  
  private Vector2 velocity;
  private float runningTime;


  void Start() {
  }


  void Update() {
    if (runningTime > 0) {
      runningTime -= Time.deltaTime;
      transform.Translate(velocity * Time.deltaTime);

      if (runningTime <= 0f) {
        transform.position = transform.parent.position;
        GetComponent<Animator>().SetTrigger("Stop");
        // ShootingEnemy stays disabled until arrival, so its Update does not run while the archer
        // moves.
        GetComponent<Enemy.ShootingEnemy>().enabled = true;
        GetComponent<Enemy.ShootingEnemy>().allowedToShoot(false);
        GetComponent<Enemy.ShootingEnemy>().runningLoops = -1;
      }
    }
  }


  void OnDeath() {
    elephant.GetComponent<WarElephant>().checkDefeat();
    Destroy(gameObject, 1.5f);
  }


  public void goToParentPosition(float time) {
    runningTime = time;
    velocity = (transform.parent.position - transform.position) / time;
  }
}
