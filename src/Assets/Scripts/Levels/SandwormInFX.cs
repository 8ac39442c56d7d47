/*
 * `OnInFXAnimationEvent` shows the child "Sandworm", enables its collider and calls
 * `startMovement`, which is what lets the worm begin moving.
 */
using MelteLor;
using UnityEngine;

public class SandwormInFX : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }

    private void OnInFXAnimationEvent()
    {
        transform.Find("Sandworm").GetComponent<Renderer>().enabled = true;
        transform.Find("Sandworm").GetComponent<Collider2D>().enabled = true;
        transform.Find("Sandworm").GetComponent<Sandworm>().startMovement();
    }
}
