/*
 * Plays tower sounds through the SFXManager on Root, on death and from shooting animation events,
 * each only while the renderer is on screen. Start must have run first so that root is set.
 */
using UnityEngine;
using MelteLor;

public class MagicTowers : MonoBehaviour {
  private GameObject root;

  void Start() {
    root = GameObject.Find("Root");
  }

  void Update() {

  }

  private void OnDeath() {
    if (GetComponent<Renderer>().isVisible) {
      root.GetComponent<SFXManager>().playSound("Tower_Death", this.gameObject);
    }
  }

  #region SFX Animation Events
  private void OnMouthTowerShoot() {
    if (GetComponent<Renderer>().isVisible) {
      root.GetComponent<SFXManager>().playSound("MouthTower_Shoot", this.gameObject);
    }
  }

  private void OnBrainTowerShoot() {
    if (GetComponent<Renderer>().isVisible) {
      root.GetComponent<SFXManager>().playSound("BrainTower_Shoot", this.gameObject);
    }
  }
  #endregion
}
