/*
 * Applies the serialized condition, and optionally damage, to a player when a player-tagged
 * collider enters this trigger. The collider's parent is treated as a GryphonKnight if it has that
 * component, otherwise as a coop avatar.
 */
using UnityEngine;


public class ConditionWithDamage : MonoBehaviour {

    [SerializeField]
    private KnightConditions.ConditionTypes _condition;

    [SerializeField]
    private bool _applyDamage;

    private GameObject _root;
    
	private void OnEnable() {
        // _root is looked up by name on each enable; the GryphonKnight branch broadcasts
        // BCKnightHit to it.
        _root = GameObject.Find("Root");
    }

	private void OnTriggerEnter2D(Collider2D other){
        if (!TagManager.IsPlayer(other.tag)) {
            return;
        }
        GryphonKnight.GryphonKnight gryphonKnight = other.transform.parent.GetComponent<GryphonKnight.GryphonKnight>();
		if (gryphonKnight != null){
			// Only the condition change is gated by invulnerability; the damage call below is not.
			if (!gryphonKnight.isInvulnerable){
				gryphonKnight.BroadcastMessage("onConditionChange", _condition, SendMessageOptions.DontRequireReceiver);
			}
			if (_applyDamage) {
				gryphonKnight.TakeDamageIfNotInvencible();
			}
			_root.BroadcastMessage("BCKnightHit", SendMessageOptions.DontRequireReceiver);

		} else {
            // Non-gryphon players need CoopConditions on the parent, plus CoopAvatar when damage
            // applies.
            other.transform.parent.GetComponent<CoopConditions>().TrySetCondition(_condition);
			if (_applyDamage) {
                other.transform.parent.GetComponent<CoopAvatar>().TakeDamageIfNotInvulneerable();
			}
		}
	}
}
