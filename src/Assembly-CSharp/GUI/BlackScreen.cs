/*
 * Fades a full-screen sprite between clear and opaque, and tells everything under the "Root"
 * object when each fade ends. The broadcast messages set a fade length and a start delay, and
 * `Update` then counts these down. It uses unscaled real time, so a paused or slowed game does not
 * stretch a fade. A fade-in and a fade-out share the delay and the alpha colour, so both can run
 * in the same frame if both are set. The `teleporting` flag, set by whichever call came last,
 * picks which finish message goes out.
 */
using UnityEngine;

namespace GUI {
public class BlackScreen : MonoBehaviour {
	float fadeIn;
	float fadeInMax;
	float fadeOut;
	float fadeOutMax;
	float delay;
	    SpriteRenderer colorchange;
	    Color disposableColor;
	    GameObject root;
		/// <summary>
		/// Real-time clock reading from the previous frame; `Update` turns it into its own delta
		/// because `Time.deltaTime` would follow the time scale.
		/// </summary>
		float lastTime;
		float deltaTime;
		bool teleporting = false;
		/// <summary>
		/// Once set by `OnStandardScreenFadeOutForDemo`, no shown code clears it, so the fade-out
		/// finish messages stay silent from then on.
		/// </summary>
		bool demoScreen = false;
	    void Start() {
		    lastTime = Time.realtimeSinceStartup;
			colorchange = GetComponent<SpriteRenderer>();
		    disposableColor = colorchange.color;
		    root = GameObject.Find("Root");
	    }
		
		void Update() {
			deltaTime = Time.realtimeSinceStartup - lastTime;
			lastTime = Time.realtimeSinceStartup;
			// The delay is counted down to zero before any fade progresses; while it is positive,
			// neither fade moves.
			if (delay > 0f) {
				delay -= deltaTime;
				return;
			} else {
				delay = 0f;
			}
			if (fadeIn > 0f) {
			    fadeIn -= deltaTime;
				// Alpha falls from 1 towards 0 as time runs out. With a length of 2 s, after 0.5 s
				// fadeIn is 1.5 and alpha is 0.75.
				disposableColor.a = fadeIn/fadeInMax;
				colorchange.color = disposableColor;
				// On the last frame the remaining time can go negative, so alpha is clamped to
				// exactly 0 before the finish message is sent.
				if (fadeIn <= 0f) {
					fadeIn = 0f;
					disposableColor.a = 0f;
					colorchange.color = disposableColor;
                    if (!teleporting) {
					    root.BroadcastMessage("OnBlackScreenFadeInFinish", SendMessageOptions.DontRequireReceiver);
                    } else {
					    root.BroadcastMessage("OnBlackScreenFadeInFinishTeleport", SendMessageOptions.DontRequireReceiver);
                    }
				}
			}
			if (fadeOut > 0f) {
				fadeOut -= deltaTime;
				// Alpha rises from 0 towards 1. With a length of 2 s, after 0.5 s alpha is 1 -
				// 1.5/2 = 0.25.
				disposableColor.a = 1f - fadeOut/fadeOutMax;
				colorchange.color = disposableColor;
				if (fadeOut <= 0f) {
					fadeOut = 0f;
					disposableColor.a = 1f;
					colorchange.color = disposableColor;
                    if (!demoScreen)
                    {
                        if (!teleporting)
                        {
                            root.BroadcastMessage("OnBlackScreenFadeOutFinish", SendMessageOptions.DontRequireReceiver);
                        }
                        else
                        {
                            root.BroadcastMessage("OnBlackScreenFadeOutFinishTeleport", SendMessageOptions.DontRequireReceiver);
                        }
                    }
				}
				return;
			}
		}
		/// <summary>
		/// The parameters are the fade length and the delay, both boxed floats; a boxed int would
		/// fail the cast. A length of 0 or less starts no fade, so the division in `Update` never
		/// sees a zero max.
		/// </summary>
		public void OnBlackScreenFadeIn(object[] parameters) {
			fadeIn = (float) parameters[0];
			fadeInMax = (float) parameters[0];
			delay = (float) parameters[1];
			teleporting = false;
		}
		
		public void OnBlackScreenFadeOut(object[] parameters) {
			fadeOut = (float) parameters[0];
			fadeOutMax = (float) parameters[0];
			delay = (float) parameters[1];
			teleporting = false;
		}
		
		public void OnBlackScreenFadeInTeleport(object[] parameters) {
			fadeIn = (float) parameters[0];
			fadeInMax = (float) parameters[0];
			delay = (float) parameters[1];
			teleporting = true;
		}
		
		public void OnBlackScreenFadeOutTeleport(object[] parameters) {
			fadeOut = (float) parameters[0];
			fadeOutMax = (float) parameters[0];
			delay = (float) parameters[1];
			teleporting = true;
		}
		
		public void OnStandardScreenFadeIn() {
			fadeIn = 1f;
			fadeInMax = 1f;
			delay = 0f;
			teleporting = false;
		}
		
		public void OnStandardScreenFadeOut() {
		    // Only a fully clear screen is faded out. Any other alpha is treated as already dark,
		    // and the finish message goes out at once without animating.
		    if (colorchange.color.a == 0f) {
				fadeOut = 1f;
				fadeOutMax = 1f;
				delay = 0f;
				teleporting = false;
			} else {
				root.BroadcastMessage("OnBlackScreenFadeOutFinish", SendMessageOptions.DontRequireReceiver);
			}
		}

        public void OnShowLoading()
        {
			transform.Find("LoadingIndicator").gameObject.SetActive(true);
        }
		
		/// <summary>
		/// Unlike the other starters, it leaves `teleporting` as it was and sets `demoScreen`,
		/// which silences the finish message of this and every later fade-out.
		/// </summary>
		public void OnStandardScreenFadeOutForDemo() {
			fadeOut = 1f;
			fadeOutMax = 1f;
			delay = 0f;
			demoScreen = true;
	    }
    }
}
