/*
 * Drives a viking archer's messages and sounds: Start passes threeShot to the Animator, and each
 * frame while visible, alive, unengaged and set to challenge, it broadcasts OnVikingChallenge
 * through Root until engage records a knight.
 */
using UnityEngine;
using MelteLor;

public class VikingArcher : MonoBehaviour
{
  public bool shouldChallenge = false;
  public bool threeShot = false;

  private Knight engagedKnight;
  private GameObject root;

  void Start()
  {
    GetComponent<Animator>().SetBool("ThreeShots", threeShot);
    root = GameObject.Find("Root");
  }

  
  void Update()
  {
    if (GetComponent<Renderer>().isVisible && engagedKnight == null && shouldChallenge && GetComponent<Enemy.Enemy>().HP > 0) {
      root.BroadcastMessage("OnVikingChallenge", GetComponent<Enemy.Enemy>(), SendMessageOptions.DontRequireReceiver);
    }
  }


  void engage(Knight knight) {
    engagedKnight = knight;
  }


  void OnWarElephant() {

  }


  void OnDeath() {
    // Picks one of four death sounds, Viking_Death0 to Viking_Death3, since the integer
    // Random.Range excludes its upper bound.
    int deathId = Random.Range(0, 4);
    if (GetComponent<Renderer>().isVisible) {
      root.GetComponent<SFXManager>().playSound("Viking_Death" + deathId, gameObject);
    }
  }


  void OnShootSFX() {
    if (GetComponent<Renderer>().isVisible) {
      root.GetComponent<SFXManager>().playSound("VikingArcher_Shoot", gameObject);
    }
  }
}
