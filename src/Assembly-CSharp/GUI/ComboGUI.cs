/*
 * Runs the combo display from broadcast messages. Streak updates and timer states set triggers and
 * bools on the `Animator` and write the streak number. Coin effects are spawned with a multiplier
 * text, and the money multiplier text is updated with a sound and an animation when it rises. The
 * streak and timer bools interact: the timer messages set them, and the next non-zero streak
 * update clears them.
 */
using System;
using UnityEngine;

namespace GUI {
public class ComboGUI : MonoBehaviour {
    public GameObject coinFX;
		
    Animator anim;
	GameObject thisCoin;
	GameObject root;
	float currentMoneyMultiplier = 1f;
	
    void Start() {
		anim = GetComponent<Animator>();
        root = GameObject.Find("Root");
    }

    void Update() {
    }

    /// <summary>
    /// A streak of 0 only fires "Hit" and leaves the shown number alone. A streak of 2 also fires
    /// "In". Every other non-zero value clears the three timer bools and writes the number, so 1
    /// updates the text without an intro.
    /// </summary>
    void BCComboStreakUpdate(int newComboStreak) {
		if (newComboStreak == 0) {
			anim.SetTrigger("Hit");
			return;
		} else if (newComboStreak == 2) {
			anim.SetTrigger("In");
		}
		anim.SetBool("Over",false);
		anim.SetBool("Half",false);
		anim.SetBool("Reset",false);
		transform.Find("ComboStreak").GetComponent<TextMesh>().text =
			newComboStreak.ToString();
	}

    /// <summary>
    /// These bools stay true until the next non-zero streak update clears them.
    /// </summary>
    void BCComboStreakTimeOver() {
		anim.SetBool("Over",true);
	}

    void BCComboStreakTimeHalf() {
		anim.SetBool("Half",true);
	}

    void BCComboStreakTimeReset() {
		anim.SetBool("Reset",true);
	}
	
	//parameters[0] == coinspawn.position			A Vector3 that points to where the coin is spawned
	//parameters[1] == moneyMultiplier			An int shown as the coin's multiplier text
	//parameters[2] == new Color(0,0,0)				(OPTIONAL) This changes the color of the multiplier text
	void BCOnCoinFX(object[] parameters) {
	    thisCoin = Instantiate(coinFX, (Vector3) parameters[0], new Quaternion(0,0,0,0));
		thisCoin.transform.Find("FX/Value").GetComponent<TextMesh>().text = "X" + (int) parameters[1];
		// The array must still have three elements, since index 2 is read either way. A null there
		// keeps the prefab's text colour.
		if (parameters[2] != null) { thisCoin.transform.Find("FX/Value").GetComponent<TextMesh>().color = (Color) parameters[2]; }
    }
	
	void setComboGUIMultiplier(float moneyMult) {
	    // Both values are compared after rounding to two places. Going from 1.5 to 1.504 rounds to
	    // 1.5 and stays silent, while 1.51 plays the coin sound and fires "MultUp". A drop updates
	    // the text with no effect.
	    if (currentMoneyMultiplier < (float)Math.Round(moneyMult, 2)) {
            root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>()
                .playSound("Combo_Coin", gameObject);
			anim.SetTrigger("MultUp");
	    }
		currentMoneyMultiplier = (float)Math.Round(moneyMult, 2);
		// The text is built from the rounded double, so 1.25 shows as "x1.25" and 2 as "x2".
		transform.Find("MoneyMultiplier").GetComponent<TextMesh>().text = "x" + Math.Round(moneyMult, 2).ToString();
	}
}
}
