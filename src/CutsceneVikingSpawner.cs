/*
 * Spawns cutscene vikings in waves: while started, Update counts down, and each time the timer
 * drops below zero spawnVikings creates one random viking per knight with HP above zero, then the
 * timer reloads from rateOfSpawn. Spawned vikings jump off screen, pay nothing, drop nothing and
 * are destroyed after 30 seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class CutsceneVikingSpawner : MonoBehaviour
{
  public KnightGroup knights;
  public List<GameObject> vikingModels = new List<GameObject>();
  public float rateOfSpawn;

  private GameObject root;
  private int vikingToSpawn;
  /// <summary>
  /// Starts at zero, so the first frame after startVikingWave spawns immediately.
  /// </summary>
  private float rateOfSpawnCounter;
  private bool started;

  void Start() {
    root = GameObject.Find("Root");
  }

  void Update() {
    if (started) {
      rateOfSpawnCounter -= Time.deltaTime;
      if (rateOfSpawnCounter < 0) {
        spawnVikings();
        rateOfSpawnCounter = rateOfSpawn;
      }
    }
  }

  void startVikingWave() {
    started = true;
  }

  void stopVikingWave() {
    started = false;
  }

  void spawnVikings() {
    for (int i = 0; i < knights.transform.childCount; i++) {
      vikingToSpawn = UnityEngine.Random.Range(0, vikingModels.Count);

      if (knights.transform.GetChild(i).GetComponent<Knight>().HP > 0) {
        var viking = Instantiate(vikingModels[vikingToSpawn], transform.position, transform.rotation);
        viking.GetComponent<Enemy.VikingSoldier>().jumpOffScreen = true;
        // Staggers jumps by 0.5 s per knight index: the viking for child 3 jumps 1.5 s after its
        // prefab's timeToJump.
        viking.GetComponent<Enemy.VikingSoldier>().timeToJump += (i * 0.5f);
        viking.GetComponent<Enemy.Enemy>().moneyValue = 0;
        viking.GetComponent<Enemy.Enemy>().paysOutsideCombo = false;
        viking.GetComponent<Enemy.Enemy>().offsetForMoneyFX = new Vector3(0, 0, -15);
        
        // No drops
        for (int j = 0; j < viking.GetComponent<ItemDropper>().droppables.Count; j++) {
          viking.GetComponent<ItemDropper>().droppables[j].chanceToDrop = 0;
        }

        viking.transform.parent = root.transform;
        Destroy(viking, 30);
      }
    }
  }
}
