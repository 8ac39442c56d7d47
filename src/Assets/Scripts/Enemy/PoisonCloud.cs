/*
 * Applies a condition to players entering the cloud. A knight found on the collider's parent gets
 * it through GryphonKnight.instance unless invulnerable; any other player-tagged collider's parent
 * must have CoopConditions.
 */
using UnityEngine;
using GryphonKnight;

public class PoisonCloud : MonoBehaviour {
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

    var isKnight = (knight != null);
    if (isKnight && !knight.isInvulnerable) {
      GryphonKnight.GryphonKnight.instance.BroadcastMessage("onConditionChange", condition, SendMessageOptions.DontRequireReceiver);
    }
    if (!isKnight) {
      other.transform.parent.GetComponent<CoopConditions>().TrySetCondition(condition);
    }
  }
}
