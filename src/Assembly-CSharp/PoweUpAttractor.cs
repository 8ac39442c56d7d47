/*
 * Redirects collectables that enter its trigger: it asks them to fly to the knight when the
 * component sits under a GryphonKnight, and to the squire otherwise.
 */
using UnityEngine;

public class PoweUpAttractor : MonoBehaviour
{
    private bool _isKnight;

    private void OnEnable()
    {
        GryphonKnight.GryphonKnight knight =  transform.GetComponentInParent<GryphonKnight.GryphonKnight>();
        _isKnight = knight != null;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other == null || other.tag != "Collectable")
            return;

        string messageToSend = _isKnight ? "goToKnight" : "goToSquire";
        other.gameObject.SendMessage(messageToSend, SendMessageOptions.DontRequireReceiver);
    }
}
