/*
 * Runs a scripted walk-off and walk-on for this boss using three sibling points: a left bound, a
 * right bound and a talk point. Movement is a per-frame translate of currentSpeed, scaled by the
 * AsterionHornedson speed multiplier. leaveScreen disables the combat components and sends the
 * boss toward the nearer bound, either directly or after a turn. Once Update sees a bound crossed,
 * enterScreen places the boss at the right bound and runs it back until it reaches the talk point,
 * where it stops and sends "activateTrigger" to Root. The rest are sound handlers using Root's
 * SFXManager, plus a looping stampede sound tracked by stampedeSoundOn.
 */
using UnityEngine;

using MelteLor;

namespace Enemy
{
    public class AsterionActor : MonoBehaviour
    {
        /// <summary>
        /// Found by name in Start. It receives the arrival trigger and holds the SFXManager used
        /// for every sound.
        /// </summary>
        private GameObject root;

        /// <summary>
        /// Sibling transforms under the parent. Crossing a bound while running ends the exit run
        /// and starts enterScreen.
        /// </summary>
        private Transform leftBound;
        private Transform rightBound;
        private Transform talkPoint;

        /// <summary>
        /// True while no charge stampede is active. startStampedeEvent clears it and
        /// stopStampedeEvent sets it again, and Update toggles the stampede loop by visibility only
        /// while it is false.
        /// </summary>
        private bool chargeSFXOnce = true;

        /// <summary>
        /// Set by enterScreen and cleared at the talk point. It keeps Update's right-bound test
        /// from firing during the entry run, which starts exactly on the right bound.
        /// </summary>
        private bool enteringScreen;

        /// <summary>
        /// Displacement per second passed to Translate; only x is ever assigned.
        /// </summary>
        private Vector2 currentSpeed;

        private bool dead;

        private bool stampedeSoundOn;

        void Start()
        {
            root = GameObject.Find("Root");

            leftBound = transform.parent.Find("LeftBound");
            rightBound = transform.parent.Find("RightBound");
            talkPoint = transform.parent.Find("TalkPoint");
        }

        void Update()
        {
            // Read from the sibling component every frame, so speed changes made there also affect
            // these scripted runs.
            float currentSpeedMultiplier = GetComponent<AsterionHornedson>().CurrentSpeedMultiplier;
            transform.Translate(currentSpeed * currentSpeedMultiplier * Time.deltaTime);

            // The entry run moves toward lower x, so the <= test still catches a frame that steps
            // past the talk point.
            if (enteringScreen && transform.position.x <= talkPoint.position.x)
            {
                currentSpeed = Vector2.zero;
                root.SendMessage("activateTrigger", "AsterionReachPosition");

                GetComponent<Animator>().SetBool("Horn", false);
                GetComponent<Animator>().SetBool("Charge", false);
                GetComponent<Animator>().SetBool("Run", false);

                enteringScreen = false;

                // Snaps to the talk point's local x to remove the overshoot of the last step.
                transform.localPosition = new Vector3(talkPoint.localPosition.x, transform.localPosition.y, transform.localPosition.z);
            }
            else if ((!enteringScreen && currentSpeed.x > 0 && transform.position.x >= rightBound.position.x) ||
                (currentSpeed.x < 0 && transform.position.x <= leftBound.position.x))
            {
                // Reached after moving past a bound: rightward past the right bound (only when not
                // entering) or leftward past the left bound. For example, an exit run at +runSpeed
                // that reaches the right bound lands here, and enterScreen then restarts the boss
                // from that bound facing the other way.
                currentSpeed = Vector2.zero;

                enterScreen();
            }

            // Toggling only happens while alive and during a charge, so the loop is silenced when
            // the boss leaves the camera's view and restarted when it returns.
            if (!dead && !chargeSFXOnce)
            {
                if (transform.GetComponent<Renderer>().isVisible && !stampedeSoundOn)
                {
                    startStampedeSFX();
                }

                else if (!transform.GetComponent<Renderer>().isVisible && stampedeSoundOn)
                {
                    stopStampedeSFX();
                }

            }
        }

        public void leaveScreen()
        {
            // Turns off the combat-side components so they do not drive movement or animation
            // during the exit.
            GetComponent<AsterionHornedson>().enabled = false;
            GetComponent<StateMachine>().enabled = false;
            GetComponent<Moveset>().enabled = false;

            GetComponent<Animator>().SetTrigger("Stand");
            GetComponent<Animator>().SetBool("Run", true);
            GetComponent<Animator>().SetBool("Jump", false);
            GetComponent<Animator>().SetBool("Horn", false);

            // Scale.x of 1 maps to negative speed and -1 to positive, so this detects a boss
            // facing away from the nearer bound. Example: near the left bound with scale -1 it
            // would run right, so Turn is triggered and OnTurned flips it and sets the speed.
            // Otherwise it runs in its facing direction at once.
            if ((nearLeftBound && transform.localScale.x == -1) || (nearRightBound && transform.localScale.x == 1))
            {
                GetComponent<Animator>().SetTrigger("Turn");
            }
            else
            {
                if (transform.localScale.x > 0)
                {
                    currentSpeed.x = -GetComponent<AsterionHornedson>().runSpeed;
                }
                else
                {
                    currentSpeed.x = GetComponent<AsterionHornedson>().runSpeed;
                }
            }
        }

        public void enterScreen()
        {
            // Set before moving so the right-bound test in Update does not fire again at the
            // starting position.
            enteringScreen = true;

            GetComponent<Animator>().SetBool("Run", true);
            // Starts at the right bound at the talk point's height and depth, with scale 1 so the
            // speed below moves it toward the talk point.
            transform.position = new Vector3(rightBound.position.x, talkPoint.position.y, talkPoint.position.z);
            transform.localScale = new Vector3(1, 1, 1);

            currentSpeed.x = -GetComponent<AsterionHornedson>().runSpeed;
        }

        public void transformHuman()
        {
            GetComponent<Animator>().SetTrigger("Human");
        }

        public void giveWeapon()
        {
            GetComponent<Animator>().SetTrigger("GiveWeapon");
        }

        private bool nearLeftBound
        {
            get
            {
                // Compares horizontal distances only. When they are equal, both nearLeftBound and
                // nearRightBound are false, so leaveScreen skips the turn.
                return Mathf.Abs(leftBound.position.x - transform.position.x) < Mathf.Abs(rightBound.position.x - transform.position.x);
            }
        }

        private bool nearRightBound
        {
            get
            {
                return Mathf.Abs(leftBound.position.x - transform.position.x) > Mathf.Abs(rightBound.position.x - transform.position.x);
            }
        }

        void OnTurned()
        {
            // Flips facing, then picks the speed sign from the new scale using the same mapping as
            // leaveScreen.
            transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);

            if (transform.localScale.x > 0)
            {
                currentSpeed.x = -GetComponent<AsterionHornedson>().runSpeed;
            }
            else
            {
                currentSpeed.x = GetComponent<AsterionHornedson>().runSpeed;
            }
        }

        void OnDeath()
        {
            // Once dead is set, Update's visibility toggling stops and startStampedeSFX does
            // nothing.
            dead = true;

            stopStampedeSFX();

            if (GetComponent<Renderer>().isVisible)
            {
                // One-shot sounds here play only while the renderer is visible to some camera.
                root.GetComponent<SFXManager>().playSound("Asterion_Death", gameObject);
            }
        }

        void OnJumpAnimationSFX()
        {
            // The stampede loop is silenced for the jump and restarted by the landing handler
            // below.
            stopStampedeSFX();
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<SFXManager>().playSound("Asterion_Jump", gameObject);
            }
        }

        void OnJumpLandAnimationSFX()
        {
            startStampedeSFX();
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<SFXManager>().playSound("Asterion_JumpLand", gameObject);
            }
        }

        void OnHornAnimationSFX()
        {
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<SFXManager>().playSound("Asterion_Horn", gameObject);
            }
        }

        void OnChargeAnimationSFX()
        {
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<SFXManager>().playSound("Asterion_Charge", gameObject);
            }
        }

        void startStampedeEvent()
        {
            // Only the first start event starts the loop and arms the visibility toggling;
            // repeated events do nothing until stopStampedeEvent runs.
            if (chargeSFXOnce == true)
            {
                startStampedeSFX();
                chargeSFXOnce = false;
            }
        }

        void stopStampedeEvent()
        {
            if (chargeSFXOnce == false)
            {
                stopStampedeSFX();
                chargeSFXOnce = true;
            }
        }

        void startStampedeSFX()
        {
            if (!dead)
            {
                // Stops any earlier instance before starting a new looping one, then calls
                // setSFXVol with 100 and 0.1.
                root.GetComponent<SFXManager>().stopSFX("Asterion_Stampede", gameObject);
                root.GetComponent<SFXManager>().playSound("Asterion_Stampede", gameObject, true);
                root.GetComponent<SFXManager>().setSFXVol("Asterion_Stampede", gameObject, 100, 0.1f);
                stampedeSoundOn = true;
            }
        }

        void stopStampedeSFX()
        {
            // Only sets the volume to 0 (with 0.3) without stopping the loop, which is why
            // startStampedeSFX stops it before playing again.
            root.GetComponent<SFXManager>().setSFXVol("Asterion_Stampede", gameObject, 0, 0.3f);
            stampedeSoundOn = false;
        }

        void OnHeadbuttAnimationSFX()
        {
            root.GetComponent<SFXManager>().playSound("Asterion_Headbutt", gameObject);
        }

        void OnGiveWeaponAnimationSFX()
        {
            // Uses the SFXManager on Root's GlobalSFX child rather than the one on Root.
            root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("GiveWeaponTeleport", gameObject);
        }
    }
}
