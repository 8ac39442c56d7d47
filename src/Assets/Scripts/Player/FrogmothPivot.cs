/*
 * Carries up to one small enemy in each numbered child slot of this object, which copies the
 * knight's position and scale every frame, and slows the knight by a quarter of its starting speed
 * for each one carried. addFrog fills the first empty slot. A player turn expels the highest
 * occupied slot and restores that frog's z; a player death expels all of them.
 */
using UnityEngine;
using System.Collections.Generic;

using GryphonKnight;

public class FrogPivot : MonoBehaviour {
  /// <summary>
  /// Original z of the frog in each slot. Update pads it with zeros to one entry per slot, so
  /// addFrog needs an Update to have run first.
  /// </summary>
  private List<float> z = new List<float>();
  private int numberOfFrogs = 0;
  private float knightMaxSpeed;
  private GameObject root;

  private void Start() {
    root = GameObject.Find("Root");
    knightMaxSpeed = GryphonKnight.GryphonKnight.instance.moveSpeed;
  }

  void Update() {
    transform.position = GryphonKnight.GryphonKnight.instance.transform.position;
    transform.localScale = GryphonKnight.GryphonKnight.instance.transform.localScale;

    for (int c = z.Count; c < transform.childCount; c++) {
      z.Add(0);
    }
  }

  public bool addFrog(GameObject frog) {
    for (int c = 0; c < transform.childCount; c++) {
      // Slots are children named 0, 1, 2...; an empty slot has no child.
      if (transform.Find("" + c).childCount == 0) {
        frog.transform.parent = transform.Find("" + c);

        z[c] = frog.transform.position.z;

        frog.transform.position = transform.Find("" + c).transform.position;
        frog.transform.rotation = transform.Find("" + c).transform.rotation;
        frog.transform.localScale = transform.Find("" + c).transform.localScale;

        numberOfFrogs++;
        // One frog gives 3/4 of the starting speed, and four give 0.
        GryphonKnight.GryphonKnight.instance.changeSpeed(knightMaxSpeed * (4 - numberOfFrogs) / 4);

        return true;
      }
    }
    // Every slot is full, so the frog is not attached.
    return false;
  }

  private void OnBCPlayerTurn() {
    for (int c = transform.childCount - 1; c >= 0; c--) {
      if (transform.Find("" + c).childCount != 0) {
        Vector3 frogPos = transform.Find("" + c).GetChild(0).transform.position;
        // Puts back the z the frog had before it was attached.
        frogPos.z = z[c];
        transform.Find("" + c).GetChild(0).transform.position = frogPos;

        transform.Find("" + c).GetChild(0).GetComponent<Enemy.MiniFrogmoth>().expelFrog();
        numberOfFrogs--;
        GryphonKnight.GryphonKnight.instance.changeSpeed(knightMaxSpeed * (4 - numberOfFrogs) / 4);
        return;
      }
    }
  }

  /// <summary>
  /// Expels every carried frog, without restoring their stored z.
  /// </summary>
  private void BCPlayerDeath() {
    for (int c = transform.childCount - 1; c >= 0; c--) {
      if (transform.Find("" + c).childCount != 0) {
        transform.Find("" + c).GetChild(0).GetComponent<Enemy.MiniFrogmoth>().expelFrog();
        numberOfFrogs--;
        GryphonKnight.GryphonKnight.instance.changeSpeed(knightMaxSpeed * (4 - numberOfFrogs) / 4);
      }
    }
  }
}
