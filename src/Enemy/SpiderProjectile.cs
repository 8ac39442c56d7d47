/*
 * SpiderProjectile moves sideways toward the player's side at speed. On touching a player it
 * vanishes if that player is invulnerable. Otherwise it stops and plays Hit, and is destroyed when
 * that animation ends. SpikeShield only plays a break sound on OnDeath when visible.
 */
using GryphonKnight;
using UnityEngine;

namespace Enemy
{
    public class SpiderProjectile : MonoBehaviour
    {
        public float speed = 0;
        GameObject root;

        void Start()
        {
            this.root = GameObject.Find("Root");

            // Direction is chosen once at spawn. Moving right also flips the x scale.
            if (GryphonKnight.GryphonKnight.instance.transform.position.x > transform.position.x)
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(speed, 0);
                Vector3 theScale = transform.localScale;
                theScale.x *= -1;
                transform.localScale = theScale;
            }
            else
                GetComponent<Rigidbody2D>().velocity = new Vector2(-speed, 0);
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (gameObject == null || other == null)
                return;

            if (!TagManager.IsPlayer(other.tag))
                return;

            // Invulnerability is read from a GryphonKnight or CoopAvatar on the collider's parent.
            if (IsKnightAndInvulnerable(other) || IsCoopAvatarAndInvulnerable(other))
            {
                Destroy(gameObject);
                return;
            }

            GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
            // Turning off the collider keeps the Hit animation from hitting again.
            GetComponent<Collider2D>().enabled = false;
            GetComponent<Animator>().SetTrigger("Hit");
        }

        private bool IsKnightAndInvulnerable(Collider2D collider)
        {
            var knight = collider.transform.parent.GetComponent<GryphonKnight.GryphonKnight>();
            return knight != null && knight.isInvulnerable;
        }

        private bool IsCoopAvatarAndInvulnerable(Collider2D collider)
        {
            var coopAvatar = collider.transform.parent.GetComponent<CoopAvatar>();
            return coopAvatar != null && coopAvatar.IsInvulnerable;
        }

        void OnHitAnimationEnd()
        {
            Destroy(gameObject);
        }
    }
    public class SpikeShield : MonoBehaviour
    {
        GameObject root;

        void Start()
        {
            this.root = GameObject.Find("Root");
        }
        void Update()
        {
        }

        /// <summary>
        /// The sound plays only when visible, so off-screen shields break silently.
        /// </summary>
        void OnDeath()
        {
            if (GetComponent<Renderer>().isVisible)
                root.GetComponent<MelteLor.SFXManager>().playSound("Shield_Break", gameObject);
        }
    }
}
