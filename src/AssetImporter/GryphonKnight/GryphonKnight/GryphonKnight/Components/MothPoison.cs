/*
 * A falling poison hazard. OnEnable sets its velocity and expiry time, and Update moves it and
 * destroys it once that time is reached. When it touches a player-tagged collider, it either
 * broadcasts the configured condition to the knight or applies it to a coop player through
 * CoopConditions.
 */
using GryphonKnight;

public class MothPoison : UnityEngine.MonoBehaviour
{
	[UnityEngine.SerializeField]
	KnightConditions.ConditionTypes _condition;
	[UnityEngine.SerializeField]
	float _speed;
	[UnityEngine.SerializeField]
	float _duration;

	UnityEngine.GameObject _root;
	float _endTime;
	UnityEngine.Vector3 _velocity;

	void OnEnable()
	{
		_root = UnityEngine.GameObject.Find("Root");
		// The Vector2 is widened to a Vector3 with z 0. Update subtracts it, so a positive _speed
		// moves the hazard downward.
		_velocity = new UnityEngine.Vector2(0f, _speed);
		_endTime = UnityEngine.Time.time + _duration;
	}

	void Update ()
	{
		transform.position -= _velocity * UnityEngine.Time.deltaTime;
		if (UnityEngine.Time.time >= _endTime)
		{
			UnityEngine.Object.Destroy(this.gameObject);
		}
	}

	void OnTriggerEnter2D(UnityEngine.Collider2D other)
	{
		if (!TagManager.IsPlayer(other.tag))
		{
			return;
		}
		// The player component is looked up on the collider's parent. Whether that parent holds
		// the knight component decides between the knight branch and the coop branch.
		var knight = other.transform.parent.GetComponent<GryphonKnight.GryphonKnight>();
		if (knight != null)
		{
			if (!knight.isInvulnerable)
			{
				GryphonKnight.GryphonKnight.instance.BroadcastMessage("onConditionChange", _condition, UnityEngine.SendMessageOptions.DontRequireReceiver);
			}
			// This hit broadcast goes out even while the knight is invulnerable. Only the
			// condition change is skipped.
			_root.BroadcastMessage("BCKnightHit", UnityEngine.SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			other.transform.parent.GetComponent<CoopConditions>().TrySetCondition(_condition);
		}
	}
}
