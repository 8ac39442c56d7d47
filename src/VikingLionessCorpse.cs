/*
 * Drops a corpse at fallSpeed until it touches a Floor trigger, then plays the landing animation
 * and sound once and holds it still.
 */
using UnityEngine;
using MelteLor;

public class VikingLionessCorpse : MonoBehaviour
{
  public float fallSpeed = -2.0f;

  private GameObject root;
  private bool falling = true;


  void Start()
  {
    root = GameObject.Find("Root");
  }

  
  void Update()
  {
    if (falling) {
      // Velocity is set every frame so the fall keeps the constant speed given by fallSpeed.
      GetComponent<Rigidbody2D>().velocity = new Vector2(0, fallSpeed);
      return;
    }
    GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
  }


  void OnTriggerEnter2D(Collider2D other) {
    if (other != null && other.tag == "Floor" && falling) {
      GetComponent<Animator>().SetTrigger("ReachGround");
      if (GetComponent<Renderer>().isVisible) {
        root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("Enemy_Falling01", gameObject);
      }
      falling = false;
    }
  }

}
