/*
 * Makes a shark leap in a ballistic arc beside or onto the knight after a warning delay. Start
 * derives a horizontal speed and a gravity from the offset to the child "Destination" and from
 * duration, then picks one of three random placements at the knight's x. Update counts down
 * warningDuration, then moves the shark, reusing duration as the remaining flight time. It spawns
 * splashFX once at take-off and once at landing.
 */
using MelteLor;
using GryphonKnight;
using UnityEngine;

namespace Enemy
{
    public class JumpingShark : MonoBehaviour
    {
        public Vector2 speed;
        public float xKnightOffset = 0.2f;
        public float warningDuration = 0.7f;
        /// <summary>
        /// Flight time in seconds; it must be non-zero because both speed.x and gravity divide by
        /// it.
        /// </summary>
        public float duration;
        public GameObject splashFX;

        private float gravity;
        private Vector2 destination;
        private bool jumpStarted;
        private GameObject root;

        // Use this for initialization
        void Start()
        {
            // Get the total distance to the destination point and the jumping time to reach it
            root = GameObject.Find("Root");
            destination = transform.Find("Destination").transform.position - transform.position;
            speed.x = setHorizontalJumpSpeed(destination, duration);
            // Solves dy = vy*T + g*T*T/2 for g; for example dy 0, T 1 and vy 4 give (0 - 4)/1*2 =
            // -8, so the shark lands back at its launch height.
            gravity = setGravity(destination, duration, speed.y);

            // Set a starting position for the shark
            Vector3 fixedInitialPosition = new Vector3(GryphonKnight.GryphonKnight.instance.transform.position.x,
                transform.position.y, transform.position.z);

            int initialPositionFormula = Random.Range(0, 3);   //0 to 2
            if (initialPositionFormula == 0)
            {
                // Going to the opposite way the knight is facing
                fixedInitialPosition.x += xKnightOffset;
                // Translate moves along the rotation, not the scale, so this sign flip is what
                // reverses the motion; the negative scale only mirrors the sprite.
                speed.x = -speed.x;
                transform.localScale = new Vector3(-1f, 1f, 1f);
            }
            else if (initialPositionFormula == 1)
            {
                // On the same way the knight is facing
                fixedInitialPosition.x -= xKnightOffset;
            }
            else
            {
                // On the knight, just a little bit longer
                speed.x = 0;
                // Aligns the Warning child with the shark's own x, so after the move below it
                // marks the knight's position.
                transform.Find("Warning").transform.position = 
                    new Vector3(transform.position.x, transform.Find("Warning").transform.position.y, transform.Find("Warning").transform.position.z);
            }

            transform.position = fixedInitialPosition;


        }

        void Update()
        {
            if (jumpStarted)
            {
                transform.Translate(speed * Time.deltaTime);
                speed.y += gravity * Time.deltaTime;

                // Zeroing gravity makes this test fail on later frames, so the landing runs once;
                // the shark keeps its last speed until it is destroyed.
                if (duration <= 0 && gravity != 0)
                {
                    gravity = 0;

                    Vector3 spawnPosition;
                    if(speed.x != 0)
                    {
                         // The landing splash is offset 0.1 in the opposite x direction from the
                         // take-off splash, with the sign taken from localScale.x.
                         spawnPosition = new Vector3(transform.Find("Warning").transform.position.x - 0.1f * transform.localScale.x,
                            transform.Find("Warning").transform.position.y, transform.Find("Warning").transform.position.z);
                    }
                    else
                    {
                         spawnPosition = new Vector3(transform.Find("Warning").transform.position.x,
                            transform.Find("Warning").transform.position.y, transform.Find("Warning").transform.position.z);             
                    }

                    Instantiate(
                        splashFX, spawnPosition, transform.rotation);
                    Destroy(gameObject, 2f);
                }

                duration -= Time.deltaTime;
            }
            else
            {
                warningDuration -= Time.deltaTime;
                if (warningDuration <= 0)
                {
                    // From the next frame on, Update takes the jump branch, so the "Off" trigger
                    // and the take-off splash happen once.
                    jumpStarted = true;
                    GetComponent<Animator>().SetTrigger("Off");

                    Vector3 spawnPosition = new Vector3(transform.Find("Warning").transform.position.x + 0.1f * transform.localScale.x,
                    transform.Find("Warning").transform.position.y, transform.Find("Warning").transform.position.z);
                    Instantiate(
                        splashFX, spawnPosition, transform.rotation);
                }
            }
        }

        // Horizontal speed to reach the destination point in given time
        float setHorizontalJumpSpeed(Vector2 d, float jumpDuration)
        {
            return (d.x / jumpDuration);
        }

        float setGravity(Vector2 d, float jumpDuration, float jumpVerticalSpeed)
        {
            return ((d.y / jumpDuration) - jumpVerticalSpeed) / jumpDuration * 2f;
        }

        void OnSharkBitesSFX()
        {
            // The sound plays only while some camera renders the shark.
            if (this.GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<SFXManager>().playSound("Lorraine_SharkBites", this.gameObject);
            }
        }
    }
}
