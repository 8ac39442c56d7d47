/*
 * Flies a thrown bomb along a ballistic arc to a world-space destination, then waits and explodes.
 * Start derives a horizontal speed and a gravity so that the bomb reaches destination after
 * duration seconds, and Update steps the arc while counting duration down. Once the bomb lands,
 * staticWarningDuration counts down before the Explode trigger and a delayed destroy.
 */
using MelteLor;
using UnityEngine;


namespace Enemy
{
    public class LorraineBomb : MonoBehaviour
    {
        public float verticalSpeed;
        public float duration;
        public Vector2 destination;
        public float warning;
        public float staticWarningDuration;
        public bool playSFX;
        private Vector2 speed;
        private float gravity;
        private bool exploded;
        private bool waitingExplosion;
        private GameObject root;

        // Use this for initialization
        void Start()
        {
            root = GameObject.Find("Root");   

            speed = new Vector2(
                horizontalSpeed(destination - (Vector2)transform.position, duration),
                verticalSpeed);
            // For an offset of (3, -2), a duration of 1 and a verticalSpeed of 4, speed.x is 3 and
            // gravity is ((-2/1) - 4)/1*2 = -12, so y ends at 4 - 6 = -2.
            gravity = getGravity(destination - (Vector2)transform.position, duration, verticalSpeed);

            // SFX
            root.GetComponent<SFXManager>().playSound("Lorraine_BombThrow", this.gameObject);
        }

        // Update is called once per frame
        void Update()
        {
            // Start warning when a little time remain for the bomb to explode
            if (duration <= warning)
            {
                // Because duration stops changing once the bomb has landed, this trigger is set
                // again on every later frame.
                GetComponent<Animator>().SetTrigger("Warning");
            }

            if (!waitingExplosion)
            {
                // Bomb reached the destination. Start explosion counter, while the knight has a chance to
                // move out of the danger zone
                if (duration <= 0)
                {
                    waitingExplosion = true;
                    // Returning here skips the move for this frame, so the bomb stays where
                    // duration first reached zero.
                    return;
                }

                transform.Translate(speed * Time.deltaTime);
                duration -= Time.deltaTime;

                speed.y += gravity * Time.deltaTime;
                
            }
            else
            {
                staticWarningDuration -= Time.deltaTime;
                if (staticWarningDuration <= 0)
                {
                    // This block runs on every frame after the countdown ends; exploded limits the
                    // sound to one play, but it is set only when playSFX is true.
                    Destroy(gameObject, 5f);
                    GetComponent<Animator>().SetTrigger("Explode");

                    if (this.GetComponent<Renderer>().isVisible && !exploded)
                    {
                        // SFX
                        if (playSFX)
                        {
                            root.GetComponent<SFXManager>().playSound("Lorraine_BombExplosion", this.gameObject);
                            exploded = true;
                        }
                    }
                }
            }
        }

        float horizontalSpeed(Vector2 d, float jumpDuration)
        {
            return (d.x / jumpDuration);
        }

        float getGravity(Vector2 d, float jumpDuration, float jumpVerticalSpeed)
        {
            return ((d.y / jumpDuration) - jumpVerticalSpeed) / jumpDuration * 2f;
        }
    }
}
