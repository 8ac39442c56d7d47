/*
 * On death, plays a sound if visible and spawns a poison cloud at each child named
 * PoisonCloudPivot1, PoisonCloudPivot2 and so on, destroying each cloud after cloudDuration
 * seconds.
 */
using UnityEngine;
using MelteLor;

public class PoisonMushroom : MonoBehaviour {
  public GameObject poisonCloud;
  public float cloudDuration;
  private GameObject root;

  void Start() {
    root = GameObject.Find("Root");
  }

  void Update() {

  }

  private void OnDeath() {
    if (GetComponent<Renderer>().isVisible) {
      root.GetComponent<SFXManager>().playSound("Mushroom_Death", this.gameObject);
    }
    // Tries numbers 1 to childCount and skips missing names, so with 3 children and pivots
    // numbered 1 and 3, both clouds still spawn.
    for (int i = 1; i < transform.childCount + 1; i++) {
      if (transform.Find("PoisonCloudPivot" + i) == null) {
        continue;
      }
      GameObject poisonCloudPivot = transform.Find("PoisonCloudPivot" + i).gameObject;
      Destroy(
        Instantiate(
          poisonCloud,
          poisonCloudPivot.transform.position,
          poisonCloudPivot.transform.rotation
        ),
        cloudDuration
        );
    }
  }
}
