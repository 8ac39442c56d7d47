/*
 * Closes after timeOpen seconds and removes itself when the OnCloseEnd animation event arrives.
 */
using UnityEngine;

public class Portal : MonoBehaviour {
  public float timeOpen = 2.5f;

  void Start() {
  }

  void Update() {
    timeOpen -= Time.deltaTime;
    if (timeOpen < 0) {
      // Sent every frame once time runs out, until OnCloseEnd destroys the object.
      transform.GetComponent<Animator>().SetTrigger("Close");
    }
  }

  private void OnCloseEnd() {
    Destroy(gameObject);
  }
}
