/*
 * Moves the object each frame by a velocity that gravity bends, sets the animator's high-point
 * trigger while falling, and spawns one splash effect when the duration runs out.
 */
using UnityEngine;

namespace Enemy {
public class FallingShark : MonoBehaviour {
    public Vector2 speed;
    public float gravity;
    public float duration;
    public GameObject splashFX;

    // Update is called once per frame
    void Update () {
        transform.Translate(speed * Time.deltaTime);
        speed.y += gravity * Time.deltaTime;

        if (speed.y < 0)
        {
            GetComponent<Animator>().SetTrigger("ReachHighPoint");
        }

        // Zeroing gravity lets this run once; speed keeps its last falling value afterwards.
        if (duration <= 0 && gravity != 0)
        {
            gravity = 0;
            Instantiate(splashFX, transform.Find("FxPivot").transform.position, transform.Find("FxPivot").transform.rotation);
        }

        duration -= Time.deltaTime;
    }
}
}
