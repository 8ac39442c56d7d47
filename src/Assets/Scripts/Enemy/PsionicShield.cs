/*
 * Applies a condition when a player enters. If the collider's parent holds the knight, the knight
 * gets it unless invulnerable and BCKnightHit is broadcast either way; otherwise the parent counts
 * as a co-op player and must have CoopConditions.
 */
using UnityEngine;
using GryphonKnight;
using MelteLor;

public class PsionicShield : MonoBehaviour {
  public KnightConditions.ConditionTypes condition;
  private GameObject root;

  void Start() {
    root = GameObject.Find("Root");
  }

  void Update() {

  }

  private void OnTriggerEnter2D(Collider2D other) {
    if ((gameObject == null) || (other == null)) {
      return;
    }

    if (!TagManager.IsPlayer(other.tag)) {
      return;
    }

    GryphonKnight.GryphonKnight knight = other.transform.parent.GetComponent<GryphonKnight.GryphonKnight>();
    if (knight != null) {
      if (!knight.isInvulnerable) {
        GryphonKnight.GryphonKnight.instance.BroadcastMessage("onConditionChange", condition, SendMessageOptions.DontRequireReceiver);
      }
      root.BroadcastMessage("BCKnightHit", SendMessageOptions.DontRequireReceiver);
    } else {
      other.transform.parent.GetComponent<CoopConditions>().TrySetCondition(condition);
    }
  }
}
