/*
 * Fires outward for travelTime seconds at speed in the knight's facing direction, then homes back
 * to the squire icon at the same speed; hitting a living enemy on the way out turns it back early.
 * It destroys itself when it reaches the icon or when the icon is gone. setSquireIcon must be
 * called before its first Update, because a null icon destroys it at once.
 */
using UnityEngine;

namespace GryphonKnight
{
    // The shadow squire itself: flies ahead, hits one enemy, comes back to the squire's icon
    public class ShadowProjectile : MonoBehaviour
    {
        public float speed = 8f;
        public float travelTime = 0.6f;
        public int damage = 1;

        private GameObject squireIcon;
        private Vector3 velocity;
        private float travelCounter;
        private bool returning;

        void Start()
        {
            float facing = GryphonKnight.instance.playerFacingRight ? 1 : -1;
            velocity = new Vector3(speed * facing, 0, 0);
            travelCounter = travelTime;
            // Flips the sprite to face the way it flies, whatever the sign of its prefab x scale.
            transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * facing, transform.localScale.y, transform.localScale.z);
        }

        void Update()
        {
            if (squireIcon == null)
            {
                Destroy(gameObject);
                return;
            }

            if (!returning)
            {
                transform.position += velocity * Time.deltaTime;
                travelCounter -= Time.deltaTime;
                // With the defaults, speed 8 for 0.6 s carries it 4.8 units before it turns back.
                returning = travelCounter <= 0;
                return;
            }

            Vector3 toIcon = squireIcon.transform.position - transform.position;
            // Ignoring z keeps a depth difference from stopping the arrival test.
            toIcon.z = 0;
            float step = speed * Time.deltaTime;
            // When the remaining distance fits in this frame's step, it is destroyed instead of
            // stepping past the icon.
            if (toIcon.magnitude <= step)
            {
                Destroy(gameObject);
            }
            else
            {
                transform.position += toIcon.normalized * step;
            }
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            // Hits count only on the way out, and the first hit turns it back, so each shot
            // damages at most one enemy.
            if (returning)
                return;

            Enemy.Enemy enemy = other.GetComponent<Enemy.Enemy>();
            if (enemy != null && !enemy.isDead)
            {
                enemy.takeDamage(damage, gameObject);
                returning = true;
            }
        }

        // However it ends (back at the icon or off screen), the squire gets its shadow back
        void OnDestroy()
        {
            if (squireIcon != null)
                squireIcon.SendMessageUpwards("shadowReturn", SendMessageOptions.DontRequireReceiver);
        }

        public void setSquireIcon(GameObject icon)
        {
            squireIcon = icon;
        }
    }
}
