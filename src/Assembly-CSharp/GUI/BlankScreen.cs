/*
 * Flashes a sprite in three phases: alpha ramps from 0 up to a peak, holds, then ramps back to 0.
 * After that it broadcasts `OnBlinkFinish` to "Root". `OnBlink` and `OnBlinkColor` load the phase
 * lengths and the peak, and `Update` steps through the phases with scaled frame time. Nothing
 * animates until one of them sets `start`.
 */
using UnityEngine;

namespace GUI {
public class BlankScreen : MonoBehaviour {
		float fadeIn = 0.1f;
		float fadeInMax;
		float fadeOut = 0.3f;
		float fadeOutMax;
		float blinkDuration;
		float blinkMax;
		bool start;
	    SpriteRenderer colorchange;
	    Color disposableColor;
	    GameObject root;
	    void Start() {
			colorchange = GetComponent<SpriteRenderer>();
		    disposableColor = colorchange.color;
		    root = GameObject.Find("Root");
	    }
		
		void Update() {
			if (start) {
				if (fadeIn > 0f) {
				    fadeIn -= Time.deltaTime;
					// With a peak of 0.8 and a fade-in of 0.2 s, after 0.1 s alpha is (1 -
					// 0.1/0.2) * 0.8 = 0.4.
					disposableColor.a = (1f - fadeIn/fadeInMax) * blinkMax;
					colorchange.color = disposableColor;
				} else {
					fadeIn = 0f;
					disposableColor.a = blinkMax;
					colorchange.color = disposableColor;
					
					// The hold phase only starts once the fade-in has reached zero, and the
					// fade-out only once the hold has. A zero length makes its phase end on the
					// first frame it is reached.
					if (blinkDuration > 0f) {
						blinkDuration -= Time.deltaTime;
					} else {
						blinkDuration = 0f;
						if (fadeOut > 0f) {
							fadeOut -= Time.deltaTime;
							disposableColor.a = fadeOut/fadeOutMax * blinkMax;
							colorchange.color = disposableColor;
						} else {
							// Clearing `start` ends the blink, so `OnBlinkFinish` is sent once per
							// blink.
							fadeOut = 0f;
							start = false;
							disposableColor.a = 0f;
							colorchange.color = disposableColor;
							root.BroadcastMessage("OnBlinkFinish");
						}
					}
				}
			}
		}
		
		/// <summary>
		/// The parameters, all boxed floats, are the hold time, fade-in length, fade-out length and
		/// peak alpha. The sprite is reset to transparent white, so a blink always starts from
		/// alpha 0.
		/// </summary>
		public void OnBlink(object[] parameters) {
			start = true;
			blinkDuration = (float) parameters[0];
			fadeIn = (float) parameters[1];
			fadeInMax = (float) parameters[1];
			fadeOut = (float) parameters[2];
			fadeOutMax = (float) parameters[2];
			blinkMax = (float) parameters[3];
			disposableColor = new Color(1f, 1f, 1f, 0f);
			GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
		}
		
		/// <summary>
		/// It is the same as `OnBlink`, with a fifth element giving the tint. The tint's own alpha
		/// shows only until the first `Update` overwrites it with the ramp value.
		/// </summary>
		public void OnBlinkColor(object[] parameters) {
			start = true;
			blinkDuration = (float) parameters[0];
			fadeIn = (float) parameters[1];
			fadeInMax = (float) parameters[1];
			fadeOut = (float) parameters[2];
			fadeOutMax = (float) parameters[2];
			blinkMax = (float) parameters[3];
			disposableColor = (Color) parameters[4];
			GetComponent<SpriteRenderer>().color = (Color) parameters[4];
		}
    }
}
