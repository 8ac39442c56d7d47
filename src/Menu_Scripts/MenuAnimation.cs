/*
 * Plays an opening animation for a popup frame built from the children Start, Middle and End.
 * Start records the final layout, then collapses Middle to zero width and Header, Cursor and
 * Buttons to zero scale, and plays a sound. After delayTime, Update widens Middle over
 * animationTime while pinning Start and End to its edges. When time runs out, the recorded layout
 * is restored, OnMenuAnimationEnded is broadcast and isAnimating turns false.
 */
using UnityEngine;

namespace GUI
{
    public class MenuAnimation : MonoBehaviour
    {
        public bool isAnimating
        {
            get { return animating; }
        }

        public float animationTime;
        public float delayTime;
        public bool keepScaleY;
        /// <summary>
        /// Final x scale of Middle, the target of the widening.
        /// </summary>
        private float frameFinalScale;
        private float frameScaleY;
        private bool animating = true;
        private Vector3 finalStartPosition, finalEndPosition, cursorScale, headerScale, buttonsScale;
        private float currentTime;
        private float totalTime;
        private Transform frameStart, frameMiddle, frameEnd;
        /// <summary>
        /// Middle's world width per unit of x scale; a sprite 4 units wide at x scale 2 gives 2.
        /// </summary>
        private float frameMiddleSize;
        private GameObject root;

        private void Start()
        {
            root = GameObject.Find("Root");
            // Baseline for the real-time deltas measured in Update.
            currentTime = Time.realtimeSinceStartup;

            frameStart = gameObject.transform.Find("Start");
            frameMiddle = gameObject.transform.Find("Middle");
            frameEnd = gameObject.transform.Find("End");

            // With keepScaleY off, Middle's y scale is forced to 1 throughout.
            frameScaleY = keepScaleY ? frameMiddle.localScale.y : 1f;
            
            frameFinalScale = frameMiddle.localScale.x;
            finalStartPosition = frameStart.position;
            finalEndPosition = frameEnd.position;

            cursorScale = gameObject.transform.Find("Cursor").localScale;
            headerScale = gameObject.transform.Find("Header").localScale;
            buttonsScale = gameObject.transform.Find("Buttons").localScale;

            frameMiddleSize = frameMiddle.gameObject.GetComponent<SpriteRenderer>().bounds.size.x / frameFinalScale;

            gameObject.transform.Find("Header").localScale = new Vector3(0, 0, 0);
            gameObject.transform.Find("Cursor").localScale = new Vector3(0, 0, 0);
            gameObject.transform.Find("Buttons").localScale = new Vector3(0, 0, 0);
            frameMiddle.localScale = new Vector3(0, frameScaleY, 1f);
            // Both ends are drawn in to the parent's centre on x, where the zero-width Middle
            // sits.
            frameStart.localPosition = new Vector3(0, finalStartPosition.y, finalStartPosition.z);
            frameEnd.localPosition = new Vector3(0, finalEndPosition.y, finalEndPosition.z);

            root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("Popup_Open", gameObject);
        }

        private void Update()
        {
            if (delayTime > 0)
            {
                delayTime -= Time.deltaTime;
                // Advancing the baseline through the delay keeps the delay out of totalTime once
                // the animation starts.
                currentTime += Time.deltaTime;

                return;
            }

            gameObject.SetActive(true);

            // Time.realtimeSinceStartup is unaffected by Time.timeScale, so the widening runs even
            // when timeScale is 0; the delay above counts down with scaled deltaTime.
            float realtime = Time.realtimeSinceStartup - currentTime;
            totalTime += realtime;
            currentTime = Time.realtimeSinceStartup;

            if (animating)
            {
                if (totalTime <= animationTime)
                {
                    // Linear widening: with a final scale of 2 and totalTime at half of
                    // animationTime, Middle's scale is 1, and with frameMiddleSize 2 the ends sit
                    // 1 unit either side of its centre.
                    frameMiddle.localScale = new Vector3(frameFinalScale * totalTime / animationTime, frameScaleY, 1f);
                    frameStart.position = new Vector3(frameMiddle.position.x - (frameMiddleSize * frameMiddle.localScale.x) / 2, finalStartPosition.y, finalStartPosition.z);
                    frameEnd.position = new Vector3(frameMiddle.position.x + frameMiddleSize * frameMiddle.localScale.x / 2, finalEndPosition.y, finalEndPosition.z);
                }
                else
                {
                    // The last frame snaps to the recorded positions and scales instead of
                    // interpolated ones.
                    frameMiddle.localScale = new Vector3(frameFinalScale, frameScaleY, 1f);
                    frameStart.position = new Vector3(finalStartPosition.x, finalStartPosition.y, finalStartPosition.z);
                    frameEnd.position = new Vector3(finalEndPosition.x, finalEndPosition.y, finalEndPosition.z);

                    gameObject.transform.Find("Header").localScale = new Vector3(headerScale.x, headerScale.y, headerScale.z);
                    gameObject.transform.Find("Cursor").localScale = new Vector3(cursorScale.x, cursorScale.y, cursorScale.z);
                    gameObject.transform.Find("Buttons").localScale = new Vector3(buttonsScale.x, buttonsScale.y, buttonsScale.z);

                    BroadcastMessage("OnMenuAnimationEnded", SendMessageOptions.DontRequireReceiver);
                    animating = false;
                }
            }
        }
    }
}
