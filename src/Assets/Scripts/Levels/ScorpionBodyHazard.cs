/*
 * Each physics step that a "Player"-tagged collider stays in this trigger, it is passed to
 * `ZafiraFaris.OnScorpionBodyHazard` on the parent.
 */
using MelteLor;
using UnityEngine;

public class ScorpionBodyHazard : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.gameObject.tag == "Player")
        {
            transform.parent.GetComponent<ZafiraFaris>().OnScorpionBodyHazard(other);
        }
    }
}
