/*
 * Flies a sling projectile in a straight line over timeToReachCenter seconds to a named point
 * under the boss's parent. It then snaps to that point, enables FlyPatterns, and destroys itself
 * once off-screen. setBossPivot must run before Start, which reads the pivot; DawidMelekh calls it
 * right after Instantiate, before Start runs.
 */
using UnityEngine;

namespace Enemy
{
    public class DawidProjectile : MonoBehaviour
    {
        public float timeToReachCenter;

        public string startingPoint;

        private Vector2 velocity;

        private bool activated;

        private Transform dawidBossPivot;

        // Use this for initialization
        void Start()
        {
            //calculations: distance = standing position - projectile position, distance/time = velocity
            velocity = (Vector2)(dawidBossPivot.Find(startingPoint).position - transform.position) / timeToReachCenter;
        }

        // Update is called once per frame
        void Update()
        {
            // timeToReachCenter also serves as the countdown.
            if (timeToReachCenter > 0)
            {
                timeToReachCenter -= Time.deltaTime;
                transform.Translate(velocity * Time.deltaTime);
            }
            else if (!activated)
            {
                transform.position = dawidBossPivot.Find(startingPoint).position;
                activated = true;
                GetComponent<FlyPatterns>().enabled = true;
            }

            // Only checked after activation, so the inbound flight may pass off-screen.
            if (activated && !GetComponent<Renderer>().isVisible)
            {
                Destroy(gameObject);
            }
        }

        public void setBossPivot(Transform bossPivot)
        {
            dawidBossPivot = bossPivot;
        }
    }
}
