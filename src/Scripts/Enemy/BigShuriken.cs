/*
 * Flies a thrown shuriken and brings it back to its thrower. Start picks the launch velocity:
 * aimed at the knight within an angle window, mirrored from the father's facing, or straight
 * right. When there is a father, Start also finds the father's return pivot and tells the father
 * through SendMessage that the shuriken left. After timeToReturn runs out, Update steers it toward
 * that pivot every frame. Once it is close enough, returnShuriken notifies the father and destroys
 * the shuriken.
 */
using MelteLor;
using GryphonKnight;
using UnityEngine;


// Ninja's bigger shuriken
namespace Enemy
{
    public class BigShuriken : MonoBehaviour
    {
        public float speed = 5f;
        public float verticalSpeed;
        public float timeToReturn = 1f;
        public float distanceToDisappear = 0.05f;    // Minimum distance between the shuriken and the pivot to disappear
        public GameObject father;
        public bool forBoss;

        // Ninja fields
        public float maxAngle = 70f;
        public float minAngle = -40f;
        public bool shouldAimKnight;
        public float heightAdjustment;

        private float exitAngle;
        private float angledSpeedX;
        private float angledSpeedY;

        Rigidbody2D rigidBody;
        GameObject returnShurikenPivot;

        void Start()
        {
            rigidBody = GetComponent<Rigidbody2D>();

            if (shouldAimKnight)
            {
                // When aiming, the sprite always faces left, whatever the father's scale is.
                transform.localScale = new Vector3(-1f, 1, 1);
                Vector2 vectorToKnight = (Vector2)GryphonKnight.GryphonKnight.instance.transform.position - (Vector2)transform.position;
                // heightAdjustment raises the aim by a fraction of the distance. For example, with
                // the knight at (4, 0) relative and heightAdjustment 0.25, this gives atan2(1, 4),
                // about 14 degrees.
                exitAngle = Mathf.Atan2(vectorToKnight.y + vectorToKnight.magnitude * heightAdjustment, vectorToKnight.x);

                limitAngle();

                angledSpeedX = speed * Mathf.Cos(exitAngle);
                angledSpeedY = speed * Mathf.Sin(exitAngle);

                GetComponent<Rigidbody2D>().velocity = new Vector2(angledSpeedX, angledSpeedY);
            }
            else if (father != null)
            {
                transform.localScale = father.transform.localScale;
                // With father scale x of 1 the shuriken flies left at speed; with -1 it flies
                // right.
                rigidBody.velocity = new Vector2(-speed * transform.localScale.x, verticalSpeed);
            }
            else
            {
                rigidBody.velocity = new Vector2(speed, verticalSpeed);
            }

            if (father != null && forBoss)
            {
                // The boss keeps its return pivot under a Pivots child; other fathers keep it
                // directly below themselves.
                returnShurikenPivot = father.transform.Find("Pivots/ShurikenReturnPivot").gameObject;
            }
            else if (father != null)
            {
                returnShurikenPivot = father.transform.Find("ShurikenReturnPivot").gameObject; 
            }

            if (father != null)
            {
                // DontRequireReceiver lets fathers without a shurikenLeft method pass without an
                // error.
                father.gameObject.SendMessage("shurikenLeft", SendMessageOptions.DontRequireReceiver);
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (timeToReturn > 0)
            {
                timeToReturn -= Time.deltaTime;
            }
            else
            {
                // It returns only while the father is a DoragoMurasakiActor or a living
                // ShootingJumpingEnemy; otherwise it keeps its last velocity.
                if (father != null && (father.GetComponent<DoragoMurasakiActor>() != null ||
                    (father.GetComponent<ShootingJumpingEnemy>() != null &&
                    !father.GetComponent<ShootingJumpingEnemy>().isDead)))
                {
                    Vector2 vectorToKnight = (Vector2)returnShurikenPivot.transform.position - (Vector2)transform.position;
                    // The zero factor means no height adjustment on the way back.
                    exitAngle = Mathf.Atan2(vectorToKnight.y + vectorToKnight.magnitude * 0, vectorToKnight.x);

                    // The velocity is recomputed every frame, so the shuriken follows the pivot if
                    // it moves.
                    angledSpeedX = (speed * 1.25f) * Mathf.Cos(exitAngle);
                    angledSpeedY = (speed * 1.25f) * Mathf.Sin(exitAngle);

                    rigidBody.velocity = new Vector2(angledSpeedX, angledSpeedY);

                    if ((transform.position - returnShurikenPivot.transform.position).magnitude <= distanceToDisappear)
                    {
                        returnShuriken();
                    }
                }
            }
        }

        // Limits the angle that the ninja's shuriken should be thrown. This is useful when the knight
        // is coming from above or behind
        void limitAngle()
        {
            // Angles beyond 90 degrees either way mean the knight is on the left. These are
            // wrapped into 0 to 360 degrees and clamped to the mirrored window from 180-maxAngle
            // to 180-minAngle. With 70 and -40 that window is 110 to 220 degrees, so a knight at
            // -100 degrees (260) gives 220.
            if (Mathf.Abs(exitAngle * Mathf.Rad2Deg) > 90)
            {
                exitAngle = exitAngle < 0 ? exitAngle + (2 * Mathf.PI) : exitAngle;
                float av = (180 - maxAngle) * Mathf.Deg2Rad;
                float abx = (180 - minAngle) * Mathf.Deg2Rad;

                exitAngle = exitAngle < av ? av : exitAngle;
                exitAngle = exitAngle > abx ? abx : exitAngle;
            }
            else
            {
                // The right-side window is clamped to minAngle to maxAngle. A knight straight
                // above at exactly 90 degrees lands here and becomes 70.
                exitAngle = exitAngle > maxAngle * Mathf.Deg2Rad ? maxAngle * Mathf.Deg2Rad : exitAngle;
                exitAngle = exitAngle < minAngle * Mathf.Deg2Rad ? minAngle * Mathf.Deg2Rad : exitAngle;
            }
        }

        private void returnShuriken()
        {
            if (father != null)
            {
                // The father is notified before the object is destroyed.
                father.gameObject.SendMessage("shurikenReached", SendMessageOptions.DontRequireReceiver);
            }
            Destroy(gameObject);
        }

        /// <summary>
        /// Start reads father, so it must be set before Start runs to affect the launch direction
        /// and the return.
        /// </summary>
        public void setFather(GameObject fatherSE)
        {
            father = fatherSE;
        }
    }
}
