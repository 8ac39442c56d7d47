/*
 * Launches a lobbed shot at the knight and steers it until it leaves the screen sideways or
 * touches a player. Start aims once. It raises the aim point by the distance times
 * heightAdjustment, clamps the angle with limitAngle, and sets the rigidbody velocity from speed.
 * Each frame, Update keeps the horizontal speed fixed, pulls the vertical speed down by gravity
 * and turns the sprite along its motion. OnTriggerEnter2D passes condition to the knight or to a
 * coop player's CoopConditions, notifies father, and destroys the shot when shoudlDestroy is set.
 */
using GryphonKnight;
using UnityEngine;

namespace Enemy
{
    public class EnemyProjectile : MonoBehaviour
    {
        // How fast it goes
        public float speed = 5.0f;

        // Adjustment for high raised players
        public float heightAdjustment = 2.0f;

        // Limits shots' angle on Y axis
        public float maxAngle = 70.0f;
        public float minAngle = -40.0f;

        // Adjusts shot bending angle
        public float gravity = 10.0f;

        // Condition to check for on knight
        public KnightConditions.ConditionTypes condition;

        // Tells projectile to destroy when hitting the player or not
        public bool shoudlDestroy = true;

        // Caches projectile's father
        public GameObject father;

        // For internal use
        private GameObject root;
        private float exitAngle;
        private float angledSpeedX;
        private float angledSpeedY;
        private float rotationRatio;
        private bool collidersOff = false;

        private Rigidbody2D _rigidbody2d;
        private Renderer _renderer;
        private MainCameraBahavior _mainCamera;

        // Use this for initialization
        void Start()
        {
            root = GameObject.Find("Root");

            transform.localScale = new Vector3(-1f, 1f, 1f);

            var knight = GryphonKnight.GryphonKnight.instance;
            this._mainCamera = knight.mainCamera;
            
            Vector2 forTarget = knight.transform.position - transform.position;

            // Raising the target's y by magnitude * heightAdjustment makes the arc steeper and
            // higher the farther away the knight is. Example: with the knight 4 units to the left
            // at the same height and heightAdjustment 2, this is atan2(0 + 8, -4) ≈ 116.6°.
            // limitAngle keeps that angle because it lies within 110°–220°, and with speed 5 the
            // launch velocity is ≈ (-2.24, 4.47).
            exitAngle = Mathf.Atan2(forTarget.y + forTarget.magnitude * heightAdjustment,
                                    forTarget.x);
            this.limitAngle();

            // angledSpeedX holds for the whole flight, because Update resets the horizontal
            // velocity to it every frame.
            angledSpeedX = speed * Mathf.Cos(exitAngle);
            angledSpeedY = speed * Mathf.Sin(exitAngle);

            this._rigidbody2d = GetComponent<Rigidbody2D>();
            this._renderer = GetComponent<Renderer>();

            this._rigidbody2d.velocity = new Vector2(angledSpeedX, angledSpeedY);
        }

        // Update is called once per frame
        void Update()
        {
            // Destroy if off screen to the sides
            if (this.OutOfScreenSides())
            {
                Destroy(this.gameObject);
                return;
            }
                
            var rigidVelocity = this._rigidbody2d.velocity;
            // This applies gravity by hand: the vertical speed drops by gravity per second, so 10
            // * 0.02 = 0.2 per frame at a deltaTime of 0.02.
            var newRigidVelocityY = rigidVelocity.y - this.gravity * Time.deltaTime;
            // The facing angle comes from the velocity read before this frame's change, so the
            // rotation trails the motion by one frame.
            var newAngledForInSpace = (Mathf.Atan2(rigidVelocity.y, rigidVelocity.x) * Mathf.Rad2Deg);
            
            this._rigidbody2d.velocity = new Vector2(this.angledSpeedX, newRigidVelocityY);

            this.transform.localEulerAngles = new Vector3(0, 0, newAngledForInSpace);
        }

        /// <summary>
        /// Only sideways exits count. A visible shot is never destroyed here, and an invisible one
        /// survives while its x stays between the camera's leftBound and rightBound, even when it
        /// is above or below the view.
        /// </summary>
        private bool OutOfScreenSides()
        {
            if (this._renderer.isVisible)
            {
                return false;
            }

            var pos = this.transform.position;

            return (pos.x < this._mainCamera.leftBound || 
                    pos.x > this._mainCamera.rightBound);
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (!this.enabled || this.gameObject == null || other == null)
            {
                return;
            }

            if(other.tag != "Player") 
            {
                return;
            }

            GryphonKnight.GryphonKnight knight = other.transform.parent.GetComponent<GryphonKnight.GryphonKnight>();

            // An invulnerable knight gets no condition, but the shot is still destroyed below when
            // shoudlDestroy is set.
            if (knight != null 
                && !knight.isInvulnerable)
            {
                if(this.father != null) 
                {
                    this.father.gameObject.SendMessage("cheer", SendMessageOptions.DontRequireReceiver);
                }
                
                knight.BroadcastMessage("onConditionChange", this.condition, SendMessageOptions.DontRequireReceiver);
            }
            else if (!knight)
            {
                // Try setting coop condition
                other.transform.parent
                    .GetComponent<CoopConditions>()
                    .TrySetCondition(condition);
            }


            if (this.shoudlDestroy) 
            {
                Destroy(this.gameObject);
            }
        }

        public void setFather(GameObject fatherSE) 
        {
            this.father = fatherSE;
        }

        // Limits angle of launch
        private void limitAngle() 
        {
            // Angles beyond ±90° point left. They are first wrapped into 0..2π, so -150° becomes
            // 210°. They are then clamped into the mirrored range 180-maxAngle .. 180-minAngle,
            // which is 110°..220° with the defaults.
            if(Mathf.Abs(exitAngle * Mathf.Rad2Deg) > 90f)
            {
                exitAngle = exitAngle < 0f ? exitAngle + (Mathf.PI * 2.0f) : exitAngle;

                float maxAngleInRad = (180f - maxAngle) * Mathf.Deg2Rad;
                float minAngleInRad = (180f - minAngle) * Mathf.Deg2Rad;

                exitAngle = exitAngle < maxAngleInRad ? maxAngleInRad : exitAngle;
                exitAngle = exitAngle > minAngleInRad ? minAngleInRad : exitAngle;
            }
            else
            {
                // Rightward shots are clamped straight into minAngle..maxAngle. Example: a knight
                // 4 units to the right at equal height gives atan2(8, 4) ≈ 63.4°, which stays
                // under 70°.
                exitAngle = exitAngle > maxAngle * Mathf.Deg2Rad ? maxAngle * Mathf.Deg2Rad : exitAngle;
                exitAngle = exitAngle < minAngle * Mathf.Deg2Rad ? minAngle * Mathf.Deg2Rad : exitAngle;
            }
        }
    }
}
