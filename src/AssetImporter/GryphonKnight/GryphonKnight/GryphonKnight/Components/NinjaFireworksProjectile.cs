/*
 * Flies a projectile in a straight line toward a target point at constant speed, then plays an
 * explosion. After enabling, SetTargetPosition must be called to set the velocity and turn the
 * sprite toward the target. Each frame, Update then moves it until it touches a player-tagged
 * trigger or reaches or passes the target, and either case calls Explode. After that, Update
 * counts down a serialized duration and clears the animator flag that Explode set.
 */
using MelteLor;

public class NinjaFireworksProjectile : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField]
    float _speed;

    UnityEngine.GameObject _root;
    SFXManager _sfxManager;
    UnityEngine.Animator _animator;

    UnityEngine.Vector2 _targetPosition;
    UnityEngine.Vector2 _velocity;
    bool _targetSet;
    bool _exploded;
    [UnityEngine.SerializeField]
    float _explosionsDuration = 0.3f;
    float _nextExplosionTime;
    int _explosionsLeft;

    void OnEnable()
    {
        _exploded = false;
        _root = UnityEngine.GameObject.Find("Root");
        var sfxTransform = _root.transform.Find("GlobalSFX");
        _sfxManager = sfxTransform.GetComponent<SFXManager>();
    }

    public void SetTargetPosition(UnityEngine.Vector2 position)
    {
        _targetPosition = position;

        // The velocity always has magnitude _speed: with speed 5 and a target offset of (3,4),
        // direction becomes (0.6,0.8) and velocity becomes (3,4).
        var direction = _targetPosition - (UnityEngine.Vector2)transform.position;
        direction.Normalize();
        _velocity = direction * _speed;

        // Turns the transform's right axis toward the target, so the sprite's art is expected to
        // face +x.
        var angle = UnityEngine.Vector2.SignedAngle(transform.right, direction);
        transform.Rotate(0f, 0f, angle);
    }

    void MoveByVelocity()
    {
        var position = transform.position;
        position += (UnityEngine.Vector3)_velocity * UnityEngine.Time.deltaTime;
        transform.position = position;
    }

    void Explode()
    {
        _exploded = true;
        _sfxManager.playSound("Fireworks_Explosion", gameObject);
        // The rotation is reset so the explosion animation plays upright, whatever the flight
        // angle was.
        transform.rotation = UnityEngine.Quaternion.identity;
        GetComponent<UnityEngine.Animator>().SetBool("Explode", true);
        // With the collider off, no more trigger events reach OnTriggerEnter2D after the
        // explosion.
        GetComponent<UnityEngine.Collider2D>().enabled = false;
    }

    void OnTriggerEnter2D(UnityEngine.Collider2D other)
    {
        if (!_exploded && TagManager.IsPlayer(other.tag))
        {
            Explode();
        }
    }

    void Update()
    {
        if (_targetSet)
        {
            return;
        }
        if (_exploded)
        {
            UpdateExplosion();
            return;
        }
        UpdateMovement();
    }

    void UpdateMovement()
    {
        MoveByVelocity();
        var orientation = _targetPosition - (UnityEngine.Vector2)transform.position;
        // While the target is still ahead, the dot product equals speed times the remaining
        // distance, and it turns negative once the target is passed; speed 10 with 0.05 left gives
        // 0.5, which snaps the projectile onto the target and explodes it.
        var dotProd = UnityEngine.Vector2.Dot(_velocity, orientation);
        if (dotProd > 0.9f)
        {
            return;
        }
        var position = transform.position;
        position.x = _targetPosition.x;
        position.y = _targetPosition.y;
        transform.position = position;
        Explode();
    }

    void UpdateExplosion()
    {
        // The serialized duration is used up as the countdown, so the Explode flag is cleared
        // once, when it drops to zero or below.
        if (_explosionsDuration >= 0f)
        {
            _explosionsDuration -= UnityEngine.Time.deltaTime;
            if (_explosionsDuration <= 0f)
            {
                GetComponent<UnityEngine.Animator>().SetBool("Explode", false);
            }
        }
    }
}
