/*
 * On death, tags the grandparent Junk, so two parent levels must exist.
 */
using UnityEngine;
using GryphonKnight;

public class PlatformObject : MonoBehaviour {
  void Start() {
  }

  void Update() {
  }

  private void OnDeath() {
    transform.parent.parent.tag = "Junk";
  }
}
