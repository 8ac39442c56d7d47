/*
 * Hit volume and animation-event hooks for the boss's tongue. When it touches a knight's
 * player-bounds collider, it either only reports BCKnightHit while the knight is invulnerable, or
 * damages the knight, applies the condition, pulls the knight to the tongue tip and tells the boss
 * set by setFather. A co-op player is damaged through CoopAvatar on the collider's parent. If a
 * catch happened, the recoil event drags the knight to the boss's KnightTonguePivot.
 */
using UnityEngine;
using GryphonKnight;
using MelteLor;

public class FrogmothTongue : MonoBehaviour {
  public KnightConditions.ConditionTypes condition;
  public GameObject father;
  private GameObject root;
  private bool hasHit = false;

  void Start() {
    root = GameObject.Find("Root");
  }

  void Update() {

  }

  #region Animation Events
  private void OnTongueAnimationEnd() {
    // Keeps the tongue for 1 second after its animation ends, then removes it.
    Destroy(gameObject, 1.0f);
  }
  #endregion

  private void OnTriggerEnter2D(Collider2D other) {
    if ((gameObject == null) || (other == null)) {
      return;
    }

    GryphonKnight.GryphonKnight knight = other.GetComponent<GryphonKnight.GryphonKnight>();

    bool isKnight = knight != null;

    // The knight is looked up on the collider itself, while co-op players are looked up on the
    // collider's parent.
    if (isKnight && TagManager.IsPlayerBounds(other.tag)) {
      if (knight.isInvulnerable) {
        root.BroadcastMessage("BCKnightHit", SendMessageOptions.DontRequireReceiver);
      } else {
        DamageAndGrabKnight(knight);
      }
    }

    else if (!isKnight && TagManager.IsPlayer(other.tag)) {
      CoopAvatar coopKnight = other.transform.parent.GetComponent<CoopAvatar>();
      if (coopKnight != null) {
        coopKnight.TakeDamageIfNotInvulneerable();
      }
    }
  }

  private void DamageAndGrabKnight(GryphonKnight.GryphonKnight knight) {
    // Makes the boss choose chewing when its own tongue-end event arrives.
    father.gameObject.SendMessage("hitByTongue", SendMessageOptions.DontRequireReceiver);
    knight.BroadcastMessage("onConditionChange", condition, SendMessageOptions.DontRequireReceiver);
    knight.TakeDamage();

    Transform actor = transform.Find("KnightTongue");
    // Moves the knight to the KnightTongue child over 0.1.
    knight.GetComponent<KnightActor>().moveToPosition(actor.transform.position, 0.1f);
    root.BroadcastMessage("BCKnightHit", SendMessageOptions.DontRequireReceiver);
    // Read by the recoil event to decide whether the knight is dragged back with the tongue.
    hasHit = true;
  }

  public void setFather(GameObject fatherSE) {
    father = fatherSE;
  }

  private void OnBCFrogmothDefeated() {
    // A tongue still on screen can no longer hit once the boss is defeated.
    GetComponent<Collider2D>().enabled = false;
  }

  #region Animation Events
  private void OnTongueRecoilAnimation() {
    if (GetComponent<Renderer>().isVisible) {
      root.GetComponent<SFXManager>().playSound("Frogmoth_TongueRecoil", this.gameObject);
    }

    root.BroadcastMessage("tongueRecoil", SendMessageOptions.DontRequireReceiver);

    if (hasHit) {
      GryphonKnight.GryphonKnight.instance.GetComponent<KnightActor>().moveToPosition(
        GameObject.Find("FrogmothPivot").GetComponent<BossManager>().getCurrentBoss().transform.Find("KnightTonguePivot").transform.position
      );
      root.GetComponent<SFXManager>().playSound("Frogmoth_TongueHit", this.gameObject);
    }
  }

  private void OnTongueSFX() {
    if (GetComponent<Renderer>().isVisible) {
      root.GetComponent<SFXManager>().playSound("Frogmoth_Tongue", this.gameObject);
    }
  }
  #endregion
}
