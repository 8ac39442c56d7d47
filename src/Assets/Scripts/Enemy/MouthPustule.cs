/*
 * Delays each pustule's Idle animation by its own random time so they do not move in step. On
 * death it plays a sound if visible, turns off every 2D collider and destroys the object after 1.5
 * s.
 */
using UnityEngine;
using GryphonKnight;
using MelteLor;

public class MouthPustule : MonoBehaviour {
  public float desincTime;
  private GameObject root;

  private bool hasBeenSeen = false;
  private bool dead = false;

  void Start() {
    // The Inspector value is only the upper bound; each instance picks a random delay from 0 up to
    // it. A delay of 0 means Idle is never triggered here.
    desincTime = Random.Range(0, desincTime);
    root = GameObject.Find("Root");
  }

  void Update() {
    if (desincTime > 0) {
      desincTime -= Time.deltaTime;
      if (desincTime <= 0) {
        GetComponent<Animator>().SetTrigger("Idle");
      }
    }
  }

  private void OnDeath() {
    dead = true;
    if (GetComponent<Renderer>().isVisible) {
      root.GetComponent<SFXManager>().playSound("MouthPustule_Death", this.gameObject);
    }
    foreach (Collider2D c in GetComponents<Collider2D>()) {
      c.enabled = false;
    }
    Destroy(gameObject, 1.5f);
  }
}
