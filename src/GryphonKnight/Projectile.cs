/*
 * Start fixes the velocity once from the knight's facing and the shot's rotation; a Rigidbody2D
 * then carries it, or else Update moves the transform. A hit on a living Enemy deals damage,
 * counts weapon stats only if HP fell, and destroys the shot unless it is piercing.
 */
using UnityEngine;

namespace GryphonKnight
{
    public class Projectile : MonoBehaviour
    {
        // Inspector Variables
        public float speed = 10;
        public int damage = 1;
        public bool piercing;

        // Non-Editor Variables
        private Vector2 velocity;
        private Rigidbody2D body;
        /// <summary>
        /// Stays -1 for shots not tagged Projectile, so they add no stats.
        /// </summary>
        private int weaponIndex = -1;

        // Flies the way the knight faces, along its pivot's angle
        private void Start()
        {
            GryphonKnight knight = GryphonKnight.instance;
            float facing = knight.playerFacingRight ? 1 : -1;

            Vector3 forward = transform.rotation * Vector3.right;
            // A rotation of 30° while facing left gives forward (0.866, 0.5) and velocity (-8.66,
            // 5) at speed 10.
            velocity = new Vector2(forward.x * facing, forward.y) * speed;

            transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * facing, transform.localScale.y, transform.localScale.z);
            if (!knight.playerFacingRight)
            {
                // Mirroring 30° to -30° with the flipped scale points the sprite along (-0.866,
                // 0.5).
                transform.rotation = Quaternion.Euler(0, 0, -transform.eulerAngles.z);
            }

            // Knight's shots count for the weapon's bestiary stats
            if (gameObject.tag == "Projectile")
            {
                weaponIndex = knight.weaponInUse.GetComponent<Item>().index;
            }

            body = GetComponent<Rigidbody2D>();
            if (body != null)
            {
                body.velocity = velocity;
            }
        }

        private void Update()
        {
            if (body == null)
            {
                transform.position += (Vector3)velocity * Time.deltaTime;
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            Enemy.Enemy enemy = other.GetComponent<Enemy.Enemy>();
            // Dead enemies are skipped, so they never destroy a shot.
            if (enemy == null || enemy.isDead)
            {
                return;
            }

            int previousHP = enemy.HP;
            enemy.takeDamage(damage, gameObject);

            if (weaponIndex >= 0 && enemy.HP < previousHP)
            {
                Weapon.setHitStats(weaponIndex);
                if (enemy.isDead)
                {
                    Weapon.setKillsStats(weaponIndex);
                }
            }

            if (!piercing)
            {
                Destroy(gameObject);
            }
        }
    }
}
