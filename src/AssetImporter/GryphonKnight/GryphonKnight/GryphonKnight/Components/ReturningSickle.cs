/*
 * A sickle that flies at the knight's position plus an overshoot. After each pass it either pauses
 * and re-aims for a second pass or switches to homing on a transform supplied through
 * SetReturnToTransform. It sets Returned once it is close to that transform. SetReturnToTransform
 * must be called before the return phase begins, because UpdateVelocityReturning reads that
 * transform every frame. HitBySwordProjectile jumps straight to the return phase, and EndFight
 * stops Update from moving the sickle.
 */
using MelteLor;
using GryphonKnight;
using UnityEngine;

public class ReturningSickle : MonoBehaviour
{
	public bool Returned { get; private set;}

	[SerializeField]
	float _speed = 2f;
	[SerializeField]
	float _overshootDistance = 1f;
	[SerializeField]
	float _secondAttackDelay = 0.5f;
	[SerializeField]
	bool _attackTwice = true;

	GryphonKnight.GryphonKnight _knight;
	CircleCollider2D _circleCollider;
	float _currentAcceleration;
	float _sqrSpeed;
	Vector2 _velocity;
	Vector2 _targetPosition;
	Transform _returnToTransform;

	bool _waitingForSecondAttack;
	int _attacksCount;
	float _attackDelayEndTime;

	GameObject root;
	bool _returning;
	bool bossDead;

	void OnEnable()
	{
		_knight = GryphonKnight.GryphonKnight.instance;
		_circleCollider = GetComponent<CircleCollider2D>();
		_circleCollider.enabled = true;
		_attackDelayEndTime = 0f;
		_attacksCount = 0;
		_waitingForSecondAttack = false;
		root = GameObject.Find("Root");
		_returning = false;
		Returned = false;
		_sqrSpeed = _speed * _speed;
		SetTargetPositionAndVelocity();
	}

	void SetTargetPositionAndVelocity()
	{
		_targetPosition = _knight.transform.position;
		var direction = _targetPosition - (Vector2)transform.position;
		direction.Normalize();
		// The target lies past the knight along the line of flight. With the knight at (3,0), the
		// sickle at (0,0), speed 2 and overshoot 1: direction is (1,0), target is (4,0) and
		// velocity is (2,0).
		_targetPosition += direction * _overshootDistance;
		_velocity = direction * _speed;
	}

	void Update()
	{
		if (Returned || bossDead)
		{
			return;
		}
		if (_waitingForSecondAttack)
		{
			UpdateSecondAttackDelay();
			return;
		}
		if (_returning)
		{
			UpdateVelocityReturning();
		}
		else
		{
			UpdateVelocityGoingToKnight();
		}
		transform.position += (Vector3)_velocity * Time.deltaTime;
		if (Time.timeScale > 1f)
		{
			GameObject.Destroy(this.gameObject);
		}
	}

	void UpdateSecondAttackDelay()
	{
		if (Time.time < _attackDelayEndTime)
		{
			return;
		}
		root.GetComponent<SFXManager>().playSound("Dorago_ScytheReturn", gameObject);
		// Re-aims from the sickle's current position toward where the knight is now, not where it
		// was on the first pass.
		SetTargetPositionAndVelocity();
		_waitingForSecondAttack = false;
	}

	void UpdateVelocityGoingToKnight()
	{
		var orientation = _targetPosition - (Vector2)transform.position;
		// The dot product of velocity and the remaining offset stays positive while the target is
		// still ahead. The 0.9 threshold is applied to unnormalized values. At speed 2, the pass
		// continues only while more than 0.45 units remain along the velocity; with 0.4 units left
		// the product is 0.8, so the pass ends.
		var dotProd = Vector2.Dot(_velocity, orientation);
		if (dotProd > 0.9)
		{
			return;
		}
		_attacksCount++;
		// With _attackTwice, the first pass makes the count 1, which triggers the pause. The
		// second pass makes it 2, which starts the return. Without _attackTwice, the sickle
		// returns after one pass.
		if (_attackTwice && _attacksCount < 2)
		{
			_waitingForSecondAttack = true;
			_attackDelayEndTime = Time.time + _secondAttackDelay;
		}
		else
		{
			_returning = true;
		}
	}

	void UpdateVelocityReturning()
	{
		var direction = (Vector2)(_returnToTransform.position - transform.position);
		_velocity = direction.normalized * _speed;
		// A squared distance of 0.3 means within about 0.55 units of the return transform.
		Returned = direction.sqrMagnitude < 0.3f;
	}

	public void SetReturnToTransform(Transform returnToTransform)
	{
		_returnToTransform = returnToTransform;
	}

	public void HitBySwordProjectile()
	{
		_returning = true;
		_waitingForSecondAttack = false;
		_circleCollider.enabled = false;
	}

    public void EndFight()
    {
        bossDead = true;
        GetComponent<Rigidbody2D>().velocity = _velocity;
        _waitingForSecondAttack = false;
        _circleCollider.enabled = false;
    }
}
