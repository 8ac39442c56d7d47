/*
 * Moves an object in a straight line to an offset over a set time, then orbits its parent's local
 * origin. Mirror images also die once their time limit runs out, and report that death to the
 * scene's Root object.
 */
using UnityEngine;

namespace Enemy
{
    public class CirclingEugenia : MonoBehaviour
    {
        /// <summary>
        /// Offset to travel, as a 2D vector. It also sets the orbit: a destination of (3,4) gives
        /// radius 5 and a starting angle of atan2(4,3), about 0.93 radians.
        /// </summary>
        public Vector2 destination;
        public float timeToReach;
        public float circlingSpeed;
        public bool mirrorImage;
        public float timeLimit;

        private Vector2 speed;
        private float ang;
        private float radius;

        private GameObject root;

        void Start()
        {
            root = GameObject.Find("Root");
            initialize();
        }

        void Update()
        {
            timeLimit -= Time.deltaTime;

            if (timeToReach > 0)
            {
                timeToReach -= Time.deltaTime;
                // Translate moves relative to the object's own rotation. Speed times elapsed time
                // adds up to the destination when timeToReach runs out.
                transform.Translate(speed * Time.deltaTime);
            }
            else
            {
                ang += circlingSpeed * Time.deltaTime;
                // The orbit uses local coordinates, so it circles the parent's origin.
                transform.localPosition = new Vector3(radius * Mathf.Cos(ang), radius * Mathf.Sin(ang), transform.localPosition.z);
            }

            if (timeLimit <= 0 && mirrorImage)
            {
                gameObject.GetComponent<Enemy>().die(false);
            }
        }

        /// <summary>
        /// With destination (3,4) and timeToReach 2, speed is (1.5,2) per second. Start runs this
        /// once. Callers that set new fields after Start must call it again.
        /// </summary>
        public void initialize()
        {
            speed = destination / timeToReach;
            ang = Mathf.Atan2(destination.y, destination.x);
            radius = destination.magnitude; //https://physics.stackexchange.com/questions/304858/moving-in-a-circular-path-as-a-function-of-time-in-rectangular-coordinates
        }

        /// <summary>
        /// The Root broadcast ends in EugeniaFrischengust.OnImageDie, which lowers the
        /// NumberOfImages count.
        /// </summary>
        void OnDeath()
        {
            if (mirrorImage)
                root.BroadcastMessage("OnImageDie", SendMessageOptions.DontRequireReceiver);
        }
    }
}
